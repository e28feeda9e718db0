// Stand-in for the Unity engine's player loop and scene management, with the calls a host program
// uses to drive it: scenes are built by builders the host registers by name, frames are run on
// request, and taps and UI presses are fed in as input. The renderer is not rebuilt: what is "on
// screen" is listed from the active objects' sprites, images, texts, GUI labels and playing sounds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        internal class SceneData
        {
            public string Name;
            public List<GameObject> Roots = new List<GameObject>();
        }

        private static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        private static readonly List<SceneData> _loaded = new List<SceneData>();
        private static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly List<Action> _sceneOps = new List<Action>();
        private static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        private static bool _initialised;
        private static SceneData _building;
        private static Action _pendingClick;

        internal static SceneData ActiveScene;
        internal static SceneData DontDestroyScene = new SceneData { Name = "DontDestroyOnLoad" };
        internal static readonly List<string> GuiLabels = new List<string>();

        /// <summary>Every line the game logged, in order.</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>Exceptions thrown by the game's messages and callbacks; the engine logs and goes on.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static SceneData CreationScene
        {
            get { return _building ?? ActiveScene; }
        }

        /// <summary>
        /// Sets the data and streaming-assets folders and drops every loaded scene, as a new start of
        /// the player; objects kept with DontDestroyOnLoad stay.
        /// </summary>
        public static void Configure(string a_persistentDataPath, string a_streamingAssetsPath)
        {
            foreach (SceneData scene in _loaded.ToList())
            {
                unload(scene);
            }
            _destroyQueue.Clear();
            _sceneOps.Clear();
            DG.Tweening.DOTween.KillAll();
            Log.Clear();
            Exceptions.Clear();
            Input.Clear();
            Time.timeScale = 1;
            System.IO.Directory.CreateDirectory(a_persistentDataPath);
            Application.persistentDataPath = a_persistentDataPath.TrimEnd('/');
            Application.streamingAssetsPath = a_streamingAssetsPath.TrimEnd('/');
            PlayerPrefs.Load();
        }

        public static void RegisterScene(string a_name, Action a_builder)
        {
            _builders[a_name] = a_builder;
        }

        /// <summary>
        /// Loads the first scene, then runs the [RuntimeInitializeOnLoadMethod] methods once per
        /// process, as the player does after its first scene.
        /// </summary>
        public static void Start(string a_firstScene)
        {
            build(a_firstScene, true);
            if (_initialised)
            {
                return;
            }
            _initialised = true;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!assembly.GetReferencedAssemblies().Any(a => a.Name == typeof(Engine).Assembly.GetName().Name))
                {
                    continue;
                }
                foreach (Type type in assembly.GetTypes())
                {
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        // The load type given to the attribute is not read. Every such method runs
                        // here after the first scene has been built and awakened, which Unity does
                        // only for the default AfterSceneLoad type.
                        if (method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null)
                        {
                            call(() => method.Invoke(null, null));
                        }
                    }
                }
            }
        }

        /// <summary>One frame: input, Start, Update, tweens, OnGUI, then destruction and scene changes.</summary>
        public static void Frame(float a_deltaTime = 1 / 60f)
        {
            Time.Advance(a_deltaTime);
            Input.BeginFrame();
            if (_pendingClick != null)
            {
                // A button's click comes with the release, before the scripts' Update.
                Action click = _pendingClick;
                _pendingClick = null;
                call(click);
            }
            if (Input.GetMouseButtonDown(0) && !Input.PressIsUI)
            {
                sendMouseDown();
            }
            List<MonoBehaviour> behaviours = activeBehaviours();
            foreach (MonoBehaviour mono in behaviours)
            {
                if (!mono._started && isRunning(mono))
                {
                    mono._started = true;
                    // Send only invokes the method. A Start that returns IEnumerator is called,
                    // but its enumerator is never stepped, unlike Unity, which runs such a Start
                    // as a coroutine.
                    Send(mono, "Start");
                }
            }
            foreach (MonoBehaviour mono in behaviours)
            {
                if (mono._started && isRunning(mono))
                {
                    Send(mono, "Update");
                }
            }
            // A frame here sends no FixedUpdate or LateUpdate and steps no coroutines, unlike
            // Unity's player loop, which sends LateUpdate after Update every frame.
            call(() => DG.Tweening.DOTween.Tick(Time.deltaTime, Time.unscaledDeltaTime));
            behaviours = activeBehaviours();
            LayoutGroup.ApplyAll(behaviours.OfType<LayoutGroup>());
            GuiLabels.Clear();
            foreach (MonoBehaviour mono in behaviours)
            {
                // OnGUI is sent once per frame here. Unity calls it at least twice per frame, once
                // for each GUI event such as layout and repaint. A script that relies on
                // Event.current sees no such events.
                Send(mono, "OnGUI");
            }
            for (int i = 0; i < _destroyQueue.Count; i++)
            {
                if (_destroyQueue[i].Value <= Time.time)
                {
                    Object target = _destroyQueue[i].Key;
                    _destroyQueue.RemoveAt(i--);
                    DestroyNow(target);
                }
            }
            List<Action> ops = new List<Action>(_sceneOps);
            _sceneOps.Clear();
            foreach (Action op in ops)
            {
                op();
            }
            Input.EndFrame();
        }

        /// <summary>Runs frames of a_frameTime until a_seconds of game time have passed.</summary>
        public static void Run(float a_seconds, float a_frameTime = 1 / 60f)
        {
            for (float t = 0; t < a_seconds; t += a_frameTime)
            {
                Frame(a_frameTime);
            }
        }

        /// <summary>A press and release at a world point of the main camera.</summary>
        public static void Tap(float a_x, float a_y)
        {
            press(Camera.main.WorldToScreenPoint(new Vector3(a_x, a_y, 0)));
        }

        /// <summary>A press and release at a screen point that no UI object takes.</summary>
        private static void press(Vector3 a_screen)
        {
            Input.QueuePress(a_screen, false);
            Frame();
            Frame();
        }

        /// <summary>
        /// Presses the UI object at a hierarchy path: its pointer-down handlers at the press, its
        /// Button's onClick at the release. The press also reaches Input, as a touch on a device
        /// does; on a canvas whose GraphicRaycaster is disabled it reaches Input alone. Returns
        /// false for an unknown path.
        /// </summary>
        public static bool Click(string a_path)
        {
            GameObject go = FindPath(a_path);
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }
            Transform canvas = go.transform;
            while (canvas != null && canvas.GetComponent<GraphicRaycaster>() == null)
            {
                canvas = canvas._parent;
            }
            if (canvas != null && !canvas.GetComponent<GraphicRaycaster>().enabled)
            {
                press(go.transform.position);
                return true;
            }
            EventSystem.current.currentSelectedGameObject = go;
            Button button = go.GetComponent<Button>();
            if (button == null)
            {
                foreach (IPointerDownHandler handler in go.GetComponents<IPointerDownHandler>())
                {
                    call(() => handler.OnPointerDown(new PointerEventData { position = go.transform.position }));
                }
            }
            Input.QueuePress(go.transform.position, true);
            Frame();
            if (button != null)
            {
                _pendingClick = () => button.onClick.Invoke();
            }
            Frame();
            return true;
        }

        /// <summary>
        /// Scene root names and child names joined by '/'; a name that several siblings share takes
        /// its index among them, as in "Content/DigTile(Clone)[3]".
        /// </summary>
        public static GameObject FindPath(string a_path)
        {
            string[] parts = a_path.Split('/');
            IEnumerable<GameObject> level = AllRoots();
            GameObject found = null;
            foreach (string part in parts)
            {
                found = pick(level.ToList(), part);
                if (found == null)
                {
                    return null;
                }
                level = found.transform._children.Select(c => c.gameObject);
            }
            return found;
        }

        private static GameObject pick(List<GameObject> a_candidates, string a_part)
        {
            string name = a_part;
            int index = 0;
            if (a_part.EndsWith("]") && a_part.LastIndexOf('[') > 0)
            {
                int open = a_part.LastIndexOf('[');
                if (int.TryParse(a_part.Substring(open + 1, a_part.Length - open - 2), out index))
                {
                    name = a_part.Substring(0, open);
                }
                else
                {
                    index = 0;
                }
            }
            List<GameObject> named = a_candidates.Where(c => c.name == name).ToList();
            return index < named.Count ? named[index] : null;
        }

        public static string PathOf(GameObject a_go)
        {
            Transform parent = a_go.transform._parent;
            List<GameObject> siblings = parent == null ? (a_go._scene?.Roots ?? new List<GameObject>()) : parent._children.Select(c => c.gameObject).ToList();
            List<GameObject> named = siblings.Where(s => s.name == a_go.name).ToList();
            string part = named.Count > 1 ? a_go.name + "[" + named.IndexOf(a_go) + "]" : a_go.name;
            return parent == null ? part : PathOf(parent.gameObject) + "/" + part;
        }

        /// <summary>
        /// Each active object that shows something: its path, position, and what it shows or plays.
        /// </summary>
        public static List<string> ScreenLines()
        {
            List<string> lines = new List<string>();
            foreach (GameObject go in AllObjects(true))
            {
                List<string> shows = new List<string>();
                foreach (Component component in go._components)
                {
                    if (component is Behaviour b && !b.enabled)
                    {
                        continue;
                    }
                    if (component is SpriteRenderer sr && sr.sprite != null)
                    {
                        shows.Add("sprite " + sr.sprite.name);
                    }
                    else if (component is Image image && (image.sprite != null || image.fillAmount < 1))
                    {
                        shows.Add("image " + (image.sprite != null ? image.sprite.name : "-") + (image.fillAmount < 1 ? " fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : string.Empty));
                    }
                    else if (component is TMPro.TMP_Text text && !string.IsNullOrEmpty(text.text))
                    {
                        shows.Add("text \"" + text.text.Replace("\n", "\\n") + "\"");
                    }
                    else if (component is Button)
                    {
                        shows.Add("button");
                    }
                    else if (component is AudioSource audio && audio.isPlaying)
                    {
                        shows.Add("plays " + audio.clip.name + " volume " + audio.volume.ToString("0.##", CultureInfo.InvariantCulture));
                    }
                }
                if (shows.Count > 0)
                {
                    // A sprite's position is the middle of what it shows.
                    SpriteRenderer shown = go.GetComponent<SpriteRenderer>();
                    Vector3 p = shown != null && shown.sprite != null ? shown.bounds.center : go.transform.position;
                    lines.Add(PathOf(go) + " (" + p.x.ToString("0.##", CultureInfo.InvariantCulture) + ", " + p.y.ToString("0.##", CultureInfo.InvariantCulture) + "): " + string.Join(", ", shows));
                }
            }
            foreach (string label in GuiLabels)
            {
                lines.Add("GUI: label \"" + label + "\"");
            }
            return lines;
        }

        public static IEnumerable<string> LoadedSceneNames()
        {
            return _loaded.Select(s => s.Name);
        }

        internal static IEnumerable<GameObject> AllRoots()
        {
            return _loaded.SelectMany(s => s.Roots).Concat(DontDestroyScene.Roots).ToList();
        }

        internal static List<GameObject> AllObjects(bool a_activeOnly)
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject root in AllRoots())
            {
                walk(root, all, a_activeOnly);
            }
            return all;
        }

        private static void walk(GameObject a_go, List<GameObject> a_all, bool a_activeOnly)
        {
            if (a_activeOnly && !a_go._activeSelf)
            {
                return;
            }
            a_all.Add(a_go);
            foreach (Transform child in a_go.transform._children.ToList())
            {
                walk(child.gameObject, a_all, a_activeOnly);
            }
        }

        private static List<MonoBehaviour> activeBehaviours()
        {
            return AllObjects(true).SelectMany(go => go._components.OfType<MonoBehaviour>()).Where(m => m.enabled).ToList();
        }

        private static bool isRunning(MonoBehaviour a_mono)
        {
            return !a_mono._destroyed && a_mono.enabled && a_mono.gameObject.activeInHierarchy;
        }

        internal static List<GameObject> ActiveSubtree(GameObject a_go)
        {
            List<GameObject> all = new List<GameObject>();
            if (a_go.activeInHierarchy)
            {
                walk(a_go, all, true);
            }
            return all;
        }

        /// <summary>Objects that became active get Awake (once) and OnEnable; those that stopped get OnDisable.</summary>
        internal static void ActivationChanged(List<GameObject> a_before, List<GameObject> a_after)
        {
            if (_building != null)
            {
                return;
            }
            foreach (GameObject go in a_before.Except(a_after).ToList())
            {
                foreach (MonoBehaviour mono in go._components.OfType<MonoBehaviour>().ToList())
                {
                    if (mono._awoken && mono.enabled)
                    {
                        Send(mono, "OnDisable");
                    }
                }
            }
            awaken(a_after.Except(a_before).ToList());
        }

        private static void awaken(List<GameObject> a_objects)
        {
            foreach (GameObject go in a_objects)
            {
                foreach (MonoBehaviour mono in go._components.OfType<MonoBehaviour>().ToList())
                {
                    awaken(mono);
                }
            }
        }

        private static void awaken(MonoBehaviour a_mono)
        {
            if (a_mono._destroyed || !a_mono.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!a_mono._awoken)
            {
                a_mono._awoken = true;
                Send(a_mono, "Awake");
            }
            if (a_mono.enabled && a_mono.gameObject.activeInHierarchy)
            {
                Send(a_mono, "OnEnable");
            }
        }

        internal static void ComponentAdded(Component a_component)
        {
            if (_building == null && a_component is MonoBehaviour mono && mono.gameObject.activeInHierarchy)
            {
                awaken(mono);
            }
        }

        internal static void MoveToScene(GameObject a_go, SceneData a_scene)
        {
            if (a_go._scene != null)
            {
                a_go._scene.Roots.Remove(a_go);
            }
            a_go._scene = a_scene;
            if (a_scene != null)
            {
                a_scene.Roots.Add(a_go);
            }
        }

        /// <summary>Calls a message by name if the behaviour has it; an exception is logged and kept.</summary>
        public static void Send(MonoBehaviour a_mono, string a_message)
        {
            Type type = a_mono.GetType();
            string key = type.FullName + "." + a_message;
            if (!_methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(a_message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                _methods[key] = method;
            }
            if (method != null)
            {
                call(() => method.Invoke(a_mono, null));
            }
        }

        internal static void call(Action a_action)
        {
            try
            {
                a_action();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Exceptions.Add(inner);
                Debug.Log("Exception: " + inner);
            }
        }

        private static void sendMouseDown()
        {
            Vector3 world = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            foreach (GameObject go in AllObjects(true))
            {
                // Only enabled CircleCollider2D components are hit-tested. The first hit in
                // hierarchy order gets OnMouseDown, and the search stops there. Unity sends
                // OnMouseDown for any 2D or 3D collider, found by a raycast from the camera.
                foreach (CircleCollider2D collider in go._components.OfType<CircleCollider2D>().ToList())
                {
                    if (collider.enabled && collider.OverlapPoint(world))
                    {
                        foreach (MonoBehaviour mono in go._components.OfType<MonoBehaviour>().ToList())
                        {
                            Send(mono, "OnMouseDown");
                        }
                        return;
                    }
                }
            }
        }

        internal static void Destroy(Object a_object, float a_delay)
        {
            if (!ReferenceEquals(a_object, null))
            {
                _destroyQueue.Add(new KeyValuePair<Object, float>(a_object, Time.time + a_delay));
            }
        }

        internal static void DestroyNow(Object a_object)
        {
            if (ReferenceEquals(a_object, null) || a_object._destroyed)
            {
                return;
            }
            if (a_object is GameObject go)
            {
                List<GameObject> subtree = new List<GameObject>();
                walk(go, subtree, false);
                foreach (GameObject g in subtree)
                {
                    bool active = g.activeInHierarchy;
                    foreach (MonoBehaviour mono in g._components.OfType<MonoBehaviour>().ToList())
                    {
                        if (active && mono._awoken && mono.enabled)
                        {
                            Send(mono, "OnDisable");
                        }
                        if (mono._awoken)
                        {
                            Send(mono, "OnDestroy");
                        }
                    }
                }
                if (go.transform._parent != null)
                {
                    go.transform._parent._children.Remove(go.transform);
                }
                MoveToScene(go, null);
                foreach (GameObject g in subtree)
                {
                    g._destroyed = true;
                    foreach (Component c in g._components)
                    {
                        c._destroyed = true;
                    }
                }
            }
            else if (a_object is Component component)
            {
                if (component is MonoBehaviour mono && mono._awoken)
                {
                    if (mono.enabled && mono.gameObject.activeInHierarchy)
                    {
                        Send(mono, "OnDisable");
                    }
                    Send(mono, "OnDestroy");
                }
                // A Transform passed here is removed like any other component. Unity refuses to
                // destroy a Transform component and logs an error instead.
                component.gameObject._components.Remove(component);
                component._destroyed = true;
            }
            else
            {
                a_object._destroyed = true;
            }
        }

        internal static void QueueSceneLoad(string a_name, bool a_single)
        {
            _sceneOps.Add(() => build(a_name, a_single));
        }

        internal static void QueueSceneUnload(string a_name)
        {
            _sceneOps.Add(() =>
            {
                SceneData scene = _loaded.Find(s => s.Name == a_name);
                if (scene != null)
                {
                    unload(scene);
                }
            });
        }

        private static void unload(SceneData a_scene)
        {
            foreach (GameObject root in a_scene.Roots.ToList())
            {
                DestroyNow(root);
            }
            _loaded.Remove(a_scene);
            if (ActiveScene == a_scene)
            {
                ActiveScene = null;
            }
        }

        private static void build(string a_name, bool a_single)
        {
            if (!_builders.TryGetValue(a_name, out Action builder))
            {
                Debug.Log("Scene '" + a_name + "' couldn't be loaded: it is not registered.");
                return;
            }
            if (a_single)
            {
                foreach (SceneData loaded in _loaded.ToList())
                {
                    unload(loaded);
                }
            }
            SceneData scene = new SceneData { Name = a_name };
            _loaded.Add(scene);
            if (a_single || ActiveScene == null)
            {
                ActiveScene = scene;
            }
            _building = scene;
            try
            {
                call(builder);
            }
            finally
            {
                _building = null;
            }
            List<GameObject> objects = new List<GameObject>();
            foreach (GameObject root in scene.Roots.ToList())
            {
                walk(root, objects, true);
            }
            awaken(objects);
        }

        /// <summary>
        /// A deep copy of the object and its children. Serialized fields are copied, and references
        /// that point into the original tree point into the copy.
        /// </summary>
        internal static Object Instantiate(Object a_original, Transform a_parent)
        {
            GameObject source = a_original as GameObject ?? (a_original as Component)?.gameObject;
            if (source == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> clonedFrom = new List<Component>();
            GameObject copy = cloneTree(source, map, clonedFrom);
            copy.name = source.name + "(Clone)";
            foreach (Component original in clonedFrom)
            {
                copyFields(original, (Component)map[original], map);
            }
            if (a_parent != null)
            {
                copy.transform.SetParent(a_parent, false);
            }
            else
            {
                MoveToScene(copy, CreationScene);
                ActivationChanged(new List<GameObject>(), ActiveSubtree(copy));
            }
            return a_original is GameObject ? copy : map[a_original];
        }

        private static GameObject cloneTree(GameObject a_source, Dictionary<Object, Object> a_map, List<Component> a_clonedFrom)
        {
            Type[] rect = a_source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes;
            GameObject copy = new GameObject(a_source.name, false, rect);
            copy._activeSelf = a_source._activeSelf;
            a_map[a_source] = copy;
            a_map[a_source.transform] = copy.transform;
            a_clonedFrom.Add(a_source.transform);
            foreach (Component component in a_source._components)
            {
                if (component is Transform)
                {
                    continue;
                }
                Component clone = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.gameObject = copy;
                copy._components.Add(clone);
                a_map[component] = clone;
                a_clonedFrom.Add(component);
            }
            foreach (Transform child in a_source.transform._children)
            {
                GameObject childCopy = cloneTree(child.gameObject, a_map, a_clonedFrom);
                childCopy.transform._parent = copy.transform;
                copy.transform._children.Add(childCopy.transform);
            }
            return copy;
        }

        private static void copyFields(Component a_from, Component a_to, Dictionary<Object, Object> a_map)
        {
            Assembly engine = typeof(Engine).Assembly;
            for (Type type = a_from.GetType(); type != typeof(Object); type = type.BaseType)
            {
                bool engineType = type.Assembly == engine;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsNotSerialized || field.Name == "_name")
                    {
                        continue;
                    }
                    if (!engineType && !field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                    {
                        continue;
                    }
                    field.SetValue(a_to, remap(field.GetValue(a_from), a_map));
                }
            }
        }

        private static object remap(object a_value, Dictionary<Object, Object> a_map)
        {
            switch (a_value)
            {
                case Object obj:
                    return a_map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                case Events.UnityEvent unityEvent:
                    // The copy gets a new, empty event, so listeners on the original do not carry
                    // over. Unity's Instantiate copies an event's persistent, serialized
                    // listeners.
                    return Activator.CreateInstance(unityEvent.GetType());
                case Array array:
                    Array copy = (Array)array.Clone();
                    for (int i = 0; i < copy.Length; i++)
                    {
                        copy.SetValue(remap(copy.GetValue(i), a_map), i);
                    }
                    return copy;
                case IList list when a_value.GetType().IsGenericType:
                    IList listCopy = (IList)Activator.CreateInstance(a_value.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(remap(item, a_map));
                    }
                    return listCopy;
                // Any other reference value is handed over as is, so original and copy share it.
                // That covers a Dictionary and an instance of a plain [Serializable] class. Unity
                // deep-copies serializable classes and leaves types it does not serialize, such as
                // Dictionary, at the new object's initial value.
                default:
                    return a_value;
            }
        }
    }
}
