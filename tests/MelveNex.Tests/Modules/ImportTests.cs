using System;
using System.Linq;
using MelveNex.API.Content;
using MelveNex.Core.Data;
using MelveNex.Core.Data.ImportingParametersSchema;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using UnityEngine;
using Xunit;

namespace MelveNex.Tests.Modules
{
    /// <summary>
    /// Job E37: an OBJ or glTF file on disk becomes static meshes spawned in the selected space
    /// (Projects.LoadObjFromDisk / LoadGltfFromDisk, as the import wizard calls them). Importing is
    /// a Basic licence job: the test sets those mods itself and restores them after.
    /// </summary>
    public class ImportTests : IDisposable
    {
        private readonly WelveNixMods _savedMods;

        public ImportTests()
        {
            _ = TestData.Folder;
            // The space is loaded first: loading it applies the signed-in licence's mods.
            _ = ModulesProgram.Space;
            _savedMods = AppConfig.Mods[0];
            AppConfig.Mods[0] = WelveNixMods.BasicLicense;
        }

        public void Dispose() => AppConfig.Mods[0] = _savedMods;

        [Fact]
        public void AnObjCubeBecomesOneMeshOfTwelveTrianglesInTheSpace()
        {
            var space = ModulesProgram.Space;

            var meshes = ModulesProgram.Run(() => Projects.LoadObjFromDisk(new ImportObjParams
            {
                ObjPath = ModulesProgram.DataFile("cube.obj"),
                DataName = "cube",
                ObjectKey = "default",
                UpDirection = ImportObjParams.UpDirectionEnum.Y,
            }, space));

            MelveNexStaticMeshData cube = Assert.Single(meshes);
            Assert.Contains(cube, space.Contents.StaticMeshes);
            Mesh spawned = cube.GameObject.GetComponent<MeshFilter>().sharedMesh;
            Assert.Equal(8, spawned.vertexCount);
            Assert.Equal(36, spawned.triangles.Length);
            Assert.Same(space.ContainerTransform, cube.GameObject.transform.parent);
        }

        [Fact]
        public void AGltfTriangleWithAnEmbeddedBufferBecomesAMeshInTheSpace()
        {
            var space = ModulesProgram.Space;

            var meshes = ModulesProgram.Run(() => Projects.LoadGltfFromDisk(new ImportGltfParams
            {
                GltfPath = ModulesProgram.DataFile("triangle.gltf"),
                DataName = "triangle",
                ApplyTransformToMesh = true,
            }, space));

            MelveNexStaticMeshData triangle = Assert.Single(meshes);
            Assert.Contains(triangle, space.Contents.StaticMeshes);
            Mesh spawned = triangle.GameObject.GetComponent<MeshFilter>().sharedMesh;
            Assert.Equal(3, spawned.vertexCount);
            Assert.Equal(3, spawned.triangles.Length);
            Assert.StartsWith("gltf0", triangle.Name);
        }
    }
}
