// Stand-in for the Unity engine's player loop, scene loading, Instantiate and Resources. Not Unity
// itself: scenes and prefabs are built by registered C# builders instead of .unity/.prefab files,
// and a frame runs when the start asks for one (../shared/design.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> sRoots = new List<GameObject>();
        static readonly List<Object> sDestroyQueue = new List<Object>();
        static readonly Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> sPrefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> sPrefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, MethodInfo> sMessages = new Dictionary<string, MethodInfo>();
        static string sPendingScene;
        static bool sBuildingScene;

        /// <summary>
        /// Called once a frame on the main thread before the scripts' Update (network traffic).
        /// </summary>
        public static event Action FrameHook;

        internal static bool BuildingPrefab { get; private set; }
        internal static string ActiveSceneName { get; private set; }

        public static void RegisterScene(string name, Action build)
        {
            sScenes[name] = build;
        }

        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            sPrefabBuilders[path] = build;
        }

        /// <summary>
        /// Clears every object and registration, for a fresh start in the same process.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject root in sRoots.ToArray())
            {
                DestroyNow(root);
            }
            sRoots.Clear();
            sDestroyQueue.Clear();
            sScenes.Clear();
            sPrefabBuilders.Clear();
            sPrefabs.Clear();
            sPendingScene = null;
            ActiveSceneName = null;
            FrameHook = null;
            Quit();
            QuitHook = null;
            Input.Reset();
            Screen.Reset();
            PlayerPrefs.Reload();
        }

        internal static void AddRoot(GameObject go)
        {
            if (!go.mIsAsset && !sRoots.Contains(go))
            {
                sRoots.Add(go);
            }
        }

        internal static void RemoveRoot(GameObject go)
        {
            sRoots.Remove(go);
        }

        internal static IEnumerable<GameObject> All(bool activeOnly)
        {
            foreach (GameObject root in sRoots.ToArray())
            {
                foreach (GameObject go in Walk(root, activeOnly))
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<GameObject> AllActive()
        {
            return All(true);
        }

        /// <summary>
        /// Depth first, in sibling order: the order things are drawn, so later ones are on top.
        /// Roots with a Canvas draw by its sortingOrder.
        /// </summary>
        public static IEnumerable<GameObject> DrawOrder()
        {
            List<GameObject> roots = new List<GameObject>(sRoots);
            List<GameObject> sorted = new List<GameObject>();
            foreach (GameObject r in roots)
            {
                int order = Order(r);
                int i = sorted.Count;
                while (i > 0 && Order(sorted[i - 1]) > order)
                {
                    i--;
                }
                sorted.Insert(i, r);
            }
            foreach (GameObject root in sorted)
            {
                foreach (GameObject go in Walk(root, true))
                {
                    yield return go;
                }
            }
        }

        static int Order(GameObject root)
        {
            Canvas c = root.GetComponent<Canvas>();
            return c == null ? 0 : c.sortingOrder;
        }

        public static IEnumerable<GameObject> Walk(GameObject go, bool activeOnly)
        {
            if (go.mDestroyed || (activeOnly && !go.mActiveSelf))
            {
                yield break;
            }
            yield return go;
            foreach (Transform c in go.transform.mChildren.ToArray())
            {
                foreach (GameObject g in Walk(c.gameObject, activeOnly))
                {
                    yield return g;
                }
            }
        }

        public static string PathOf(GameObject go)
        {
            Transform p = go.transform.parent;
            return p == null ? go.name : PathOf(p.gameObject) + "/" + go.name;
        }

        /// <summary>
        /// Finds an object of the loaded scenes by name or path, inactive ones too.
        /// </summary>
        public static GameObject FindAny(string name, int index = 0)
        {
            foreach (GameObject go in All(false))
            {
                string path = PathOf(go);
                if ((go.name == name || path == name || path.EndsWith("/" + name)) && index-- == 0)
                {
                    return go;
                }
            }
            return null;
        }

        public static string ActiveScene
        {
            get { return ActiveSceneName; }
        }

        /// <summary>
        /// Called when the program ends (closes connections).
        /// </summary>
        public static event Action QuitHook;

        public static void Quit()
        {
            if (QuitHook != null)
            {
                QuitHook();
            }
        }

        // ---- messages ----

        internal static void Send(Component c, string message)
        {
            Type t = c.GetType();
            string key = t.FullName + ":" + message;
            MethodInfo m;
            if (!sMessages.TryGetValue(key, out m))
            {
                for (Type k = t; k != null && k != typeof(MonoBehaviour); k = k.BaseType)
                {
                    // Only parameterless methods are looked up, and the return value of Invoke is
                    // dropped. A Start declared as an IEnumerator therefore only creates its
                    // enumerator, and its body never runs. Unity would start it as a coroutine.
                    m = k.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (m != null)
                    {
                        break;
                    }
                }
                sMessages[key] = m;
            }
            if (m != null)
            {
                try
                {
                    m.Invoke(c, null);
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        internal static void AwakeComponent(Component c)
        {
            if (c.mAwoken || c.mDestroyed || sBuildingScene || c.gameObject.mIsAsset)
            {
                return;
            }
            c.mAwoken = true;
            if (c is MonoBehaviour)
            {
                Send(c, "Awake");
            }
        }

        /// <summary>
        /// Runs Awake on the components of the active objects in this tree that have not woken.
        /// </summary>
        internal static void Awaken(GameObject go)
        {
            if (sBuildingScene || go.mIsAsset)
            {
                return;
            }
            foreach (GameObject g in new List<GameObject>(Walk(go, true)))
            {
                if (!g.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in g.mComponents.ToArray())
                {
                    AwakeComponent(c);
                }
            }
        }

        // ---- destroy ----

        internal static void Destroy(Object obj)
        {
            if (obj != null && !sDestroyQueue.Contains(obj))
            {
                sDestroyQueue.Add(obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.mDestroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.mChildren.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.mComponents.ToArray())
                {
                    DestroyComponent(c);
                }
                go.mDestroyed = true;
                if (go.transform.mParent != null)
                {
                    go.transform.mParent.mChildren.RemoveAll(t => ReferenceEquals(t, go.transform));
                }
                sRoots.RemoveAll(r => ReferenceEquals(r, go));
                return;
            }
            DestroyComponent((Component)obj);
            ((Component)obj).gameObject.mComponents.RemoveAll(c => ReferenceEquals(c, obj));
        }

        static void DestroyComponent(Component c)
        {
            if (c.mDestroyed)
            {
                return;
            }
            if (c is MonoBehaviour && c.mAwoken)
            {
                Send(c, "OnDestroy");
            }
            c.mDestroyed = true;
        }

        // ---- scenes ----

        public static void LoadScene(string name)
        {
            sPendingScene = name;
        }

        static void LoadSceneNow(string name)
        {
            foreach (GameObject root in sRoots.ToArray())
            {
                if (!root.mPersistent)
                {
                    DestroyNow(root);
                }
            }
            Action build;
            if (!sScenes.TryGetValue(name, out build))
            {
                // Loading a scene name that has no builder throws here. With
                // SceneManager.LoadScene, the throw happens at the end of the next Frame. Unity
                // logs an error instead.
                throw new ArgumentException("Scene '" + name + "' is not registered");
            }
            ActiveSceneName = name;
            int first = sRoots.Count;
            sBuildingScene = true;
            try
            {
                build();
            }
            finally
            {
                sBuildingScene = false;
            }
            foreach (GameObject root in sRoots.GetRange(first, sRoots.Count - first))
            {
                Awaken(root);
            }
        }

        /// <summary>
        /// Loads the first scene at once, as the player does at startup.
        /// </summary>
        public static void Start(string scene)
        {
            LoadSceneNow(scene);
        }

        // ---- frame ----

        /// <summary>
        /// While this answers true (a connection is open), frames keep real time at 60 a second.
        /// </summary>
        public static Func<bool> RealTime;

        public static void RunFrames(int count)
        {
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; i < count; i++)
            {
                Frame();
                if (RealTime != null && RealTime())
                {
                    long due = (long)((i + 1) * 1000.0 / 60.0);
                    if (clock.ElapsedMilliseconds < due)
                    {
                        System.Threading.Thread.Sleep((int)(due - clock.ElapsedMilliseconds));
                    }
                }
            }
        }

        /// <summary>
        /// Each frame sends scripts only Start and Update. Awake and OnDestroy are sent from other
        /// methods of this stub. Unlike Unity, this stub never sends FixedUpdate, LateUpdate,
        /// OnEnable or OnDisable, so enabling a behaviour or activating an object runs none of
        /// those messages.
        /// </summary>
        public static void Frame()
        {
            Input.BeginFrame();
            if (FrameHook != null)
            {
                FrameHook();
            }
            EventSystem.DispatchPointer();

            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in AllActive())
            {
                foreach (Component c in go.mComponents)
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && b.mAwoken && !b.mStarted && b.enabled)
                    {
                        list.Add(b);
                    }
                }
            }
            foreach (Behaviour b in list)
            {
                if (!b.mDestroyed && !b.mStarted && b.isActiveAndEnabled)
                {
                    b.mStarted = true;
                    if (b is MonoBehaviour)
                    {
                        Send(b, "Start");
                    }
                }
            }

            list.Clear();
            foreach (GameObject go in AllActive())
            {
                foreach (Component c in go.mComponents)
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && b.mStarted && b.enabled)
                    {
                        list.Add(b);
                    }
                }
            }
            foreach (Behaviour b in list)
            {
                if (!b.mDestroyed && b.isActiveAndEnabled)
                {
                    if (b is MonoBehaviour)
                    {
                        Send(b, "Update");
                    }
                    else if (b is Animator)
                    {
                        ((Animator)b).Advance();
                    }
                }
            }

            while (sDestroyQueue.Count > 0)
            {
                Object o = sDestroyQueue[0];
                sDestroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            if (sPendingScene != null)
            {
                string name = sPendingScene;
                sPendingScene = null;
                LoadSceneNow(name);
            }
        }

        // ---- instantiate ----

        internal static Object Instantiate(Object original)
        {
            GameObject src = original is Component ? ((Component)original).gameObject : (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<KeyValuePair<Component, Component>> copies = new List<KeyValuePair<Component, Component>>();
            bool prefab = BuildingPrefab;
            BuildingPrefab = false;
            GameObject copy;
            try
            {
                copy = Clone(src, null, map, copies);
                foreach (KeyValuePair<Component, Component> c in copies)
                {
                    CopyFields(c.Key, c.Value, map);
                }
            }
            finally
            {
                BuildingPrefab = prefab;
            }
            Awaken(copy);
            return original is Component ? map[original] : copy;
        }

        static GameObject Clone(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> copies)
        {
            GameObject go = new GameObject(parent == null ? src.name + "(Clone)" : src.name);
            go.mActiveSelf = src.mActiveSelf;
            RectTransform st = (RectTransform)src.transform;
            RectTransform t = (RectTransform)go.transform;
            if (parent != null)
            {
                RemoveRoot(go);
                t.mParent = parent;
                parent.mChildren.Add(t);
            }
            t.localPosition = st.localPosition;
            t.localScale = st.localScale;
            t.localRotation = st.localRotation;
            t.sizeDelta = st.sizeDelta;
            t.offsetMin = st.offsetMin;
            t.offsetMax = st.offsetMax;
            map[src] = go;
            map[st] = t;
            foreach (Component c in src.mComponents)
            {
                if (c is Transform || c.mDestroyed)
                {
                    continue;
                }
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.mGameObject = go;
                go.mComponents.Add(n);
                map[c] = n;
                copies.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in src.transform.mChildren)
            {
                Clone(child.gameObject, t, map, copies);
            }
            return go;
        }

        /// <summary>
        /// Engine components copy all their state; scripts copy public and [SerializeField] fields.
        /// </summary>
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly)
                    {
                        continue;
                    }
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                    {
                        continue;
                    }
                    // Values that are not engine objects, arrays of them, or events are copied as
                    // references. A List or a serializable class in a script field is then shared
                    // between the original and the clone. Unity gives the clone its own copy of
                    // such serialized values.
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        internal static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (o != null)
            {
                Object n;
                return map.TryGetValue(o, out n) ? n : o;
            }
            Array a = value as Array;
            if (a != null && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            UnityEventBase e = value as UnityEventBase;
            if (e != null)
            {
                return e.CloneRemapped(map);
            }
            List<EventTrigger.Entry> entries = value as List<EventTrigger.Entry>;
            if (entries != null)
            {
                List<EventTrigger.Entry> copy = new List<EventTrigger.Entry>();
                foreach (EventTrigger.Entry en in entries)
                {
                    EventTrigger.Entry ne = new EventTrigger.Entry();
                    ne.eventID = en.eventID;
                    ne.callback = (EventTrigger.TriggerEvent)en.callback.CloneRemapped(map);
                    copy.Add(ne);
                }
                return copy;
            }
            return value;
        }

        // ---- resources ----

        public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static Object LoadResource(string path)
        {
            GameObject prefab;
            if (sPrefabs.TryGetValue(path, out prefab))
            {
                return prefab;
            }
            Func<GameObject> build;
            if (sPrefabBuilders.TryGetValue(path, out build))
            {
                BuildingPrefab = true;
                try
                {
                    prefab = build();
                }
                finally
                {
                    BuildingPrefab = false;
                }
                prefab.name = Path.GetFileName(path);
                sPrefabs[path] = prefab;
                return prefab;
            }
            string file = Path.Combine(ResourcesRoot, path);
            // Only the file's existence is checked, and the clip carries just a name. Unity loads
            // the audio data into the clip.
            if (File.Exists(file + ".wav"))
            {
                AudioClip clip = new AudioClip();
                clip.name = Path.GetFileName(path);
                return clip;
            }
            // The sprite carries only a name, and no image data is read. Unity loads the texture.
            if (File.Exists(file + ".png"))
            {
                Sprite s = new Sprite();
                s.name = Path.GetFileName(path);
                return s;
            }
            return null;
        }

        internal static Sprite[] LoadSprites(string path)
        {
            string dir = Path.Combine(ResourcesRoot, path);
            List<Sprite> list = new List<Sprite>();
            if (Directory.Exists(dir))
            {
                string[] files = Directory.GetFiles(dir, "*.png");
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string f in files)
                {
                    Sprite s = new Sprite();
                    s.name = Path.GetFileNameWithoutExtension(f);
                    list.Add(s);
                }
            }
            return list.ToArray();
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            return Engine.LoadResource(path);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(Sprite))
            {
                return (T[])(object)Engine.LoadSprites(path);
            }
            // Any type other than Sprite gives an empty array here. Unity loads every asset of
            // that type found at the path.
            return new T[0];
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }

        public static Scene GetActiveScene()
        {
            Scene s;
            s.name = Engine.ActiveSceneName;
            return s;
        }
    }
}

namespace UnityEngine.AI
{
    /// <summary>
    /// The scripts import this namespace and use nothing from it.
    /// </summary>
    internal static class Unused
    {
    }
}
