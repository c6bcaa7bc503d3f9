// Stand-in for the Unity engine (UnityEngine): colliders, Rigidbody, Physics, Ray, RaycastHit. They keep their values; no physics is simulated and no OnTrigger* message is sent; ray casts test collider boxes.
namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    /// <summary>No physics world: gravity is kept; ray casts test the ray against the world boxes of the enabled
    /// colliders on active objects, nearest first.</summary>
    public class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity)
        {
            var hits = new System.Collections.Generic.List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled) continue;
                Bounds b = c.bounds;
                float near = 0f, far = maxDistance;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    float o = Axis(ray.origin, i), d = Axis(ray.direction, i), lo = Axis(b.min, i), hi = Axis(b.max, i);
                    if (d == 0f) { if (o < lo || o > hi) near = float.PositiveInfinity; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = System.Math.Max(near, System.Math.Min(t1, t2));
                    far = System.Math.Min(far, System.Math.Max(t1, t2));
                }
                if (near <= far) hits.Add(new RaycastHit { collider = c, distance = near });
            }
            // Nearest first; boxes hit at the same distance: the one whose centre is nearest the ray first.
            System.Func<RaycastHit, float> off = h => Vector3.Cross(h.collider.bounds.center - ray.origin, ray.direction).sqrMagnitude;
            hits.Sort((x, y) => x.distance != y.distance ? x.distance.CompareTo(y.distance) : off(x).CompareTo(off(y)));
            return hits.ToArray();
        }

        static float Axis(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>World box: the collider's local box scaled by the transform (rotation ignored).</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale, c = LocalCenter, z = LocalSize;
                return new Bounds(transform.position + new Vector3(c.x * s.x, c.y * s.y, c.z * s.z),
                                  new Vector3(System.Math.Abs(z.x * s.x), System.Math.Abs(z.y * s.y), System.Math.Abs(z.z * s.z)));
            }
        }

        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalSize => Vector3.zero;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    public class BoxCollider2D : Collider2D { }

    /// <summary>Keeps velocity, angular velocity and mass; position is the transform's; forces do nothing.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public void AddForce(Vector3 force) { }
        public void AddTorque(Vector3 torque) { }
    }
}
