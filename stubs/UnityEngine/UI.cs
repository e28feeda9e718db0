// Stand-in for Unity's UI, events, event system and scene management (UnityEngine.UI,
// UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.SceneManagement): components that hold
// what is set, buttons whose onClick the host presses, layout groups that place their children in
// a grid or a column, and scenes loaded through the engine stand-in at the end of the frame.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction a_call) { _listeners.Add(a_call); }
        public void RemoveListener(UnityAction a_call) { _listeners.Remove(a_call); }

        public void Invoke()
        {
            foreach (UnityAction listener in _listeners.ToList())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();
        public GameObject currentSelectedGameObject { get; internal set; }

        /// <summary>Whether the pointer's last press landed on a UI object that took it.</summary>
        public bool IsPointerOverGameObject()
        {
            return Input.PressIsUI;
        }
    }

    public class PointerEventData
    {
        public Vector2 position;
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>Loads and unloads happen at the end of the frame, in the order asked.</summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.ActiveScene != null ? Engine.ActiveScene.Name : string.Empty };
        }

        public static void LoadScene(string a_name)
        {
            LoadScene(a_name, LoadSceneMode.Single);
        }

        public static void LoadScene(string a_name, LoadSceneMode a_mode)
        {
            Engine.QueueSceneLoad(a_name, a_mode == LoadSceneMode.Single);
        }

        public static void UnloadSceneAsync(string a_name)
        {
            Engine.QueueSceneUnload(a_name);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public bool preserveAspect;
        private float _fillAmount = 1;

        /// <summary>Clamped to 0..1.</summary>
        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    /// <summary>While it is disabled, presses on its canvas reach no UI object.</summary>
    public class GraphicRaycaster : MonoBehaviour
    {
    }

    /// <summary>Places its active children each frame.</summary>
    public abstract class LayoutGroup : MonoBehaviour
    {
        internal abstract void Apply();

        internal static void ApplyAll(IEnumerable<LayoutGroup> a_groups)
        {
            foreach (LayoutGroup group in a_groups)
            {
                group.Apply();
            }
        }

        protected List<RectTransform> activeChildren
        {
            get { return transform._children.Where(c => c.gameObject.activeSelf).OfType<RectTransform>().ToList(); }
        }
    }

    /// <summary>Fills rows from the top left, as many cells a row as the rect is wide.</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);

        internal override void Apply()
        {
            Rect rect = ((RectTransform)transform).rect;
            int columns = Mathf.Max(1, (int)(rect.width / cellSize.x));
            List<RectTransform> children = activeChildren;
            for (int i = 0; i < children.Count; i++)
            {
                children[i].sizeDelta = cellSize;
                children[i].localPosition = new Vector3(rect.xMin + cellSize.x * (i % columns + 0.5f), rect.yMax - cellSize.y * (i / columns + 0.5f), 0);
            }
        }
    }

    public class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;

        internal override void Apply()
        {
            float y = ((RectTransform)transform).rect.yMax;
            foreach (RectTransform child in activeChildren)
            {
                child.localPosition = new Vector3(0, y - child.sizeDelta.y / 2, 0);
                y -= child.sizeDelta.y + spacing;
            }
        }
    }

    /// <summary>Stacks its children from the top down.</summary>
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
