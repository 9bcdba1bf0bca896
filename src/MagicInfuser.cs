/*
 * Building whose elements list holds one icon per magic element, lit for elements that infuser
 * prefabs carry. On start it bobs its sprite, lights icons from the infuser list and reports the
 * tutorial step. Use opens the infuser panel, whose InfuseAll calls SendElementToMonster on the
 * instance the buildings manager holds.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class MagicInfuser : Building, IUsable
{
    public List<GameObject> elements;

    private Tween tween;

    private void Start()
    {
        Hover();
        CheckIfThereIsMagicActive();

        Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.MagicInfuser, 1);
    }

    private void CheckIfThereIsMagicActive()
    {
        for (int i = 0; i < Manager.instance.magicInfuserInfo.monstersInfuserList.Count; i++)
        {
            MagicInfuserMonster monster = Manager.instance.magicInfuserInfo.monstersInfuserList[i];

            if (monster.monsterPrefab.MagicElement != Manager.MagicElements.None)
            {
                // Real elements start at value 1, so value - 1 indexes elements.
                elements[(int)monster.monsterPrefab.MagicElement - 1].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Moves a monster from its old element to a new one. elementIndex 0 means None, and it clears
    /// the old icon, unless another monster type still carries it, without lighting a new one.
    /// </summary>
    public void SendElementToMonster(int elementIndex, Monster monster)
    {
        if (monster.MagicElement != Manager.MagicElements.None)
        {
            // The old icon stays lit only if some infuser prefab still has that element. InfuseAll
            // writes the new element to the prefab before calling here, so the check sees the new
            // state.
            elements[(int)monster.MagicElement - 1].SetActive(Manager.instance.magicInfuserInfo.monstersInfuserList.Exists(m => m.monsterPrefab.MagicElement == monster.MagicElement));
        }

        if (elementIndex == 0)
        {
            monster.MagicElement = (Manager.MagicElements)elementIndex;
        }
        else
        {
            elements[elementIndex - 1].SetActive(true);
            monster.MagicElement = (Manager.MagicElements)elementIndex;
        }
    }

    void Hover()
    {
        tween.Kill();

        spriteRenderer.transform.localPosition = new Vector3(0f, 0.6f, 0f);
        // Bobs between 0.6 and 0.5, 2 s each way, forever.
        tween = spriteRenderer.transform.DOLocalMoveY(0.5f, 2f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
    }

    public void Use()
    {
        Manager.instance.HideInfos();
        Manager.instance.magicInfuserInfo.UpdateInfo();
    }

    private void OnDestroy()
    {
        tween.Kill();

        // Clearing the reference makes InfuseAll skip sending elements once this building is gone.
        Manager.instance.buildingsManager.currentMagicInfuser = null;
    }
}
