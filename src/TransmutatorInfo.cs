/*
 * Panel that trades essenceToConvert essence for one magic stone per Convert call. Research can
 * raise the price, and the label refreshes on enable and after every change.
 */
using UnityEngine;
using UnityEngine.UI;

public class TransmutatorInfo : MonoBehaviour
{
    public int essenceToConvert;
    public Text exchangeText;
    public Animator animator;

    public CanvasGroup canvasGroup;

    private void OnEnable()
    {
        UpdateStats();
    }

    void UpdateStats()
    {
        exchangeText.text = "Spend " + essenceToConvert + " essence";
    }

    public void Convert()
    {
        // The stone, building animation, panel animation and achievement happen only when
        // SpendEssence returns true.
        if (Manager.instance.stats.SpendEssence(essenceToConvert))
        {
            Manager.instance.stats.GainMagicStones(1);
            UpdateStats();

            if (Manager.instance.buildingsManager.currentTransmutator != null)
            {
                Manager.instance.buildingsManager.currentTransmutator.Activate();
            }

            animator.Play("Transmutator_Active");
            Manager.instance.UnlockAchievement("achivement_20");
        }
    }

    public void UpdateEssenceCostToConvert(ResearchInfo info)
    {
        // Adds the research quantity to the price; for example, 10 plus 5 makes later trades cost
        // 15.
        essenceToConvert += info.quantity;
        UpdateStats();
    }

    public void HideInfo()
    {
        if(gameObject.activeInHierarchy == true)
        {
            Manager.instance.HidePopupAnimation(canvasGroup);
        }
    }
}
