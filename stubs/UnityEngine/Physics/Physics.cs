// Stand-in for the Unity engine (UnityEngine): Physics (the fixed step: bodies, box contacts, push-out and the
// trigger/collision messages; ray and sphere queries), Collision, ContactPoint, RaycastHit.
// Not Unity's code; only what the game's scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal) { this.point = point; this.normal = normal; }
        public Vector3 point { get; }
        public Vector3 normal { get; }     // points from the other collider toward the receiver
    }

    public class Collision
    {
        internal Collision(Rigidbody body, GameObject otherObject, ContactPoint[] contacts)
        {
            gameObject = body ? body.gameObject : otherObject;   // as Unity: the other body's object, else the collider's
            this.contacts = contacts;
        }

        public GameObject gameObject { get; }
        public ContactPoint[] contacts { get; }
    }

    public struct RaycastHit
    {
        internal RaycastHit(Collider c, float distance)
        {
            collider = c;
            this.distance = distance;
        }

        public Collider collider { get; }
        public float distance { get; }
    }

    public static class Physics
    {
        const float Skin = 0.001f;                  // solid pairs touching within this gap stay in contact
        const int DefaultRaycastLayers = ~(1 << 2); // all but "Ignore Raycast"
        static readonly string[] s_triggerMsg = { "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit" };
        static readonly string[] s_collisionMsg = { "OnCollisionEnter", "OnCollisionStay", "OnCollisionExit" };
        static readonly ContactPoint[] s_noContacts = new ContactPoint[0];

        struct Contact
        {
            public Collider a, b;
            public Rigidbody ra, rb;
            public GameObject ga, gb;
            public bool trigger;
            public Vector3 point, normal;   // normal toward a
        }

        // The snapshot: every scene collider, split into statics (in a uniform grid) and the ones moving with a body.
        static readonly List<Rigidbody> s_bodies = new List<Rigidbody>();
        static readonly List<Collider> s_statics = new List<Collider>(), s_moving = new List<Collider>(), s_big = new List<Collider>();
        static readonly Dictionary<long, List<Collider>> s_grid = new Dictionary<long, List<Collider>>();
        static readonly List<Collider> s_active = new List<Collider>(), s_cand = new List<Collider>();
        static readonly List<KeyValuePair<float, Collider>> s_push = new List<KeyValuePair<float, Collider>>();
        static Dictionary<long, Contact> s_prev = new Dictionary<long, Contact>(), s_now = new Dictionary<long, Contact>();
        static float s_cell = 1f, s_lastTime = -1f;
        static int s_stamp, s_query, s_snapFrame = -1;
        internal static bool s_dirty = true;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // Every layer collides with every other (Unity's default matrix; the game changes none).
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return false; }

        // ---- queries (triggers included, as Unity's default) ----

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Cast(origin, direction, maxDistance, layerMask, null, out hit);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray.origin, ray.direction, maxDistance, layerMask, null, out hitInfo);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var all = new List<RaycastHit>();
            RaycastHit hit;
            Cast(ray.origin, ray.direction, maxDistance, layerMask, all, out hit);
            return all.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
        {
            var found = new List<Collider>();
            Vector3 r = new Vector3(radius, radius, radius);
            Candidates(position - r, position + r);
            foreach (Collider c in s_cand)
            {
                if (!c.Live || ((layerMask >> c.gameObject.layer) & 1) == 0) continue;
                c.UpdateBox();
                Vector3 q = Vector3.Max(c.m_min, Vector3.Min(c.m_max, position));
                if ((q - position).sqrMagnitude <= radius * radius) found.Add(c);
            }
            return found.ToArray();
        }

        static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int mask, List<RaycastHit> all, out RaycastHit best)
        {
            best = default(RaycastHit);
            float len = direction.magnitude;
            if (!(len > 1e-9f)) return false;
            Vector3 d = direction / len, end = origin + d * Math.Min(maxDistance, 1e7f);
            Candidates(Vector3.Min(origin, end), Vector3.Max(origin, end));
            bool any = false;
            foreach (Collider c in s_cand)
            {
                if (!c.Live || ((mask >> c.gameObject.layer) & 1) == 0) continue;
                c.UpdateBox();
                float t;
                if (!Slab(c, origin, d, out t) || t > maxDistance) continue;
                var hit = new RaycastHit(c, t);
                all?.Add(hit);
                if (!any || t < best.distance) best = hit;
                any = true;
            }
            all?.Sort((h1, h2) => h1.distance.CompareTo(h2.distance));
            return any;
        }

        // Ray against box (slab method). A ray starting inside a box does not hit it, as in Unity.
        static bool Slab(Collider c, Vector3 o, Vector3 d, out float t)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            t = 0f;
            for (int i = 0; i < 3; ++i)
            {
                float lo = c.m_min[i], hi = c.m_max[i], oi = o[i], di = d[i];
                if (Math.Abs(di) < 1e-12f)
                {
                    if (oi < lo || oi > hi) return false;
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin) tmin = t1;
                if (t2 < tmax) tmax = t2;
            }
            if (tmin > tmax || tmin < 0f) return false;
            t = tmin;
            return true;
        }

        // Query candidates: the snapshot's statics near the box (refreshed once a frame, and when colliders were added)
        // plus every collider moving with a body.
        static void Candidates(Vector3 min, Vector3 max)
        {
            if (s_dirty || s_snapFrame != Time.frameCount) Refresh();
            Near(min, max, Skin);
            s_cand.AddRange(s_moving);
        }

        // ---- the snapshot and its grid ----

        // unique per cell; y is scrambled (an odd multiplier is a bijection) so that long's hash (low ^ high) spreads
        static long Key(long x, long y) { return (x << 32) ^ (uint)((uint)y * 0x9E3779B1u); }

        // Brings the snapshot up to date: a full rebuild when colliders or bodies were added or destroyed, else the
        // statics' boxes are refreshed and the grid is redone only when one of them moved.
        static void Refresh()
        {
            if (Time.frameCount < s_snapFrame) s_dirty = true;   // the host reset the engine
            s_snapFrame = Time.frameCount;
            foreach (Rigidbody rb in s_bodies) if (rb.m_destroyed) s_dirty = true;
            if (s_dirty)
            {
                Rebuild();
                return;
            }
            bool moved = false;
            foreach (Collider c in s_statics)
            {
                if (c.m_destroyed) { s_dirty = true; continue; }
                Vector3 lo = c.m_min, hi = c.m_max;
                c.UpdateBox();
                moved |= (lo - c.m_min).sqrMagnitude + (hi - c.m_max).sqrMagnitude > 0f;
            }
            if (moved) Grid();
        }

        static void Rebuild()
        {
            s_dirty = false;
            s_stamp++;
            s_bodies.Clear();
            s_statics.Clear();
            s_moving.Clear();
            foreach (Rigidbody rb in Engine.SceneComponents<Rigidbody>())
            {
                s_bodies.Add(rb);
                rb.m_colliders.Clear();
                foreach (Collider c in rb.GetComponentsInChildren<Collider>(true))
                    if (c.attachedRigidbody == rb) { c.m_body = rb; c.m_stamp = s_stamp; rb.m_colliders.Add(c); }
            }
            foreach (Collider c in Engine.SceneComponents<Collider>())
            {
                if (c.m_stamp == s_stamp) { s_moving.Add(c); continue; }
                c.m_body = null;
                c.UpdateBox();
                s_statics.Add(c);
            }
            Grid();
        }

        static void Grid()
        {
            float sum = 0f;
            foreach (Collider c in s_statics) sum += c.m_max.x - c.m_min.x + c.m_max.y - c.m_min.y;
            // cell size: twice the statics' mean side
            s_cell = s_statics.Count > 0 && sum > 0f && !float.IsInfinity(sum) ? Math.Max(sum / s_statics.Count, 1e-3f) : 1f;
            if (s_grid.Count > 4 * s_statics.Count + 1024) s_grid.Clear();
            foreach (List<Collider> cell in s_grid.Values) cell.Clear();
            s_big.Clear();
            foreach (Collider c in s_statics)
            {
                double x0 = Math.Floor(c.m_min.x / s_cell), x1 = Math.Floor(c.m_max.x / s_cell);
                double y0 = Math.Floor(c.m_min.y / s_cell), y1 = Math.Floor(c.m_max.y / s_cell);
                if (!((x1 - x0 + 1) * (y1 - y0 + 1) <= 64)) { s_big.Add(c); continue; }
                for (long x = (long)x0; x <= x1; ++x)
                    for (long y = (long)y0; y <= y1; ++y)
                    {
                        List<Collider> list;
                        if (!s_grid.TryGetValue(Key(x, y), out list)) s_grid[Key(x, y)] = list = new List<Collider>();
                        list.Add(c);
                    }
            }
        }

        // Fills s_cand with the statics whose cells meet the box grown by margin (all of them when that is cheaper).
        static void Near(Vector3 min, Vector3 max, float margin)
        {
            s_cand.Clear();
            ++s_query;
            double x0 = Math.Floor((min.x - margin) / s_cell), x1 = Math.Floor((max.x + margin) / s_cell);
            double y0 = Math.Floor((min.y - margin) / s_cell), y1 = Math.Floor((max.y + margin) / s_cell);
            if (!((x1 - x0 + 1) * (y1 - y0 + 1) <= s_statics.Count + 16))
            {
                s_cand.AddRange(s_statics);
                return;
            }
            s_cand.AddRange(s_big);
            for (long x = (long)x0; x <= x1; ++x)
                for (long y = (long)y0; y <= y1; ++y)
                {
                    List<Collider> list;
                    if (!s_grid.TryGetValue(Key(x, y), out list)) continue;
                    foreach (Collider c in list)
                        if (c.m_query != s_query) { c.m_query = s_query; s_cand.Add(c); }
                }
        }

        // ---- the fixed step ----

        internal static void Simulate(float dt)
        {
            float now = Time.time;
            if (now <= s_lastTime)   // the host reset the engine: old contacts and colliders are gone
            {
                s_prev.Clear();
                s_dirty = true;
            }
            s_lastTime = now;
            Refresh();
            foreach (Rigidbody rb in s_bodies)
                if (rb.gameObject.activeInHierarchy) rb.Integrate(dt);
            s_active.Clear();
            foreach (Collider c in s_moving)
                if (c.Live) { c.UpdateBox(); s_active.Add(c); }
            foreach (Collider a in s_active)
                if (!a.isTrigger && !a.m_body.isKinematic) PushOut(a);

            s_now.Clear();
            foreach (Collider a in s_active)
            {
                Near(a.m_min, a.m_max, Skin);
                foreach (Collider b in s_cand)
                    if (b.Live) Touch(a, b);
                foreach (Collider b in s_active)
                    if (b.m_id > a.m_id && b.m_body != a.m_body) Touch(a, b);
            }

            Contact c2;
            foreach (var pair in s_prev)
                if (!s_now.TryGetValue(pair.Key, out c2) || c2.trigger != pair.Value.trigger) Send(pair.Value, 2);
            foreach (var pair in s_now)
                Send(pair.Value, s_prev.TryGetValue(pair.Key, out c2) && c2.trigger == pair.Value.trigger ? 1 : 0);
            var swap = s_prev;
            s_prev = s_now;
            s_now = swap;
        }

        static float Overlap(Collider a, Collider b, int i) { return Math.Min(a.m_max[i], b.m_max[i]) - Math.Max(a.m_min[i], b.m_min[i]); }

        // Pushes a non-kinematic body out of the solid colliders it overlaps, largest overlap first, along the axis
        // (x or y) of least penetration; the velocity into the surface is dropped. Two free bodies share it by mass.
        static void PushOut(Collider a)
        {
            Rigidbody ra = a.m_body;
            s_push.Clear();
            Near(a.m_min, a.m_max, 0f);
            foreach (Collider b in s_cand)
                if (b.Live) AddPush(a, b);
            foreach (Collider b in s_active)
                if (b.m_body != ra && (b.m_body.isKinematic || b.m_id > a.m_id)) AddPush(a, b);
            s_push.Sort((p, q) => q.Key.CompareTo(p.Key));
            foreach (var p in s_push)
            {
                Collider b = p.Value;
                float px = Overlap(a, b, 0), py = Overlap(a, b, 1);
                if (px <= 0f || py <= 0f || Overlap(a, b, 2) <= 0f) continue;
                int axis = px <= py ? 0 : 1;
                float depth = axis == 0 ? px : py;
                float sign = a.m_min[axis] + a.m_max[axis] >= b.m_min[axis] + b.m_max[axis] ? 1f : -1f;
                Rigidbody rb = b.m_body;
                float share = rb != null && !rb.isKinematic && ra.mass + rb.mass > 0f ? rb.mass / (ra.mass + rb.mass) : 1f;
                Move(ra, axis, sign * depth * share, sign);
                if (share < 1f) Move(rb, axis, -sign * depth * (1f - share), -sign);
            }
        }

        static void AddPush(Collider a, Collider b)
        {
            if (b.isTrigger) return;
            float px = Overlap(a, b, 0), py = Overlap(a, b, 1);
            if (px > 0f && py > 0f && Overlap(a, b, 2) > 0f) s_push.Add(new KeyValuePair<float, Collider>(px * py, b));
        }

        static void Move(Rigidbody rb, int axis, float amount, float sign)
        {
            Vector3 delta = Vector3.zero, v = rb.velocity;
            delta[axis] = amount;
            rb.transform.position += delta;
            foreach (Collider c in rb.m_colliders) { c.m_min += delta; c.m_max += delta; }
            if (v[axis] * sign < 0f) { v[axis] = 0f; rb.velocity = v; }
        }

        // Records the pair's contact this step: triggers need a real overlap, solid pairs (with a free body) may touch within Skin.
        static void Touch(Collider a, Collider b)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            if (!trigger && a.m_body.isKinematic && (b.m_body == null || b.m_body.isKinematic)) return;
            float need = trigger ? 0f : -Skin;
            float px = Overlap(a, b, 0), py = Overlap(a, b, 1);
            if (px <= need || py <= need || Overlap(a, b, 2) <= 0f) return;
            int axis = px <= py ? 0 : 1;
            Vector3 n = Vector3.zero;
            n[axis] = a.m_min[axis] + a.m_max[axis] >= b.m_min[axis] + b.m_max[axis] ? 1f : -1f;
            long key = a.m_id < b.m_id ? Key(a.m_id, b.m_id) : Key(b.m_id, a.m_id);
            s_now[key] = new Contact
            {
                a = a, b = b, ra = a.m_body, rb = b.m_body, ga = a.gameObject, gb = b.gameObject, trigger = trigger,
                point = (Vector3.Max(a.m_min, b.m_min) + Vector3.Min(a.m_max, b.m_max)) * 0.5f, normal = n,
            };
        }

        // phase: 0 Enter, 1 Stay, 2 Exit (no contacts), to both sides' objects that are still there and active.
        static void Send(Contact k, int phase)
        {
            if (k.trigger)
            {
                To(k.ga, k.ra, s_triggerMsg[phase], k.b);
                To(k.gb, k.rb, s_triggerMsg[phase], k.a);
                return;
            }
            To(k.ga, k.ra, s_collisionMsg[phase],
                new Collision(k.rb, k.gb, phase == 2 ? s_noContacts : new[] { new ContactPoint(k.point, k.normal) }));
            To(k.gb, k.rb, s_collisionMsg[phase],
                new Collision(k.ra, k.ga, phase == 2 ? s_noContacts : new[] { new ContactPoint(k.point, -k.normal) }));
        }

        // To the collider's object, and to its body's object when that is a parent.
        static void To(GameObject go, Rigidbody body, string message, object arg)
        {
            if (go && go.activeInHierarchy) Engine.SendMessageToObject(go, message, arg);
            if (body && body.gameObject != go && body.gameObject.activeInHierarchy) Engine.SendMessageToObject(body.gameObject, message, arg);
        }
    }
}
