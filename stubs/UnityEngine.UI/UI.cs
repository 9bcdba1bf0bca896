// Stand-in for the Unity engine (UnityEngine.UI): plain data holders written for this project.
using UnityEngine.EventSystems;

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

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content { get; set; }

        public Vector2 velocity { get; set; }

        public float horizontalNormalizedPosition { get; set; }

        public float verticalNormalizedPosition { get; set; }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
        }

        // Only the left button drags, as the scripts expect: ending a left drag stops the scroll.
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                velocity = Vector2.zero;
            }
        }
    }

    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(1920f, 1080f);
    }
}
