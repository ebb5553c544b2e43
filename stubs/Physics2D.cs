// Stand-in for Unity: a plain 2D physics of axis-aligned boxes, with bodies of mass 1, triggers and raycasts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force, Impulse
    }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public float gravityScale = 1;
        public float linearDamping;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            linearVelocity += mode == ForceMode2D.Impulse ? force : force * Time.deltaTime;
    }

    public class Collider2D : Component
    {
        public bool isTrigger;

        // The nearest body on this object or above it
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    if (t.TryGetComponent(out Rigidbody2D body))
                    {
                        return body;
                    }
                }
                return null;
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal (Vector2 min, Vector2 max) Bounds()
        {
            var scale = transform.lossyScale;
            var half = new Vector2(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y)) * 0.5f;
            return ((Vector2)transform.position - half, (Vector2)transform.position + half);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static readonly bool[,] ignored = new bool[32, 32];
        static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;
        }

        // The nearest box on a layer in the mask that the segment touches
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D();
            direction = direction.normalized;
            foreach (var box in Boxes().Where(b => (layerMask >> b.gameObject.layer & 1) != 0))
            {
                var (min, max) = box.Bounds();
                float near = 0, far = distance;
                if (Slab(origin.x, direction.x, min.x, max.x, ref near, ref far) && Slab(origin.y, direction.y, min.y, max.y, ref near, ref far)
                    && (!hit || near < hit.distance))
                {
                    hit = new RaycastHit2D { collider = box, distance = near };
                }
            }
            return hit;
        }

        // Moves the bodies, pushes them out of static boxes, then starts the triggers of pairs that begin to overlap
        internal static void Step()
        {
            var boxes = Boxes();
            var dt = Time.deltaTime;
            foreach (var body in Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody2D>()).Where(b => b != null))
            {
                body.linearVelocity = (body.linearVelocity + gravity * (body.gravityScale * dt)) * (1 / (1 + dt * body.linearDamping));
                body.transform.position += (Vector3)(body.linearVelocity * dt);
                // Bodies are pushed out only of boxes that have no body of their own, so here two
                // bodies pass through each other, unlike Unity, which resolves body against body.
                foreach (var solid in boxes.Where(b => !b.isTrigger && b.attachedRigidbody == body))
                {
                    foreach (var wall in boxes.Where(b => !b.isTrigger && b.attachedRigidbody == null && Meet(solid, b)))
                    {
                        PushOut(body, solid, wall);
                    }
                }
            }
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    var (a, b) = (boxes[i], boxes[j]);
                    if ((a.isTrigger || b.isTrigger) && a.attachedRigidbody != b.attachedRigidbody && Meet(a, b) && Overlap(a, b) && now.Add((a, b)) && !touching.Contains((a, b)))
                    {
                        // This stub sends only OnTriggerEnter2D, whereas Unity also sends
                        // OnTriggerStay2D, OnTriggerExit2D and, for solid boxes, the OnCollision
                        // messages.
                        Enter(a, b);
                        Enter(b, a);
                    }
                }
            }
            touching = now;
        }

        static void PushOut(Rigidbody2D body, BoxCollider2D solid, BoxCollider2D wall)
        {
            if (!Overlap(solid, wall))
            {
                return;
            }
            var (a, b) = (solid.Bounds(), wall.Bounds());
            var dx = a.max.x - b.min.x < b.max.x - a.min.x ? b.min.x - a.max.x : b.max.x - a.min.x;
            var dy = a.max.y - b.min.y < b.max.y - a.min.y ? b.min.y - a.max.y : b.max.y - a.min.y;
            var velocity = body.linearVelocity;
            if (Math.Abs(dx) < Math.Abs(dy))
            {
                body.transform.position += new Vector3(dx, 0, 0);
                velocity.x = velocity.x * dx < 0 ? 0 : velocity.x;
            }
            else
            {
                body.transform.position += new Vector3(0, dy, 0);
                velocity.y = velocity.y * dy < 0 ? 0 : velocity.y;
            }
            body.linearVelocity = velocity;
        }

        static void Enter(BoxCollider2D collider, BoxCollider2D other)
        {
            foreach (var behaviour in collider.gameObject.components.OfType<MonoBehaviour>())
            {
                Engine.Send(behaviour, "OnTriggerEnter2D", other);
            }
        }

        static bool Meet(BoxCollider2D a, BoxCollider2D b) => !ignored[a.gameObject.layer, b.gameObject.layer];

        static bool Overlap(BoxCollider2D a, BoxCollider2D b)
        {
            var (p, q) = (a.Bounds(), b.Bounds());
            return p.min.x < q.max.x && q.min.x < p.max.x && p.min.y < q.max.y && q.min.y < p.max.y;
        }

        // Where the segment enters and leaves the box along one axis
        static bool Slab(float origin, float direction, float min, float max, ref float near, ref float far)
        {
            if (direction == 0)
            {
                return origin >= min && origin <= max;
            }
            var (t1, t2) = ((min - origin) / direction, (max - origin) / direction);
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }

        static List<BoxCollider2D> Boxes() =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<BoxCollider2D>()).ToList();
    }
}
