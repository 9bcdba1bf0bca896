using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup panel showing the selected trap's name, icon, values and its pick-up and sell buttons.
/// </summary>
public class TrapInfo : MonoBehaviour
{
    public Text trapName;
    public Image trapIcon;
    public Text damage;
    public Text chanceToActivate;
    public Image experience;
    public Text rank;
    public GameObject buttons;

    public Trap currentTrap;

    public CanvasGroup canvasGroup;

    public void UpdateInfo(Trap info, bool show = false)
    {
        // Without show set, the panel refreshes only while it is open on this trap.
        if (show || (currentTrap == info && gameObject.activeInHierarchy))
        {
            currentTrap = info;
            trapName.text = info.typeName;
            // The icon list is indexed by trap id, in TrapsManager's dictionary order.
            trapIcon.sprite = Manager.instance.trapsManager.trapsIcons[info.id];
            damage.text = "Damage: " + info.currentDamage;
            chanceToActivate.text = "Chance to activate: " + info.chanceToActivate + "%";

            // An experienceNeeded of 0 is filled in first so the fill below does not divide by
            // zero.
            if (info.experienceNeeded == 0)
            {
                info.GetExperienceNeeded();
            }

            experience.fillAmount = (float)info.experience / info.experienceNeeded;
            rank.text = info.rank.ToString();

            // Pick-up and sell buttons are offered only while the day has not started.
            ShowButtons(!Manager.instance.dayStarted);

            // Other info panels are hidden before this one is animated in.
            Manager.instance.HideInfos();
            Manager.instance.ShowPopupAnimation(canvasGroup);
        }
    }

    public void PickUp()
    {
        Manager.instance.trapsManager.PickUpTrap(currentTrap);
    }

    public void Sell()
    {
        currentTrap.Sell();
        Manager.instance.soundManager.PlayFxSound(25);
        HideInfo();
    }

    public void ShowButtons(bool show)
    {
        buttons.SetActive(show);
    }

    public void HideInfo()
    {
        // The hide animation runs only if the panel is currently active.
        if (gameObject.activeInHierarchy)
        {
            Manager.instance.HidePopupAnimation(canvasGroup);
        }
    }
}
