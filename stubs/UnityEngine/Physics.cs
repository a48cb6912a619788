// Stand-in for the Unity engine (not Unity itself): physics is not rebuilt. Rigidbody keeps its
// velocity and applies forces and moves plainly; Physics.Raycast and SphereCast test the ray
// against the enabled colliders in the scene (box and sphere by their shape, meshes by their
// triangles, terrains by their heights). Also the legacy Animation and ParticleEmitter, which
// keep the values they are given.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>
        /// Velocity changes at once, scaled by fixedDeltaTime for Force and Acceleration, unlike
        /// Unity, which gathers forces and applies them in the next physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }
        /// <summary>
        /// The transform moves at once, unlike Unity, which moves the body during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 p) { transform.position = p; }
        public void MoveRotation(Quaternion q) { transform.rotation = q; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public class Collision
    {
        public readonly Collider collider;
        public Collision(Collider other) { collider = other; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    /// <summary>
    /// Only BoxCollider overrides bounds; the sphere, mesh and terrain colliders here give an empty
    /// box at the transform position, unlike Unity, whose bounds enclose the whole shape.
    /// </summary>
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>The world box around the collider.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        /// <summary>The nearest hit of the world ray within maxDistance, if any.</summary>
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default(RaycastHit);
            if (!LocalHit(ray, out float distance, out Vector3 normal) || distance > maxDistance) return false;
            hit.collider = this;
            hit.distance = distance;
            hit.point = ray.GetPoint(distance);
            hit.normal = normal;
            return true;
        }

        internal abstract bool LocalHit(Ray ray, out float distance, out Vector3 normal);

        internal static bool Triangle(Ray ray, Vector3 a, Vector3 b, Vector3 c, out float distance, out Vector3 normal)
        {
            distance = 0;
            Vector3 e1 = b - a, e2 = c - a;
            normal = Vector3.Cross(e1, e2).normalized;
            Vector3 p = Vector3.Cross(ray.direction, e2);
            float det = Vector3.Dot(e1, p);
            if (Mathf.Abs(det) < 1e-8f) return false;
            Vector3 s = ray.origin - a;
            float u = Vector3.Dot(s, p) / det;
            if (u < 0 || u > 1) return false;
            Vector3 q = Vector3.Cross(s, e1);
            float v = Vector3.Dot(ray.direction, q) / det;
            if (v < 0 || u + v > 1) return false;
            distance = Vector3.Dot(e2, q) / det;
            if (Vector3.Dot(normal, ray.direction) > 0) normal = -normal;
            return distance >= 0;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size, new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2) - 0.5f))));
                return b;
            }
        }

        internal override bool LocalHit(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0;
            normal = Vector3.zero;
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            Bounds box = new Bounds(center, size);
            if (box.Contains(o)) return false; // as in Unity: a ray that starts inside a collider does not hit it
            if (!box.IntersectRay(new Ray(o, d), out float local)) return false;
            Vector3 p = o + d.normalized * local;
            Vector3 rel = p - center, n = Vector3.zero;
            float best = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float gap = Mathf.Abs(Mathf.Abs(rel[i]) - size[i] / 2);
                if (gap < best) { best = gap; n = Vector3.zero; n[i] = Mathf.Sign(rel[i]); }
            }
            Vector3 world = transform.TransformPoint(p);
            distance = Vector3.Distance(ray.origin, world);
            normal = transform.TransformDirection(n).normalized;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override bool LocalHit(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0;
            normal = Vector3.zero;
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            Vector3 c = transform.TransformPoint(center);
            Vector3 m = ray.origin - c;
            float b = Vector3.Dot(m, ray.direction), k = Vector3.Dot(m, m) - r * r;
            if (k <= 0) return false; // as in Unity: a ray that starts inside a collider does not hit it
            if (k > 0 && b > 0) return false;
            float disc = b * b - k;
            if (disc < 0) return false;
            distance = Mathf.Max(0, -b - Mathf.Sqrt(disc));
            normal = (ray.GetPoint(distance) - c).normalized;
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override bool LocalHit(Ray ray, out float distance, out Vector3 normal)
        {
            distance = float.MaxValue;
            normal = Vector3.zero;
            if (sharedMesh == null) return false;
            Vector3[] v = sharedMesh.vertices;
            int[] t = sharedMesh.triangles;
            bool any = false;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                // Triangles are hit from either side, with the normal turned toward the ray,
                // unlike Unity, where by default a mesh collider is not hit from behind its
                // triangles.
                if (Triangle(ray, transform.TransformPoint(v[t[i]]), transform.TransformPoint(v[t[i + 1]]), transform.TransformPoint(v[t[i + 2]]), out float d, out Vector3 n) && d < distance)
                {
                    distance = d;
                    normal = n;
                    any = true;
                }
            }
            return any;
        }
    }

    public class TerrainCollider : Collider
    {
        public TerrainData terrainData;

        /// <summary>Steps along the ray until it goes below the terrain's surface, then refines the crossing.</summary>
        internal override bool LocalHit(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0;
            normal = Vector3.up;
            if (terrainData == null) return false;
            Vector3 origin = transform.position, size = terrainData.size;
            float step = Mathf.Max(0.05f, Mathf.Min(size.x, size.z) / Mathf.Max(1, terrainData.heightmapResolution - 1) / 2);
            float previous = 0;
            for (float d = 0; d < 100000f; d += step)
            {
                Vector3 p = ray.GetPoint(d) - origin;
                if (p.x < 0 || p.z < 0 || p.x > size.x || p.z > size.z)
                {
                    if (d > 0 && Vector3.Dot(ray.direction, new Vector3(size.x / 2 - p.x, 0, size.z / 2 - p.z)) < 0) return false;
                    previous = d;
                    continue;
                }
                float h = terrainData.GetInterpolatedHeight(p.x / size.x, p.z / size.z);
                if (p.y <= h)
                {
                    float lo = previous, hi = d;
                    for (int i = 0; i < 20; i++)
                    {
                        float mid = (lo + hi) / 2;
                        Vector3 q = ray.GetPoint(mid) - origin;
                        if (q.y <= terrainData.GetInterpolatedHeight(q.x / size.x, q.z / size.z)) hi = mid; else lo = mid;
                    }
                    distance = hi;
                    Vector3 at = ray.GetPoint(hi) - origin;
                    normal = terrainData.GetInterpolatedNormal(at.x / size.x, at.z / size.z);
                    return true;
                }
                previous = d;
            }
            return false;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>The nearest hit among the scene's enabled colliders on the layers of layerMask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default(RaycastHit);
            bool any = false;
            foreach (Collider c in Host.SceneObjects(typeof(Collider)).Cast<Collider>())
            {
                if (!c.enabled || ((1 << c.gameObject.layer) & layerMask) == 0 || (c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore)) continue;
                if (c.Raycast(ray, out RaycastHit hit, maxDistance) && (!any || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    any = true;
                }
            }
            return any;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(new Ray(origin, direction), out RaycastHit hit, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray, out RaycastHit hit, maxDistance, layerMask);
        }

        /// <summary>Tested as the ray along the sphere's centre, as physics is not rebuilt.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray, out hitInfo, maxDistance, layerMask);
        }
    }

    public class AnimationClip : Object { }

    public class AnimationState
    {
        public string name;
        public float time, speed = 1f;
        public bool enabled;
    }

    /// <summary>Legacy animation: its states keep their time and speed; Play and CrossFade record the clip that plays.</summary>
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        /// <summary>The clip that Play or CrossFade started last.</summary>
        public string playing;

        public AnimationState this[string name] { get { return m_States.TryGetValue(name, out AnimationState s) ? s : null; } }

        /// <summary>
        /// The clip argument is ignored: only a state named newName is kept.
        /// </summary>
        public void AddClip(AnimationClip clip, string newName)
        {
            m_States[newName] = new AnimationState { name = newName };
        }

        public bool Play(string animation)
        {
            if (!m_States.TryGetValue(animation, out AnimationState s)) return false;
            foreach (AnimationState o in m_States.Values) o.enabled = false;
            s.enabled = true;
            playing = animation;
            return true;
        }
        /// <summary>
        /// fadeLength is ignored and the clip plays at once, unlike Unity, which fades it in over
        /// that time.
        /// </summary>
        public void CrossFade(string animation, float fadeLength = 0.3f) { Play(animation); }
        public void Stop() { foreach (AnimationState o in m_States.Values) o.enabled = false; playing = null; }
        /// <summary>
        /// Only Stop clears playing, so this stays true after a clip would have ended, unlike
        /// Unity, where it turns false once a clip that does not loop has finished.
        /// </summary>
        public bool isPlaying { get { return playing != null; } }
    }

    public class ParticleEmitter : Component
    {
        public bool emit = true;
        public bool enabled = true;
    }
}
