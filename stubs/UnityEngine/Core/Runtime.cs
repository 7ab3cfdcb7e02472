// Stand-in for the Unity engine's player loop: object registry, lifecycle calls, coroutines, Invoke, destroy queue, scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Runtime
    {
        /// <summary>
        /// Only these eight messages are looked up. FixedUpdate, OnApplicationQuit and the
        /// collision and trigger messages that Unity sends are never called by this stub.
        /// </summary>
        internal sealed class Methods { public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy; }
        internal sealed class SceneData { public int handle, buildIndex; public string name; }
        sealed class InvokeEntry { public MonoBehaviour mb; public string name; public float time, rate; public int frame; }
        sealed class SceneOp { public string name; public LoadSceneMode mode; public int unload; public AsyncOperation op; }

        const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal const int DontDestroyScene = -1;
        internal const string FirstSceneName = "Startup";

        static readonly Dictionary<Type, Methods> s_Methods = new Dictionary<Type, Methods>();
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static bool s_ObjectsDirty;
        static readonly List<Component> s_Updaters = new List<Component>();
        static readonly List<Component> s_PendingStart = new List<Component>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> s_DelayedDestroy = new List<KeyValuePair<Object, float>>();
        static readonly HashSet<Object> s_Dying = new HashSet<Object>();
        static readonly List<SceneData> s_Scenes = new List<SceneData>();
        static readonly List<SceneOp> s_SceneOps = new List<SceneOp>();
        static readonly Dictionary<string, int> s_BuildIndex = new Dictionary<string, int>();
        static readonly SceneData s_DontDestroy = new SceneData { handle = DontDestroyScene, buildIndex = -1, name = "DontDestroyOnLoad" };
        static int s_NextScene;
        static int s_Phase;
        internal static int ActiveScene;

        static Runtime() { ResetScenes(); }

        static void ResetScenes()
        {
            s_Scenes.Clear();
            s_SceneOps.Clear();
            s_BuildIndex.Clear();
            ActiveScene = AddScene(FirstSceneName).handle;
        }

        internal static Methods MethodsOf(Type t)
        {
            if (!s_Methods.TryGetValue(t, out var m))
                s_Methods[t] = m = new Methods
                {
                    Awake = FindMethod(t, "Awake", 0), OnEnable = FindMethod(t, "OnEnable", 0), Start = FindMethod(t, "Start", 0),
                    Update = FindMethod(t, "Update", 0), LateUpdate = FindMethod(t, "LateUpdate", 0), OnGUI = FindMethod(t, "OnGUI", 0),
                    OnDisable = FindMethod(t, "OnDisable", 0), OnDestroy = FindMethod(t, "OnDestroy", 0),
                };
            return m;
        }

        internal static MethodInfo FindMethod(Type t, string name, int paramCount)
        {
            for (; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var m in t.GetMethods(AllInstance))
                    if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition) return m;
            return null;
        }

        static void Call(Component c, MethodInfo m)
        {
            if (m == null || c.m_Destroyed) return;
            try
            {
                var r = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
                if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e, m.Name);
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        // registry
        internal static List<GameObject> LiveObjects()
        {
            if (s_ObjectsDirty) { s_Objects.RemoveAll(o => o.m_Destroyed); s_ObjectsDirty = false; }
            return s_Objects;
        }
        internal static void Register(GameObject go) => s_Objects.Add(go);
        internal static void Register(Component c)
        {
            var m = MethodsOf(c.GetType());
            if (m.Update != null || m.LateUpdate != null || m.OnGUI != null) s_Updaters.Add(c);
            s_PendingStart.Add(c);
        }

        // lifecycle
        static bool IsEnabled(Component c) => !(c is Behaviour b) || b.m_EnabledFlag;

        internal static void AwakeAndEnable(Component c)
        {
            if (c.m_Destroyed) return;
            if (!c.m_Awoken) { c.m_Awoken = true; Call(c, MethodsOf(c.GetType()).Awake); }
            if (!c.m_Destroyed && !c.m_OnEnableCalled && IsEnabled(c) && c.m_GameObject.activeInHierarchy)
            {
                c.m_OnEnableCalled = true;
                Call(c, MethodsOf(c.GetType()).OnEnable);
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                AwakeAndEnable(c);
            }
            foreach (var ch in go.transform.m_Children.ToArray())
                if (ch.m_GameObject.m_ActiveSelf && go.activeInHierarchy) Activate(ch.m_GameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
            }
            foreach (var ch in go.transform.m_Children.ToArray())
                if (ch.m_GameObject.m_ActiveSelf) Deactivate(ch.m_GameObject);
        }

        static void Disable(Component c)
        {
            if (!c.m_OnEnableCalled) return;
            c.m_OnEnableCalled = false;
            Call(c, MethodsOf(c.GetType()).OnDisable);
        }

        internal static void SetEnabledState(Behaviour b, bool on)
        {
            if (on) AwakeAndEnable(b); else Disable(b);
        }

        // destroy
        internal static void ScheduleDestroy(Object o, float t)
        {
            if (t <= 0f) s_DestroyQueue.Add(o);
            else s_DelayedDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + t));
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed || !s_Dying.Add(o)) return;
            try
            {
                if (o is GameObject go) DestroyGameObject(go);
                else if (o is Transform t) Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                else if (o is Component c) DestroyComponent(c);
                else o.m_Destroyed = true;
            }
            finally { s_Dying.Remove(o); }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy) Deactivate(go);
            var tr = go.transform;
            tr.m_Parent?.m_Children.Remove(tr);
            DestroyTree(go);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (c.m_Awoken && !(c is Transform)) Call(c, MethodsOf(c.GetType()).OnDestroy);
                Forget(c);
            }
            foreach (var ch in go.transform.m_Children.ToArray()) DestroyTree(ch.m_GameObject);
            foreach (var c in go.m_Components) c.m_Destroyed = true;
            go.m_Destroyed = true;
            s_ObjectsDirty = true;
        }

        static void DestroyComponent(Component c)
        {
            Disable(c);
            if (c.m_Awoken) Call(c, MethodsOf(c.GetType()).OnDestroy);
            Forget(c);
            c.m_GameObject.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        static void Forget(Component c)
        {
            if (c is MonoBehaviour mb) { StopCoroutines(mb, co => true); CancelInvoke(mb, null); }
        }

        static void ProcessDestroys()
        {
            for (int i = s_DelayedDestroy.Count - 1; i >= 0; i--)
                if (s_DelayedDestroy[i].Value <= Time.time) { s_DestroyQueue.Add(s_DelayedDestroy[i].Key); s_DelayedDestroy.RemoveAt(i); }
            while (s_DestroyQueue.Count > 0)
            {
                var batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (var o in batch) if (!(o is null)) DestroyNow(o);
            }
        }

        // coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!mb.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(mb, routine, method);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0) { co.m_Done = true; return; }
                var top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.m_Done = true; return; }
                if (co.m_Done) return;
                if (!more) { co.m_Stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = y;
                co.m_WaitFrame = y is WaitForEndOfFrame && s_Phase == 1 ? Time.frameCount - 1 : Time.frameCount;
                if (y is WaitForSeconds w) co.m_WaitUntil = Time.time + w.m_Seconds;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            var w = co.m_Wait;
            if (w is WaitForEndOfFrame) return endOfFrame && Time.frameCount > co.m_WaitFrame;
            if (endOfFrame) return false;
            if (w is Coroutine c) return c.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            if (Time.frameCount <= co.m_WaitFrame) return false;
            // Any other yielded value resumes on a later frame's coroutine pass, including null
            // and WaitForFixedUpdate. There is no fixed-step phase here, whereas Unity resumes
            // WaitForFixedUpdate after its physics step.
            return !(w is WaitForSeconds) || Time.time >= co.m_WaitUntil;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            for (int i = 0; i < s_Coroutines.Count; i++)
            {
                var co = s_Coroutines[i];
                if (co.m_Done) continue;
                if (!co.m_Owner || !co.m_Owner.m_GameObject.activeInHierarchy) { co.m_Done = true; continue; }
                if (Ready(co, endOfFrame)) Advance(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> match)
        {
            foreach (var c in s_Coroutines) if (c.m_Owner == (object)mb && match(c)) c.m_Done = true;
        }

        // Invoke
        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate) =>
            s_Invokes.Add(new InvokeEntry { mb = mb, name = name, time = Time.time + time, rate = rate, frame = Time.frameCount });
        internal static void CancelInvoke(MonoBehaviour mb, string name) => s_Invokes.RemoveAll(e => e.mb == (object)mb && (name == null || e.name == name));

        static void RunInvokes()
        {
            foreach (var e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e)) continue;
                if (!e.mb) { s_Invokes.Remove(e); continue; }
                if (Time.frameCount <= e.frame || Time.time < e.time) continue;
                if (e.rate > 0f) { e.time += e.rate; e.frame = Time.frameCount; } else s_Invokes.Remove(e);
                var m = FindMethod(e.mb.GetType(), e.name, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.mb.GetType().Name + "." + e.name + " couldn't be called.");
                else Call(e.mb, m);
            }
        }

        // scenes
        static SceneData AddScene(string name)
        {
            // Any scene name loads here and gets the next unused build index the first time it is
            // seen. Unity loads only scenes listed in the build settings and logs an error for
            // others.
            if (!s_BuildIndex.TryGetValue(name, out int idx)) s_BuildIndex[name] = idx = s_BuildIndex.Count;
            var s = new SceneData { handle = ++s_NextScene, name = name, buildIndex = idx };
            s_Scenes.Add(s);
            return s;
        }
        internal static SceneData GetScene(int handle) => handle == DontDestroyScene ? s_DontDestroy : s_Scenes.Find(s => s.handle == handle);
        internal static int SceneCount => s_Scenes.Count;
        internal static int SceneAt(int i) => s_Scenes[i].handle;
        internal static GameObject[] Roots(int handle) => LiveObjects().FindAll(o => o.m_Scene == handle && o.transform.m_Parent == null).ToArray();

        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            s_SceneOps.Add(new SceneOp { name = name, mode = mode, op = op });
            return op;
        }
        internal static AsyncOperation QueueUnload(int handle)
        {
            var op = new AsyncOperation();
            s_SceneOps.Add(new SceneOp { unload = handle, op = op });
            return op;
        }

        static void ProcessSceneOps()
        {
            while (s_SceneOps.Count > 0)
            {
                var op = s_SceneOps[0];
                s_SceneOps.RemoveAt(0);
                if (op.name == null) UnloadScene(op.unload);
                else if (op.mode == LoadSceneMode.Single)
                {
                    foreach (var s in s_Scenes.ToArray()) UnloadScene(s.handle);
                    ActiveScene = AddScene(op.name).handle;
                }
                else AddScene(op.name);
                op.op.Finish();
            }
        }

        static void UnloadScene(int handle)
        {
            foreach (var go in Roots(handle)) DestroyNow(go);
            // The last loaded scene can be unloaded here, leaving none. Unity refuses to unload
            // the last loaded scene.
            s_Scenes.RemoveAll(s => s.handle == handle);
            if (ActiveScene == handle && s_Scenes.Count > 0) ActiveScene = s_Scenes[0].handle;
        }

        // frame
        internal static void Step(float dt)
        {
            ProcessSceneOps();
            Time.Advance(dt);
            s_Phase = 1;
            try
            {
                for (int i = 0; i < s_PendingStart.Count; i++)
                {
                    var c = s_PendingStart[i];
                    if (c.m_Destroyed) { s_PendingStart.RemoveAt(i--); continue; }
                    if (!c.m_Awoken || !IsEnabled(c) || !c.m_GameObject.activeInHierarchy) continue;
                    s_PendingStart.RemoveAt(i--);
                    c.m_Started = true;
                    Call(c, MethodsOf(c.GetType()).Start);
                }
                RunUpdaters(m => m.Update);
                RunInvokes();
                RunCoroutines(false);
                RunUpdaters(m => m.LateUpdate);
                RunUpdaters(m => m.OnGUI);
                s_Phase = 2;
                RunCoroutines(true);
                ProcessDestroys();
                ProcessSceneOps();
            }
            finally
            {
                s_Phase = 0;
                Input.EndFrame();
            }
        }

        static void RunUpdaters(Func<Methods, MethodInfo> pick)
        {
            s_Updaters.RemoveAll(c => c.m_Destroyed);
            foreach (var c in s_Updaters.ToArray())
            {
                if (c.m_Destroyed || !c.m_Started || !IsEnabled(c) || !c.m_GameObject.activeInHierarchy) continue;
                Call(c, pick(MethodsOf(c.GetType())));
            }
        }

        internal static void ResetAll()
        {
            foreach (var go in LiveObjects().ToArray()) if (!go.m_Destroyed && go.transform.m_Parent == null) DestroyNow(go);
            foreach (var go in LiveObjects().ToArray()) DestroyNow(go);
            s_Objects.Clear();
            s_Updaters.Clear();
            s_PendingStart.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
            s_DelayedDestroy.Clear();
            ResetScenes();
        }
    }
}
