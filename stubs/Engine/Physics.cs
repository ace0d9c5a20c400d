// Stand-in for the game engine's physics, rendering and audio components. Physics is plain:
// bodies fall, are pushed by forces, stand on the top of colliders under them (no walls) and
// send trigger enter/stay/exit messages. Renderers and audio only keep state; the audio
// device part records what plays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        private static HashSet<Tuple<Collider, Collider>> ignored = new HashSet<Tuple<Collider, Collider>>();
        private static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            if (ignore) { ignored.Add(Tuple.Create(a, b)); ignored.Add(Tuple.Create(b, a)); }
            else { ignored.Remove(Tuple.Create(a, b)); ignored.Remove(Tuple.Create(b, a)); }
        }

        private static bool Live(Collider c) { return c && c.enabled && c.gameObject.activeInHierarchy; }

        internal static void Step(float dt)
        {
            // The enabled colliders on active objects, each with the body it belongs to (or null).
            var colliders = new Dictionary<Collider, Rigidbody>();
            var bodies = new List<Rigidbody>();
            foreach (var go in Engine.AllObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.components)
                    {
                        if (c is Collider col && col.enabled) colliders[col] = col.GetComponentInParent<Rigidbody>();
                        if (c is Rigidbody rb) bodies.Add(rb);
                    }
            foreach (var rb in bodies) Move(rb, colliders, dt);
            var now = new HashSet<Tuple<Collider, Collider>>();
            foreach (var own in colliders)
            {
                if (own.Value == null) continue;
                foreach (var t in colliders)
                    if (t.Key.isTrigger && t.Value != own.Value && !ignored.Contains(Tuple.Create(own.Key, t.Key)) && own.Key.bounds.Intersects(t.Key.bounds))
                        now.Add(Tuple.Create(own.Key, t.Key));
            }
            foreach (var pair in now) Send(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in touching) if (!now.Contains(pair) && pair.Item1 && pair.Item2) Send(pair, "OnTriggerExit");
            touching = now;
        }

        private static void Send(Tuple<Collider, Collider> pair, string message)
        {
            if (Live(pair.Item2)) pair.Item2.gameObject.SendMessage(message, pair.Item1);
            if (Live(pair.Item1)) pair.Item1.gameObject.SendMessage(message, pair.Item2);
        }

        private static void Move(Rigidbody rb, Dictionary<Collider, Rigidbody> colliders, float dt)
        {
            // Of the constraints only FreezeAll has an effect here; other constraint values, which
            // Unity applies per axis, are ignored.
            if (rb.isKinematic || rb.constraints == RigidbodyConstraints.FreezeAll || rb.sleeping) return;
            var own = rb.GetComponent<Collider>();
            var v = rb.velocity + (rb.force / rb.mass + gravity) * dt;
            rb.force = Vector3.zero;
            if (rb.grounded && own != null)
            {
                float damp = Mathf.Max(0, 1 - own.material.dynamicFriction * dt);
                v.x *= damp;
                v.z *= damp;
            }
            var old = rb.position;
            var pos = old + v * dt;
            float half = own == null ? 0 : own.bounds.extents.y;
            rb.grounded = false;
            foreach (var pair in colliders)
            {
                var c = pair.Key;
                if (c.isTrigger || pair.Value == rb || (own != null && ignored.Contains(Tuple.Create(own, c)))) continue;
                var b = c.bounds;
                if (pos.x < b.min.x || pos.x > b.max.x || pos.z < b.min.z || pos.z > b.max.z) continue;
                if (old.y - half >= b.max.y - 0.05f && pos.y - half < b.max.y)
                {
                    pos.y = b.max.y + half;
                    if (v.y < 0) v.y = 0;
                    rb.grounded = true;
                }
            }
            rb.position = pos;
            rb.SetVelocityQuietly(v);
        }
    }

    public class Rigidbody : Component
    {
        private Vector3 _velocity;
        internal Vector3 force;
        internal bool sleeping, grounded;
        public bool isKinematic;
        public float mass = 1f;
        public RigidbodyConstraints constraints;

        public Vector3 velocity { get { return _velocity; } set { _velocity = value; sleeping = false; } }
        internal void SetVelocityQuietly(Vector3 v) { _velocity = v; }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public void AddForce(Vector3 f) { force += f; sleeping = false; }
        public void Sleep() { _velocity = Vector3.zero; sleeping = true; }
    }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f;
    }

    public abstract class Collider : Component
    {
        private PhysicMaterial _material;
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material
        {
            get { return _material ?? (_material = new PhysicMaterial()); }
            set { _material = value; }
        }
        public abstract Bounds bounds { get; }
        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        /// <summary>
        /// The box ignores the transform's rotation and scale, where Unity's collider bounds follow
        /// both; a unit box on an object scaled by 2 stays 1 unit wide here.
        /// </summary>
        public override Bounds bounds { get { return new Bounds(transform.position + center, size); } }
    }

    /// <summary>Here a box, like BoxCollider.</summary>
    public class MeshCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds { get { return new Bounds(transform.position + center, size); } }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        /// <summary>
        /// Scale is ignored here too, and there is no center offset, so the box is 2 × radius on
        /// each side around the object's position.
        /// </summary>
        public override Bounds bounds { get { return new Bounds(transform.position, Vector3.one * (2 * radius)); } }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        private Material _material;
        public bool enabled = true;
        public Material material
        {
            get { return _material ?? (_material = new Material()); }
            set { _material = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text = string.Empty;
    }

    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    /// <summary>Keeps play state on unscaled time; every start is recorded in Played.</summary>
    public class AudioSource : Behaviour
    {
        public static List<string> Played = new List<string>();
        private float _startAt, _pausedAt;
        private bool _playing, _paused;
        public AudioClip clip;
        public float volume = 1f;
        public bool mute, loop;

        public bool isPlaying
        {
            get { return _playing && !_paused && clip != null && (loop || Time.realtimeSinceStartup < _startAt + clip.length); }
        }

        public void Play() { PlayDelayed(0); }
        public void PlayDelayed(float delay)
        {
            _startAt = Time.realtimeSinceStartup + delay;
            _playing = true;
            _paused = false;
            if (clip != null) Played.Add(clip.name);
        }
        public void Stop() { _playing = _paused = false; }
        public void Pause() { if (isPlaying) { _paused = true; _pausedAt = Time.realtimeSinceStartup; } }
        public void UnPause()
        {
            if (!_paused) return;
            _paused = false;
            _startAt += Time.realtimeSinceStartup - _pausedAt;
        }
    }
}
