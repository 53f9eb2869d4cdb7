// Stand-in for the Unity player loop (not rebuilt): what the engine does between the scripts -
// scenes built by the host and loaded by name or build index, Awake/Start/Update/OnDestroy/
// OnApplicationQuit and the collision message, coroutines, Destroy at the end of the frame, and a
// frame of 1/30 s of game time. The host calls Engine; the game's scripts never do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every Step adds exactly this much game time, however much real time passed; in Unity the
        /// frame time follows the real clock and varies from frame to frame.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static bool loading;
        static int pendingScene = -1;

        internal static double time;
        internal static long frame;

        public static string SceneName { get; private set; }
        public static bool QuitRequested { get; internal set; }

        /// <summary>Registers a scene under the next build index; the action creates its objects.</summary>
        public static void RegisterScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }

        /// <summary>Marks a built object as an asset (a prefab): out of the scene, never woken.</summary>
        public static GameObject MakePrefab(GameObject go) { go.isAsset = true; return go; }

        /// <summary>The active objects of the loaded scenes, in the order they were made.</summary>
        public static IEnumerable<GameObject> SceneObjects() { return LiveObjects().Where(o => o.activeInHierarchy); }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            for (int i = 0; i < objects.Count; i++)
                if (InScene(objects[i])) yield return objects[i];
        }

        static bool InScene(GameObject go)
        {
            if (go.destroyed) return false;
            var t = go.transform;
            while (t.parentTransform != null) t = t.parentTransform;
            return !t.gameObject.isAsset;
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (!loading && c.gameObject.activeInHierarchy && InScene(c.gameObject)) Awake(mb);
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive || !InScene(go)) return;
            foreach (var g in Subtree(go))
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        if (now && !loading && g.activeInHierarchy) Awake(mb);
                        if (!now) StopCoroutines(mb, x => true);
                    }
        }

        static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToArray())
                foreach (var g in Subtree(child.gameObject)) yield return g;
        }

        internal static void KeepOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            var t = go.transform;
            while (t.parentTransform != null) t = t.parentTransform;
            t.gameObject.keepOnLoad = true;
        }

        // ---- scenes ----

        public static void LoadScene(string name)
        {
            int index = scenes.FindIndex(s => s.Key == name);
            if (index < 0) Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not in the build.");
            else pendingScene = index;
        }

        public static void LoadScene(int index)
        {
            if (index < 0 || index >= scenes.Count) Debug.LogError("Scene with build index " + index + " couldn't be loaded.");
            else pendingScene = index;
        }

        static void DoLoad(int index)
        {
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            SceneName = scenes[index].Key;
            Debug.Log("[Scene] " + SceneName);
            int first = objects.Count;
            loading = true;
            try { scenes[index].Value(); }
            finally { loading = false; }
            for (int i = first; i < objects.Count; i++)
                if (objects[i].activeInHierarchy && InScene(objects[i]))
                    foreach (var c in objects[i].components.ToArray())
                        if (c is MonoBehaviour mb) Awake(mb);
        }

        // ---- the frame ----

        /// <summary>Loads the first scene, or the one a script asked for, without running a frame.</summary>
        public static void LoadPending()
        {
            if (SceneName == null && pendingScene < 0) pendingScene = 0;
            if (pendingScene >= 0) { int s = pendingScene; pendingScene = -1; DoLoad(s); }
        }

        /// <summary>
        /// Input, Start, Update and coroutines run in the order Unity uses, but this frame has no
        /// FixedUpdate, LateUpdate or rendering pass.
        /// </summary>
        public static void Step()
        {
            frame++;
            time += FrameTime;
            Input.BeginFrame();

            foreach (var mb in behaviours.ToArray())
                if (mb.awakened && !mb.started && Runs(mb))
                {
                    mb.started = true;
                    var r = Invoke(mb, "Start", null);
                    if (r is IEnumerator e) StartCoroutine(mb, e, null);
                }

            // 2D physics advances once per frame by the whole frame time here, while Unity steps
            // it in fixed steps of Time.fixedDeltaTime, which can be none or several in one frame.
            Physics2D.Step(FrameTime);

            foreach (var mb in behaviours.ToArray())
                if (mb.started && Runs(mb)) Invoke(mb, "Update", null);

            foreach (var c in coroutines.ToArray())
                if (!c.done && Ready(c)) Advance(c);
            coroutines.RemoveAll(c => c.done);

            foreach (var d in destroyQueue.ToArray())
                if (d.Value <= time) { destroyQueue.Remove(d); DestroyNow(d.Key); }
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            LoadPending();
        }

        static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy && InScene(mb.gameObject); }

        /// <summary>OnApplicationQuit on every script, then the prefs are written.</summary>
        public static void Quit()
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.awakened && !mb.destroyed && InScene(mb.gameObject)) Invoke(mb, "OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        static void Awake(MonoBehaviour mb)
        {
            if (mb.awakened) return;
            mb.awakened = true;
            Invoke(mb, "Awake", null);
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "." + name;
            if (methods.TryGetValue(key, out var found)) return found;
            MethodInfo m = null;
            for (var t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1)
                    .OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
            methods[key] = m;
            return m;
        }

        /// <summary>Calls a script's message; an exception is printed and the frame goes on.</summary>
        internal static object Invoke(MonoBehaviour mb, string name, object arg)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine, methodName = name };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines)
                if (c.owner == (object)owner && which(c)) c.done = true;
        }

        static bool Ready(Coroutine c)
        {
            if (c.owner.destroyed) { c.done = true; return false; }
            if (c.waitFor != null) return c.waitFor.done;
            return frame >= c.resumeFrame && time >= c.resumeAt - 1e-6;
        }

        static void Advance(Coroutine c)
        {
            c.waitFor = null;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.resumeFrame = frame + 1;
                c.resumeAt = 0;
                if (y is WaitForSeconds w) { c.resumeAt = time + w.seconds; c.resumeFrame = 0; }
                else if (y is Coroutine other && !other.done) c.waitFor = other;
                return;
            }
        }

        // ---- destroy and instantiate ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj == null) return;
            destroyQueue.Add(new KeyValuePair<Object, double>(obj, time + delay));
        }

        static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (var g in Subtree(go).ToList())
                {
                    foreach (var c in g.components.ToArray()) DestroyComponent(c);
                    g.destroyed = true;
                }
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
            }
            else if (obj is Component comp)
            {
                DestroyComponent(comp);
                comp.gameObject.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.awakened) Invoke(mb, "OnDestroy", null);
                StopCoroutines(mb, x => true);
            }
            c.destroyed = true;
        }

        internal static Object Clone(Object original, Transform parent, bool keepLocal)
        {
            var root = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(root, map);
            copy.name = root.name + "(Clone)";
            var fields = new List<Component>();
            foreach (var pair in map.ToArray())
                if (pair.Key is GameObject g)
                    foreach (var c in g.components)
                        if (!(c is Transform)) { var cc = (Component)c.ShallowCopy(); map[c] = cc; fields.Add(cc); }
            foreach (var cc in fields)
            {
                if (cc is MonoBehaviour mb) { mb.awakened = false; mb.started = false; }
                Remap(cc, map);
                cc.gameObject.components.Add(cc);
            }
            if (keepLocal) copy.transform.SetParent(parent, false);
            else copy.transform.position = root.transform.position;
            foreach (var cc in fields) if (cc is MonoBehaviour mb) behaviours.Add(mb);
            if (!loading)
                foreach (var g in Subtree(copy))
                    if (g.activeInHierarchy)
                        foreach (var c in g.components.ToArray())
                            if (c is MonoBehaviour mb) Awake(mb);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            if (!source.activeSelf) go.SetActive(false);
            var t = go.transform;
            t.localPosition = source.transform.localPosition;
            t.localScale = source.transform.localScale;
            t.localEulerAngles = source.transform.localEulerAngles;
            map[source] = go;
            map[source.transform] = t;
            foreach (var child in source.transform.children)
            {
                var c = CloneTree(child.gameObject, map);
                c.transform.parentTransform = t;
                t.children.Add(c.transform);
            }
            return go;
        }

        /// <summary>References into the copied hierarchy are pointed at the copy; lists and arrays are copied.</summary>
        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            // Every instance field of the copied script is walked, private and non-serialized ones
            // included, whereas Unity's Instantiate carries over only serialized fields.
            for (var type = c.GetType(); type != typeof(Object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
                    else if (v is Array arr)
                    {
                        var copy = (Array)arr.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out var m)) copy.SetValue(m, i);
                        f.SetValue(c, copy);
                    }
                    else if (v is IList list && v.GetType().IsGenericType)
                    {
                        var copy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out var m) ? m : e);
                        f.SetValue(c, copy);
                    }
                }
        }
    }
}
