// Stands in for the Unity engine's 2D physics; it is not the Unity engine. Boxes without rotation only;
// a body is pushed out of colliders that have no Rigidbody2D, and bodies pass through each other.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Impulse }

    public class Rigidbody2D : Component
    {
        public float mass = 1, gravityScale = 1;
        public Vector2 velocity { get; set; }

        public void AddForce(Vector2 force, ForceMode2D mode) => velocity += force / mass;
    }

    public class Collider2D : Component
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1), offset;

        /// <summary>The box in the world, scaled and mirrored with its transform.</summary>
        internal (Vector2 center, Vector2 half) Box()
        {
            Vector3 scale = transform.localScale;
            return (transform.TransformPoint(offset), new Vector2(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y)) / 2);
        }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class LayerMask
    {
        static readonly string[] layers = { "Default", null, null, null, null, null, null, null, "Player" };

        public static int NameToLayer(string layerName) => Array.IndexOf(layers, layerName);
    }

    public static class Physics2D
    {
        const float gravity = -9.81f, touching = 0.001f;
        internal static HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        /// <summary>The nearest box on a layer in the mask that the segment crosses.</summary>
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            var hit = new RaycastHit2D();
            float nearest = float.MaxValue;
            foreach (BoxCollider2D box in Object.FindObjectsOfType<BoxCollider2D>().Where(b => (layerMask & 1 << b.gameObject.layer) != 0))
            {
                var (center, half) = box.Box();
                // The part of the segment, from 0 to 1, inside the box's slab on each axis.
                float enter = 0, exit = 1;
                Slab(start.x, end.x - start.x, center.x, half.x, ref enter, ref exit);
                Slab(start.y, end.y - start.y, center.y, half.y, ref enter, ref exit);
                if (enter <= exit && enter < nearest)
                {
                    nearest = enter;
                    hit.collider = box;
                }
            }
            return hit;
        }

        static void Slab(float start, float length, float center, float half, ref float enter, ref float exit)
        {
            float first = (center - half - start) / length, second = (center + half - start) / length;
            enter = Math.Max(enter, Math.Min(first, second));
            exit = Math.Min(exit, Math.Max(first, second));
        }

        /// <summary>One fixed step: gravity, motion, push-out, then the collision messages.</summary>
        internal static void Step()
        {
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                body.velocity += new Vector2(0, gravity * body.gravityScale * Time.deltaTime);
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            }
            BoxCollider2D[] boxes = Object.FindObjectsOfType<BoxCollider2D>();
            foreach (BoxCollider2D body in boxes.Where(Moves))
            {
                foreach (BoxCollider2D wall in boxes.Where(b => !Moves(b)))
                {
                    PushOut(body, body.GetComponent<Rigidbody2D>(), Overlap(body, wall, out Vector2 apart), apart);
                }
            }
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Length; i++)
            {
                for (int j = i + 1; j < boxes.Length; j++)
                {
                    Vector2 depth = Overlap(boxes[i], boxes[j], out _);
                    // Two moving boxes that overlap are also counted and get OnCollisionEnter2D,
                    // though neither is pushed. Unity would by default keep two such bodies apart.
                    if ((Moves(boxes[i]) || Moves(boxes[j])) && depth.x > -touching && depth.y > -touching)
                    {
                        now.Add((boxes[i], boxes[j]));
                    }
                }
            }
            foreach (var pair in now.Except(contacts).ToList())
            {
                Tell(pair, "OnCollisionEnter2D");
            }
            foreach (var pair in contacts.Except(now).ToList())
            {
                Tell(pair, "OnCollisionExit2D");
            }
            contacts = now;
        }

        static bool Moves(BoxCollider2D box) => box.GetComponent<Rigidbody2D>() != null;

        static Vector2 Overlap(BoxCollider2D a, BoxCollider2D b, out Vector2 apart)
        {
            var (centerA, halfA) = a.Box();
            var (centerB, halfB) = b.Box();
            apart = centerA - centerB;
            return new Vector2(halfA.x + halfB.x - Mathf.Abs(apart.x), halfA.y + halfB.y - Mathf.Abs(apart.y));
        }

        /// <summary>Pushes the body out along the shallower axis and zeroes its velocity on that axis.</summary>
        static void PushOut(BoxCollider2D body, Rigidbody2D rb, Vector2 depth, Vector2 apart)
        {
            if (depth.x <= 0 || depth.y <= 0)
            {
                return;
            }
            Vector2 velocity = rb.velocity;
            if (depth.x < depth.y)
            {
                body.transform.position += new Vector3(Mathf.Sign(apart.x) * depth.x, 0, 0);
                velocity.x = 0;
            }
            else
            {
                body.transform.position += new Vector3(0, Mathf.Sign(apart.y) * depth.y, 0);
                velocity.y = 0;
            }
            rb.velocity = velocity;
        }

        static void Tell((BoxCollider2D, BoxCollider2D) pair, string message)
        {
            foreach (var (self, other) in new[] { pair, (pair.Item2, pair.Item1) })
            {
                foreach (MonoBehaviour script in self.gameObject.components.OfType<MonoBehaviour>())
                {
                    Engine.Send(script, message, new Collision2D { collider = other });
                }
            }
        }
    }
}
