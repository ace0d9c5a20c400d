// Stand-in for the game engine's player loop: scenes registered as C# builders, scene loading
// with kept roots, the lifecycle and message calls by reflection, coroutines and the frame loop
// that the host (example/) drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float waitUntil;
        internal int frame;
        internal bool done;
    }

    public static class Engine
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        private static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static List<string> sceneOrder = new List<string>();
        private static List<Tuple<string, bool, AsyncOperation>> loads = new List<Tuple<string, bool, AsyncOperation>>();
        private static List<Component> pendingAwake = new List<Component>();
        private static Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();
        private static bool loading;
        private static float fixedTime;

        /// <summary>Exceptions thrown by the game's scripts (logged and skipped, as the engine does).</summary>
        public static List<string> Errors = new List<string>();
        public static int FrameCount;
        /// <summary>The scenes loaded since the last single load, that one first.</summary>
        public static List<string> LoadedScenes = new List<string>();

        public static void RegisterScene(string name, Action build)
        {
            if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
            scenes[name] = build;
        }

        /// <summary>The root objects of the loaded scenes, for the host to show.</summary>
        public static GameObject[] Roots() { return roots.ToArray(); }

        /// <summary>Loads the first scene at once, before any frame runs.</summary>
        public static void LoadFirstScene(string name)
        {
            Application.LoadLevel(name);
            ProcessLoads();
        }

        internal static void QueueLoad(string name, bool additive, AsyncOperation op)
        {
            if (!scenes.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' is not registered"); return; }
            loads.Add(Tuple.Create(name, additive, op));
        }

        /// <summary>One frame of 1/60 s: fixed steps with physics, Start, Update, coroutines,
        /// LateUpdate, OnGUI, end-of-frame coroutines, destroys and a pending scene load.</summary>
        public static void Frame()
        {
            FrameCount++;
            // Every frame advances exactly 1/60 s however long it really took, unlike Unity, which
            // measures the time between frames; realtimeSinceStartup also moves in 1/60 s steps,
            // so a host can reach a given Time.time by counting frames.
            const float dt = 1f / 60f;
            Time.realtimeSinceStartup += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            RunStarts();
            while (Time.timeScale > 0 && fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                fixedTime += Time.fixedDeltaTime;
                float frameDelta = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Invoke("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Time.deltaTime = frameDelta;
            }
            RunStarts();
            Invoke("Update");
            RunCoroutines(false);
            Invoke("LateUpdate");
            Invoke("OnGUI");
            RunCoroutines(true);
            foreach (var o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
            ProcessLoads();
            Input.EndFrame();
            GUI.EndFrame();
        }

        /// <summary>Sends a message to every script on an active object, as the engine does for
        /// OnApplicationPause.</summary>
        public static void SendToAll(string method, object arg)
        {
            foreach (var mb in Behaviours()) Call(mb, method, arg);
        }

        private static void ProcessLoads()
        {
            while (loads.Count > 0)
            {
                var load = loads[0];
                loads.RemoveAt(0);
                if (!load.Item2)
                {
                    foreach (var root in roots.ToArray()) if (!root.kept) DestroyNow(root);
                    Application.loadedLevelName = load.Item1;
                    LoadedScenes.Clear();
                }
                LoadedScenes.Add(load.Item1);
                loading = true;
                try { scenes[load.Item1](); }
                finally { loading = false; }
                var pending = pendingAwake.ToArray();
                pendingAwake.Clear();
                foreach (var c in pending)
                    if (c is MonoBehaviour mb && !mb.destroyed && mb.gameObject.activeInHierarchy) Wake(mb);
                if (load.Item3 != null) load.Item3.isDone = true;
                // The level index sent is the scene's place in RegisterScene order, whereas Unity
                // sends the scene's index in the build settings.
                if (!load.Item2) SendToAll("OnLevelWasLoaded", sceneOrder.IndexOf(load.Item1));
            }
        }

        // Every object in the scenes, shallower ones first.
        internal static List<GameObject> AllObjects()
        {
            var list = new List<GameObject>(roots);
            for (int i = 0; i < list.Count; i++)
                foreach (var child in list[i].transform.children) list.Add(child.gameObject);
            return list;
        }

        // Enabled scripts on active objects, depth first.
        private static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var root in roots.ToArray()) CollectBehaviours(root, list);
            return list;
        }

        private static void CollectBehaviours(GameObject go, List<MonoBehaviour> list)
        {
            if (!go.active || go.destroyed) return;
            foreach (var c in go.components) if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed && !mb.doomed) list.Add(mb);
            foreach (var child in go.transform.children) CollectBehaviours(child.gameObject, list);
        }

        private static void Invoke(string method)
        {
            foreach (var mb in Behaviours())
                if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, method, null);
        }

        private static void RunStarts()
        {
            foreach (var mb in Behaviours())
                if (!mb.started && mb.awakened && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    mb.started = true;
                    Call(mb, "Start", null);
                }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = Tuple.Create(type, name);
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                foreach (var candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (candidate.Name == name && candidate.GetParameters().Length <= 1 && (m == null || candidate.GetParameters().Length > 0)) m = candidate;
            methods[key] = m;
            return m;
        }

        /// <summary>Calls a method of 0 or 1 argument by name, private ones too, when the script
        /// has one.</summary>
        internal static void Call(MonoBehaviour mb, string name, object arg)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return;
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
                args = new[] { arg != null && ps[0].ParameterType.IsInstanceOfType(arg) ? arg : (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try { m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Report(e.InnerException, mb.GetType().Name + "." + name); }
        }

        internal static void Report(Exception e, string where)
        {
            string text = e.GetType().Name + " in " + where + ": " + e.Message;
            Errors.Add(text);
            Console.Error.WriteLine(text + Environment.NewLine + e.StackTrace);
        }

        internal static void Added(Component c)
        {
            if (loading) { pendingAwake.Add(c); return; }
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy) Wake(mb);
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (!mb.awakened)
            {
                mb.awakened = true;
                Call(mb, "Awake", null);
            }
            if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.onEnableCalled = true;
                Call(mb, "OnEnable", null);
            }
        }

        internal static void SetEnabledState(MonoBehaviour mb, bool on)
        {
            if (on) Wake(mb);
            else if (mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                Call(mb, "OnDisable", null);
            }
        }

        internal static void ActivationChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was == now || loading) return;
            var list = new List<MonoBehaviour>();
            CollectAll(go, list, now);
            foreach (var mb in list) SetEnabledState(mb, now);
        }

        // Scripts in the subtree that just changed state (children switched off themselves stay out).
        private static void CollectAll(GameObject go, List<MonoBehaviour> list, bool activating)
        {
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb && (!activating || !mb.destroyed)) list.Add(mb);
            foreach (var child in go.transform.children.ToArray()) if (child.gameObject.active) CollectAll(child.gameObject, list, activating);
        }

        private static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            var go = o as GameObject;
            if (go == null)
            {
                var c = (Component)o;
                if (c is MonoBehaviour mb) Retire(mb);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            foreach (var c in go.components.ToArray()) { if (c is MonoBehaviour mb) Retire(mb); c.destroyed = true; }
            go.destroyed = true;
            var parent = go.transform.parent;
            if (parent != null) parent.children.Remove(go.transform); else roots.Remove(go);
        }

        private static void Retire(MonoBehaviour mb)
        {
            SetEnabledState(mb, false);
            if (mb.awakened) Call(mb, "OnDestroy", null);
        }

        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(original, map);
            foreach (var pair in map) if (pair.Value is Component c && !(c is Transform)) Remap(c, map);
            copy.name = original.name + "(Clone)";
            foreach (var c in map.Values) if (c is Component comp) Added(comp);
            return copy;
        }

        private static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, active = src.active };
            map[src] = go;
            map[src.transform] = src.transform.CloneFor(go);
            foreach (var c in src.components)
                if (!(c is Transform) && !c.destroyed)
                {
                    var copy = c.CloneFor(go);
                    go.components.Add(copy);
                    map[c] = copy;
                }
            foreach (var child in src.transform.children)
            {
                var cg = CopyTree(child.gameObject, map);
                var local = cg.transform.localPosition;
                cg.active = false;
                cg.transform.parent = go.transform;
                cg.transform.localPosition = local;
                cg.active = child.gameObject.active;
            }
            return go;
        }

        // References into the copied tree point at the copies; arrays and lists are copied.
        private static void Remap(Component c, Dictionary<Object, Object> map)
        {
            // Every instance field, private or not, is remapped here, whereas Unity's Instantiate
            // remaps only the fields it serializes.
            for (var t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out var n)) f.SetValue(c, n);
                    else if (v is Array a)
                    {
                        var copy = (Array)a.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out var ne)) copy.SetValue(ne, i);
                        f.SetValue(c, copy);
                    }
                    else if (v is IList && v.GetType().IsGenericType) f.SetValue(c, Activator.CreateInstance(v.GetType(), v));
                }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        private static void Step(Coroutine co)
        {
            while (true)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e, co.owner.GetType().Name + " coroutine"); co.done = true; return; }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = top.Current;
                co.frame = FrameCount;
                if (co.wait is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
                return;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                bool ready;
                if (endOfFrame) ready = co.wait is WaitForEndOfFrame;
                else if (co.wait is WaitForEndOfFrame || co.frame >= FrameCount) ready = false;
                else if (co.wait is WaitForSeconds) ready = Time.time >= co.waitUntil;
                else if (co.wait is WWW www) ready = www.WaitDone();
                else if (co.wait is AsyncOperation op) ready = op.isDone;
                else if (co.wait is Coroutine other) ready = other.done;
                else ready = true;
                if (ready) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }
    }
}
