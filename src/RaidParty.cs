/*
 * A village's raid marker on the map. ShowInfo opens the info popup while the raid is travelling,
 * or the summary once the reward is ready. UpdateInfo moves the marker along villageTravelPath.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RaidParty : MonoBehaviour
{
    public Village village;
    public Image icon;
    public RaidTravelPath currentTravelPath;
    public List<RaidTravelPath> villageTravelPath;

	public void ShowInfo()
	{
		if (village.raidInProgress)
		{
			UpdateInfo();
			Manager.instance.raids.raidPartyInfo.UpdateInfo(village.villageName.text, village.raidDaysRemaining, village.raidSuccessProbability, this);
		}
		else if (village.rewardAvailable)
		{
			Manager.instance.raids.summary.UpdateSummary(village);
			// The marker is hidden after the summary has paid out.
			gameObject.SetActive(false);

			if (village.villageName.text == "Eaglehorn" && village.raidSuccessProbability == 100)
				Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Attack, 3);
		}
	}


	/*---Konvoi auf bewegungspunkt ---*/
	public void UpdateInfo(bool move = false)
	{
        if (move)
        {
            currentTravelPath.RemoveParty(this);
            // Example: with 5 waypoints and 4 days remaining the index is 0, and with 0 days it is
            // 4, the last waypoint. This needs raidDaysRemaining to be between 0 and Count - 1.
            currentTravelPath = villageTravelPath[villageTravelPath.Count - (village.raidDaysRemaining + 1)];
            currentTravelPath.AddParty(this);
        }
	}
}
