// Stand-in for the Unity engine: box and sphere colliders, overlap queries and trigger contacts.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;
        public abstract Vector3 ClosestPoint(Vector3 position);
        internal Vector3 worldCenter => transform.TransformPoint(center);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 p = transform.InverseTransformPoint(position) - center;
            Vector3 h = size / 2f;
            p = new Vector3(Mathf.Clamp(p.x, -h.x, h.x), Mathf.Clamp(p.y, -h.y, h.y), Mathf.Clamp(p.z, -h.z, h.z));
            return transform.TransformPoint(p + center);
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 d = position - worldCenter;
            // The radius is used in world units and ignores the transform's scale, unlike Unity,
            // which scales a sphere collider's radius by the largest absolute axis of the lossy
            // scale.
            return d.magnitude <= radius ? position : worldCenter + d.normalized * radius;
        }
    }

    public static class Physics
    {
        static IEnumerable<Collider> Colliders(int mask) =>
            Host.objects.Where(g => g.released && g.inScene && g.activeInHierarchy && (mask & (1 << g.layer)) != 0)
                .SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1) =>
            Colliders(layerMask).Where(c => Vector3.Distance(c.ClosestPoint(position), position) <= radius).ToArray();

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = -1) =>
            Colliders(layerMask).Where(c => SegmentDistance(c, point0, point1) <= radius).ToArray();

        // Both shapes are convex: alternating closest points converge on the nearest pair.
        static float SegmentDistance(Collider c, Vector3 a, Vector3 b)
        {
            Vector3 p = (a + b) / 2f, q = p;
            for (int i = 0; i < 32; i++)
            {
                q = c.ClosestPoint(p);
                Vector3 ab = b - a;
                float t = Vector3.Dot(ab, ab) > 0f ? Mathf.Clamp(Vector3.Dot(q - a, ab) / Vector3.Dot(ab, ab), 0f, 1f) : 0f;
                p = a + ab * t;
            }
            return Vector3.Distance(c.ClosestPoint(p), p);
        }

        internal static bool Overlaps(Collider a, Collider b)
        {
            Vector3 p = a.worldCenter, q = p;
            for (int i = 0; i < 32; i++)
            {
                q = b.ClosestPoint(p);
                p = a.ClosestPoint(q);
            }
            return Vector3.Distance(p, q) < 1e-3f;
        }
    }
}
