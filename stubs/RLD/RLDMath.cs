// Stand-in for Runtime Level Design's helpers (RLD.AABB, ObjectBounds, GameObjectType(Helper),
// Vector3Ex, PlaneEx, CameraEx, PyramidMesh, MaterialPool): plain geometry done for real — world
// bounds of object hierarchies from their renderers, point-on-plane projection, frustum distances,
// a pyramid mesh.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RLD
{
    [Flags]
    public enum GameObjectType
    {
        None = 0,
        Mesh = 1,
        Terrain = 2,
        Sprite = 4,
        Camera = 8,
        Light = 16,
        ParticleSystem = 32,
        Empty = 64
    }

    public static class GameObjectTypeHelper
    {
        public const GameObjectType AllCombined = GameObjectType.Mesh | GameObjectType.Terrain | GameObjectType.Sprite |
            GameObjectType.Camera | GameObjectType.Light | GameObjectType.ParticleSystem | GameObjectType.Empty;
    }

    public struct AABB
    {
        public Vector3 Center { get; set; }
        public Vector3 Size { get; set; }
        public bool IsValid { get; }

        public AABB(Vector3 center, Vector3 size)
        {
            Center = center;
            Size = size;
            IsValid = true;
        }

        public Vector3 Min => Center - Size * 0.5f;
        public Vector3 Max => Center + Size * 0.5f;

        public static AABB GetInvalid() => default;

        public AABB Encapsulate(AABB other)
        {
            if (!other.IsValid)
                return this;
            if (!IsValid)
                return other;
            Vector3 min = Vector3.Min(Min, other.Min);
            Vector3 max = Vector3.Max(Max, other.Max);
            return new AABB((min + max) * 0.5f, max - min);
        }
    }

    public static class ObjectBounds
    {
        public class QueryConfig
        {
            /// <summary>Size given to objects that have a position but no volume.</summary>
            public Vector3 NoVolumeSize = Vector3.zero;
            public GameObjectType ObjectTypes = GameObjectTypeHelper.AllCombined;
        }

        /// <summary>World box around the renderers of the objects and their children; an object
        /// without renderers counts as a NoVolumeSize box at its position (if Empty is asked for).</summary>
        public static AABB CalcObjectCollectionWorldAABB(IEnumerable<GameObject> gameObjects, QueryConfig config)
        {
            config ??= new QueryConfig();
            AABB result = AABB.GetInvalid();
            if (gameObjects == null)
                return result;
            foreach (GameObject gameObject in gameObjects)
            {
                if (gameObject == null)
                    continue;
                Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
                bool any = false;
                if ((config.ObjectTypes & (GameObjectType.Mesh | GameObjectType.Sprite)) != 0)
                {
                    foreach (Renderer renderer in renderers)
                    {
                        Bounds bounds = renderer.bounds;
                        Vector3 size = bounds.size;
                        if (size == Vector3.zero)
                            size = config.NoVolumeSize;
                        result = result.Encapsulate(new AABB(bounds.center, size));
                        any = true;
                    }
                }
                if (!any && (config.ObjectTypes & GameObjectType.Empty) != 0)
                    result = result.Encapsulate(new AABB(gameObject.transform.position, config.NoVolumeSize));
            }
            return result;
        }
    }

    public static class Vector3Ex
    {
        public static Vector3 FromValue(float value) => new Vector3(value, value, value);

        /// <summary>Dot product in double precision, rounded back to float.</summary>
        public static float Dot(Vector3 a, Vector3 b) => (float)((double)a.x * b.x + (double)a.y * b.y + (double)a.z * b.z);
    }

    public static class PlaneEx
    {
        /// <summary>The foot of the perpendicular from the point onto the plane.</summary>
        public static Vector3 ProjectPoint(this Plane plane, Vector3 point)
        {
            float signedDistance = Vector3.Dot(plane.normal, point) + plane.distance;
            return point - plane.normal * signedDistance;
        }
    }

    public static class CameraEx
    {
        /// <summary>Scale applied to every gizmo's size on screen.</summary>
        public static float GizmoGlobalScale { get; set; } = 1f;

        /// <summary>Distance from a perspective camera at which its view is the given height tall
        /// (for an orthographic camera: the height over its ortho size, times the near plane).</summary>
        public static float GetFrustumDistanceFromHeight(this Camera camera, float frustumHeight)
        {
            if (camera.orthographic)
                return camera.nearClipPlane;
            return frustumHeight * 0.5f / Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        }
    }

    public static class PyramidMesh
    {
        /// <summary>A square-based pyramid standing on baseCenter, apex up, one colour.</summary>
        public static Mesh CreatePyramid(Vector3 baseCenter, float baseWidth, float baseDepth, float height, Color color)
        {
            float hw = baseWidth * 0.5f;
            float hd = baseDepth * 0.5f;
            Vector3 a = baseCenter + new Vector3(-hw, 0f, -hd);
            Vector3 b = baseCenter + new Vector3(hw, 0f, -hd);
            Vector3 c = baseCenter + new Vector3(hw, 0f, hd);
            Vector3 d = baseCenter + new Vector3(-hw, 0f, hd);
            Vector3 apex = baseCenter + new Vector3(0f, height, 0f);

            var vertices = new[]
            {
                a, d, c, a, c, b,
                a, b, apex,
                b, c, apex,
                c, d, apex,
                d, a, apex
            };
            var triangles = new int[vertices.Length];
            var colors = new Color[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                triangles[i] = i;
                colors[i] = color;
            }

            var mesh = new Mesh();
            mesh.vertices = vertices;
            mesh.colors = colors;
            mesh.triangles = triangles;
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }
    }

    public class MaterialPool : Singleton<MaterialPool>
    {
        Material _xzGridPlane;

        /// <summary>Material of the scene grid's plane.</summary>
        public Material XZGrid_Plane => _xzGridPlane ??= new Material(Shader.Find("RLD/XZGrid_Plane"));
    }
}
