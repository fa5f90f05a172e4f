/*
 * Prepares a mesh for a simplification iteration: it drops deleted triangles, rebuilds the
 * per-vertex lists of triangle references, and on the first iteration also detects border
 * vertices, optionally links nearby border vertices and computes error quadrics and per-edge
 * errors. UpdateMesh drives this as an async method that copies managed arrays into persistent
 * NativeArrays, schedules Burst jobs and polls them with Task.Yield so the calling context keeps
 * running. The native vertex and triangle arrays built on iteration 0 are stored on the MeshInput
 * and reused on later iterations, where the triangle array is replaced. The private helpers
 * perform reference building, border detection, a smart link sweep and quadric setup on plain
 * managed arrays.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Collections;
using Unity.Jobs;

using static UnityMeshSimplifier.Plugins.leHighPerformanceMeshSimplifier.MeshSimplifierSingle.Internal;
using UnityMeshSimplifier.Plugins.leHighPerformanceMeshSimplifier.MeshSimplifierSingle.Math;
using UnityMeshSimplifier.Plugins.leHighPerformanceMeshSimplifier.MeshSimplifierSingle.Utility;
using static UnityMeshSimplifier.Plugins.leHighPerformanceMeshSimplifier.MeshSimplifierSingle.Math.MathHelper;

namespace Plugins.leHighPerformanceMeshSimplifier
{
    internal static class MSHPUpdateMesh
    {
        /// <summary>
        /// Results of border detection: how many times a vertex was flagged as border, the x extent
        /// of flagged vertices (tracked only with smart link), and the squared link distance so
        /// later checks can compare squared lengths without a square root.
        /// </summary>
        internal struct MeshInitOutput
        {
            public int borderVertexCount;
            public double borderMaxX;
            public double borderMinX;
            public double vertexLinkDistanceSqr;
        }
        
        private const int TriangleVertexCount = 3;
        
        /// <summary>
        /// Runs one preparation step for the given iteration and writes the results back into
        /// meshInput's managed arrays. Iteration 0 builds the native arrays and runs the full
        /// initialization chain. Any later iteration only compacts triangles, rebuilds the native
        /// triangle array and refreshes references, so it requires the meshInput.verticesNative and
        /// trianglesNative left by iteration 0.
        /// </summary>
        internal static async Task UpdateMesh(int iteration, MeshInput meshInput, double vertexLinkDistanceArg, bool enableSmartLink, bool preserveSurfaceCurvature)
        {
            
            // The ResizableArray wrappers are kept because compaction and reference rebuilding
            // resize them in place; the raw Data arrays are reread after a resize.
            var trianglesArg = meshInput.triangles;
            var verticesArgs = meshInput.vertices;
            var refsArg = meshInput.refs;

            Triangle[] triangles = trianglesArg.Data;
            Vertex[] vertices = verticesArgs.Data;
            
            var triangleCount = trianglesArg.Length;
            var vertexCount = verticesArgs.Length;
            
            // Update Mesh Indexes to not have holes in triangles.Remove deleted triangles
            if (iteration > 0)
            {
                // Removes deleted triangles; triangleCount then holds the number of survivors, and
                // triangles is reassigned to the resized Data array.
                triangleCount = CompactTriangles(triangleCount, trianglesArg, ref triangles);
            }

            // Task.Yield hands control back to the caller's context before continuing, splitting
            // the work into smaller steps; the same pattern repeats throughout.
            await Task.Yield();
            
            // Gather triangle data on first iteration and allocate to native arrays
            if (iteration == 0)
            {
                await Task.Yield();

                // Persistent allocations outlive this call; the vertex and triangle arrays are
                // handed to meshInput at the end, so they are not disposed here.
                var verticesNativeArray = new NativeArray<Vertex>(vertices, Allocator.Persistent);
                
                await Task.Yield();

                var trianglesNativeArray = new NativeArray<Triangle>(triangles, Allocator.Persistent);
                
                await Task.Yield();
                
                // Update Refs
                
                await UpdateReferencesOptimized(verticesNativeArray, trianglesNativeArray, refsArg);
                
                await Task.Yield();

                // The refs copy is taken after the first reference rebuild, so the initialize job
                // reads freshly sized and filled reference ranges.
                var refsNativeArray = new NativeArray<Ref>(refsArg.Data, Allocator.Persistent);
                
                await Task.Yield();
                
                var initializeMeshJob = new MSHPUpdateMeshInitializeJobBurst(
                    vertexLinkDistanceArg, 
                    enableSmartLink, 
                    refsNativeArray, 
                    vertexCount,
                    verticesNativeArray,
                    trianglesNativeArray
                    );
                
                var jobHandle = initializeMeshJob.Schedule();
                
                // Polling IsCompleted with Task.Yield waits for the job without blocking the
                // caller's thread; Complete is still called afterwards so the job system releases
                // the arrays for main-thread access.
                while (!jobHandle.IsCompleted)
                {
                    await Task.Yield();
                }
                
                jobHandle.Complete();
                
                // Output of initialize mesh burst job
                
                var meshInitOutput = initializeMeshJob.MeshInitOutput.ToArray()[0];
                
                // Deallocate runs only after the single output element has been copied out with
                // ToArray, so meshInitOutput stays valid.
                initializeMeshJob.Deallocate();
                
                // Smart link

                if (enableSmartLink)
                {
                    // Smart link receives the init output (border count, x extent and squared link
                    // distance) together with the same native vertex, ref and triangle arrays.
                    var smartLinkJob = new MSHPUpdateMeshSmartLinkJob(
                        vertexCount, 
                        verticesNativeArray, 
                        refsNativeArray, 
                        trianglesNativeArray,
                        meshInitOutput   
                    );
                    
                    jobHandle = smartLinkJob.Schedule();
                
                    while (!jobHandle.IsCompleted)
                    {
                        await Task.Yield();
                    }
                
                    jobHandle.Complete();
                }
                
                // References are rebuilt into meshInput.refs after the preceding jobs, so they
                // match the current triangle corners before the border-edge pass; refsNativeArray
                // still holds the older copy and is only disposed.
                await UpdateReferencesOptimized(verticesNativeArray, trianglesNativeArray, meshInput.refs);
                
                // Border Edges
                
                var borderEdgesJob = new MSHPUpdateMeshBorderEdgesJob(
                    preserveSurfaceCurvature, 
                    vertexCount, 
                    verticesNativeArray, 
                    triangleCount, 
                    trianglesNativeArray
                );
                
                jobHandle = borderEdgesJob.Schedule();
                
                while (!jobHandle.IsCompleted)
                {
                    await Task.Yield();
                }
                
                jobHandle.Complete();
                
                await Task.Yield();
                
                // Output Border Edges
                
                var resultVertices = borderEdgesJob.vertices;
                var resultTriangles = borderEdgesJob.triangles;
                
                // NativeArray.CopyTo throws unless both lengths are equal, so the job's arrays
                // must keep the lengths of the managed Data arrays.
                resultVertices.CopyTo(verticesArgs.Data);
                resultTriangles.CopyTo(trianglesArg.Data);
                
                await Task.Yield();
                
                // Ownership of both persistent arrays passes to meshInput; later iterations read
                // them and replace trianglesNative.
                meshInput.trianglesNative = trianglesNativeArray; 
                meshInput.verticesNative = verticesNativeArray;
                
                // Only the refs copy is released here, because refs are kept in managed form in
                // meshInput.refs.
                refsNativeArray.Dispose();
            }
            else
            {
                // Update Mesh Indexes to not have holes in triangles.Remove deleted triangles
                CompactTriangles(triangleCount, trianglesArg, ref triangles);
                
                // Set native triangle array to the new size
                
                meshInput.trianglesNative.Dispose();
                // The old native triangle array is disposed first and replaced by one sized to the
                // compacted triangles, so jobs looping over its length see no deleted entries.
                meshInput.trianglesNative = new NativeArray<Triangle>(triangles, Allocator.Persistent);
                
                // Reference ranges are rebuilt against the reused native vertices and the new
                // triangle array.
                await UpdateReferencesOptimized(meshInput.verticesNative, meshInput.trianglesNative, refsArg);
                
                await Task.Yield();
                
                // The triangle copy has a matching length because trianglesNative was built from
                // the compacted triangles array, which is trianglesArg.Data after its resize.
                meshInput.verticesNative.CopyTo(verticesArgs.Data);
                meshInput.trianglesNative.CopyTo(trianglesArg.Data);
                
                await Task.Yield();
            }
        }

        /// <summary>
        /// Stable in-place compaction: surviving triangles keep their relative order, and each one
        /// that moves gets its index field set to its new slot. For deleted flags [false, true,
        /// false], triangle 2 moves to slot 1 with index 1, and 2 is returned. The wrapper is
        /// resized to the survivor count and triangles is reassigned to its Data array, so callers
        /// must use the ref value afterwards.
        /// </summary>
        private static int CompactTriangles(int triangleCount, ResizableArray<Triangle> trianglesArg, ref Triangle[] triangles)
        {
            int dst = 0;
            
            for (var i = 0; i < triangleCount; i++)
            {
                if (!triangles[i].deleted)
                {
                    if (dst != i)
                    {
                        triangles[dst] = triangles[i];
                        triangles[dst].index = dst;
                    }
                    
                    dst++;
                }
            }
            
            trianglesArg.Resize(dst, false, false);
            
            triangles = trianglesArg.Data;
            triangleCount = dst;
            
            return triangleCount;
        }

        /// <summary>
        /// Rebuilds the vertex-to-triangle reference table with a chain of Burst jobs. The first
        /// two parallel jobs are chained by dependency. The third runs once after them and leaves
        /// in tstartField[0] the count used to size meshInputRefs. The fourth fills a native copy
        /// of the refs, which is copied back into meshInputRefs.Data. The parallel jobs hand out
        /// work in batches of 64 indices.
        /// </summary>
        private static async Task UpdateReferencesOptimized(NativeArray<Vertex> verticesNative, NativeArray<Triangle> trianglesNative, ResizableArray<Ref> meshInputRefs)
        {
            var triangleCount = trianglesNative.Length;
            var vertexCount = verticesNative.Length;

            var triangles = trianglesNative;
            var vertices = verticesNative;
            
            // Initialize variables for the first loop
            
            var updateReferenceJobIteratorOneBurst = new UpdateReferenceJobFirstLoop
            {
                vertices = vertices,
            };
            
            // Schedule the first loop
            
            var firstJobHandle = updateReferenceJobIteratorOneBurst.ScheduleParallel(vertexCount, 64, new JobHandle());
            
            // schedule the second loop
            
            var updateReferenceJobIteratorTwoBurst = new UpdateReferenceJobSecondLoop
            {
                triangles = triangles,
                vertices = vertices,
            };
            
            // Depends on the first handle, so the triangle pass starts only after the vertex pass
            // has covered every vertex.
            var secondJobHandle = updateReferenceJobIteratorTwoBurst.ScheduleParallel(triangleCount, 64, firstJobHandle);
            
            // Schedule the third loop
            var updateReferenceJobThirdLoop = new UpdateReferenceJobThirdLoop
            {
                vertices = vertices,
                vertexCount = vertexCount,
                tstartField = new NativeArray<int>(1, Allocator.Persistent),
            };
            
            // The one-element persistent tstartField carries the job's single result back to this
            // method; it is read after Complete and then disposed.
            var jobHandleThirdLoop = updateReferenceJobThirdLoop.Schedule(secondJobHandle);
            
            while (!jobHandleThirdLoop.IsCompleted) await Task.Yield();
            
            jobHandleThirdLoop.Complete();
            
            var newRefsCount = updateReferenceJobThirdLoop.tstartField[0];
            
            updateReferenceJobThirdLoop.tstartField.Dispose();
            
            // The resize has to wait for the third job to finish, because its count decides the
            // size; the fourth job then works on the resized Data.
            meshInputRefs.Resize(newRefsCount, false, false);

            var refs = meshInputRefs.Data;
            
            // Schedule the fourth loop

            var updateReferenceJobFourthLoop = new UpdateReferenceJobFourthLoop
            {
                triangles = triangles,
                vertices = vertices,
                refs = new NativeArray<Ref>(refs, Allocator.Persistent),
            };
            
            // An empty dependency is enough because the earlier jobs were already completed above,
            // before this one is scheduled.
            var jobHandleFourthLoop = updateReferenceJobFourthLoop.ScheduleParallel(triangleCount, 64, new JobHandle());
            
            while (!jobHandleFourthLoop.IsCompleted) await Task.Yield();
            
            jobHandleFourthLoop.Complete();
            
            // The native refs were built from the resized Data array, so the lengths match for
            // CopyTo; the native copy is then released.
            updateReferenceJobFourthLoop.refs.CopyTo(meshInputRefs.Data);
            updateReferenceJobFourthLoop.refs.Dispose();
        }
        
        /// <summary>
        /// Builds the vertex-to-triangle reference table on managed arrays in three passes: count
        /// triangles per vertex, turn the counts into start offsets, then fill each vertex's slice
        /// with (triangle, corner) pairs. Example with triangles (0,1,2) and (1,2,3): the counts
        /// are 1,2,2,1, the starts are 0,1,3,5, and 6 refs are allocated. Vertex 1 then gets
        /// refs[1] = (0,1) and refs[2] = (1,0).
        /// </summary>
        private static void UpdateReferences(MeshInput meshInput)
        {
            var trianglesCount = meshInput.triangles.Length;
            var verticesCount = meshInput.vertices.Length;
            
            var triangles = meshInput.triangles.Data;
            var vertices = meshInput.vertices.Data;

            for (var i = 0; i < verticesCount; i++)
            {
                vertices[i].tstart = 0;
                vertices[i].tcount = 0;
            }
            
            // Find the number of triangles that reference every vertex
            
            for (var i = 0; i < trianglesCount; i++)
            {
                vertices[triangles[i].v0].tcount++;
                vertices[triangles[i].v1].tcount++;
                vertices[triangles[i].v2].tcount++;
            }
            
            var tstart = 0;
            
            // Give every vertex a range in the references array that should be filled with the triangle indexes that are referenced
            
            for (var i = 0; i < verticesCount; i++)
            {
                vertices[i].tstart = tstart;
                
                tstart += vertices[i].tcount;
                // tcount is reset so the fill pass can reuse it as a per-vertex write cursor; when
                // the fill finishes, every tcount is back to its counted value.
                vertices[i].tcount = 0;
            }
            
            var refsArray = meshInput.refs;
            
            refsArray.Resize(tstart, false, false);
            
            var refs = refsArray.Data;
            
            // For every triangle add its index to all the referenced vertices

            for (var i = 0; i < trianglesCount; i++)
            {
                var triangleOneIndex = triangles[i].v0;
                var triangleTwoIndex = triangles[i].v1;
                var triangleThreeIndex = triangles[i].v2;
                
                var triangleOneTStart = vertices[triangleOneIndex].tstart;
                var triangleOneTCount = vertices[triangleOneIndex].tcount++;
                
                var triangleTwoTStart = vertices[triangleTwoIndex].tstart;
                var triangleTwoTCount = vertices[triangleTwoIndex].tcount++;
                
                var triangleThreeTStart = vertices[triangleThreeIndex].tstart;
                var triangleThreeTCount = vertices[triangleThreeIndex].tcount++;

                // The second argument records which corner (0, 1 or 2) of triangle i uses this
                // vertex, so a ref can later redirect exactly that corner.
                refs[triangleOneTStart + triangleOneTCount].Set(i, 0);
                refs[triangleTwoTStart + triangleTwoTCount].Set(i, 1);
                refs[triangleThreeTStart + triangleThreeTCount].Set(i, 2);
            }
        }
        
        /// <summary>
        /// Merges border vertices that lie within the link distance of each other. Border vertices
        /// are hashed by x, sorted, and swept in Loop2, which only compares pairs whose hash gap is
        /// within hashMaxDistance. The arrays it was given are modified in place and returned.
        /// </summary>
        private static (Vertex[] vertices, Triangle[] triangles) SmartLink(int vertexCount, Vertex[] vertices, Ref[] refs, Triangle[] triangles, MeshInitOutput meshInitOutput)
        {
            // Start the Smart Link functionality
            
            var borderVertex = new BorderVertex[meshInitOutput.borderVertexCount];

            var borderEdgeLoopCount = BorderEdgeLoop(vertexCount, vertices, meshInitOutput,
                meshInitOutput.borderMaxX - meshInitOutput.borderMinX, borderVertex);

            // Only the first borderEdgeLoopCount entries are filled and sorted; the early break in
            // Loop2 assumes the comparer orders them by ascending hash.
            Array.Sort(borderVertex, 0, borderEdgeLoopCount, BorderVertexComparer.instance);

            // Converts the link distance into hash units and keeps it at least 1. Example: a link
            // distance of 0.1 and an x extent of 10 give 0.01 × int.MaxValue, about 21474836.
            int hashMaxDistance = System.Math.Max((int)((System.Math.Sqrt(meshInitOutput.vertexLinkDistanceSqr) / (meshInitOutput.borderMaxX - meshInitOutput.borderMinX)) * int.MaxValue), 1);

            Loop2(vertices, refs, triangles, meshInitOutput, borderEdgeLoopCount, hashMaxDistance, borderVertex);
            // End the Smart Link functionality
            
            return (vertices, triangles);
        }

        /// <summary>
        /// Sweeps the sorted border vertices. For each still-active entry i, later entries are
        /// checked until the hash gap exceeds hashMaxDistance, and any entry within the squared
        /// link distance is merged into i. A merged entry is marked with index -1, so it is never
        /// used as a source or target again. Both vertices lose their border flag, and every
        /// triangle corner that used the merged vertex is redirected to i through its refs.
        /// </summary>
        private static void Loop2(Vertex[] vertices, Ref[] refs, Triangle[] triangles, MeshInitOutput meshInitOutput, int borderIndexCount, int hashMaxDistance, BorderVertex[] borderVertex)
        {
            for (var i = 0; i < borderIndexCount; i++)
            {
                var index = borderVertex[i].index;
                if (index == -1) continue;

                var vert = vertices[index];
                var p = vert.p;

                for (var j = (i + 1); j < borderIndexCount; j++)
                {
                    var indexNext = borderVertex[j].index;

                    if (indexNext == -1) continue;

                    if ((borderVertex[j].hash - borderVertex[i].hash) > hashMaxDistance) break;

                    var vertNext = vertices[indexNext];
                    var pOther = vertNext.p;

                    var distP1 = (p.x - pOther.x) * (p.x - pOther.x);
                    var distP2 = (p.y - pOther.y) * (p.y - pOther.y);
                    var distP3 = (p.z - pOther.z) * (p.z - pOther.z);

                    if ((distP1 + distP2 + distP3) > meshInitOutput.vertexLinkDistanceSqr) continue;

                    borderVertex[j].index = -1;

                    vert.borderEdge = false;
                    vertNext.borderEdge = false;

                    // No UV channels are passed, so AreUVsTheSame returns false here and the seam
                    // branch is the one taken.
                    if (AreUVsTheSame(0, index, indexNext))
                    {
                        vert.uvFoldoverEdge = true;
                        vertNext.uvFoldoverEdge = true;
                    }
                    else
                    {
                        vert.uvSeamEdge = true;
                        vertNext.uvSeamEdge = true;
                    }

                    // The merged vertex's ref slice lists each triangle corner that uses it; the
                    // triangle is a struct copy, so it is written back after its corner changes.
                    var refCount = vertNext.tcount;
                    var refStart = vertNext.tstart;

                    for (var k = 0; k < refCount; k++)
                    {
                        var reference = refs[refStart + k];
                        var triangle = triangles[reference.tid];
                        triangle[reference.tvertex] = index;

                        triangles[reference.tid] = triangle;
                    }

                    // Both vertex copies are written back; vert is the copy taken before the inner
                    // loop, so flags set on it accumulate across several merges.
                    vertices[index] = vert;
                    vertices[indexNext] = vertNext;
                }
            }
        }

        /// <summary>
        /// Collects every vertex flagged borderEdge, with a hash that maps x from [borderMinX,
        /// borderMaxX] onto [-int.MaxValue, int.MaxValue], and returns how many entries were
        /// written. Example: minX 0 and width 10 give x = 5 a hash of 0 and x = 10 a hash of
        /// int.MaxValue.
        /// </summary>
        private static int BorderEdgeLoop(int vertexCount, Vertex[] vertices, MeshInitOutput meshInitOutput, double borderAreaWidth, BorderVertex[] borderVertices)
        {
            int editIndex = 0;
            
            for (var i = 0; i < vertexCount; i++)
            {
                if (!vertices[i].borderEdge) continue;

                var hash = (int)((((vertices[i].p.x - meshInitOutput.borderMinX) / (borderAreaWidth)) * 2.0d - 1.0d) * int.MaxValue);

                borderVertices[editIndex] = new BorderVertex(i, hash);
                
                editIndex++;
            }
            return editIndex;
        }

        /// <summary>
        /// Compares the UVs of two vertices in one channel, trying the 2D, then 3D, then 4D channel
        /// sets and answering from the first set that has that channel. When no set is given or
        /// none holds the channel, the result is false.
        /// </summary>
        private static bool AreUVsTheSame(int channel, int indexA, int indexB, UVChannels<System.Numerics.Vector2> vertUV2D = null, UVChannels<System.Numerics.Vector3> vertUV3D = null, UVChannels<System.Numerics.Vector4> vertUV4D = null)
        {
            if (vertUV2D != null)
            {
                var uvChannel = vertUV2D[channel];

                if (uvChannel != null)
                {
                    var uv1 = uvChannel[indexA];
                    var uv2 = uvChannel[indexB];

                    return (uv1 == uv2);
                }
            }

            if (vertUV3D != null)
            {
                var uvChannel = vertUV3D[channel];

                if (uvChannel != null)
                {
                    var uv1 = uvChannel[indexA];
                    var uv2 = uvChannel[indexB];

                    return (uv1 == uv2);
                }
            }

            if (vertUV4D != null)
            {
                var uvChannel = vertUV4D[channel];

                if (uvChannel != null)
                {
                    var uv1 = uvChannel[indexA];
                    var uv2 = uvChannel[indexB];

                    return (uv1 == uv2);
                }
            }

            return false;
        }
        
        /// <summary>
        /// Computes error quadrics and per-edge errors. The quadrics are cleared first because
        /// Loop1 accumulates into them with +=, and Loop2 reads the vertices only after Loop1 has
        /// finished.
        /// </summary>
        private static void UpdateBorderEdges(bool preserveSurfaceCurvature, int vertexCount, Vertex[] vertices, int triangleCount, Triangle[] triangles)
        {
            for (var i = 0; i < vertexCount; i++)
            {
                vertices[i].q = new SymmetricMatrix();
            }
            
            // Start Update Error Quadric

            Loop1(vertices, triangleCount, triangles);

            // End Update Error Quadric
            
            // Start Initialize Error Quadric
            
            Loop2(preserveSurfaceCurvature, vertices, triangleCount, triangles);
        }

        /// <summary>
        /// For each triangle, takes the unit normal of the cross product of its two edges from v0
        /// and stores it on the triangle. It then builds a plane quadric from the normal and the
        /// offset -dot(normal, v0), so the plane passes through v0. The quadric is added to all
        /// three corner vertices, so each vertex ends up summing the planes of every triangle
        /// touching it.
        /// </summary>
        private static void Loop1(Vertex[] vertices, int triangleCount, Triangle[] triangles)
        {
            for (int j = 0; j < triangleCount; j++)
            {
                var i0 = triangles[j].v0;
                var i1 = triangles[j].v1;
                var i2 = triangles[j].v2;

                var v0 = vertices[i0].p;
                var v1 = vertices[i1].p;
                var v2 = vertices[i2].p;

                var n = v1 - v0;
                var m = v2 - v0;

                Vector3d.Cross(ref n, ref m, out var normal);

                normal.Normalize();

                triangles[j].n = normal;

                var d = new SymmetricMatrix(normal.x, normal.y, normal.z, -Vector3d.Dot(ref normal, ref v0));

                vertices[i0].q += d;
                vertices[i1].q += d;
                vertices[i2].q += d;
            }
        }

        /// <summary>
        /// Stores on each triangle the error MSHPUtils.CalculateErrorOptimal reports for each of
        /// its three edges, and keeps the smallest in err3 so a triangle's cheapest edge can be
        /// read from one field. Triangle is a struct, so the local copy is written back.
        /// </summary>
        private static void Loop2(bool preserveSurfaceCurvature, Vertex[] vertices, int triangleCount, Triangle[] triangles)
        {
            for (int i = 0; i < triangleCount; i++)
            {
                var triangle = triangles[i];

                var v0 = vertices[triangle.v0];
                var v1 = vertices[triangle.v1];
                var v2 = vertices[triangle.v2];

                triangle.err0 = MSHPUtils.CalculateErrorOptimal(v0, v1, preserveSurfaceCurvature).error;
                triangle.err1 = MSHPUtils.CalculateErrorOptimal(v1, v2, preserveSurfaceCurvature).error;
                triangle.err2 = MSHPUtils.CalculateErrorOptimal(v2, v0, preserveSurfaceCurvature).error;
                triangle.err3 = Min(triangle.err0, triangle.err1, triangle.err2);

                triangles[i] = triangle;
            }
        }

        /// <summary>
        /// Clears the border, seam and foldover flags on every vertex, then detects border
        /// vertices. The flags must be cleared first because detection only ever sets borderEdge to
        /// true. This relies on tstart, tcount and refs already describing the current triangles.
        /// </summary>
        private static MeshInitOutput InitializeMesh(
            double vertexLinkDistanceArg, 
            bool enableSmartLink,
            ResizableArray<Ref> refsArg, 
            int vertexCount,
            Vertex[] vertices,
            Triangle[] triangles
            )
        {
            // Initialize Initial Borders 
            
            for (int i = 0; i < vertexCount; i++)
            {
                vertices[i].borderEdge = false;
                vertices[i].uvSeamEdge = false;
                vertices[i].uvFoldoverEdge = false;
            }
            
            // Initialize Initial Borders Start
            
            var meshInitOutput = LoopAllVertex(vertexLinkDistanceArg, enableSmartLink, refsArg, vertexCount, vertices, triangles);
            
            return meshInitOutput;
        }

        /// <summary>
        /// For every vertex, gathers the vertices of the triangles around it and passes them to
        /// UpdateBorderFields. Min and max start at opposite extremes so the first border vertex
        /// seen sets both; if no vertex is flagged, they stay at Double.MaxValue and
        /// Double.MinValue.
        /// </summary>
        private static MeshInitOutput LoopAllVertex(
            double vertexLinkDistanceArg, 
            bool enableSmartLink,
            ResizableArray<Ref> refsArg,
            int vertexCount,
            Vertex[] vertices,
            Triangle[] triangles
            )
        {
            var refs = refsArg.Data;
            
            var meshInitOutput = new MeshInitOutput()
            {
                borderVertexCount = 0,
                borderMaxX = Double.MinValue,
                borderMinX = Double.MaxValue,
                vertexLinkDistanceSqr = vertexLinkDistanceArg * vertexLinkDistanceArg
            };
            
            for (int i = 0; i < vertexCount; i++)
            {
                var tStart = vertices[i].tstart;
                var tCount = vertices[i].tcount;
                    
                var vertexFields = Vsize(triangles, tCount, refs, tStart);

                UpdateBorderFields(enableSmartLink, vertices, ref meshInitOutput, vertexFields);
            }

            return meshInitOutput;
        }

        /// <summary>
        /// Lists the distinct vertices used by the triangles in one vertex's ref slice and counts
        /// how many of those triangles contain each one. For the fan (c,a,b) and (c,b,d) around c,
        /// the result is c:2, a:1, b:2, d:1. A count of 1 means the edge to that vertex lies in a
        /// single triangle, so the vertex sits on an open border.
        /// </summary>
        private static (int vertexCount, List<int> counts, List<int> vertices) Vsize(Triangle[] triangles, int tcount,
            Ref[] refs, int tstart)
        {
            var counts = new List<int>(8);
            var vertices = new List<int>(8);

            var vcount = 0;

            for (int j = 0; j < tcount; j++)
            {
                var triangleReferenced = refs[tstart + j].tid;

                for (int k = 0; k < 3; k++)
                {
                    var ofs = 0;

                    var id = triangles[triangleReferenced][k];

                    // Linear search over the vertices found so far; ofs ends equal to vcount when
                    // id is new.
                    for (; ofs < vcount; ofs++)
                    {
                        if (vertices[ofs] == id) break;
                    }

                    if (ofs == vcount)
                    {
                        counts.Add(1);
                        vertices.Add(id);
                        vcount++;
                    }
                    else
                    {
                        counts[ofs]++;
                    }
                }
            }
            
            return (vcount, counts, vertices);
        }
        
        /// <summary>
        /// Flags every vertex with a count of 1 as a border vertex. borderVertexCount grows on each
        /// flagging, so a vertex flagged from several neighbourhoods is counted more than once, and
        /// the count is at least the number of distinct flagged vertices. With smart link enabled,
        /// it also widens the x extent used for hashing.
        /// </summary>
        private static void UpdateBorderFields(bool enableSmartLink, Vertex[] vertices, ref MeshInitOutput meshInitOutput, (int vertexCount, List<int> counts, List<int> vertices) vertexFields)
        {
            for (int k = 0; k < vertexFields.vertexCount; k++)
            {
                if (vertexFields.counts[k] == 1)
                {
                    var index = vertexFields.vertices[k];
                    
                    vertices[index].borderEdge = true;
                    
                    meshInitOutput.borderVertexCount++;

                    if (enableSmartLink)
                    {
                        if (vertices[index].p.x < meshInitOutput.borderMinX)
                            meshInitOutput.borderMinX = vertices[index].p.x;

                        if (vertices[index].p.x > meshInitOutput.borderMaxX)
                            meshInitOutput.borderMaxX = vertices[index].p.x;
                    }
                }
            }
        }
    }
}
