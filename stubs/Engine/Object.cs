// Stand-in for the game engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform). The engine itself cannot run here; this keeps objects,
// their hierarchy, components and lifecycle so the game's scripts run on top of it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string _name = string.Empty;
        internal bool destroyed, doomed;

        public virtual string name { get { return _name; } set { _name = value; } }

        internal static bool Alive(Object o) { return (object)o != null && !o.destroyed; }

        // A destroyed object compares equal to null, as in the engine.
        public static implicit operator bool(Object o) { return Alive(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool aa = Alive(a), ba = Alive(b);
            if (!aa || !ba) return aa == ba;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return base.Equals(o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        // The scripts instantiate prefabs, which are GameObjects.
        public static Object Instantiate(Object original) { return Engine.Clone((GameObject)original); }

        // Gone at the end of the frame; its scripts get no more calls.
        public static void Destroy(Object obj)
        {
            if (!Alive(obj)) return;
            Engine.destroyQueue.Add(obj);
            var go = obj as GameObject;
            if (go == null) obj.doomed = true;
            else foreach (var c in go.GetComponentsInChildren<Component>()) c.doomed = true;
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? ((Component)obj).gameObject;
            while (go.transform.parent != null) go = go.transform.parent.gameObject;
            go.kept = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in Engine.AllObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (type.IsInstanceOfType(c)) return c;
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, asset, kept;
        private readonly Transform _transform;

        public string tag = "Untagged";
        public Transform transform { get { return _transform; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && !asset && !destroyed && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
        }

        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            _transform.gameObject = this;
            components.Add(_transform);
            Engine.roots.Add(this);
        }

        /// <summary>
        /// Any string compares here, while Unity reports an error when the tag has not been
        /// defined.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            Engine.ActivationChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T GetComponentInChildren<T>() where T : class
        {
            var all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : null;
        }

        // Active objects only, depth first, this object included.
        public T[] GetComponentsInChildren<T>() where T : class
        {
            var list = new List<T>();
            Collect(this, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> list) where T : class
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components) if (c is T t && !c.destroyed) list.Add(t);
            foreach (var child in go.transform.children) Collect(child.gameObject, list);
        }

        public T GetComponentInParent<T>() where T : class
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return null;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is never passed on, so RequireReceiver and DontRequireReceiver
            // act alike here. Disabled scripts still receive the message, as in Unity.
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Engine.Call(mb, methodName, value);
        }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!activeInHierarchy) return;
            SendMessage(methodName, parameter, options);
            foreach (var child in transform.children.ToArray()) child.gameObject.BroadcastMessage(methodName, parameter, options);
        }

        // Active objects only; shallower objects are found first.
        public static GameObject Find(string name)
        {
            // Only whole names match. A path such as "Parent/Child", which Unity's GameObject.Find
            // resolves through the hierarchy, matches nothing here unless an object has that exact
            // name.
            foreach (var go in Engine.AllObjects()) if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var go in Engine.AllObjects()) if (go.tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        internal bool awakened, onEnableCalled, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        public bool CompareTag(string t) { return gameObject.tag == t; }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : class { return gameObject.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() where T : class { return gameObject.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { gameObject.BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.BroadcastMessage(methodName, parameter, options); }

        // A copy for Instantiate: same field values, not yet attached.
        internal virtual Component CloneFor(GameObject owner)
        {
            // MemberwiseClone is shallow, so a list or array field of the copy is the same object
            // as in the original, whereas Unity's Instantiate gives the copy its own serialized
            // lists and arrays.
            var c = (Component)MemberwiseClone();
            c.gameObject = owner;
            c.awakened = c.onEnableCalled = c.started = false;
            return c;
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy && awakened) Engine.SetEnabledState(mb, value);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        public Coroutine StartCoroutine(string methodName)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }
    }

    public sealed class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition;
        public Vector3 eulerAngles;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            // Only the parent's position is added; parent rotation and scale, which Unity applies,
            // have no effect here. A child at local (1,0,0) under a parent at (5,0,0) that is
            // turned 90 degrees is still at (6,0,0).
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        // The up axis after the Euler rotation (z, then x, then y).
        public Vector3 up
        {
            get
            {
                const float d = (float)(Math.PI / 180);
                var q = System.Numerics.Quaternion.CreateFromYawPitchRoll(eulerAngles.y * d, eulerAngles.x * d, eulerAngles.z * d);
                var v = System.Numerics.Vector3.Transform(System.Numerics.Vector3.UnitY, q);
                return new Vector3(v.X, v.Y, v.Z);
            }
        }

        public Transform parent
        {
            get { return _parent; }
            set
            {
                if (_parent == value) return;
                var world = position;
                bool was = gameObject.activeInHierarchy;
                if (_parent != null) _parent.children.Remove(this); else Engine.roots.Remove(gameObject);
                _parent = value;
                if (_parent != null) _parent.children.Add(this); else Engine.roots.Add(gameObject);
                position = world;
                Engine.ActivationChanged(gameObject, was);
            }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Transform Find(string name)
        {
            // Only direct children are searched, and a slash is not read as a path separator,
            // unlike Unity, where Find("a/b") descends to a grandchild.
            foreach (var c in children) if (c.name == name) return c;
            return null;
        }
        public Transform FindChild(string name) { return Find(name); }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        internal override Component CloneFor(GameObject owner)
        {
            var t = owner.transform;
            t.localPosition = localPosition;
            t.eulerAngles = eulerAngles;
            t.localScale = localScale;
            return t;
        }
    }
}
