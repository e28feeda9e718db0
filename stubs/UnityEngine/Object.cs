// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform, ScriptableObject): the object tree, components, activation
// and destruction as the game's scripts rely on them. The engine itself is not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool _destroyed;
        private string _name = string.Empty;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a_left, Object a_right)
        {
            bool leftNull = ReferenceEquals(a_left, null) || a_left._destroyed;
            bool rightNull = ReferenceEquals(a_right, null) || a_right._destroyed;
            if (leftNull || rightNull)
            {
                return leftNull && rightNull;
            }
            return ReferenceEquals(a_left, a_right);
        }

        public static bool operator !=(Object a_left, Object a_right)
        {
            return !(a_left == a_right);
        }

        public override bool Equals(object a_other)
        {
            return a_other is Object other ? this == other : a_other == null && _destroyed;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        /// <summary>
        /// Gives only the name, unlike Unity, whose ToString adds the object's type in brackets
        /// after the name.
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        public static void Destroy(Object a_object, float a_delay = 0)
        {
            Engine.Destroy(a_object, a_delay);
        }

        public static void DestroyImmediate(Object a_object)
        {
            Engine.DestroyNow(a_object);
        }

        public static void DontDestroyOnLoad(Object a_object)
        {
            GameObject go = a_object as GameObject ?? (a_object as Component)?.gameObject;
            // Moves the whole tree of the object's root, unlike Unity, which acts only on a root
            // object or a component on one and otherwise just logs a warning.
            Engine.MoveToScene(go.transform.root.gameObject, Engine.DontDestroyScene);
        }

        public static Object Instantiate(Object a_original)
        {
            return Engine.Instantiate(a_original, null);
        }

        public static T Instantiate<T>(T a_original) where T : Object
        {
            return (T)Engine.Instantiate(a_original, null);
        }

        public static T Instantiate<T>(T a_original, Transform a_parent) where T : Object
        {
            return (T)Engine.Instantiate(a_original, a_parent);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.AllObjects(true))
            {
                foreach (Component component in go._components)
                {
                    if (component is T found && (!(component is Behaviour b) || b.enabled))
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> _components = new List<Component>();
        [NonSerialized] internal Engine.SceneData _scene;
        [NonSerialized] internal bool _activeSelf = true;
        [NonSerialized] internal Transform _transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string a_name, params Type[] a_components) : this(a_name, true, a_components)
        {
        }

        internal GameObject(string a_name, bool a_placeInScene, params Type[] a_components)
        {
            name = a_name;
            bool rect = Array.IndexOf(a_components, typeof(RectTransform)) >= 0;
            _transform = rect ? new RectTransform() : new Transform();
            _transform.gameObject = this;
            _components.Add(_transform);
            if (a_placeInScene)
            {
                Engine.MoveToScene(this, Engine.CreationScene);
            }
            foreach (Type type in a_components)
            {
                if (type != typeof(RectTransform))
                {
                    AddComponent(type);
                }
            }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!_activeSelf)
                {
                    return false;
                }
                Transform parent = _transform._parent;
                return parent == null ? _scene != null : parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool a_value)
        {
            if (_activeSelf == a_value)
            {
                return;
            }
            List<GameObject> before = Engine.ActiveSubtree(this);
            _activeSelf = a_value;
            Engine.ActivationChanged(before, Engine.ActiveSubtree(this));
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type a_type)
        {
            // Attributes such as RequireComponent are not read here, so no required component is
            // added along with this one, unlike Unity.
            Component component = (Component)Activator.CreateInstance(a_type, true);
            component.gameObject = this;
            _components.Add(component);
            Engine.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in _components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component component in _components)
            {
                if (component is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool a_includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(a_includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool a_includeInactive = false)
        {
            List<T> found = new List<T>();
            collect(this, found, a_includeInactive);
            return found.ToArray();
        }

        private static void collect<T>(GameObject a_go, List<T> a_found, bool a_includeInactive)
        {
            if (!a_includeInactive && !a_go._activeSelf)
            {
                return;
            }
            foreach (Component component in a_go._components)
            {
                if (component is T found)
                {
                    a_found.Add(found);
                }
            }
            foreach (Transform child in a_go._transform._children)
            {
                collect(child.gameObject, a_found, a_includeInactive);
            }
        }

        public static GameObject Find(string a_name)
        {
            foreach (GameObject go in Engine.AllObjects(true))
            {
                // The name must match in full, so a slash is not split into a path, unlike Unity's
                // GameObject.Find, which follows a slash-separated path through the tree.
                if (go.name == a_name)
                {
                    return go;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] private GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
            internal set { _gameObject = value; }
        }

        public Transform transform
        {
            get { return _gameObject.transform; }
        }

        public override string name
        {
            get { return _gameObject.name; }
            set { _gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool a_includeInactive = false)
        {
            return _gameObject.GetComponentInChildren<T>(a_includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool a_includeInactive = false)
        {
            return _gameObject.GetComponentsInChildren<T>(a_includeInactive);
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
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (this is MonoBehaviour mono && gameObject.activeInHierarchy && mono._awoken)
                {
                    Engine.Send(mono, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    /// <summary>
    /// Its messages (Awake, OnEnable, Start, Update, OnGUI, OnDisable, OnDestroy, OnMouseDown) are
    /// called by name by the engine stand-in.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _awoken;
        [NonSerialized] internal bool _started;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            // Only constructs the object, while Unity also runs its Awake and OnEnable when it is
            // created.
            return new T();
        }
    }

    /// <summary>
    /// Positions compose through the parents' positions and scales; rotation does not carry down the
    /// tree.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition;
        internal Vector3 _localScale = Vector3.one;
        internal Vector3 _eulerAngles;

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return _parent == null ? this : _parent.root; }
        }

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.position + scale(_localPosition, _parent.worldScale, false); }
            set { _localPosition = _parent == null ? value : scale(value - _parent.position, _parent.worldScale, true); }
        }

        private Vector3 worldScale
        {
            get { return _parent == null ? _localScale : scale(_localScale, _parent.worldScale, false); }
        }

        /// <summary>Multiplies by a_scale, or divides by it (a zero scale gives 0).</summary>
        private static Vector3 scale(Vector3 a_value, Vector3 a_scale, bool a_divide)
        {
            return a_divide
                ? new Vector3(a_scale.x == 0 ? 0 : a_value.x / a_scale.x, a_scale.y == 0 ? 0 : a_value.y / a_scale.y, a_scale.z == 0 ? 0 : a_value.z / a_scale.z)
                : new Vector3(a_value.x * a_scale.x, a_value.y * a_scale.y, a_value.z * a_scale.z);
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        /// <summary>
        /// Both angle properties share one field, so world and local angles read the same even
        /// under a rotated parent, unlike Unity.
        /// </summary>
        public Vector3 eulerAngles
        {
            get { return _eulerAngles; }
            set { _eulerAngles = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return _eulerAngles; }
            set { _eulerAngles = value; }
        }

        public void SetParent(Transform a_parent, bool a_worldPositionStays = true)
        {
            Vector3 world = position;
            List<GameObject> before = Engine.ActiveSubtree(gameObject);
            Engine.SceneData scene = root.gameObject._scene;
            if (_parent != null)
            {
                _parent._children.Remove(this);
            }
            else if (scene != null)
            {
                scene.Roots.Remove(gameObject);
            }
            _parent = a_parent;
            gameObject._scene = null;
            if (a_parent != null)
            {
                a_parent._children.Add(this);
            }
            else
            {
                Engine.MoveToScene(gameObject, scene);
            }
            // Only the world position is kept; local scale and angles stay as they were, so the
            // world scale changes under a differently scaled parent, unlike Unity, which also
            // keeps rotation and scale where it can.
            if (a_worldPositionStays)
            {
                position = world;
            }
            Engine.ActivationChanged(before, Engine.ActiveSubtree(gameObject));
        }

        public Transform GetChild(int a_index)
        {
            return _children[a_index];
        }

        public Transform Find(string a_path)
        {
            Transform current = this;
            foreach (string part in a_path.Split('/'))
            {
                current = current._children.Find(c => c.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public void SetSiblingIndex(int a_index)
        {
            // A root object keeps its place here, unlike Unity, where this reorders the scene's
            // root objects.
            if (_parent == null)
            {
                return;
            }
            _parent._children.Remove(this);
            _parent._children.Insert(Math.Clamp(a_index, 0, _parent._children.Count), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(_children).GetEnumerator();
        }
    }

    /// <summary>
    /// Layout values hold what is set; the rect is the size around a centred pivot.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect
        {
            get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); }
        }
    }
}
