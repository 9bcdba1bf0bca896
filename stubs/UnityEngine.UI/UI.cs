// Stand-in for the Unity engine (UnityEngine.UI): plain data holders and a scroll view that drags
// its content, written for this project.
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        private Material materialValue;

        public virtual Color color { get; set; } = Color.white;

        public RectTransform rectTransform => GetComponent<RectTransform>() ?? transform as RectTransform;

        // A graphic without a material of its own gets a blank one on first use.
        public virtual Material material
        {
            get
            {
                if (materialValue == null)
                {
                    materialValue = new Material { name = "Default UI Material" };
                }
                return materialValue;
            }
            set { materialValue = value; }
        }
    }

    public class Image : Graphic
    {
        private float fillAmountValue = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return fillAmountValue; }
            set { fillAmountValue = Mathf.Clamp(value, 0f, 1f); }
        }
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";

        public int fontSize { get; set; } = 14;
    }

    public class Selectable : MonoBehaviour
    {
        private Image imageValue;

        // The Image on the same object unless one was assigned.
        public Image image
        {
            get { return imageValue != null ? imageValue : GetComponent<Image>(); }
            set { imageValue = value; }
        }
    }

    public class Button : Selectable
    {
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }

    public class Slider : Selectable
    {
        public virtual float value { get; set; }
    }

    public class InputField : Selectable
    {
        internal string text = "";

        public void SetTextWithoutNotify(string input)
        {
            text = input;
        }
    }

    // A left drag moves the content with the pointer (no elasticity or inertia); once a frame,
    // after Update, a moved content raises onValueChanged with the normalized position, as the
    // engine does.
    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private Vector2 pointerStart, contentStart, previous;

        public RectTransform content { get; set; }

        public Vector2 velocity { get; set; }

        public UnityEvent<Vector2> onValueChanged { get; set; } = new UnityEvent<Vector2>();

        // 0 at the content's start, 1 at its end; content and view are measured from their
        // lower-left corners, the view being this object's rect.
        public float horizontalNormalizedPosition
        {
            get { return Normalized(content.anchoredPosition.x, content.sizeDelta.x, View.x); }
            set { content.anchoredPosition = new Vector2(-value * (content.sizeDelta.x - View.x), content.anchoredPosition.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return Normalized(content.anchoredPosition.y, content.sizeDelta.y, View.y); }
            set { content.anchoredPosition = new Vector2(content.anchoredPosition.x, -value * (content.sizeDelta.y - View.y)); }
        }

        private Vector2 View => ((RectTransform)transform).sizeDelta;

        private static float Normalized(float position, float contentSize, float viewSize)
        {
            return contentSize > viewSize ? -position / (contentSize - viewSize) : (position < 0 ? 1 : 0);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                pointerStart = eventData.position;
                contentStart = content.anchoredPosition;
            }
        }

        // The pointer's move in the canvas's units.
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                Canvas canvas = GetComponentInParent<Canvas>();
                float scale = canvas != null ? canvas.scaleFactor : 1;
                content.anchoredPosition = new Vector2(contentStart.x + (eventData.position.x - pointerStart.x) / scale, contentStart.y + (eventData.position.y - pointerStart.y) / scale);
            }
        }

        // Only the left button drags, as the scripts expect: ending a left drag stops the scroll.
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                velocity = Vector2.zero;
            }
        }

        protected virtual void LateUpdate()
        {
            Vector2 position = content.anchoredPosition;
            if (position.x != previous.x || position.y != previous.y)
            {
                previous = position;
                onValueChanged.Invoke(new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition));
            }
        }
    }

    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(1920f, 1080f);
    }
}
