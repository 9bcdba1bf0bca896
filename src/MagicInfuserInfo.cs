/*
 * Runs the magic infuser panel. It lists monster types with living monsters and lets the player
 * stage one element per type through a scroll snap and element buttons. InfuseAll then commits
 * everything staged. A staged choice lives in each MagicInfuserMonster's element field, while the
 * monster prefab holds the committed one. A selector image follows the hovered or staged element,
 * and ChangeBackElement returns the display to the staged choice after 0.2 s.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MagicInfuserInfo : MonoBehaviour
{
    public Text monsterName;
    public Image monsterMagic;
    public Text monsterMagicName;
    public Image magicSelector;
    public List<MagicInfuserMonster> monstersInfuserList;
    public MagicInfuserMonster currentMonsterSelected;
    public List<MagicInfuserElement> elementsList;

    /// <summary>
    /// Active types in infuser-list order. The scroll snap index points into this list, so it must
    /// be rebuilt before UpdateName reads it.
    /// </summary>
    private List<MagicInfuserMonster> monstersActiveList = new List<MagicInfuserMonster>();

    //Logic
    private int lastIndex;

    public MonstersScrollSnap monstersSnap;

    public CanvasGroup canvasGroup;

    private Tween fadeTween;
    private Tween moveBackTween;

    public void UpdateInfo()
    {
        if (Manager.instance.monstersManager.monstersList.Count == 0)
        {
            Manager.instance.console.NewInformation("There are no monsters in the Dungeon to infuse with magic", false);
            return;
        }

        // GetMonsters must run first because it fills the list UpdateName indexes.
        GetMonsters();

        UpdateName(0, true);
        Manager.instance.ShowPopupAnimation(canvasGroup);

        Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Magic, 0);

        Manager.instance.soundManager.PlayFxSound(12, 1f);
    }

    public void GetMonsters()
    {
        monstersActiveList.Clear();

        for (int i = 0; i < monstersInfuserList.Count; i++)
        {
            MagicInfuserMonster monsterInfuser = monstersInfuserList[i];
            bool foundMonster = false;

            for (int j = 0; j < Manager.instance.monstersManager.monstersList.Count; j++)
            {
                if (Manager.instance.monstersManager.monstersList[j].typeName == monsterInfuser.monsterPrefab.typeName)
                {
                    foundMonster = true;
                    break;
                }
            }

            if (foundMonster == true)
            {
                monstersActiveList.Add(monsterInfuser);
            }
            else
            {
                monstersActiveList.Remove(monsterInfuser);
            }

            // Hiding absent types keeps the scroll entries in step with monstersActiveList.
            // Enabling a hidden entry runs its OnEnable, which resets its staged element.
            monsterInfuser.gameObject.SetActive(foundMonster);
        }
    }

    public void UpdateName(int index, bool skipIndex = false)
    {
        // Acts only while the snap index is zero or below. Its rounded absolute value picks the
        // type, so -1.8 selects the third active type.
        if (monstersSnap.currentMonsterIndex <= 0)
        {
            if (skipIndex == false)
            {
                if (lastIndex == index)
                {
                    return;
                }
                else
                {
                    lastIndex = index;
                }
            }

            currentMonsterSelected = monstersActiveList[Mathf.RoundToInt(Mathf.Abs(monstersSnap.currentMonsterIndex))];
            monsterName.text = currentMonsterSelected.monsterPrefab.typeName;

            ChangeBackElement();
        }
    }

    public void SelectElement(MagicInfuserElement element)
    {
        // Clicking the staged element again unstages it to None. Otherwise the previous button
        // shrinks back, the new one grows and the sound 12 plus the element value plays.
        if (currentMonsterSelected.element == element.elementName)
        {
            currentMonsterSelected.element = Manager.MagicElements.None;
            element.rectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutQuad);
        }
        else
        {
            if (currentMonsterSelected.element > 0)
            {
                elementsList[(int)currentMonsterSelected.element - 1].rectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutQuad);
            }

            currentMonsterSelected.element = element.elementName;
            element.rectTransform.DOScale(1.3f, 0.2f).SetEase(Ease.OutBack);
            Manager.instance.soundManager.PlayFxSound(12 + (int)element.elementName, 1f);
        }

        // The icon and name show the clicked element even when it was just unstaged; the selector
        // is then white rather than cyan.
        monsterMagic.sprite = element.elementIcon.sprite;
        monsterMagicName.text = element.elementName.ToString();

        monsterMagic.gameObject.SetActive(true);
        MoveSelector(new Vector2(element.rectTransform.anchoredPosition.x - 2.5f, element.rectTransform.anchoredPosition.y), (currentMonsterSelected.element == element.elementName && currentMonsterSelected.element != Manager.MagicElements.None) ? true : false);
        Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Magic, 1);
    }

    /// <summary>
    /// Hover preview that shows an element without staging it.
    /// </summary>
    public void ChangeElement(MagicInfuserElement element)
    {
        monsterMagic.sprite = element.elementIcon.sprite;
        monsterMagicName.text = element.elementName.ToString();

        monsterMagic.gameObject.SetActive(true);
        MoveSelector(new Vector2(element.rectTransform.anchoredPosition.x - 2.5f, element.rectTransform.anchoredPosition.y), (currentMonsterSelected.element == element.elementName) ? true : false);
    }

    public void ChangeBackElement()
    {
        // MoveSelector and HideSelector kill this delayed call, so hovering another element within
        // 0.2 s cancels the revert.
        moveBackTween = DOVirtual.DelayedCall(0.2f, delegate
        {
            if (currentMonsterSelected.element != Manager.MagicElements.None)
            {
                MagicInfuserElement element = elementsList[(int)currentMonsterSelected.element - 1];
                monsterMagic.sprite = element.elementIcon.sprite;
                monsterMagicName.text = currentMonsterSelected.element.ToString();

                monsterMagic.gameObject.SetActive(true);
                MoveSelector(new Vector2(element.rectTransform.anchoredPosition.x - 2.5f, element.rectTransform.anchoredPosition.y), true);
            }
            else
            {
                monsterMagicName.text = "None";

                monsterMagic.gameObject.SetActive(false);
                HideSelector();
            }
        });
    }

    /// <summary>
    /// Places the selector 2.5 units left of the button's anchor. Cyan at 1.3x marks the staged
    /// element; white at 1x marks a preview.
    /// </summary>
    void MoveSelector(Vector2 pos, bool selected)
    {
        fadeTween.Kill();
        moveBackTween.Kill();

        fadeTween = magicSelector.DOFade(1f, 0.2f);
        magicSelector.rectTransform.DOAnchorPos(pos, 0.2f).SetEase(Ease.OutQuad);
        magicSelector.gameObject.SetActive(true);

        if (selected == true)
        {
            magicSelector.color = Color.cyan;
            magicSelector.rectTransform.DOScale(1.3f, 0.2f).SetEase(Ease.OutBack);
        }
        else
        {
            magicSelector.color = Color.white;
            magicSelector.rectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
        }
    }

    void HideSelector()
    {
        fadeTween.Kill();
        moveBackTween.Kill();

        // The selector is deactivated only after the fade ends. A MoveSelector before then kills
        // the fade and keeps it visible.
        fadeTween = magicSelector.DOFade(0f, 0.2f).OnComplete(delegate
        {
            magicSelector.gameObject.SetActive(false);
        });
    }

    public void InfuseAll()
    {
        for (int i = 0; i < monstersActiveList.Count; i++)
        {
            MagicInfuserMonster monsterInfuser = monstersActiveList[i];

            // Types whose staged element already equals the prefab's are skipped. While a save is
            // loading, the prefab is not written, so monsters receive the prefab's current
            // element.
            if (monsterInfuser.monsterPrefab.MagicElement != monsterInfuser.element)
            {
                if (Manager.instance.saveManager.isLoading == false)
                {
                    monsterInfuser.monsterPrefab.MagicElement = monsterInfuser.element;
                }

                for (int j = 0; j < Manager.instance.monstersManager.monstersList.Count; j++)
                {
                    Monster monster = Manager.instance.monstersManager.monstersList[j];

                    if (monster.typeName == monsterInfuser.monsterPrefab.typeName)
                    {
                        if (Manager.instance.buildingsManager.currentMagicInfuser != null)
                        {
                            // Every living monster of the type gets the element through the
                            // current infuser building, which also updates its icons. With no
                            // building, nothing is sent.
                            Manager.instance.buildingsManager.currentMagicInfuser.SendElementToMonster((int)monsterInfuser.monsterPrefab.MagicElement, monster);
                        }
                    }
                }
            }
        }

        Manager.instance.HidePopupAnimation(canvasGroup);
        Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Magic, 2);

        Manager.instance.soundManager.PlayFxSound(21, 1f);
        // A load replays the saved infusion (SaveManager.LoadMagicInfuser): no achievement then.
        if (!Manager.instance.saveManager.isLoading)
            Manager.instance.UnlockAchievement("achivement_19");
    }

    public void HideInfo()
    {
        // Restores the display to the staged element before the panel closes.
        ChangeBackElement();
        Manager.instance.HidePopupAnimation(canvasGroup);
    }
}
