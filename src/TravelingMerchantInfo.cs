/*
 * Runs the merchant's shop panel. It keeps a chosen amount for essence, souls and magic stones,
 * each clamped between 0 and the stock left. Prices are the amount times the unit price from
 * TravelingMerchant. Every change refreshes the row and the total, and the stored costs are what
 * Buy charges in gold. Opening the panel hides the tutorial and switches music, and HideInfo
 * switches them back.
 */
using UnityEngine;
using UnityEngine.UI;

public class TravelingMerchantInfo : MonoBehaviour
{
    public GameObject infoHolder;

    public TravelingMerchantDialog dialog;

    public int essenceCount;
    public int maxEssenceCount;
    public InputField essenceAmountText;
    public Text essenceCostText;
    int essenceCost;

    public int soulsCount;
    public int maxSoulsCount;
    public InputField soulsAmountText;
    public Text soulsCostText;
    int soulsCost;

    public int magicStonesCount;
    public int maxMagicStonesCount;
    public InputField magicStonesAmountText;
    public Text magicStonesCostText;
    int magicStonesCost;

    public Text totalText;

    void OnEnable()
    {
        Manager.instance.tutorialManager.tutorialHolder.SetActive(false);
        Manager.instance.soundManager.PlayMusic(0);
    }

    /// <summary>
    /// Takes a signed delta, such as -1 or +1, which UpdateEssenceText then clamps.
    /// </summary>
    public void UpdateEssenceAmount(int value)
    {
        essenceCount += value;
        UpdateEssenceText();
    }

    /// <summary>
    /// Text that does not parse as an integer, including empty text, sets the amount to 0.
    /// </summary>
    public void UpdateEssenceInput(string value)
    {
        int newValue = 0;

        if (int.TryParse(value, out newValue))
        {
            essenceCount = newValue;
        }
        else
        {
            essenceCount = 0;
        }

        UpdateEssenceText();
    }

    void UpdateEssenceText()
    {
        // For example, with a maximum of 40 and a unit price of 3, typing 55 clamps to 40 and
        // shows a cost of 120. SetTextWithoutNotify writes the clamped value back without firing
        // the field's change callback again.
        essenceCount = Mathf.Clamp(essenceCount, 0, maxEssenceCount);
        essenceAmountText.SetTextWithoutNotify(essenceCount.ToString());
        essenceCostText.text = (essenceCount * Manager.instance.travelingMerchant.essenceCost).ToString();
        UpdateTotal();
    }

    public void UpdateSoulsAmount(int value)
    {
        soulsCount += value;
        UpdateSoulsText();
    }

    public void UpdateSoulsInput(string value)
    {
        int newValue = 0;

        if (int.TryParse(value, out newValue))
        {
            soulsCount = newValue;
        }
        else
        {
            soulsCount = 0;
        }

        UpdateSoulsText();
    }

    void UpdateSoulsText()
    {
        soulsCount = Mathf.Clamp(soulsCount, 0, maxSoulsCount);
        soulsAmountText.SetTextWithoutNotify(soulsCount.ToString());
        soulsCostText.text = (soulsCount * Manager.instance.travelingMerchant.soulsCost).ToString();
        UpdateTotal();
    }

    public void UpdateMagicStonesAmount(int value)
    {
        magicStonesCount += value;
        UpdateMagicStonesText();
    }

    public void UpdateMagicStonesInput(string value)
    {
        int newValue = 0;

        if (int.TryParse(value, out newValue))
        {
            magicStonesCount = newValue;
        }
        else
        {
            magicStonesCount = 0;
        }

        UpdateMagicStonesText();
    }

    void UpdateMagicStonesText()
    {
        magicStonesCount = Mathf.Clamp(magicStonesCount, 0, maxMagicStonesCount);
        magicStonesAmountText.SetTextWithoutNotify(magicStonesCount.ToString());
        magicStonesCostText.text = (magicStonesCount * Manager.instance.travelingMerchant.magicStonesCost).ToString();
        UpdateTotal();
    }

    /// <summary>
    /// The three costs are kept in fields because Buy charges exactly the total computed here.
    /// </summary>
    void UpdateTotal()
    {
        essenceCost = essenceCount * Manager.instance.travelingMerchant.essenceCost;
        soulsCost = soulsCount * Manager.instance.travelingMerchant.soulsCost;
        magicStonesCost = magicStonesCount * Manager.instance.travelingMerchant.magicStonesCost;

        totalText.text = "TOTAL: " + (essenceCost + soulsCost + magicStonesCost);
    }

    /// <summary>
    /// Buys only when the total is above zero and the gold check and spend both succeed. The bought
    /// amounts are then subtracted from the stock. For example, buying 15 of 40 essence leaves a
    /// maximum of 25 for the rest of the visit.
    /// </summary>
    public void Buy()
    {
        int total = essenceCost + soulsCost + magicStonesCost;

        if (total == 0)
            return;

        if (!Manager.instance.stats.CheckGold(total))
            return;

        if (Manager.instance.stats.SpendGold(total))
        {
            Manager.instance.stats.GainEssence(essenceCount);
            Manager.instance.stats.GainSouls(soulsCount);
            Manager.instance.stats.GainMagicStones(magicStonesCount);

            maxEssenceCount -= essenceCount;
            maxSoulsCount -= soulsCount;
            maxMagicStonesCount -= magicStonesCount;

            essenceCount = 0;
            soulsCount = 0;
            magicStonesCount = 0;

            essenceAmountText.SetTextWithoutNotify(essenceCount.ToString());
            soulsAmountText.SetTextWithoutNotify(soulsCount.ToString());
            magicStonesAmountText.SetTextWithoutNotify(magicStonesCount.ToString());

            essenceCostText.text = "0";
            soulsCostText.text = "0";
            magicStonesCostText.text = "0";

            // The counts are already zero, so this resets the stored costs and shows a total of 0.
            UpdateTotal();

            Manager.instance.soundManager.PlayFxSound(41);
        }
    }

    /// <summary>
    /// Does nothing when the panel is already closed. Otherwise it restores the tutorial and build
    /// music, which OnEnable replaced.
    /// </summary>
    public void HideInfo()
    {
        if (gameObject.activeInHierarchy)
        {
            Manager.instance.tutorialManager.ShowTutorial();
            dialog.gameObject.SetActive(false);
            gameObject.SetActive(false);
            Manager.instance.soundManager.PlayBuildMusic();
        }
    }

    public void ShowDialog()
    {
        dialog.gameObject.SetActive(true);
    }
}
