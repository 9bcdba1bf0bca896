/*
 * Holds one raid target's settings and raid state. StartRaid sets the countdown from
 * villageTravelTime, places the party on its route, animates both icons, clears the raider
 * assignment and rolls the outcome straight away, so saving and loading keep the same result.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Village : MonoBehaviour
{
    public int villageIndex;

    [Header("Village Info")]
    public Text villageName;
    public int villageDifficulty;
    public int villageGoldLootMin;
    public int villageGoldLootMax;
    public int villageMagicStonesLootMin;
    public int villageMagicStonesLootMax;
    public int villageTravelTime;

    [Header("Raid Info")]
    public bool raidInProgress;
    public bool rewardAvailable;
    public int raidDaysRemaining;
    public int raidSuccessProbability;
    public int currentRaidersPower;
    public List<int> raidersCount;
    public bool succeeded;
    public int goldLooted;
    public int magicStonesLooted;

    public RaidParty raidParty;
    public Image attackIcon;

    public void StartRaid(int probability)
    {
        raidInProgress = true;
        rewardAvailable = false;
        // Example: a travel time of 3 puts the party at route index Count - 4.
        raidDaysRemaining = villageTravelTime;
        raidSuccessProbability = probability;

        raidParty.UpdateInfo(true);
        ShowRaidIcon();
        ShowAttackIcon();

        currentRaidersPower = 0;

        // Assignments are cleared here; the raiders themselves are not refunded.
        for (int i = 0; i < raidersCount.Count; i++)
            raidersCount[i] = 0;

        GetRewards();
    }

    void GetRewards()
    {
        // Return a random value between 1 and 100
        succeeded = (Random.Range(1, 101) <= raidSuccessProbability);
        // The + 1 makes both loot ranges include their maximum.
        goldLooted = Random.Range(villageGoldLootMin, villageGoldLootMax + 1);
        magicStonesLooted = Random.Range(villageMagicStonesLootMin, villageMagicStonesLootMax + 1);
    }

    /// <summary>
    /// Both icons start transparent at zero scale, then fade in and scale up over 0.2 s with an
    /// overshoot. The party icon ends at scale 1 and the attack icon at 0.75.
    /// </summary>
    void ShowRaidIcon()
    {
        raidParty.icon.color = new Color(255, 255, 255, 0);
        raidParty.icon.transform.localScale = Vector3.zero;

        raidParty.icon.DOFade(1, 0.2f);
        raidParty.icon.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack);

        raidParty.gameObject.SetActive(true);
    }

    public void ShowAttackIcon()
    {
        attackIcon.color = new Color32(255, 255, 255, 0);
        attackIcon.transform.localScale = Vector3.zero;

        attackIcon.DOFade(1, 0.2f);
        attackIcon.transform.DOScale(0.75f, 0.2f).SetEase(Ease.OutBack);

        attackIcon.gameObject.SetActive(true);
    }

    public void HideAttackIcon()
    {
        // Hidden instantly, with no animation.
        attackIcon.gameObject.SetActive(false);
    }
}
