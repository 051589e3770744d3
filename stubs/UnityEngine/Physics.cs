// Stand-in for Unity's physics (Physics, RaycastHit, ForceMode): colliders meet by their world bounds; trigger messages and the queries answer from them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider == null ? null : collider.transform;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        static readonly List<(Collider, Collider)> contacts = new List<(Collider, Collider)>();
        static readonly List<RaycastHit> found = new List<RaycastHit>();
        static readonly Dictionary<(Type, string), MethodInfo> handlers = new Dictionary<(Type, string), MethodInfo>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // queryTriggerInteraction is ignored here and by the other queries, so trigger
            // colliders are always hit; Unity skips triggers when it is Ignore, or when it is
            // UseGlobal and queriesHitTriggers is off.
            Cast(origin, 0f, direction, maxDistance, layerMask);
            hitInfo = found.Count > 0 ? found[0] : default(RaycastHit);
            return found.Count > 0;
        }

        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Cast(origin, radius, direction, maxDistance, layerMask);
            int count = Math.Min(found.Count, results.Length);
            found.CopyTo(0, results, 0, count);
            return count;
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<KeyValuePair<float, Collider>> inside = new List<KeyValuePair<float, Collider>>();
            foreach (Collider c in StandInEngine.ActiveColliders())
            {
                if (InMask(c, layerMask))
                {
                    Bounds b = c.bounds;
                    float distance = Vector3.Distance(position, Vector3.Max(b.min, Vector3.Min(position, b.max)));
                    if (distance <= radius)
                    {
                        inside.Add(new KeyValuePair<float, Collider>(distance, c));
                    }
                }
            }
            inside.Sort((a, b) => a.Key.CompareTo(b.Key));
            int count = Math.Min(inside.Count, results.Length);
            for (int i = 0; i < count; i++)
            {
                results[i] = inside[i].Value;
            }
            return count;
        }

        static bool InMask(Collider c, int layerMask)
        {
            return c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0;
        }

        // A ray (or a sphere swept along it: the bounds grown by its radius) against each collider's
        // bounds, nearest first; a collider that the cast starts in is not hit, as in Unity.
        static void Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            found.Clear();
            direction = direction.normalized;
            if (direction == Vector3.zero)
            {
                return;
            }
            foreach (Collider c in StandInEngine.ActiveColliders())
            {
                if (!InMask(c, layerMask))
                {
                    continue;
                }
                Bounds b = c.bounds;
                Vector3 min = b.min - Vector3.one * radius;
                Vector3 max = b.max + Vector3.one * radius;
                float near = float.NegativeInfinity;
                float far = float.PositiveInfinity;
                int axis = 0;
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(direction[i]) < 1e-6f)
                    {
                        if (origin[i] < min[i] || origin[i] > max[i])
                        {
                            far = float.NegativeInfinity;
                        }
                        continue;
                    }
                    float t1 = (min[i] - origin[i]) / direction[i];
                    float t2 = (max[i] - origin[i]) / direction[i];
                    if (Math.Min(t1, t2) > near)
                    {
                        near = Math.Min(t1, t2);
                        axis = i;
                    }
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= 0f || near > far || near > maxDistance)
                {
                    continue;
                }
                Vector3 normal = Vector3.zero;
                normal[axis] = -Math.Sign(direction[axis]);
                found.Add(new RaycastHit { point = origin + direction * near - normal * radius, normal = normal, distance = near, collider = c });
            }
            found.Sort((a, b) => a.distance.CompareTo(b.distance));
        }

        // Each frame: the enabled colliders that overlap, where one side has a Rigidbody, are told
        // OnTriggerEnter, then OnTriggerStay while they stay, and OnTriggerExit once apart. A
        // collider that is disabled, deactivated or destroyed leaves without a message, as in Unity.
        internal static void SendTriggers()
        {
            List<Collider> all = new List<Collider>(StandInEngine.ActiveColliders());
            Rigidbody[] bodies = new Rigidbody[all.Count];
            for (int i = 0; i < all.Count; i++)
            {
                bodies[i] = all[i].GetComponentInParent<Rigidbody>();
            }
            List<(Collider, Collider)> now = new List<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i];
                    Collider b = all[j];
                    // No collider's isTrigger is checked, so any overlapping pair that has a
                    // Rigidbody on one side gets trigger messages. Unity sends OnTrigger messages
                    // only when at least one of the two colliders is a trigger, and collision
                    // messages otherwise.
                    if (a.enabled && b.enabled && (bodies[i] != null || bodies[j] != null) && bodies[i] != bodies[j] && Overlap(a.bounds, b.bounds))
                    {
                        now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                    }
                }
            }
            foreach ((Collider a, Collider b) in now)
            {
                string message = contacts.Remove((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                Send(a, b, message);
                Send(b, a, message);
            }
            foreach ((Collider a, Collider b) in contacts)
            {
                if (all.Contains(a) && all.Contains(b) && a.enabled && b.enabled)
                {
                    Send(a, b, "OnTriggerExit");
                    Send(b, a, "OnTriggerExit");
                }
            }
            contacts.Clear();
            contacts.AddRange(now);
        }

        internal static void ClearContacts()
        {
            contacts.Clear();
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
        }

        // To the scripts of the collider's object, and of its body's object where that is another.
        static void Send(Collider to, Collider other, string message)
        {
            if (to.destroyed || other.destroyed)
            {
                return;
            }
            Rigidbody body = to.GetComponentInParent<Rigidbody>();
            SendTo(to.gameObject, other, message);
            if (body != null && body.gameObject != to.gameObject)
            {
                SendTo(body.gameObject, other, message);
            }
        }

        static void SendTo(GameObject target, Collider other, string message)
        {
            foreach (Component c in target.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    MethodInfo method;
                    if (!handlers.TryGetValue((mb.GetType(), message), out method))
                    {
                        method = MessageTable.Find(mb.GetType(), message, 1);
                        handlers[(mb.GetType(), message)] = method;
                    }
                    if (method != null)
                    {
                        StandInEngine.Call(mb, method, new object[] { other });
                    }
                }
            }
        }
    }
}
