// Stand-in for Unity's uGUI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events) and
// its layout pieces (RectTransform, Canvas, text generation): plain holders of what the code sets
// and reads back. Events call their listeners; nothing is drawn, so the event system finds no UI
// under the pointer and text generation lays out no characters.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract partial class UnityEventBase { }

    public partial class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (var l in listeners.ToList()) l();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public partial class UIBehaviour : MonoBehaviour { }

    public interface IEventSystemHandler { }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public partial class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
    }

    public partial struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    // The scene's event system becomes the current one when enabled.
    public partial class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; private set; }

        void OnEnable() => current = this;

        public bool IsPointerOverGameObject() => false;

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => raycastResults.Clear();
    }
}

namespace UnityEngine.UI
{
    public partial class Graphic : EventSystems.UIBehaviour
    {
        public Color color { get; set; } = new Color(1, 1, 1, 1);
        public virtual Material material { get; set; }

        // UI objects carry a RectTransform beside their transform.
        public RectTransform rectTransform => GetComponent<RectTransform>() ?? gameObject.AddComponent<RectTransform>();
    }

    public partial class MaskableGraphic : Graphic { }

    public partial class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public partial class Text : MaskableGraphic
    {
        public string text { get; set; }
        public int fontSize { get; set; } = 14;

        /// <summary>
        /// Ignores the extents and gives empty settings, unlike Unity, whose settings carry the
        /// text's font, size and alignment for that extent.
        /// </summary>
        public TextGenerationSettings GetGenerationSettings(Vector2 extents) => new TextGenerationSettings();
    }

    public partial class Selectable : EventSystems.UIBehaviour { }

    public partial class Button : Selectable
    {
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public partial class ButtonClickedEvent : UnityEvent { }
    }

    public partial class Slider : Selectable
    {
        /// <summary>
        /// Neither clamped to a range nor reported to listeners in this stub, unlike Unity's
        /// Slider, whose value setter clamps and raises onValueChanged.
        /// </summary>
        public float value { get; set; }
    }

    public partial class CanvasScaler : EventSystems.UIBehaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }
}

namespace UnityEngine
{
    public partial class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Rect rect { get; private set; }
        public Vector2 anchoredPosition { get; set; }

        public void SetSizeWithCurrentAnchors(Axis axis, float size) =>
            rect = axis == Axis.Horizontal ? new Rect(rect.x, rect.y, size, rect.height) : new Rect(rect.x, rect.y, rect.width, size);
    }

    public partial class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }

    public partial struct TextGenerationSettings { }

    public partial struct UIVertex
    {
        public Vector3 position;
    }

    public partial class TextGenerator
    {
        public TextGenerator(int initialCapacity) { }

        public IList<UIVertex> verts { get; } = new List<UIVertex>();
        public int vertexCount => verts.Count;

        public bool Populate(string str, TextGenerationSettings settings) => true;
    }
}
