// Stand-in for the Unity engine (UnityEngine.EventSystems): plain data holders written for this project.
namespace UnityEngine.EventSystems
{
    // Exists without a scene; the pointer is over UI only when the host says so.
    public class EventSystem
    {
        internal bool pointerOverUI;

        public static EventSystem current { get; internal set; } = new EventSystem();

        public bool IsPointerOverGameObject()
        {
            return pointerOverUI;
        }
    }

    public class PointerEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem)
        {
        }

        public InputButton button { get; set; }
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
}
