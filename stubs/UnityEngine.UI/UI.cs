// Stand-in for Unity's UnityEngine.UI (plain, no rendering or layout): the components keep their state;
// only the members the game's scripts call.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private Material material_;

        public Color color { get; set; } = new Color(1, 1, 1, 1);

        public bool raycastTarget { get; set; } = true;

        // Until one is set, each graphic has its own copy of the default UI material.
        public virtual Material material
        {
            // Unity instead returns one default canvas material shared by every graphic without
            // its own, so changing it there changes all such graphics, while here each has a
            // separate copy.
            get { return material_ ?? (material_ = new Material(Shader.Find("UI/Default"))); }
            set { material_ = value; }
        }

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";

        public Font font { get; set; }

        public int fontSize { get; set; } = 14;
    }

    public class Image : MaskableGraphic
    {
        private float fill = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }

        public Sprite pressedSprite { get; set; }

        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        private Graphic target;

        public bool interactable { get; set; } = true;

        public SpriteState spriteState { get; set; }

        // As in Unity, the graphic on the same object unless another was set.
        public Graphic targetGraphic
        {
            get { return target ?? (target = GetComponent<Graphic>()); }
            set { target = value; }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { targetGraphic = value; }
        }
    }

    // A scene's button carries the Image that it shows.
    [RequireComponent(typeof(Image))]
    public class Button : Selectable
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = "";
    }

    public class Scrollbar : Selectable
    {
        private float value_;

        public float value
        {
            get { return value_; }
            set { value_ = Mathf.Clamp01(value); }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [System.Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        private Vector2 normalized = new Vector2(0, 1);

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        // Setting the position raises onValueChanged, as a scroll does.
        public Vector2 normalizedPosition
        {
            get { return normalized; }
            set
            {
                normalized = value;
                // Raised at once and even for an unchanged value, unlike Unity, which raises it
                // during the scroll rect's LateUpdate and only when the content has moved.
                onValueChanged.Invoke(value);
            }
        }

        public float verticalNormalizedPosition
        {
            get { return normalized.y; }
            set { normalizedPosition = new Vector2(normalized.x, value); }
        }
    }

    public class Shadow : UIBehaviour
    {
    }

    public class Outline : Shadow
    {
    }
}

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
