/*
 * Shows and applies the outcome of a finished raid. Success pays the gold and magic stones already
 * stored on the village, while failure pays nothing. The village is then marked as claimed, and
 * the war room hides its reward icon when no village has a reward left, along with this village's
 * pin.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaidSummary : MonoBehaviour
{
    public Text status;
    public GameObject lootSuccess;
    public GameObject lootFailure;
    public Text goldLoot;
    public Text magicStonesLoot;
    public CanvasGroup canvasGroup;

    public void UpdateSummary(Village village)
    {
        // The outcome and loot were rolled in Village.GetRewards when the raid started, so this
        // only reveals them and pays them out.
        if (village.succeeded)
        {
            status.text = "SUCCESS!";
            status.color = Color.cyan;

            int gold = village.goldLooted;
            int magicStones = village.magicStonesLooted;

            goldLoot.text = gold.ToString();
            magicStonesLoot.text = magicStones.ToString();

            Manager.instance.stats.GainGold(gold);
            Manager.instance.stats.GainMagicStones(magicStones);

            lootSuccess.SetActive(true);
            lootFailure.SetActive(false);

            Manager.instance.soundManager.PlayFxSound(43);

            // The achievement is tied to a successful raid on the village shown as "Dragonfall".
            if (village.villageName.text == "Dragonfall")
                Manager.instance.UnlockAchievement("achivement_15");
        }
        else
        {
            status.text = "FAILURE!";
            status.color = Color.red;

            lootSuccess.SetActive(false);
            lootFailure.SetActive(true);

            Manager.instance.soundManager.PlayFxSound(44);
        }
        
        // Cleared before the scan below so this village is no longer counted as having a reward.
        village.rewardAvailable = false;

        bool hasReward = false;

        for (int v = 0; v < Manager.instance.raids.villages.Count; v++)
        {
            if (Manager.instance.raids.villages[v].rewardAvailable)
            {
                hasReward = true;
                break;
            }
        }

        // The war room icon stays visible while any other village still has a reward waiting.
        if (!hasReward)
        {
            // A war room may not exist, so each use is guarded by a null check.
            if (Manager.instance.buildingsManager.currentWarRoom != null)
                Manager.instance.buildingsManager.currentWarRoom.HideRewardAvailableIcon();
        }

        Manager.instance.ShowPopupAnimation(canvasGroup); 

        if (Manager.instance.buildingsManager.currentWarRoom != null)
            Manager.instance.buildingsManager.currentWarRoom.HidePin(village.villageIndex);
    }

    public void HideInfo()
    {
        if (gameObject.activeInHierarchy)
            Manager.instance.HidePopupAnimation(canvasGroup);
    }
}
