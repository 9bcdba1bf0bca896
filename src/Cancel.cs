/*
 * Runs a single cancel action and slides the panel out of view. SetEvent replaces any earlier
 * listener, and OnClick invokes it and clears it, so an action runs at most once. Closing also
 * reopens the editor and animates the panel down before deactivating it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class Cancel : MonoBehaviour
{
    /// <summary>
    /// Any previous listener is dropped first; passing null leaves the event with no listener.
    /// </summary>
    public void SetEvent(UnityAction action)
    {
        cancelEvent.RemoveAllListeners();

        if(action != null)
        {
            cancelEvent.AddListener(action);
        }
    }

    public void OnClick()
    {
        if (cancelEvent != null)
        {
            cancelEvent.Invoke();
            // Clearing after the invoke means a second click does not repeat the last action.
            cancelEvent.RemoveAllListeners();
        }

        Manager.instance.editor.OpenEditor();
        // Slides to y = -220 over 0.3 s, and only hides the object once the tween completes so the
        // slide stays visible.
        rectTransform.DOAnchorPosY(-220, 0.3f).SetEase(Ease.OutQuad).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    public void Hide()
    {
        // Nothing happens when the panel is already inactive.
        if (gameObject.activeInHierarchy)
        {
            rectTransform.DOAnchorPosY(-220, 0.3f).SetEase(Ease.OutQuad).OnComplete(() =>
            {
                gameObject.SetActive(false);
            });
        }
    }

    public RectTransform rectTransform;
    public UnityEvent cancelEvent;
}
