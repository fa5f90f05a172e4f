// Stand-in for Unity's UnityEngine.Collider family and Rigidbody (UnityEngine.PhysicsModule): shapes whose
// world bounds the stand-in raycasts test; a Rigidbody keeps its settings (no simulation).
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }
        public PhysicMaterial material { get => sharedMaterial; set => sharedMaterial = value; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public float contactOffset { get; set; } = 0.01f;

        protected virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);

        public Bounds bounds => Renderer.TransformBounds(LocalBounds, transform.localToWorldMatrix);

        /// <summary>
        /// The ray is tested against the world-space bounding box, not the shape, so spheres,
        /// capsules and meshes are hit on their box, and FaceNormal gives that box's axis-aligned
        /// face normal; Unity hits the actual surface.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!enabled || !bounds.IntersectRay(ray, out float d) || d > maxDistance) return false;
            Vector3 point = ray.GetPoint(d);
            hitInfo = new RaycastHit { point = point, distance = d, normal = FaceNormal(point), collider = this };
            return true;
        }

        private Vector3 FaceNormal(Vector3 point)
        {
            Bounds b = bounds;
            Vector3 local = point - b.center;
            Vector3 e = b.extents;
            float bestGap = float.MaxValue;
            Vector3 normal = Vector3.up;
            for (int i = 0; i < 3; i++)
            {
                float gap = Math.Abs(e[i] - Math.Abs(local[i]));
                if (gap < bestGap)
                {
                    bestGap = gap;
                    normal = Vector3.zero;
                    normal[i] = local[i] >= 0f ? 1f : -1f;
                }
            }
            return normal;
        }

        /// <summary>
        /// This is a point on the bounding box too; Unity returns the closest point on the
        /// collider's actual shape.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        protected override Bounds LocalBounds => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        protected override Bounds LocalBounds => new Bounds(center, Vector3.one * radius * 2f);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        protected override Bounds LocalBounds
        {
            get
            {
                Vector3 size = Vector3.one * radius * 2f;
                size[direction] = Math.Max(height, radius * 2f);
                return new Bounds(center, size);
            }
        }
    }

    public class MeshCollider : Collider
    {
        private Mesh m_SharedMesh;

        public Mesh sharedMesh
        {
            get => m_SharedMesh ?? GetComponent<MeshFilter>()?.sharedMesh;
            set => m_SharedMesh = value;
        }

        public bool convex { get; set; }
        public MeshColliderCookingOptions cookingOptions { get; set; } = MeshColliderCookingOptions.None;
        protected override Bounds LocalBounds => sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
    }

    [Flags]
    public enum MeshColliderCookingOptions
    {
        None = 0,
        CookForFasterSimulation = 2,
        EnableMeshCleaning = 4,
        WeldColocatedVertices = 8,
        UseFastMidphase = 16
    }

    public class PhysicMaterial : Object
    {
        public float bounciness { get; set; }
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        /// <summary>
        /// The transform moves at once here; Unity applies MovePosition and MoveRotation during the
        /// next physics step.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion r) => transform.rotation = r;
        /// <summary>
        /// Forces are ignored, so velocity never changes; Unity applies them at the next simulation
        /// step.
        /// </summary>
        public void AddForce(Vector3 force) { }
        public void AddForce(Vector3 force, ForceMode mode) { }
        public void AddTorque(Vector3 torque) { }
        public void Sleep() { }
        public void WakeUp() { }
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }

    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
}
