// Stand-in for Unity's colliders and physics queries: a collider's ray test checks its box in world space, a point overlap finds the first 2D box holding it.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // The ray against the world-space box, slab by slab; a disabled collider is never hit.
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Vector3 min = bounds.min, max = bounds.max;
            float near = 0f, far = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (d == 0f) { if (o < min[i] || o > max[i]) return false; continue; }
                float a = (min[i] - o) / d, b = (max[i] - o) / d;
                near = Mathf.Max(near, Mathf.Min(a, b));
                far = Mathf.Min(far, Mathf.Max(a, b));
            }
            return enabled && near <= far;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public virtual bool OverlapPoint(Vector2 point) { return false; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        // The point inside the world-space box.
        public override bool OverlapPoint(Vector2 point)
        {
            Vector3 c = transform.TransformPoint(offset), s = Vector3.Scale(size, transform.lossyScale);
            return Mathf.Abs(point.x - c.x) <= Mathf.Abs(s.x) / 2f && Mathf.Abs(point.y - c.y) <= Mathf.Abs(s.y) / 2f;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
    }

    public class Collision2D
    {
    }

    public static class Physics2D
    {
        public static Collider2D OverlapPoint(Vector2 point)
        {
            foreach (var c in Object.FindObjectsOfType<Collider2D>()) if (c.enabled && c.OverlapPoint(point)) return c;
            return null;
        }
    }
}
