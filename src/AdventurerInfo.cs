/*
 * Fills the popup panel with the selected adventurer's name, icon, element, hp, damage figures,
 * experience and rank. UpdateInfo with show true makes the adventurer current and opens the panel.
 * With show false, it refreshes only if that adventurer's selection marker is active. UpdateHp
 * animates the hp bar for the current adventurer and hides the panel when its hp reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AdventurerInfo : MonoBehaviour
{
    public Text adventurerName;
    public Image adventurerIcon;
    public Image adventurerMagic;
    public Text hp;
    public Image hpFill;
    public Text dps;
    public Text damage;
    public Text attackSpeed;
    public Image experience;
    public Text rank;
    /// <summary>
    /// The adventurer last displayed. UpdateHp compares against it, and HideInfo clears its
    /// selection marker.
    /// </summary>
    public Adventurer currentAdventurer;
    public CanvasGroup canvasGroup;

    public void UpdateInfo(Adventurer info, bool show)
    {
        // Experience gains call this with show false, so only the selected adventurer's panel is
        // refreshed.
        if (show || (!show && info.selection.activeInHierarchy))
        {
            currentAdventurer = info;

            adventurerName.text = info.typeName;

            Boss boss = info as Boss;

            if (boss == null)
                adventurerIcon.sprite = Manager.instance.partyManager.adventurersIcons[info.id];
            else
                adventurerIcon.sprite = boss.icon;

            
            hp.text = info.currentHp.ToString();

            
            hpFill.fillAmount = (float)info.currentHp / info.currentMaxHp;
            // DPS is damage divided by cooldown. For example, 12 damage with a 1.5 sec cooldown
            // shows "8", since "0.##" drops trailing zeros.
            dps.text = "DPS: " + ((float)info.currentDamage / info.attackCooldown).ToString("0.##");
            damage.text = "Damage: " + ((float)info.currentDamage).ToString("0.##");
            attackSpeed.text = "Attack speed: " + info.attackCooldown.ToString("0.##") + " sec";
            experience.fillAmount = (float)info.experience / info.experienceNeeded;
            rank.text = info.rank.ToString();

            if (info.MagicElement != Manager.MagicElements.None)
            {
                // Elements are numbered after None, so element value 1 uses sprite 0.
                adventurerMagic.sprite = Manager.instance.magicElementsSprites[(int)(info.MagicElement - 1)];
                
                adventurerMagic.gameObject.SetActive(true);
            }
            else
                adventurerMagic.gameObject.SetActive(false);

            Manager.instance.HideInfos();

            Manager.instance.ShowPopupAnimation(canvasGroup);
        }
    }

    public void UpdateHp(Adventurer adventurer)
    {
        if (currentAdventurer == adventurer)
        {
            hp.text = currentAdventurer.currentHp.ToString();

            // The text updates at once, while the bar tweens over 0.3 s.
            hpFill.DOFillAmount((float)currentAdventurer.currentHp / currentAdventurer.currentMaxHp, 0.3f).SetEase(Ease.OutQuad);

            if (currentAdventurer.currentHp <= 0)
            {
                HideInfo();
            }
        }
    }
    
    public void HideInfo()
    {
        // Only hides the panel, and clears the marker, while the panel is active.
        if (gameObject.activeInHierarchy)
        {
            Manager.instance.HidePopupAnimation(canvasGroup);
            currentAdventurer.selection.SetActive(false);
        }
    }
}
