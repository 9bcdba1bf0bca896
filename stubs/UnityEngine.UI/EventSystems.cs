// Stand-in for the Unity engine (UnityEngine.EventSystems): plain data holders written for this project.
namespace UnityEngine.EventSystems
{
    // Exists without a scene; nothing is drawn, so the pointer is never over UI.
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        public bool IsPointerOverGameObject()
        {
            return false;
        }
    }

    public class PointerEventData
    {
        public enum InputButton
        {
            Left = 0,
            Middle = 2
        }

        internal PointerEventData(EventSystem eventSystem)
        {
        }

        public InputButton button { get; set; }

        internal Vector2 position { get; set; }
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
