// Stand-in for the Unity engine: the player loop. The host registers scenes and steps frames here;
// the loop sends the scripts their messages in Unity's order and runs coroutines and async continuations.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        static readonly List<(Object obj, float at)> pendingDestroys = new List<(Object, float)>();
        static readonly List<(int index, string path, Action build)> scenes = new List<(int, string, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly LoopContext context = new LoopContext();
        static (int index, string path, Action build)? pendingScene;
        internal static int building;

        internal static Scene activeScene;

        /// <summary>Script exceptions the loop caught and logged, as Unity's console would show them.</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();
        /// <summary>Set by Application.Quit; the host stops its loop.</summary>
        public static bool quitRequested { get; internal set; }

        // ---- scenes -------------------------------------------------------------------------

        /// <summary>Registers the code that builds a scene, as the build settings list it.</summary>
        public static void RegisterScene(int buildIndex, string path, Action build) => scenes.Add((buildIndex, path, build));

        internal static void RequestLoad(int buildIndex)
        {
            var s = scenes.FirstOrDefault(e => e.index == buildIndex);
            if (s.build == null) throw new ArgumentException($"Scene with build index {buildIndex} is not in the build settings");
            pendingScene = s;
        }

        internal static void RequestLoad(string name)
        {
            var s = scenes.FirstOrDefault(e => e.path == name || e.path.EndsWith("/" + name));
            if (s.build == null) throw new ArgumentException($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
            pendingScene = s;
        }

        static void LoadPendingScene()
        {
            var s = pendingScene.Value;
            pendingScene = null;
            foreach (var root in roots.ToList())
                if (!root.dontDestroyOnLoad && !root.isAsset) DestroyNow(root);
            AI.NavMesh.areas.Clear();
            var old = activeScene;
            activeScene = new Scene(s.index, s.path);
            Build(s.build);
            Raise(SceneManager.activeSceneChanged, old, activeScene);
            Raise(SceneManager.sceneLoaded, activeScene, LoadSceneMode.Single);
        }

        static void Raise<T1, T2>(Events.UnityAction<T1, T2> handlers, T1 a, T2 b)
        {
            if (handlers == null) return;
            foreach (Events.UnityAction<T1, T2> h in handlers.GetInvocationList())
                try { h(a, b); } catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Runs scene or prefab building code; objects made inside wake only when it ends.</summary>
        public static void Build(Action build)
        {
            building++;
            try { build(); }
            finally
            {
                if (--building == 0) foreach (var root in roots.ToList()) Awaken(root);
            }
        }

        /// <summary>Turns an object built by the host into a prefab asset: kept out of every scene.</summary>
        public static GameObject Asset(GameObject go)
        {
            go.isAsset = true;
            roots.Remove(go);
            return go;
        }

        // ---- the frame ----------------------------------------------------------------------

        /// <summary>Makes the loop's synchronization context current, so async continuations come back to it.</summary>
        public static void Install() => SynchronizationContext.SetSynchronizationContext(context);

        /// <summary>Runs one frame of the given length in seconds of real time.</summary>
        public static void Step(float deltaTime)
        {
            Install();
            if (pendingScene.HasValue) LoadPendingScene();
            Time.Advance(deltaTime);
            InputState.Update();
            RunStarts();
            // FixedUpdate runs at most once a frame here, with the whole frame's deltaTime. Unity
            // instead runs it zero or more times a frame, on its fixed timestep.
            if (Time.deltaTime > 0)
            {
                ForEachBehaviour("FixedUpdate");
                Physics.Simulate(Time.deltaTime);
                RunStarts();
            }
            ForEachBehaviour("Update");
            RunCoroutines(false);
            foreach (var animator in LiveComponents<Animator>().ToList()) animator.UpdateClips();
            ForEachBehaviour("LateUpdate");
            RunCoroutines(true);
            foreach (var d in pendingDestroys.ToList())
                if (d.at <= Time.time) { pendingDestroys.Remove(d); DestroyNow(d.obj); }
            InputState.EndFrame();
            // Async continuations run after the frame's scripts, as Unity's delayed tasks do, so an
            // object activated by one gets its Start before any later continuation runs.
            context.RunPending();
        }

        /// <summary>Drops every object, scene and piece of loop state, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (var root in roots) MarkDestroyed(root);
            roots.Clear(); behaviours.Clear(); coroutines.Clear(); pendingStarts.Clear(); pendingDestroys.Clear();
            scenes.Clear(); exceptions.Clear();
            pendingScene = null; activeScene = default; quitRequested = false;
            SceneManager.sceneLoaded = null; SceneManager.activeSceneChanged = null;
            Time.Reset(); InputState.Reset(); Physics.ResetState(); AudioListener.volume = 1; AI.NavMesh.areas.Clear();
            context.Clear();
            Install();
        }

        static void RunStarts()
        {
            foreach (var mb in pendingStarts.ToList())
            {
                if (mb.destroyed || mb.started) { pendingStarts.Remove(mb); continue; }
                if (!mb.isActiveAndEnabled) continue;
                mb.started = true;
                pendingStarts.Remove(mb);
                if (Call(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine, "Start");
            }
        }

        static void ForEachBehaviour(string message)
        {
            foreach (var mb in behaviours.ToList())
                if (mb.started && mb.isActiveAndEnabled && FindMethod(mb.GetType(), message) != null) Call(mb, message);
        }

        // ---- activation, messages -------------------------------------------------------------

        internal static void Awaken(GameObject go)
        {
            if (building > 0 || !go.IsLive || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToList())
            {
                if (c.destroyed || !go.activeInHierarchy) continue;
                if (c is MonoBehaviour mb)
                {
                    if (!mb.awoken)
                    {
                        mb.awoken = true;
                        behaviours.Add(mb);
                        pendingStarts.Add(mb);
                        Call(mb, "Awake");
                    }
                    if (mb.enabled && !mb.isOn && !mb.destroyed && go.activeInHierarchy) { mb.isOn = true; Call(mb, "OnEnable"); }
                }
                else if (!c.isOn && (!(c is Behaviour b) || b.enabled)) { c.isOn = true; c.OnEngineEnable(); }
            }
            foreach (var child in go.transform.children.ToList()) Awaken(child.gameObject);
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (var c in go.components.ToList())
            {
                if (!c.isOn) continue;
                c.isOn = false;
                if (c is MonoBehaviour mb) { coroutines.RemoveAll(co => co.owner == mb); Call(mb, "OnDisable"); }
                else c.OnEngineDisable();
            }
            foreach (var child in go.transform.children.ToList()) Deactivated(child.gameObject);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return methods[(type, name)] = m;
        }

        internal static object Call(MonoBehaviour mb, string message, params object[] args)
        {
            var m = FindMethod(mb.GetType(), message);
            if (m == null) return null;
            try { return m.Invoke(mb, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static void SendMessage(GameObject go, string message, object arg)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                if (mb.awoken && !mb.destroyed) Call(mb, message, arg);
        }

        // ---- coroutines -----------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine '{method ?? routine.GetType().Name}' couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, method = method };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (true)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); moved = false; co.stack.Clear(); co.stack.Push(top); }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0) continue;
                    co.done = true;
                    coroutines.Remove(co);
                    return;
                }
                if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitFor = top.Current;
                co.yieldFrame = Time.frameCount;
                if (co.waitFor is WaitForSeconds ws) co.resumeAt = Time.time + ws.seconds;
                return;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done || !coroutines.Contains(co)) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { coroutines.Remove(co); continue; }
                if ((co.waitFor is WaitForEndOfFrame) != endOfFrame) continue;
                // Any yielded value not matched here resumes in the first pass of a later frame,
                // whatever it is. This includes null, a WaitForFixedUpdate or an AsyncOperation.
                // Unity instead resumes WaitForFixedUpdate after the physics step and an
                // AsyncOperation when it completes.
                bool due = co.waitFor switch
                {
                    WaitForEndOfFrame _ => true,
                    WaitForSeconds _ => Time.time >= co.resumeAt && Time.frameCount > co.yieldFrame,
                    Coroutine other => other.done,
                    _ => Time.frameCount > co.yieldFrame,
                };
                if (due) Advance(co);
            }
        }

        // ---- destruction --------------------------------------------------------------------------

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj) pendingDestroys.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivated(go);
                CallOnDestroy(go);
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                roots.Remove(go);
                MarkDestroyed(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.isOn) { mb.isOn = false; Call(mb, "OnDisable"); }
                    if (mb.awoken) Call(mb, "OnDestroy");
                    coroutines.RemoveAll(co => co.owner == mb);
                    behaviours.Remove(mb);
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                if (mb.awoken) Call(mb, "OnDestroy");
            foreach (var child in go.transform.children.ToList()) CallOnDestroy(child.gameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) { behaviours.Remove(mb); coroutines.RemoveAll(co => co.owner == mb); }
            }
            foreach (var child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        // ---- queries ------------------------------------------------------------------------------

        internal static IEnumerable<GameObject> LiveRoots() => roots.Where(r => !r.destroyed && !r.isAsset).ToList();

        internal static IEnumerable<GameObject> LiveObjects()
        {
            var stack = new Stack<GameObject>(LiveRoots().Reverse());
            while (stack.Count > 0)
            {
                var go = stack.Pop();
                yield return go;
                for (int i = go.transform.children.Count - 1; i >= 0; i--) stack.Push(go.transform.children[i].gameObject);
            }
        }

        internal static IEnumerable<T> LiveComponents<T>() =>
            LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>());

        sealed class LoopContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback cb, object state)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            /// <summary>
            /// Runs the callback at once on whatever thread calls it. Unity's context, when called
            /// off the main thread, queues the callback and blocks until the main thread has run
            /// it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
            public void Clear() => queue.Clear();
            public void RunPending()
            {
                int n = queue.Count;
                while (n-- > 0 && queue.TryDequeue(out var item))
                    try { item.cb(item.state); } catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    /// <summary>Instantiate: copies a game object hierarchy and the serialized fields of its components.</summary>
    static class Cloner
    {
        static readonly Assembly engineAssembly = typeof(Cloner).Assembly;

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original.ShallowCopy();
            var map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
            Engine.building++;
            var clone = CopyHierarchy(source, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            clone.name = source.name + "(Clone)";
            if (parent != null) clone.transform.SetParent(parent, false);
            else { clone.transform.position = source.transform.position; clone.transform.rotation = source.transform.rotation; }
            if (position.HasValue) { clone.transform.position = position.Value; clone.transform.rotation = rotation.Value; }
            if (--Engine.building == 0) Engine.Awaken(clone);
            return map[original];
        }

        static GameObject CopyHierarchy(GameObject src, Dictionary<object, Object> map)
        {
            var go = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            go.tag = src.tag;
            go.layer = src.layer;
            go.SetActive(src.activeSelf);
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.children) CopyHierarchy(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<object, Object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (IsSerialized(f)) f.SetValue(dst, CloneValue(f.GetValue(src), map));
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsInitOnly) return false;
            if (f.DeclaringType.Assembly == engineAssembly) return true;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.Assembly == engineAssembly) return t.IsValueType || t.IsDefined(typeof(SerializableAttribute));
            return t.Assembly != typeof(object).Assembly && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute));
        }

        static object CloneValue(object v, Dictionary<object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CloneValue(a.GetValue(i), map), i);
                    return array;
                case IList list when v.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in list) copy.Add(CloneValue(item, map));
                    return copy;
            }
            var type = v.GetType();
            // Structs are returned as they are, so an Object reference held inside a serializable
            // struct keeps pointing at the original. Unity's Instantiate remaps such references
            // into the copy.
            if (type.IsValueType || !type.IsDefined(typeof(SerializableAttribute))) return v;
            var clone = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(v, clone, map);
            return clone;
        }
    }
}
