// Stand-in for the Unity engine (2D physics state; the simulation, casts and collision messages are in Physics2DSimulation.cs).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public sealed partial class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float mass { get; set; } = 1f;
        public float gravityScale { get; set; } = 1f;
        public bool simulated { get; set; } = true;
        public bool freezeRotation { get; set; }
        public RigidbodyType2D bodyType { get; set; }
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        // The body's position is its transform's world position (UI units in this stand-in).
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public float rotation { get => transform.eulerAngles.z; set => transform.rotation = Quaternion.Euler(0, 0, value); }
        /// <summary>
        /// Moves the transform at once, whereas Unity applies a MovePosition during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector2 p) => position = p;
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic || mass <= 0) return;
            velocity += force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
        }
        public void Sleep() { velocity = Vector2.zero; angularVelocity = 0; }
        /// <summary>
        /// Does nothing here, whereas Unity wakes a sleeping body.
        /// </summary>
        public void WakeUp() { }
    }

    public partial class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        // Every enabled collider on an active object of the loaded scene or the kept ones.
        internal static IEnumerable<Collider2D> All()
            => Engine.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled).ToList();
    }
    public sealed partial class CircleCollider2D : Collider2D { public float radius { get; set; } = 0.5f; }
    public sealed partial class BoxCollider2D : Collider2D { public Vector2 size { get; set; } = Vector2.one; }

    public partial class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody => collider?.attachedRigidbody;
        public Rigidbody2D otherRigidbody => otherCollider?.attachedRigidbody;
        public GameObject gameObject => collider?.gameObject;
        public Transform transform => collider?.transform;
        public Vector2 relativeVelocity { get; internal set; }
    }

    public partial struct RaycastHit2D { }

    public static partial class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
        static partial void Simulate(float dt);
        internal static void Step(float dt) => Simulate(dt);
    }
}
