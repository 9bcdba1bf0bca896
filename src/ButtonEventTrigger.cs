/*
 * Gives a UI element a hover pulse. On enter it fires pointerEnter and grows to 6% above its
 * starting scale; on exit it fires pointerExit and shrinks back. Both take 0.1 s on unscaled time,
 * so they still run while the game is paused. The shared tween is killed before each new one, so
 * enter and exit never run together.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ButtonEventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public UnityEvent pointerEnter;
    public UnityEvent pointerExit;

    private float initScale;
    private Tween tween;

    private void Start()
    {
        initScale = transform.localScale.x;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if(pointerEnter != null)
        {
            pointerEnter.Invoke();
        }

        tween.Kill();
        // With a start scale of 1 the target is 1.06 on every axis. initScale comes from x alone,
        // so the result is always uniform.
        tween = transform.DOScale(Vector3.one * (initScale + (initScale * 0.06f)), 0.1f).SetUpdate(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (pointerExit != null)
        {
            pointerExit.Invoke();
        }

        tween.Kill();
        tween = transform.DOScale(Vector3.one * initScale, 0.1f).SetUpdate(true);
    }

    private void OnDisable()
    {
        tween.Kill();

        // If the object is disabled before Start has run, initScale is still 0. Reading the
        // current scale then avoids shrinking it to nothing.
        if(initScale == 0f)
        {
            initScale = transform.localScale.x;
        }

        transform.localScale = Vector3.one * initScale;
    }
}
