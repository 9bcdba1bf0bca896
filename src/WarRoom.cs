/*
 * Building that marks raids on a map. On start it shows a pin for each village with a raid running
 * or a reward waiting, plus a bouncing icon if any reward waits. Use opens the raids panel only
 * when the dungeon is valid and a treasure chest exists. Destruction clears the buildings
 * manager's reference.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class WarRoom : Building, IUsable
{
    public List<GameObject> pins;
    public GameObject rewardAvailableIcon;

    private Sequence mySequence;

    private void Start()
    {
        for (int i = 0; i < Manager.instance.raids.villages.Count; i++)
        {
            Village village = Manager.instance.raids.villages[i];

            if (village.raidInProgress == true || village.rewardAvailable)
            {
                // villageIndex indexes pins directly.
                ShowPin(village.villageIndex);

                if (village.rewardAvailable)
                {
                    ShowRewardAvailableIcon();
                }
            }
        }

        Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Raids, 1);
    }

    public void ShowPin(int index)
    {
        pins[index].SetActive(true);
    }

    public void HidePin(int index)
    {
        pins[index].SetActive(false);
    }

    /// <summary>
    /// Each call kills the earlier endless bounce before starting a new one in mySequence.
    /// </summary>
    public void ShowRewardAvailableIcon()
    {
        rewardAvailableIcon.SetActive(true);

        mySequence.Kill();
        mySequence = DOTween.Sequence();
        // One cycle rises to 1.1 and drops to 1 in 0.4 s, then makes a smaller hop to 1.03 and
        // back in 0.2 s, looping without end.
        mySequence.Append(rewardAvailableIcon.transform.DOLocalMoveY(1.1f, 0.2f).SetEase(Ease.OutQuad)).Append(rewardAvailableIcon.transform.DOLocalMoveY(1f, 0.2f).SetEase(Ease.InQuad)).Append(rewardAvailableIcon.transform.DOLocalMoveY(1.03f, 0.1f).SetEase(Ease.OutQuad)).Append(rewardAvailableIcon.transform.DOLocalMoveY(1f, 0.1f).SetEase(Ease.InQuad)).SetDelay(1f).SetLoops(-1);
    }

    public void HideRewardAvailableIcon()
    {
        mySequence.Kill();
        rewardAvailableIcon.SetActive(false);
    }

    public void Use()
    {
        // isValid must be exactly 0; any other value blocks the raid with a console message.
        if (Manager.instance.pathsManager.isValid != 0)
        {
            Manager.instance.console.NewInformation("The Dungeon must be valid before sending a raid");
            return;
        }
        
        if (Manager.instance.treasureChestManager.treasureChest == null)
        {
            Manager.instance.console.NewInformation("A Treasure Chest needed to store loot");
            return;
        }

        Manager.instance.HideInfos();
        // While this panel is active, CameraScript ignores all input.
        Manager.instance.raids.gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
        Manager.instance.buildingsManager.currentWarRoom = null;
    }
}
