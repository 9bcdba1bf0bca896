using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The war room panel for one village: its name, loot and travel time, and the raiders assigned to
/// it. Assigned raiders are paid in essence at once; Raids.RemoveAllRaiders refunds the ones not
/// sent when the screen closes, and Raids.StartRaid sends them with currentProbability.
/// </summary>
public class VillageInfo : MonoBehaviour
{
    public Village village;
    public Text villageName;
    public Text goldLoot;
    public Text magicStonesLoot;
    public Text travelTime;
    public Text probability;
    public int currentProbability;

    public void ShowInfo(Village village)
    {
        // A village with a raid on the way or a reward waiting is reached through its raid party.
        if (village.raidInProgress || village.rewardAvailable)
        {
            return;
        }

        this.village = village;
        villageName.text = village.villageName.text;
        goldLoot.text = village.villageGoldLootMin + " - " + village.villageGoldLootMax;
        magicStonesLoot.text = village.villageMagicStonesLootMin + " - " + village.villageMagicStonesLootMax;

        // Singular only for exactly one day.
        if (village.villageTravelTime == 1)
            travelTime.text = village.villageTravelTime + " day";
        else
            travelTime.text = village.villageTravelTime + " days";

        // The raider count texts are shared by all villages, so they show this village's counts.
        for (int i = 0; i < Manager.instance.raids.raidersList.Count; i++)
        {
            Manager.instance.raids.raidersList[i].raiderCountText.text = village.raidersCount[i].ToString();
        }

        UpdateProbability();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// index is the raider type's position in Raids.raidersList.
    /// </summary>
    public void AddRaider(int index)
    {
        Raider raider = Manager.instance.raids.raidersList[index];

        // SpendEssence posts "Not enough Essence" itself when short.
        if (!Manager.instance.stats.SpendEssence(raider.raiderCost))
        {
            return;
        }

        village.raidersCount[index]++;
        village.currentRaidersPower += raider.raiderPower;
        raider.raiderCountText.text = village.raidersCount[index].ToString();

        UpdateProbability();
    }

    public void RemoveRaider(int index)
    {
        if (village.raidersCount[index] == 0)
        {
            return;
        }

        Raider raider = Manager.instance.raids.raidersList[index];

        village.raidersCount[index]--;
        village.currentRaidersPower -= raider.raiderPower;
        raider.raiderCountText.text = village.raidersCount[index].ToString();
        Manager.instance.stats.GainEssence(raider.raiderCost);

        UpdateProbability();
    }

    /// <summary>
    /// Raiders' power against the village's difficulty, in percent and capped at 100: power 30
    /// against difficulty 60 gives 50.
    /// </summary>
    void UpdateProbability()
    {
        currentProbability = Mathf.Clamp(village.currentRaidersPower * 100 / Mathf.Max(1, village.villageDifficulty), 0, 100);
        probability.text = "Success rate: " + currentProbability + "%";

        if (villageName.text == "Eaglehorn" && currentProbability == 100)
            Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Attack, 1);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
