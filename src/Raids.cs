/*
 * Controls the raid screen. Opening it completes a tutorial objective and plays a sound and music.
 * StartRaid launches the village chosen in villageInfo, and ContinueRaid restores a raid from
 * saved data. EndOfDay counts each running raid down, moves its party, and calls FinishRaid at
 * zero to switch it to the reward state. Close refunds raiders who were assigned but not sent and
 * hides the popups. raidPartySprites index 0 is the travelling icon and index 1 is the reward
 * icon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Raids : MonoBehaviour
{
    public VillageInfo villageInfo;
    public List<Village> villages;

    public RaidPartyInfo raidPartyInfo;
    public RaidSummary summary;

    public List<Raider> raidersList;

    public List<Sprite> raidPartySprites;
    public CanvasGroup attackKingdomPopup;

    void OnEnable()
	{
		Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Attack, 0);

		Manager.instance.soundManager.PlayFxSound(10);
		Manager.instance.soundManager.PlayMusic(1);
	}

	public void StartRaid()
	{
        // Village.StartRaid rolls the outcome right away using the probability shown in the info
        // panel.
        villageInfo.village.StartRaid(villageInfo.currentProbability);

        villageInfo.gameObject.SetActive(false);
        villageInfo.village.raidParty.icon.sprite = raidPartySprites[0];

        if (Manager.instance.buildingsManager.currentWarRoom != null)
            Manager.instance.buildingsManager.currentWarRoom.ShowPin(villageInfo.village.villageIndex);

		if (villageInfo.villageName.text == "Eaglehorn" && villageInfo.currentProbability == 100)
			Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Attack, 2);

		Manager.instance.soundManager.PlayFxSound(26);

		// Check if all of the villages are in raid
		int count = 0;

		// Counts the villages being raided at the same time, including the one just started.
		for (int v = 0; v < villages.Count; v++)
			if (villages[v].raidInProgress)
				count++;

		if (count >= 5)
			Manager.instance.UnlockAchievement("achivement_18");
	}

	public void ContinueRaid(Village village, RaidsData data)
	{
		village.raidDaysRemaining = data.daysRemaining;
		village.succeeded = data.succeeded;
		village.goldLooted = data.goldLooted;
		village.magicStonesLooted = data.magicStonesLooted;

		// More than 0 saved days means the party is still travelling. 0 or less means the reward
		// is waiting.
		if (village.raidDaysRemaining > 0)
		{
			village.raidInProgress = true;
			village.rewardAvailable = false;

			village.raidParty.icon.sprite = raidPartySprites[0];

			village.ShowAttackIcon();
		}
		else
		{
			village.raidInProgress = false;
			village.rewardAvailable = true;

			village.HideAttackIcon();

			village.raidParty.icon.sprite = raidPartySprites[1];

			if (Manager.instance.buildingsManager.currentWarRoom != null)
				Manager.instance.buildingsManager.currentWarRoom.ShowRewardAvailableIcon();
		}

		village.raidSuccessProbability = data.probability;

		// Puts the marker on the waypoint that matches the restored days remaining.
		village.raidParty.UpdateInfo(true);

		village.raidParty.gameObject.SetActive(true);

		if (Manager.instance.buildingsManager.currentWarRoom != null)
			Manager.instance.buildingsManager.currentWarRoom.ShowPin(village.villageIndex);
	}

	public void EndOfDay()
	{
		for (int v = 0; v < villages.Count; v++)
		{
			Village village = villages[v];

			if (village.raidInProgress)
			{
				// Example: 1 day left becomes 0, the party moves to the last waypoint, and
				// FinishRaid runs the same night.
				village.raidDaysRemaining--;

				// The guard stops UpdateInfo from indexing past the end of the route, which a
				// negative count would do.
				if (village.raidDaysRemaining >= 0)
				{
					village.raidParty.UpdateInfo(true);
				}

				if (village.raidDaysRemaining == 0)
				{
					FinishRaid(village);
				}
			}
		}
	}

	/// <summary>
	/// Switches the village from travelling to reward waiting. The loot itself is paid later by
	/// RaidSummary.
	/// </summary>
	public void FinishRaid(Village village)
	{
		village.raidInProgress = false;
		village.rewardAvailable = true;

        village.raidParty.icon.sprite = raidPartySprites[1];

        if (Manager.instance.buildingsManager.currentWarRoom != null)
            Manager.instance.buildingsManager.currentWarRoom.ShowRewardAvailableIcon();

        village.HideAttackIcon();

		// Reset all raiders count
		for (int i = 0; i < raidersList.Count; i++)
		{
			// Clears the first raidersList.Count entries, so the village's raidersCount must be at
			// least that long.
			village.raidersCount[i] = 0;
			raidersList[i].Reset();
		}

		Manager.instance.console.NewInformation("Raid completed");
	}

	public void RemoveAllRaiders()
	{
		for (int v = 0; v < villages.Count; v++)
		{
			Village village = villages[v];

			// Always refunds three raider types, so both lists need at least three entries. Each
			// raider is refunded at its current cost; for example, 2 raiders costing 10 return 20
			// essence.
			for (int r = 0; r < 3; r++)
			{
				while (village.raidersCount[r] > 0)
				{
					village.raidersCount[r]--;
					Manager.instance.stats.GainEssence(Manager.instance.raids.raidersList[r].raiderCost);
				}
			}

			village.currentRaidersPower = 0;
		}
	}

	public void ShowAttackKingdomWarning(bool show)
	{
        if (show)
            Manager.instance.ShowPopupAnimation(attackKingdomPopup);
        else
            Manager.instance.HidePopupAnimation(attackKingdomPopup);
	}

	public void Close()
	{
        if (gameObject.activeInHierarchy)
        {
            // Unsent raiders are refunded before the popups close.
            RemoveAllRaiders();

            villageInfo.Close();
            raidPartyInfo.HideInfo();
            summary.HideInfo();

            gameObject.SetActive(false);

            Manager.instance.soundManager.PlayBuildMusic(1, 0f);
        }
	}
}
