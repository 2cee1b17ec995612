// Stand-in for the Unity engine: part of the plain stand-in that lets the game's scripts run
// without Unity; renders nothing. Ray casts against sphere colliders (3D) and edge colliders (2D).
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;

        public Transform transform => collider == null ? null : collider.transform;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        // Distance along the ray to where it enters the collider, or -1.
        internal virtual float Intersect(Ray ray) => -1f;
    }

    public sealed class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }

        internal override float Intersect(Ray ray)
        {
            float r = radius * Math.Abs(transform.localScale.x);
            Vector3 oc = ray.origin - (transform.position + center);
            float b = Vector3.Dot(oc, ray.direction);
            float c = oc.sqrMagnitude - r * r;
            float disc = b * b - c;
            if (disc < 0f)
            {
                return -1f;
            }
            // A ray that starts inside the sphere does not hit it, as in Unity.
            return -b - (float)Math.Sqrt(disc);
        }
    }

    public static class Physics
    {
        // The nearest enabled collider on an active object that is not scaled to zero; on a tie,
        // the one made first.
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity)
        {
            hit = new RaycastHit();
            foreach (Collider col in Engine.objects.Where(go => !go.destroyed && go.activeInHierarchy && !go.transform.ScaledToZero)
                .SelectMany(go => go.components).OfType<Collider>())
            {
                float d = col.enabled ? col.Intersect(ray) : -1f;
                if (d >= 0f && d <= maxDistance && (hit.collider == null || d < hit.distance || (d == hit.distance && col.id < hit.collider.id)))
                {
                    hit = new RaycastHit { collider = col, distance = d, point = ray.GetPoint(d) };
                }
            }
            return hit.collider != null;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;

        public Transform transform => collider == null ? null : collider.transform;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public class Collider2D : Behaviour
    {
        internal virtual bool Contains(Vector2 point) => false;
    }

    public sealed class EdgeCollider2D : Collider2D
    {
        Vector2[] edge = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        public float edgeRadius { get; set; }

        // Points are local to the transform; get and set copy the array, as in Unity.
        public Vector2[] points
        {
            get { return (Vector2[])edge.Clone(); }
            set { edge = (Vector2[])value.Clone(); }
        }

        internal override bool Contains(Vector2 p)
        {
            Vector2 offset = transform.position;
            for (int i = 0; i + 1 < edge.Length; i++)
            {
                Vector2 a = offset + edge[i];
                Vector2 ab = offset + edge[i + 1] - a;
                float len = ab.sqrMagnitude;
                float t = len > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / len) : 0f;
                if ((a + ab * t - p).sqrMagnitude <= edgeRadius * edgeRadius)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public static class Physics2D
    {
        // Tests the origin point only (the direction is not followed): the enabled edge collider on
        // an active object that passes within its edge radius of it, the one made first.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity)
        {
            Collider2D hit = Engine.objects.Where(go => !go.destroyed && go.activeInHierarchy).SelectMany(go => go.components)
                .OfType<Collider2D>().Where(c => c.enabled && c.Contains(origin)).OrderBy(c => c.id).FirstOrDefault();
            return new RaycastHit2D { collider = hit, point = origin };
        }
    }
}
