// Stand-in for the Unity engine (its 2D physics: the fixed-step simulation, casts and collision messages).
// Plain: bodies are circles and boxes at their transforms' world positions (boxes stay axis-aligned), moved in
// sub-steps with gravity and linear drag, pushed apart and bounced by their masses; no friction or spin.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial struct RaycastHit2D
    {
        public Vector2 point { get; internal set; }
        public Collider2D collider { get; internal set; }
    }

    public static partial class Physics2D
    {
        const int SubSteps = 10;
        const float Bounce = 0.9f;                       // share of the closing speed kept after a hit
        const float SleepSpeed = 0.01f, SleepTime = 0.5f; // as Box2D: a body this slow for this long stops

        static HashSet<(Collider2D, Collider2D)> lastTriggers = new HashSet<(Collider2D, Collider2D)>();
        static HashSet<(Collider2D, Collider2D)> lastContacts = new HashSet<(Collider2D, Collider2D)>();
        static Dictionary<Rigidbody2D, float> stillTime = new Dictionary<Rigidbody2D, float>();

        struct Shape
        {
            public bool box;
            public Vector2 c, half; // centre; half size of a box
            public float r;         // radius of a circle
        }

        static partial void Simulate(float dt)
        {
            // A collider of a body that is not simulated takes no part.
            var colliders = Collider2D.All().Where(c => c.attachedRigidbody == null || c.attachedRigidbody.simulated).ToList();
            var bodyOf = colliders.Select(c => c.attachedRigidbody).ToList();
            var bodies = Engine.AllObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody2D>())
                .Where(b => b != null && b.simulated).ToList();
            var triggers = new HashSet<(Collider2D, Collider2D)>();
            var contacts = new Dictionary<(Collider2D, Collider2D), Vector2>(); // second less first velocity, at first touch
            float h = dt / SubSteps;

            for (int s = 0; s < SubSteps; s++)
            {
                foreach (var b in bodies)
                {
                    if (b.bodyType == RigidbodyType2D.Dynamic)
                        b.velocity = (b.velocity + gravity * (b.gravityScale * h)) / (1f + h * b.drag);
                    if (b.bodyType != RigidbodyType2D.Static)
                        b.position += b.velocity * h;
                }
                var shapes = colliders.Select(ShapeOf).ToList();
                for (int i = 0; i < colliders.Count; i++)
                    for (int j = i + 1; j < colliders.Count; j++)
                    {
                        Rigidbody2D ra = bodyOf[i], rb = bodyOf[j];
                        if (ra == rb) continue; // two static colliders, or one body
                        if (!Overlap(shapes[i], shapes[j], out Vector2 n, out float depth)) continue;
                        var pair = Pair(colliders[i], colliders[j]);
                        if (colliders[i].isTrigger || colliders[j].isTrigger) { triggers.Add(pair); continue; }
                        if (!contacts.ContainsKey(pair))
                            contacts[pair] = (Velocity(rb) - Velocity(ra)) * (pair.Item1 == colliders[i] ? 1 : -1);
                        Separate(ra, rb, n, depth);
                        shapes[i] = ShapeOf(colliders[i]);
                        shapes[j] = ShapeOf(colliders[j]);
                    }
            }

            var still = new Dictionary<Rigidbody2D, float>();
            foreach (var b in bodies)
            {
                float t = b.velocity.sqrMagnitude > SleepSpeed * SleepSpeed ? 0f : stillTime.GetValueOrDefault(b) + dt;
                if (t >= SleepTime) b.velocity = Vector2.zero;
                still[b] = t;
            }
            stillTime = still;

            // Messages go out after the step, to every script on both objects.
            foreach (var p in triggers)
                Tell(p.Item1, p.Item2, lastTriggers.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var p in lastTriggers.Where(p => !triggers.Contains(p)).ToList())
                Tell(p.Item1, p.Item2, "OnTriggerExit2D");
            foreach (var p in contacts.Where(p => !lastContacts.Contains(p.Key)).ToList())
            {
                var (a, b) = p.Key;
                if (a.gameObject.activeInHierarchy)
                    a.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = b, otherCollider = a, relativeVelocity = p.Value }, SendMessageOptions.DontRequireReceiver);
                if (b.gameObject.activeInHierarchy)
                    b.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = a, otherCollider = b, relativeVelocity = -p.Value }, SendMessageOptions.DontRequireReceiver);
            }
            lastTriggers = triggers;
            lastContacts = new HashSet<(Collider2D, Collider2D)>(contacts.Keys);
        }

        static (Collider2D, Collider2D) Pair(Collider2D a, Collider2D b) => a.GetInstanceID() <= b.GetInstanceID() ? (a, b) : (b, a);

        // Exit also reaches a collider that was disabled or whose object went inactive, but no inactive or destroyed object.
        static void Tell(Collider2D a, Collider2D b, string message)
        {
            if (a != null && a.gameObject.activeInHierarchy) a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
            if (b != null && b.gameObject.activeInHierarchy) b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
        }

        static Vector2 Velocity(Rigidbody2D b) => b == null || b.bodyType == RigidbodyType2D.Static ? Vector2.zero : b.velocity;
        static float InverseMass(Rigidbody2D b) => b == null || b.bodyType != RigidbodyType2D.Dynamic ? 0f : 1f / Mathf.Max(b.mass, 0.0001f);

        // Pushes the two apart along n (from a to b) and bounces them by their masses.
        static void Separate(Rigidbody2D ra, Rigidbody2D rb, Vector2 n, float depth)
        {
            float ia = InverseMass(ra), ib = InverseMass(rb);
            if (ia + ib == 0) return;
            if (ia > 0) ra.position -= n * (depth * ia / (ia + ib));
            if (ib > 0) rb.position += n * (depth * ib / (ia + ib));
            float closing = Vector2.Dot(Velocity(rb) - Velocity(ra), n);
            if (closing >= 0) return;
            float impulse = -(1f + Bounce) * closing / (ia + ib);
            if (ia > 0) ra.velocity -= n * (impulse * ia);
            if (ib > 0) rb.velocity += n * (impulse * ib);
        }

        static Shape ShapeOf(Collider2D c)
        {
            var t = c.transform;
            Vector3 scale = t.lossyScale;
            var shape = new Shape { c = t.TransformPoint(c.offset) };
            if (c is CircleCollider2D circle)
                shape.r = circle.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            else if (c is BoxCollider2D box)
            {
                // A turned box is taken by the box around it (exact for quarter turns).
                float hx = box.size.x * Mathf.Abs(scale.x) / 2, hy = box.size.y * Mathf.Abs(scale.y) / 2;
                float a = t.eulerAngles.z * Mathf.Deg2Rad, cos = Mathf.Abs(Mathf.Cos(a)), sin = Mathf.Abs(Mathf.Sin(a));
                shape.box = true;
                shape.half = new Vector2(cos * hx + sin * hy, sin * hx + cos * hy);
            }
            return shape;
        }

        // Whether two shapes overlap; n is the unit normal from a to b and depth how far they overlap along it.
        static bool Overlap(Shape a, Shape b, out Vector2 n, out float depth)
        {
            Vector2 q = b.c - a.c;
            if (!a.box && !b.box)
            {
                float dist = q.magnitude;
                n = dist > 1e-6f ? q / dist : Vector2.up;
                depth = a.r + b.r - dist;
                return depth > 0;
            }
            if (a.box && b.box)
            {
                float ox = a.half.x + b.half.x - Mathf.Abs(q.x), oy = a.half.y + b.half.y - Mathf.Abs(q.y);
                n = ox < oy ? new Vector2(Mathf.Sign(q.x), 0) : new Vector2(0, Mathf.Sign(q.y));
                depth = Mathf.Min(ox, oy);
                return ox > 0 && oy > 0;
            }
            if (a.box)
            {
                bool hit = Overlap(b, a, out n, out depth);
                n = -n;
                return hit;
            }
            // a circle, b box
            Vector2 p = a.c - b.c;
            Vector2 inBox = new Vector2(Mathf.Clamp(p.x, -b.half.x, b.half.x), Mathf.Clamp(p.y, -b.half.y, b.half.y));
            Vector2 away = p - inBox;
            if (away.sqrMagnitude > 0)
            {
                float dist = away.magnitude;
                n = -away / dist;
                depth = a.r - dist;
                return depth > 0;
            }
            // the centre is inside the box: out through the nearest side
            float dx = b.half.x - Mathf.Abs(p.x), dy = b.half.y - Mathf.Abs(p.y);
            n = dx < dy ? new Vector2(-Mathf.Sign(p.x), 0) : new Vector2(0, -Mathf.Sign(p.y));
            depth = Mathf.Min(dx, dy) + a.r;
            return true;
        }

        // Distance along d (unit) at which a circle of radius r starting at o first touches the shape, or -1.
        static float Cast(Vector2 o, float r, Vector2 d, Shape s)
        {
            if (!s.box) return CastCircle(o, d, s.c, r + s.r);
            float tmin = 0, tmax = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x - s.c.x : o.y - s.c.y, da = axis == 0 ? d.x : d.y, ha = (axis == 0 ? s.half.x : s.half.y) + r;
                if (Mathf.Abs(da) < 1e-9f)
                {
                    if (Mathf.Abs(oa) > ha) return -1;
                    continue;
                }
                float t1 = (-ha - oa) / da, t2 = (ha - oa) / da;
                tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
                tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
                if (tmin > tmax) return -1;
            }
            // Entering the widened box at one of its corners means touching the box's corner point.
            Vector2 q = o + d * tmin - s.c;
            if (Mathf.Abs(q.x) > s.half.x && Mathf.Abs(q.y) > s.half.y)
                return CastCircle(o, d, s.c + new Vector2(Mathf.Sign(q.x) * s.half.x, Mathf.Sign(q.y) * s.half.y), r);
            return tmin;
        }

        static float CastCircle(Vector2 o, Vector2 d, Vector2 c, float radius)
        {
            Vector2 m = o - c;
            float b = Vector2.Dot(m, d), k = m.sqrMagnitude - radius * radius;
            if (k <= 0) return 0;
            float disc = b * b - k;
            if (b > 0 || disc < 0) return -1;
            return -b - Mathf.Sqrt(disc);
        }

        // Nearest point of the shape's outline to p.
        static Vector2 Closest(Shape s, Vector2 p)
        {
            if (!s.box) return s.c + (p - s.c).normalized * s.r;
            return new Vector2(Mathf.Clamp(p.x, s.c.x - s.half.x, s.c.x + s.half.x), Mathf.Clamp(p.y, s.c.y - s.half.y, s.c.y + s.half.y));
        }

        // Sweeps a circle from origin along direction and reports the first collider it touches, as Unity does by
        // default: triggers count, and a collider the circle starts in is hit at once.
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity)
        {
            Vector2 d = direction.normalized;
            var hit = new RaycastHit2D();
            float best = distance;
            foreach (var c in Collider2D.All())
            {
                var s = ShapeOf(c);
                float t = Cast(origin, radius, d, s);
                if (t < 0 || t > best || (hit.collider != null && t == best)) continue;
                best = t;
                hit = new RaycastHit2D { collider = c, point = Closest(s, origin + d * t) };
            }
            return hit;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -5)
        {
            var circle = new Shape { c = point, r = radius };
            return Collider2D.All().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && Overlap(circle, ShapeOf(c), out _, out _)).ToArray();
        }
    }
}
