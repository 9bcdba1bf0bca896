/*
 * Stacks the console's information panels top-down and slides the newest in from the left,
 * staggering slides that arrive close together.
 */
using UnityEngine;
using DG.Tweening;

public class VerticalLayoutAnimated : MonoBehaviour
{
    public float animTime = 1;
    public float delay = 0.5f;
    public int spacing;
    int qtAnimated;

	public void UpdateLayout(bool newInfo)
	{
        if (Manager.instance.console.informations.Count == 0)
        {
            return;
        }
		float y = 0;

		// Each panel sits below the previous by its height plus spacing; heights 40 and 30 with
		// spacing 10 give y 0 and -50.
		for (int i = 0; i < Manager.instance.console.informations.Count; i++)
		{
			RectTransform rectTransform = Manager.instance.console.informations[i].rectTransform;
			Vector2 anchoredPosition = rectTransform.anchoredPosition;
			anchoredPosition.y = y;
			rectTransform.anchoredPosition = anchoredPosition;
			y -= (rectTransform.sizeDelta.y + spacing);
        }

        RectTransform informationPanel = Manager.instance.console.informations[Manager.instance.console.informations.Count - 1].rectTransform;
        Vector3 position = informationPanel.position;

        if (newInfo)
        {
            informationPanel.position = new Vector3(position.x - informationPanel.sizeDelta.x, position.y, position.z);
            // Waits qtAnimated times delay, so a burst of messages slides in one after another.
            informationPanel.DOMoveX(position.x, animTime).SetDelay(qtAnimated * delay).SetEase(Ease.OutBack);
        }
        else
        {
            informationPanel.position = position;
        }

        qtAnimated++;
        // The first call of a burst resets the counter 0.1 seconds later, ignoring time scale.
        if(qtAnimated == 1)
        {
            DOVirtual.DelayedCall(0.1f, ()=> {
                qtAnimated = 0;
            }, true);
        }
	}
}
