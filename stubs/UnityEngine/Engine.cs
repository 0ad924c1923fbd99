// Stand-in for the Unity player loop: object life, coroutines, scene loading and the frame. The player
// (player/) calls the public members here; the game's scripts never do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static string sceneToLoad;
        private static int frame;
        private static bool loading;
        internal static double time;

        /// <summary>Exceptions thrown by the scripts, logged and swallowed as Unity does.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        public static bool QuitRequested { get; internal set; }
        public static string LoadedScene { get; private set; }
        public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }

        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>Builds a scene with every field set before any Awake, then wakes it.</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            loading = true;
            try { scenes[name](); }
            finally { loading = false; }
            LoadedScene = name;
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null) Refresh(go);
        }

        internal static void RequestScene(string name) { sceneToLoad = name; }

        /// <summary>Ends the world: every object is destroyed, time starts again.</summary>
        public static void Reset()
        {
            Quit();
            coroutines.Clear();
            toDestroy.Clear();
            Errors.Clear();
            Resources.Clear();
            Input.Clear();
            sceneToLoad = null;
            LoadedScene = null;
            QuitRequested = false;
            time = 0;
            frame = 0;
        }

        /// <summary>One frame: scene load, Start, Update, coroutines, LateUpdate, OnGUI, end of frame, destroys.</summary>
        public static void Step()
        {
            // No FixedUpdate, physics step or collision message is part of this frame, while
            // Unity's loop calls FixedUpdate at its fixed timestep.
            frame++;
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                LoadScene(name);
            }
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (!b.started && b.enabledState && !b.destroyed)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            ForEachRunning("Update");
            // Only a null or WaitForSeconds yield is resumed here, besides the end-of-frame and
            // nested coroutines handled elsewhere; a coroutine that yields any other value, such
            // as 0, stays suspended, whereas Unity resumes it on the next frame.
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.frame < frame && (c.waitFor == null || (c.waitFor is WaitForSeconds && time + 1e-6 >= c.resumeAt)))
                    Resume(c);
            ForEachRunning("LateUpdate");
            GUILayout.BeginFrame();
            // OnGUI runs once per frame here, whereas Unity calls it several times a frame, once
            // for each GUI event such as layout, repaint and input.
            ForEachRunning("OnGUI");
            GUILayout.EndFrame();
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.waitFor is WaitForEndOfFrame)
                    Resume(c);
            foreach (Object o in toDestroy.ToArray())
            {
                if (o is Component && !(o is Transform)) RemoveComponent((Component)o);
                else if (o is GameObject) DestroyNow((GameObject)o);
            }
            toDestroy.Clear();
            coroutines.RemoveAll(c => c.done);
            Input.EndFrame();
            time += Time.deltaTime;
        }

        public static void Pause(bool pause) { ForEachRunning("OnApplicationPause", pause); }

        /// <summary>Quitting destroys every object, so OnDisable and OnDestroy run as they do in Unity.</summary>
        public static void Quit()
        {
            // OnApplicationQuit is never sent here, whereas Unity sends it to every script before
            // the objects are destroyed.
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null) DestroyNow(go);
        }

        private static void ForEachRunning(string method, params object[] args)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && b.enabledState && !b.destroyed) Call(b, method, args);
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.owner = go;
            go.components.Add(c);
            if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
        }

        /// <summary>Runs Awake, OnEnable and OnDisable where the subtree's active state has changed.</summary>
        internal static void Refresh(GameObject root)
        {
            if (loading || root.destroyed) return;
            foreach (GameObject go in Subtree(root))
            {
                bool active = go.activeInHierarchy;
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b == null || b.destroyed || b.enabledState == active) continue;
                    if (active && !go.activeInHierarchy) break;
                    if (active && !b.awakened)
                    {
                        b.awakened = true;
                        Call(b, "Awake");
                        if (b.destroyed || !go.activeInHierarchy) continue;
                    }
                    b.enabledState = active;
                    if (!active) StopCoroutines(b);
                    Call(b, active ? "OnEnable" : "OnDisable");
                }
            }
        }

        private static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
                foreach (Transform child in list[i].transform.children) list.Add(child.gameObject);
            return list;
        }

        internal static void DestroyLater(Object o)
        {
            if (o != null && !toDestroy.Contains(o)) toDestroy.Add(o);
        }

        private static void DestroyNow(GameObject root)
        {
            if (root.destroyed) return;
            List<GameObject> all = Subtree(root);
            foreach (GameObject go in all)
                foreach (Component c in go.components)
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b != null && b.enabledState) { b.enabledState = false; StopCoroutines(b); Call(b, "OnDisable"); }
                }
            foreach (GameObject go in all)
                foreach (Component c in go.components)
                    if (c is MonoBehaviour && ((MonoBehaviour)c).awakened) Call((MonoBehaviour)c, "OnDestroy");
            if (root.transform.parent != null) root.transform.parent.children.Remove(root.transform);
            foreach (GameObject go in all)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour) behaviours.Remove((MonoBehaviour)c);
                }
                objects.Remove(go);
            }
        }

        private static void RemoveComponent(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null)
            {
                if (b.enabledState) { b.enabledState = false; StopCoroutines(b); Call(b, "OnDisable"); }
                if (b.awakened) Call(b, "OnDestroy");
                behaviours.Remove(b);
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        /// <summary>
        /// Clones a GameObject with its children and components. Fields of the clones that point into the
        /// original hierarchy (objects, and arrays or lists of them) are pointed at the counterparts; other
        /// references are shared; each Renderer gets its own Material.
        /// </summary>
        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            bool wasLoading = loading;
            loading = true;
            GameObject copy;
            try
            {
                copy = CloneTree(original, null, map);
                foreach (Object o in map.Values.ToArray())
                    if (o is Component && !(o is Transform)) Remap(o, map);
            }
            finally { loading = wasLoading; }
            copy.name = original.name + "(Clone)";
            Refresh(copy);
            return copy;
        }

        private static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(original.name);
            map[original] = go;
            map[original.transform] = go.transform;
            if (parent != null) go.transform.parent = parent;
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localRotation = original.transform.localRotation;
            go.transform.localScale = original.transform.localScale;
            if (!original.activeSelf) go.SetActive(false);
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                Component clone = c.CloneRaw();
                clone.Renew();
                if (clone is MonoBehaviour)
                {
                    MonoBehaviour b = (MonoBehaviour)clone;
                    b.awakened = b.enabledState = b.started = false;
                }
                if (clone is Renderer) ((Renderer)clone).material = new Material(((Renderer)c).material);
                Attach(go, clone);
                map[c] = clone;
            }
            foreach (Transform child in original.transform.children.ToArray())
                CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        private static void Remap(Object clone, Dictionary<Object, Object> map)
        {
            for (Type t = clone.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(clone);
                    Object mapped;
                    if (value is Object && map.TryGetValue((Object)value, out mapped)) f.SetValue(clone, mapped);
                    else if (value is Array && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                    {
                        Array array = (Array)((Array)value).Clone();
                        for (int i = 0; i < array.Length; i++)
                        {
                            Object item = array.GetValue(i) as Object;
                            if (item != null && map.TryGetValue(item, out mapped)) array.SetValue(mapped, i);
                        }
                        f.SetValue(clone, array);
                    }
                    else if (value is IList && f.FieldType.IsGenericType && typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
                    {
                        IList list = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (object item in (IList)value)
                            list.Add(item is Object && map.TryGetValue((Object)item, out mapped) ? mapped : item);
                        f.SetValue(clone, list);
                    }
                }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { routine = routine, owner = owner };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                c.done = true;
                return c;
            }
            coroutines.Add(c);
            Resume(c);
            return c;
        }

        private static void Resume(Coroutine c)
        {
            if (c.done) return;
            if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            if (!more)
            {
                c.done = true;
                foreach (Coroutine waiter in c.waiters.ToArray()) Resume(waiter);
                return;
            }
            c.waitFor = c.routine.Current;
            c.frame = frame;
            if (c.waitFor is WaitForSeconds) c.resumeAt = time + ((WaitForSeconds)c.waitFor).seconds;
            Coroutine child = c.waitFor as Coroutine;
            if (child != null)
            {
                if (child.done) Resume(c);
                else child.waiters.Add(c);
            }
        }

        private static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == (object)owner) c.done = true;
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
            methods[key] = found;
            return found;
        }

        private static void Call(MonoBehaviour b, string name, params object[] args)
        {
            MethodInfo m = FindMethod(b.GetType(), name, args.Length);
            if (m != null) Invoke(b, m, args);
        }

        internal static void Invoke(object target, MethodInfo m, object[] args)
        {
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        private static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogError(e.ToString());
        }
    }
}
