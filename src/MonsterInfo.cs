/*
 * Popup panel that shows one monster's stats and runs evolve, pick-up and sell actions on
 * currentMonster. UpdateInfo fills the panel and sets currentMonster and reducedName, which
 * Evolve, ShowEvolveCost and Sell rely on, so it must run first. UpdateHp only refreshes when it
 * is passed the monster on display. ShowDescription reuses the panel to show cost and passive with
 * the action buttons hidden.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MonsterInfo : MonoBehaviour
{
    // texts
    public Text monsterName;
    public Image monsterIcon;
    public Image monsterMagic;
    public Text hp;
    public Image hpFill;
    public Text dps;
    public Text damage;
    public Text attackSpeed;
    public Image experience;
    public Text rank;
    public GameObject buttons;
    public Button evolveButton;
    public GameObject costHolder;
    public Text essenceCost;
    public Text soulsCost;
    public Text passiveText;
    public Button closeButton;

    /// <summary>
    /// Type name lowercased with spaces removed, used as the key into the evolution dictionaries.
    /// </summary>
    private string reducedName;

    public Monster currentMonster;

    // evolution costs
    public ButtonsCost buttonsCost;

    public CanvasGroup canvasGroup;

    public void UpdateInfo(Monster info, bool show = false, bool showButtons = true)
    {
        // Equivalent to show or an active selection marker, so a refresh call without show does
        // nothing for an unselected monster.
        if (show || (!show && info.selection.activeInHierarchy))
        {
            currentMonster = info;
            monsterName.text = info.typeName;
            monsterIcon.sprite = Manager.instance.monstersManager.monstersIcons[info.id];
            hp.text = info.currentHp.ToString();
            hpFill.fillAmount = (float)info.currentHp / info.currentMaxHp;
            // DPS is damage divided by cooldown: 12 damage every 1.5 s shows "DPS: 8".
            dps.text = "DPS: " + (info.currentDamage / info.attackCooldown).ToString("0.##");
            damage.text = "Damage: " + info.currentDamage.ToString("0.##");
            attackSpeed.text = "Attack speed: " + info.attackCooldown.ToString("0.##") + " sec";
            // Computes the requirement first when it is still zero, so the experience fill is not
            // divided by zero.
            if (info.experienceNeeded == 0)
            {
                info.GetExperienceNeeded();
            }

            experience.fillAmount = (float)info.experience / info.experienceNeeded;
            rank.text = info.rank.ToString();

            // Element 0 means no magic. The sprite array is offset by one, so element 1 uses index
            // 0.
            if (info.MagicElement != 0)
            {
                monsterMagic.sprite = Manager.instance.magicElementsSprites[(int)info.MagicElement - 1];
                monsterMagic.gameObject.SetActive(true);
            }
            else
            {
                monsterMagic.gameObject.SetActive(false);
            }

            // Action buttons appear only before the day starts. With showButtons false they are
            // hidden if several monsters are picked up, and otherwise left as they were.
            if (showButtons)
            {
                ShowButtons(!Manager.instance.dayStarted);
            }
            else if (Manager.instance.monstersManager.multipleMonstersPickedUp)
            {
                ShowButtons(false);
            }

            
            reducedName = info.typeName.ToLower().Replace(" ", string.Empty);
            evolveButton.gameObject.SetActive(Manager.instance.monstersManager.EvolutionUnlocked(info, reducedName));

            Manager.instance.HideInfos();
            HideCosts();
            Manager.instance.ShowPopupAnimation(canvasGroup);
        }
    }

    public void UpdateHp(Monster monster)
    {
        if (currentMonster == monster)
        {
            hp.text = monster.currentHp.ToString();
            // The text updates at once while the bar eases to the new fraction over 0.3 seconds.
            hpFill.DOFillAmount((float)monster.currentHp / monster.currentMaxHp, 0.3f).SetEase(Ease.OutQuad);

            // A dead monster's panel closes.
            if (monster.currentHp <= 0)
            {
                HideInfo();
            }
        }
    }

    public void Evolve()
    {
        Manager.instance.monstersManager.EvolveMonster(reducedName, currentMonster);
        Manager.instance.soundManager.PlayFxSound(61, 1f);
    }

    public void PickUp()
    {
        Manager.instance.monstersManager.PickUpMonster(currentMonster);
    }

    public void Sell()
    {
        currentMonster.Sell();
        Manager.instance.soundManager.PlayFxSound(25, 1f);
        HideInfo();

        // Selling can change which paths are valid, so the path is checked again when an entrance
        // is showing monster info.
        if (Manager.instance.pathsManager.entranceWithMonstersInfo != null)
        {
            Manager.instance.pathsManager.ValidatePath(true);
        }
    }

    public void ShowEvolveCost()
    {
        if (currentMonster != null)
        {
            string nextEvolution = Manager.instance.monstersManager.monstersEvolutionsDictionary[reducedName];
            int id = Manager.instance.monstersManager.monstersDictionary[nextEvolution];
            Monster prefab = Manager.instance.monstersManager.monstersPrefabs[id];

            // Evolving costs the difference between prefab and current cost: 50 essence for the
            // evolution minus 30 paid gives 20.
            int essenceCost = prefab.essenceCost - currentMonster.essenceCost;
            int soulsCost = prefab.soulsCost - currentMonster.soulsCost;

            buttonsCost.UpdateCosts(essenceCost, soulsCost, 0);
        }

    }

    public void ShowSellCost()
    {
        if (currentMonster != null)
        {
            // Shows the full cost, which is what Monster.Sell refunds.
            buttonsCost.UpdateCosts(currentMonster.essenceCost, currentMonster.soulsCost, 0);
        }
    }

    public void HideCosts()
    {
        buttonsCost.gameObject.SetActive(false);
    }

    public void ShowButtons(bool show)
    {
        buttons.SetActive(show);
        costHolder.gameObject.SetActive(false);
        passiveText.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Sets the cost and passive texts, then calls UpdateInfo with showButtons false so the action
    /// buttons stay hidden.
    /// </summary>
    public void ShowDescription(Monster info)
    {
        buttons.SetActive(false);
        essenceCost.text = "Cost: " + info.essenceCost;
        soulsCost.text = info.soulsCost.ToString();
        costHolder.gameObject.SetActive(true);
        // The passive enum value, cast to int, is the dictionary key.
        passiveText.text = "Passive: " + Manager.instance.monstersManager.monstersPassivesDictionary[(int)info.monsterPassive];
        passiveText.gameObject.SetActive(true);
        closeButton.gameObject.SetActive(false);
        UpdateInfo(info, true, false);
    }

    public void HideInfo()
    {
        // Runs only while the panel is active. It clears the monster's selection marker but leaves
        // currentMonster set.
        if (gameObject.activeInHierarchy)
        {
            Manager.instance.HidePopupAnimation(canvasGroup);

            currentMonster.selection.SetActive(false);
        }
    }
}
