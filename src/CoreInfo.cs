/*
 * Runs the core's info popup: it shows HP, DPS, damage, cooldown and dungeon rank, and offers
 * pick-up, sell and description actions. Core and CoreManager call UpdateHp and HideInfo as the
 * core's HP or placement changes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CoreInfo : MonoBehaviour
{
    public Text hp;
    public Image hpFill;

    public Text dps;
    public Text damage;
    public Text attackSpeed;
    public Text rank;

    public GameObject buttons;
    public Text description;
    public Button closeButton;
    public CanvasGroup canvasGroup;

    public Core core;

    /// <summary>
    /// DPS is damage divided by cooldown, so 20 damage every 0.5 s shows "DPS: 40". Buttons appear
    /// only before the day starts. Other info popups, including the treasure chest one, are hidden
    /// before this one opens.
    /// </summary>
    public void UpdateInfo(bool showButtons = true)
    {
        if(core != null)
        {
            hp.text = core.currentHp.ToString();
            hpFill.fillAmount = (float)core.currentHp / core.currentMaxHp;

            dps.text = "DPS: " + (core.currentDamage / core.attackCooldown).ToString("0.##");
            damage.text = "Damage: " + core.currentDamage.ToString("0.##");
            attackSpeed.text = "Attack speed: " + core.attackCooldown.ToString("0.##") + " sec";
            rank.text = Manager.instance.stats.dungeonRank.ToString();
        }

        if(showButtons)
            ShowButtons(Manager.instance.dayStarted == false);

        Manager.instance.HideInfos();
        Manager.instance.HidePopupAnimation(Manager.instance.treasureChestManager.treasureChestInfo.canvasGroup);
        Manager.instance.ShowPopupAnimation(canvasGroup);
    }

    /// <summary>
    /// The fill tweens over 0.3 s instead of jumping. This call is also what updates the core's
    /// sprite, and the panel closes when HP reaches 0.
    /// </summary>
    public void UpdateHp(bool tookDamage)
    {
        hp.text = core.currentHp.ToString();
        hpFill.DOFillAmount((float)core.currentHp / core.currentMaxHp, 0.3f).SetEase(Ease.OutQuad);

        core.UpdateCoreSprite(tookDamage);

        if (core.currentHp <= 0)
            HideInfo();
    }

    public void ShowButtons(bool show)
    {
        buttons.SetActive(show);
        description.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Passes false to UpdateInfo so the buttons hidden here are not shown again.
    /// </summary>
    public void ShowDescription()
    {
        buttons.SetActive(false);
        description.gameObject.SetActive(true);
        closeButton.gameObject.SetActive(false);

        UpdateInfo(false);
    }

    public void PickUp()
    {
        Manager.instance.coreManager.PickUpCore();
    }

    /// <summary>
    /// The path is revalidated once the core has left its tile.
    /// </summary>
    public void Sell()
    {
        core.Sell();

        Manager.instance.pathsManager.ValidatePath(true);
        HideInfo();
    }

    /// <summary>
    /// The hide animation runs only if the panel is currently active.
    /// </summary>
    public void HideInfo()
    {
        if(gameObject.activeInHierarchy)
            Manager.instance.HidePopupAnimation(canvasGroup);
    }
}
