// Stand-in for the game engine (UnityEngine): physics. There is no physics world here: a query of
// the whole scene hits nothing, bodies hold the values set on them, and a collider answers for its own shape.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
    }

    public class Collision
    {
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
        public Collider collider { get; set; }
        public Rigidbody rigidbody => collider?.attachedRigidbody;
        public Transform transform => collider?.transform;
        public GameObject gameObject => collider?.gameObject;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public Rigidbody attachedRigidbody => GetComponent<Rigidbody>();
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // Casts the ray against this collider alone, ignoring all others.
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!enabled || gameObject == null || !gameObject.activeInHierarchy) return false;
            return RaycastShape(ray, maxDistance, ref hitInfo);
        }

        // A shape with no geometry here (a mesh, say) is hit by nothing.
        internal virtual bool RaycastShape(Ray ray, float maxDistance, ref RaycastHit hitInfo) => false;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get { return new Bounds(center, size).ToWorld(transform); }
        }

        // The box in the collider's own space (slab test), the hit given back in world space.
        internal override bool RaycastShape(Ray ray, float maxDistance, ref RaycastHit hitInfo)
        {
            Quaternion toLocal = Quaternion.Inverse(transform.rotation);
            Vector3 scale = transform.lossyScale;
            Vector3 o = toLocal * (ray.origin - transform.TransformPoint(center));
            Vector3 d = toLocal * ray.direction;
            Vector3 half = Vector3.Scale(size, scale) * 0.5f;
            half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z));
            float tMin = 0f, tMax = maxDistance;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1E-8f)
                {
                    if (o[i] < -half[i] || o[i] > half[i]) return false;
                    continue;
                }
                float t1 = (-half[i] - o[i]) / d[i], t2 = (half[i] - o[i]) / d[i];
                float near = Mathf.Min(t1, t2), far = Mathf.Max(t1, t2);
                if (near > tMin) { tMin = near; axis = i; sign = d[i] > 0f ? -1f : 1f; }
                if (far < tMax) tMax = far;
                if (tMin > tMax) return false;
            }
            // A ray that starts inside the box does not hit it, as in the engine.
            if (axis < 0) return false;
            var normal = Vector3.zero;
            normal[axis] = sign;
            hitInfo.distance = tMin;
            hitInfo.point = ray.GetPoint(tMin);
            hitInfo.normal = transform.rotation * normal;
            hitInfo.collider = this;
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float drag { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public float sleepVelocity { get; set; } = 0.14f;
        public float sleepAngularVelocity { get; set; } = 0.14f;

        // With no simulation step, a force changes the velocity by one fixed step of it (for a body of mass 1).
        public void AddForce(Vector3 force)
        {
            if (!isKinematic) velocity += force * Time.fixedDeltaTime;
        }

        public bool IsSleeping() => isKinematic || velocity.magnitude < sleepVelocity && angularVelocity.magnitude < sleepAngularVelocity;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        // The shape's outline in the collider's own space, before the offset.
        internal virtual Vector2[] Outline => new Vector2[0];

        // The world-space box around the shape's outline.
        public Bounds bounds
        {
            get
            {
                Vector2[] outline = Outline;
                if (outline.Length == 0) return new Bounds(transform.TransformPoint(offset), Vector3.zero);
                var outlineBounds = new Bounds(transform.TransformPoint(offset + outline[0]), Vector3.zero);
                foreach (var point in outline) outlineBounds.Encapsulate(transform.TransformPoint(offset + point));
                return outlineBounds;
            }
        }

    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2[] Outline
        {
            get
            {
                Vector2 h = size * 0.5f;
                return new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) };
            }
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        Vector2[][] m_Paths = { new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) } };

        // The first path; reading it gives a copy.
        public Vector2[] points
        {
            get => (Vector2[])m_Paths[0].Clone();
            set => m_Paths[0] = (Vector2[])value.Clone();
        }

        public int pathCount
        {
            get => m_Paths.Length;
            set
            {
                int old = m_Paths.Length;
                System.Array.Resize(ref m_Paths, value);
                for (int i = old; i < value; i++) m_Paths[i] = new Vector2[0];
            }
        }

        public void SetPath(int index, Vector2[] points) => m_Paths[index] = (Vector2[])points.Clone();

        internal override Vector2[] Outline => System.Linq.Enumerable.ToArray(System.Linq.Enumerable.SelectMany(m_Paths, p => p));
    }

    public static class Physics2D
    {

        public static Collider2D OverlapPoint(Vector2 point) => null;

        public static Collider2D OverlapPoint(Vector2 point, int layerMask) => null;
    }
}
