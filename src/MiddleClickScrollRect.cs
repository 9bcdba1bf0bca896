/*
 * A ScrollRect that pans on middle-button drags and on arrow keys instead of left drags.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MiddleClickScrollRect : ScrollRect
{
    public override void OnBeginDrag(PointerEventData eventData)
    {
        // The base ScrollRect only handles left-button drags, so middle drags are relabelled as
        // left before being passed on. Left drags are dropped here and do not scroll.
        if (eventData.button == PointerEventData.InputButton.Middle)
        {
            eventData.button = PointerEventData.InputButton.Left;
            base.OnBeginDrag(eventData);
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Middle)
        {
            eventData.button = PointerEventData.InputButton.Left;
            base.OnEndDrag(eventData);
        }
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Middle)
        {
            eventData.button = PointerEventData.InputButton.Left;
            base.OnDrag(eventData);
        }
    }

    void Update()
    {
        // The arrow steps are applied per frame and shrink as the research tree canvas scale
        // grows. Example: a scale factor of 1 gives 0.005 vertically, and at 1.5 the step is 0.
        if (Input.GetKey(KeyCode.UpArrow))
        {
            // Up takes priority when both up and down are held, because of the else-if.
            verticalNormalizedPosition += 0.01f * (1.5f - Manager.instance.researchTree.canvas.scaleFactor);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            verticalNormalizedPosition -= 0.01f * (1.5f - Manager.instance.researchTree.canvas.scaleFactor);
        }

        if (Input.GetKey(KeyCode.LeftArrow))
        {
            // The horizontal step is four times the vertical one, 0.04 against 0.01.
            horizontalNormalizedPosition -= 0.04f * (1.5f - Manager.instance.researchTree.canvas.scaleFactor);
        }
        else if (Input.GetKey(KeyCode.RightArrow))
        {
            horizontalNormalizedPosition += 0.04f * (1.5f - Manager.instance.researchTree.canvas.scaleFactor);
        }
    }
}
