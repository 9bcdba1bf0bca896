/*
 * Forwards pointer enter, exit and click on this UI object to UnityEvents set in the Inspector,
 * skipping any that are null.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;


public class ScrollRectButtons : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public UnityEvent pointerEnter;
    public UnityEvent pointerExit;
    public UnityEvent pointerClick;

    /// <summary>
    /// Unity's event system calls these handlers on the object under the pointer.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (pointerEnter != null) { pointerEnter.Invoke(); }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (pointerExit != null) { pointerExit.Invoke(); }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (pointerClick != null) { pointerClick.Invoke(); }
    }
}
