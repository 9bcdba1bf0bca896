/*
 * Controls the traveling merchant's visits and the way the player opens its shop.
 * CheckIfMerchantArrived counts calls: the merchant arrives on the 10th call while absent and
 * leaves on the 3rd call while present. Each arrival restocks the shop with limits that scale with
 * the dungeon rank. The first click on the merchant opens the dialog, which Update advances with
 * each left click, and later clicks open the shop directly.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TravelingMerchant : MonoBehaviour
{
    public bool showMerchantDialog = true;

    public TravelingMerchantInfo info;

    /// <summary>
    /// Unit prices in gold, which TravelingMerchantInfo multiplies by the chosen amounts.
    /// </summary>
    public int essenceCost;
    public int soulsCost;
    public int magicStonesCost;

    public int daysWithoutMerchant;
    public int daysWithMerchant;

    /// <summary>
    /// Random.Range with ints excludes its maximum. With rank 0 the multiplier is 1, giving essence
    /// 30–49, souls 5–9 and magic stones always 2. With rank 1 the multiplier is 2, giving 60–99,
    /// 10–19 and 4–5.
    /// </summary>
    void NewMerchandise()
    {
        info.essenceCount = 0;
        info.soulsCount = 0;
        info.magicStonesCount = 0;

        info.maxEssenceCount = Random.Range(30 * ((int)Manager.instance.stats.dungeonRank + 1), 50 * ((int)Manager.instance.stats.dungeonRank + 1));
        info.maxSoulsCount = Random.Range(5 * ((int)Manager.instance.stats.dungeonRank + 1), 10 * ((int)Manager.instance.stats.dungeonRank + 1));
        info.maxMagicStonesCount = Random.Range(2 * ((int)Manager.instance.stats.dungeonRank + 1), 3 * ((int)Manager.instance.stats.dungeonRank + 1));

        // The amounts shown, their costs and the total Buy charges start again from zero.
        info.UpdateEssenceAmount(0);
        // Adding 0 still runs the clamp and refreshes the fields for the new maximums.
        info.UpdateSoulsAmount(0);
        info.UpdateMagicStonesAmount(0);
    }

    void OnMouseDown()
    {
        if (EventSystem.current.IsPointerOverGameObject())
            return;

        // Clicks are ignored while in edit mode or after the day has started.
        if (!Manager.instance.inEditMode && !Manager.instance.dayStarted)
        {
            Manager.instance.HideInfos();

            if (showMerchantDialog)
            {
                showMerchantDialog = false;
                info.gameObject.SetActive(true);
                info.ShowDialog();
            }
            else
            {
                ShowMerchantInfo();
            }
        }
    }

    public void ShowMerchantInfo()
    {
        info.infoHolder.gameObject.SetActive(true);
        info.gameObject.SetActive(true);
    }

    /// <summary>
    /// Only one of the two counters advances per call, depending on whether the merchant is active.
    /// Each counter resets when it triggers, so the cycle repeats as 10 calls absent and then 3
    /// calls present.
    /// </summary>
    public void CheckIfMerchantArrived()
    {
        if (!gameObject.activeInHierarchy)
        {
            daysWithoutMerchant++;
            if (daysWithoutMerchant == 10)
            {
                daysWithoutMerchant = 0;
                NewMerchandise();
                gameObject.SetActive(true);
                Manager.instance.console.NewInformation("Traveling Merchant arrived");
                Manager.instance.soundManager.PlayFxSound(42);
                return;
            }
        }
        else
        {
            daysWithMerchant++;
            if (daysWithMerchant == 3)
            {
                daysWithMerchant = 0;
                gameObject.SetActive(false);
                // The shop panel is closed along with the merchant, so it cannot stay open after
                // departure.
                info.gameObject.SetActive(false);
                Manager.instance.console.NewInformation("Traveling Merchant departed");
                Manager.instance.soundManager.PlayFxSound(42);
            }
        }
    }

    void Update()
    {
        // While the dialog is showing, each left click moves it to the next line.
        if (info.dialog.gameObject.activeInHierarchy)
        {
            if (Input.GetMouseButtonDown(0))
            {
                info.dialog.ShowTravelingMerchantTalk();
            }
        }
    }
}
