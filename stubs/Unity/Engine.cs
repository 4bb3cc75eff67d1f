// Stand-in for the Unity engine (the player loop driven by the host: objects, messages, frames, scenes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string method, float time, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<string, (int index, Action build)> scenes = new Dictionary<string, (int, Action)>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methodCache = new Dictionary<(Type, string, bool), MethodInfo>();
        static (string name, int index, AsyncOperation op)? pendingScene;
        static bool building;     // a scene builder is running: its objects wake together when it is done
        static float fixedAccum;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysPending = new HashSet<KeyCode>();
        internal static Scene activeScene = new Scene("", -1);

        static readonly System.Collections.Concurrent.ConcurrentQueue<Action> posted = new System.Collections.Concurrent.ConcurrentQueue<Action>();
        internal static void Post(Action a) => posted.Enqueue(a);     // from any thread; run at the start of the next frame

        public static Action<string> Output = Console.WriteLine;
        public static event Action BeforeUpdate;

        // ---------------- host API ----------------
        public static void RegisterScene(string name, int buildIndex, Action build) => scenes[name] = (buildIndex, build);
        public static void PressKey(KeyCode key) { lock (keysPending) keysPending.Add(key); }

        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            float scaled = dt * Time.timeScale;
            Time.time += scaled;
            lock (keysPending) { keysDown.Clear(); keysDown.UnionWith(keysPending); keysPending.Clear(); }
            while (posted.TryDequeue(out var job)) Safe(job);

            RunStarts();
            fixedAccum += scaled;
            // The loop runs as many fixed steps as the accumulated scaled time holds, with no cap,
            // whereas Unity clamps a frame's time at Time.maximumDeltaTime; so one large dt here
            // brings many FixedUpdate calls and physics steps into a single frame.
            while (fixedAccum >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                fixedAccum -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                ForEachRunning("FixedUpdate");
                Safe(() => Physics2D.Step(Time.fixedDeltaTime));
            }
            Time.deltaTime = scaled;

            if (BeforeUpdate != null)
                foreach (Action a in BeforeUpdate.GetInvocationList()) Safe(a);
            RunStarts();
            ForEachRunning("Update");
            RunInvokes();
            RunCoroutines(false);
            ForEachRunning("LateUpdate");

            // end of frame
            RunCoroutines(true);
            RunDestroys();
            if (pendingScene != null) { SwitchScene(); RunDestroys(); }
            keysDown.Clear();
        }

        public static void Reset()
        {
            foreach (var g in objects.Where(o => o.transform.parentT == null).ToList()) DestroyNow(g);
            objects.Clear(); scripts.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
            scenes.Clear(); pendingScene = null; building = false; fixedAccum = 0;
            keysDown.Clear(); keysPending.Clear();
            while (posted.TryDequeue(out _)) { }
            activeScene = new Scene("", -1);
            Time.Reset();
            PlayerPrefs.ResetAll();
            BeforeUpdate = null;
            UnityEngine.EventSystems.EventSystem.current = null;
            Application.quitRequested = false;
        }

        // ---------------- registry ----------------
        internal static void Register(GameObject g) => objects.Add(g);
        internal static void RegisterScript(MonoBehaviour mb) => scripts.Add(mb);
        internal static bool Building => building;

        // every live object, roots in creation order, each hierarchy depth first
        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (var root in objects.Where(o => o.transform.parentT == null).ToList())
                foreach (var g in Tree(root)) yield return g;
        }
        internal static IEnumerable<GameObject> Tree(GameObject g)
        {
            yield return g;
            foreach (var c in g.transform.children.ToList())
                foreach (var d in Tree(c.go)) yield return d;
        }

        // ---------------- messages ----------------
        internal static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            var key = (type, name, withArg);
            if (methodCache.TryGetValue(key, out var found)) return found;
            MethodInfo best = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && best == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == 1 && withArg) { best = m; break; }
                    if (n == 0 && best == null) best = m;
                }
            return methodCache[key] = best;
        }

        // Calls a message by name (private ones too). With an argument, a one-parameter overload is preferred.
        // A message returning IEnumerator runs as a coroutine. Returns whether a method was found.
        internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
        {
            var m = FindMethod(mb.GetType(), name, withArg);
            if (m == null) return false;
            try
            {
                var r = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (r is IEnumerator e && mb.gameObject.activeInHierarchy) StartCoroutine(mb, e, null);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { LogException(e); }
            return true;
        }
        internal static void LogException(Exception e) => Output?.Invoke(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        static void Safe(Action a) { try { a(); } catch (Exception e) { LogException(e); } }

        static bool Running(MonoBehaviour mb) => !mb.destroyed && mb.started && mb.enabled && mb.go.activeInHierarchy;
        static void ForEachRunning(string message)
        {
            foreach (var mb in scripts.ToArray())
                if (Running(mb) && FindMethod(mb.GetType(), message, false) != null) Call(mb, message);
        }

        // ---------------- life cycle ----------------
        internal static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (Building) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && mb.go.activeInHierarchy) { mb.onEnableCalled = true; Call(mb, "OnEnable"); }
        }
        internal static void EnableScript(MonoBehaviour mb) => AwakeAndEnable(mb);
        internal static void DisableScript(MonoBehaviour mb)
        {
            if (mb.onEnableCalled) { mb.onEnableCalled = false; Call(mb, "OnDisable"); }
        }

        internal static void Activate(GameObject g)
        {
            if (Building) return;
            foreach (var c in g.components.ToArray())
            {
                if (!g.activeInHierarchy) return;
                if (c is MonoBehaviour mb && !mb.destroyed) AwakeAndEnable(mb);
            }
            foreach (var ch in g.transform.children.ToArray())
                if (ch.go.activeSelf && g.activeInHierarchy) Activate(ch.go);
        }
        internal static void Deactivate(GameObject g)
        {
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    DisableScript(mb);
                    StopCoroutines(mb, _ => true);
                }
            foreach (var ch in g.transform.children.ToArray())
                if (ch.go.activeSelf) Deactivate(ch.go);
        }

        static void RunStarts()
        {
            for (int round = 0; round < 10; round++)
            {
                var pending = scripts.Where(mb => !mb.started && mb.awoken && !mb.destroyed && mb.enabled && mb.go.activeInHierarchy).ToList();
                if (pending.Count == 0) return;
                foreach (var mb in pending)
                    if (!mb.started && !mb.destroyed && mb.enabled && mb.go.activeInHierarchy) { mb.started = true; Call(mb, "Start"); }
            }
        }

        // ---------------- destroy ----------------
        static void RunDestroys()
        {
            var due = destroyQueue.Where(d => d.time <= Time.time).ToList();
            destroyQueue.RemoveAll(d => d.time <= Time.time);
            foreach (var d in due) DestroyNow(d.obj);
        }
        internal static void QueueDestroy(Object obj, float time) => destroyQueue.Add((obj, time));

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject g)
            {
                if (g.activeInHierarchy) Deactivate(g);
                var tree = Tree(g).ToList();
                foreach (var x in tree)
                    foreach (var c in x.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
                g.transform.parentT?.children.Remove(g.transform);
                g.transform.parentT = null;
                foreach (var x in tree)
                {
                    foreach (var c in x.components) Forget(c);
                    x.destroyed = true;
                    objects.Remove(x);
                }
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    DisableScript(mb);
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                Forget(c);
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }
        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                scripts.Remove(mb);
                StopCoroutines(mb, _ => true);
                invokes.RemoveAll(i => i.mb == mb);
            }
        }

        // ---------------- Instantiate ----------------
        internal static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            copy.SetActiveRaw(src.activeSelf);
            map[src] = copy;
            map[src.transform] = copy.transform;
            copy.transform.CopyFrom(src.transform);
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                map[c] = nc;
                copy.AddCopied(nc);
            }
            foreach (var ch in src.transform.children)
            {
                var cc = CopyTree(ch.go, map);
                cc.transform.parentT = copy.transform;
                copy.transform.children.Add(cc.transform);
            }
            return copy;
        }

        // Copies the inspector state (public and [SerializeField] fields of scripts, all fields of engine
        // components) into the copies, with references into the copied hierarchy re-pointed.
        internal static void FinishCopy(Dictionary<Object, Object> map)
        {
            foreach (var pair in map.ToList())
            {
                if (!(pair.Key is Component src) || src is Transform) continue;
                var dst = (Component)pair.Value;
                if (src is Behaviour sb) ((Behaviour)dst).SetEnabledRaw(sb.enabled);
                bool engineType = src.GetType().Assembly == typeof(Engine).Assembly;
                for (var t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                        if (!engineType && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                        if (!engineType && !Serialized(f.FieldType)) continue;
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
                    }
            }
        }
        // what Unity's serializer keeps for a script field
        static bool Serialized(Type t)
        {
            // Arrays pass here whenever their element type does. This includes multidimensional
            // arrays, and arrays or Lists whose elements are themselves arrays or Lists, none of
            // which Unity's serializer keeps. Instantiate therefore copies such fields in this
            // stub but leaves them unset in Unity.
            if (t.IsArray) return Serialized(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)
                || (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)) || (t.IsValueType && t.Namespace == "UnityEngine");
        }
        internal static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Events.UnityEventBase e: return e.Copy(map);
                case Array a when !(a.GetType().GetElementType().IsPrimitive):
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
                case Array a: return a.Clone();
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) nl.Add(CopyValue(x, map));
                    return nl;
                // Any other value is returned as it is. An instance of a [Serializable] class, or
                // a struct that holds reference fields, therefore ends up shared by the original
                // and the copy, while Unity's Instantiate gives the copy its own deserialized
                // instance.
                default: return v;
            }
        }
        internal static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            // Every instance field is copied as a plain value, whether serialized or not, so
            // arrays, lists and other reference-type fields are shared with the original; Unity's
            // Instantiate of an asset copies only serialized data and gives the clone its own
            // instances.
            foreach (var f in original.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                f.SetValue(copy, f.GetValue(original));
            copy.destroyed = false;
            copy.name = original.name + "(Clone)";
            return copy;
        }

        // ---------------- Invoke ----------------
        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            if (FindMethod(mb.GetType(), method, false) == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + method + " couldn't be called."); return; }
            invokes.Add((mb, method, Time.time + Math.Max(0f, time), repeat));
        }
        internal static void CancelInvoke(MonoBehaviour mb, string method) => invokes.RemoveAll(i => i.mb == (object)mb && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour mb, string method) => invokes.Any(i => i.mb == (object)mb && (method == null || i.method == method));
        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (inv.time > Time.time) continue;
                int idx = invokes.IndexOf(inv);
                if (idx < 0) continue;
                if (inv.repeat > 0) invokes[idx] = (inv.mb, inv.method, inv.time + inv.repeat, inv.repeat);
                else invokes.RemoveAt(idx);
                if (!inv.mb.destroyed) Call(inv.mb, inv.method);
            }
        }

        // ---------------- coroutines ----------------
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, routine = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines.Where(c => c.owner == (object)mb && which(c)).ToList()) { co.done = true; coroutines.Remove(co); }
        }
        static void Advance(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e); Finish(co); return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = y;
                if (y is WaitForSeconds w) co.wakeTime = Time.time + w.seconds;
                return;
            }
        }
        static void Finish(Coroutine co) { co.done = true; coroutines.Remove(co); }
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { Finish(co); continue; }
                // A yielded value of a type not handled below, such as WaitForFixedUpdate, resumes
                // on the next frame's Update pass, while Unity resumes a WaitForFixedUpdate only
                // after the next physics step.
                bool ready;
                if (endOfFrame) ready = co.wait is WaitForEndOfFrame;
                else if (co.lastFrame == Time.frameCount || co.wait is WaitForEndOfFrame) ready = false;
                else ready = co.wait switch
                {
                    WaitForSeconds _ => Time.time >= co.wakeTime,
                    Coroutine c => c.done,
                    AsyncOperation op => op.isDone,
                    _ => true,
                };
                if (ready) Advance(co);
            }
        }

        // ---------------- scenes ----------------
        internal static AsyncOperation RequestScene(string name, int index)
        {
            if (name == null) name = scenes.FirstOrDefault(s => s.Value.index == index).Key;
            if (name == null || !scenes.TryGetValue(name, out var s))
            {
                Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            pendingScene = (name, s.index, op);
            return op;
        }

        static void SwitchScene()
        {
            var (name, index, op) = pendingScene.Value;
            pendingScene = null;
            foreach (var root in objects.Where(o => o.transform.parentT == null && !o.kept).ToList()) DestroyNow(root);
            destroyQueue.RemoveAll(d => Object.IsNull(d.obj));
            activeScene = new Scene(name, index);
            building = true;
            try { scenes[name].build?.Invoke(); }
            catch (Exception e) { LogException(e); }
            building = false;
            foreach (var root in objects.Where(o => o.transform.parentT == null && o.activeSelf).ToList())
                if (!root.destroyed) Activate(root);
            op.Finish();
        }
    }
}
