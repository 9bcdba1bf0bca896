/*
 * Shows a cost label for each resource whose amount is above zero and hides the rest, then
 * activates the whole cost display.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonsCost : MonoBehaviour
{
    public Text essenceText;
    public Text soulsText;
    public Text goldText;

    /// <summary>
    /// For example, UpdateCosts(souls: 5) sets the souls label to "5" and hides the essence and
    /// gold labels. Zero or negative amounts count as "no cost". The display object is activated
    /// even when all three labels end up hidden.
    /// </summary>
    public void UpdateCosts(int essence = 0, int souls = 0, int gold = 0)
    {
        if(essence > 0)
        {
            essenceText.text = essence.ToString();
            essenceText.gameObject.SetActive(true);
        }
        else
        {
            essenceText.gameObject.SetActive(false);
        }

        if (souls > 0)
        {
            soulsText.text = souls.ToString();
            soulsText.gameObject.SetActive(true);
        }
        else
        {
            soulsText.gameObject.SetActive(false);
        }

        if (gold > 0)
        {
            goldText.text = gold.ToString();
            goldText.gameObject.SetActive(true);
        }
        else
        {
            goldText.gameObject.SetActive(false);
        }

        gameObject.SetActive(true);
    }
}
