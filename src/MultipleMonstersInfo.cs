/*
 * Drives the panel for a group selection held in Manager.instance.multipleSelection.targets. It
 * shows the count, offers evolve, pick-up and sell for the whole group, and previews their summed
 * costs. Each action hands every monster to MonstersManager or the monster itself, then refreshes
 * or hides the panel. Enabling the panel runs UpdateInfo, and Evolve calls OnEnable again to
 * refresh after it swaps the selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultipleMonstersInfo : MonoBehaviour
{
    public Text totalMonsters;

    public GameObject buttons;
    public Button evolveButton;

    /// <summary>
    /// Reduced name of the selection's shared type, set by UpdateInfo when all targets match.
    /// </summary>
    private string reducedName;

    public ButtonsCost buttonsCost;

    public CanvasGroup canvasGroup;

    private void OnEnable()
    {
        UpdateInfo();
    }

    /// <summary>
    /// An empty selection hides the panel instead of showing a count of zero.
    /// </summary>
    public void UpdateInfo()
    {
        if (Manager.instance.multipleSelection.targets.Count == 0)
        {
            HideInfo();
            return;
        }
        else if (Manager.instance.multipleSelection.targets.Count == 1)
            totalMonsters.text = Manager.instance.multipleSelection.targets.Count + " monster selected";
        else
            totalMonsters.text = Manager.instance.multipleSelection.targets.Count + " monsters selected";

        string evolveName = "";
        Monster monsterClicked = null;
        // The evolve button appears only when every target shares one typeName and that type's
        // evolution is unlocked. Three Goblins qualify; a Goblin with an Imp doesn't.
        bool allSame = true;

        for (int i = 0; i < Manager.instance.multipleSelection.targets.Count; i++)
        {
            Monster monster = Manager.instance.multipleSelection.targets[i];

            if (evolveName == "")
            {
                evolveName = monster.typeName;
                monsterClicked = monster;
            }
            else if (evolveName != monster.typeName)
            {
                allSame = false;
                break;
            }
        }

        if (allSame && monsterClicked != null)
        {
            reducedName = monsterClicked.typeName.ToLower().Replace(" ", string.Empty);
            evolveButton.gameObject.SetActive(Manager.instance.monstersManager.EvolutionUnlocked(monsterClicked, reducedName));
        }
        else
            evolveButton.gameObject.SetActive(false);

        HideCosts();

        Manager.instance.ShowPopupAnimation(canvasGroup);
    }

    /// <summary>
    /// Evolves each target using the first target's reduced name, which holds because the evolve
    /// button requires a uniform selection. Targets that can't be afforded are left unselected and
    /// dropped, so the selection becomes only the evolved monsters.
    /// </summary>
    public void Evolve()
    {
        List<Monster> evolvedList = new();

        string name = "";

        for (int i = 0; i < Manager.instance.multipleSelection.targets.Count; i++)
        {
            Monster monster = Manager.instance.multipleSelection.targets[i];
            monster.selection.SetActive(false);

            if (name == "")
                name = monster.typeName.ToLower().Replace(" ", string.Empty);

            Monster evolvedMonster = Manager.instance.monstersManager.EvolveMonster(name, monster, true);

            if (evolvedMonster != null)
            {
                evolvedMonster.selection.SetActive(true);
                evolvedList.Add(evolvedMonster);
            }
        }

        Manager.instance.multipleSelection.targets = new List<Monster>(evolvedList);
        Manager.instance.soundManager.PlayFxSound(61, 1f);
        OnEnable();
    }

    public void PickUp()
    {
        Manager.instance.monstersManager.PickUpMultipleMonster();
    }

    /// <summary>
    /// HideInfo also deselects everything. Paths are revalidated only when pathsManager has
    /// entranceWithMonstersInfo set.
    /// </summary>
    public void Sell()
    {
        for (int i = 0; i < Manager.instance.multipleSelection.targets.Count; i++)
        {
            Monster monster = Manager.instance.multipleSelection.targets[i];
            monster.Sell();
        }

        Manager.instance.soundManager.PlayFxSound(25, 1f);
        HideInfo();

        if(Manager.instance.pathsManager.entranceWithMonstersInfo != null)
            Manager.instance.pathsManager.ValidatePath(true);
    }

    /// <summary>
    /// Sums each monster's cost difference to its next evolution; two monsters that each need 15
    /// more essence show 30.
    /// </summary>
    public void ShowEvolveCost()
    {
        int totalEssenceCost = 0;
        int totalSoulCost = 0;

        string name = "";

        for (int i = 0; i < Manager.instance.multipleSelection.targets.Count; i++)
        {
            Monster monster = Manager.instance.multipleSelection.targets[i];

            if (name == "")
                name = monster.typeName.ToLower().Replace(" ", string.Empty);

            string monsterName = Manager.instance.monstersManager.monstersEvolutionsDictionary[name];
            int monsterID = Manager.instance.monstersManager.monstersDictionary[monsterName];
            Monster prefab = Manager.instance.monstersManager.monstersPrefabs[monsterID];

            totalEssenceCost += prefab.essenceCost - monster.essenceCost;
            totalSoulCost += prefab.soulsCost - monster.soulsCost;
        }

        buttonsCost.UpdateCosts(totalEssenceCost, totalSoulCost, 0);
    }

    /// <summary>
    /// Totals the selected monsters' own essence and soul costs.
    /// </summary>
    public void ShowSellCost()
    {
        int totalEssenceCost = 0;
        int totalSoulCost = 0;

        for (int i = 0; i < Manager.instance.multipleSelection.targets.Count; i++)
        {
            Monster monster = Manager.instance.multipleSelection.targets[i];
            totalEssenceCost += monster.essenceCost;
            totalSoulCost += monster.soulsCost;
        }

        buttonsCost.UpdateCosts(totalEssenceCost, totalSoulCost, 0);
    }

    public void HideCosts()
    {
        buttonsCost.gameObject.SetActive(false);
    }

    public void ShowButtons(bool show)
    {
        buttons.SetActive(show);
    }

    /// <summary>
    /// Does nothing while the panel is inactive, so deselection happens only when the panel was
    /// showing.
    /// </summary>
    public void HideInfo()
    {
        if (this.gameObject.activeInHierarchy)
        {
            Manager.instance.HidePopupAnimation(canvasGroup);
            Manager.instance.multipleSelection.DeselectAll();
        }
    }
}
