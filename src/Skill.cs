/*
 * Drives one skill button. Activate tweens the cooldown image to empty and shows the skill's cost,
 * and each UpdateCooldown call refills it by a fifth until it is full. The fill amount is also the
 * saved cooldown state that Load restores.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Skill : MonoBehaviour
{
    public string skillName;
    public Image cooldownAlpha;
    public Image cooldown;
    public bool inCooldown;
    public Image icon;
    public GameObject checkmark;
    public bool chosen;
    public bool unlocked;
    public GameObject cost;
    public Text costText;

    public void Choose()
    {
        chosen = true;
        checkmark.SetActive(true);
    }

    public void Remove()
    {
        chosen = false;
        checkmark.SetActive(false);
    }

    public void Activate()
    {
        StartCooldown();
    }

    void StartCooldown()
    {
        inCooldown = true;
        ShowCost();
        cooldown.DOFillAmount(0, 0.3f).SetEase(Ease.OutQuad);
    }

    /// <summary>
    /// When the bar is already full, the call only clears the cooldown state. Otherwise it adds
    /// 0.2, so an empty bar is full after five calls, and the cost hides on the call that reaches
    /// 1.
    /// </summary>
    public void UpdateCooldown()
    {
        if(cooldown.fillAmount == 1)
        {
            inCooldown = false;
            HideCost();
            return;
        }

        cooldown.fillAmount += 1f / 5f;

        if (cooldown.fillAmount == 1)
        {
            inCooldown = false;
            HideCost();
        }
    }

    public void ShowCost()
    {
        cooldownAlpha.gameObject.SetActive(true);
        cooldown.sprite = Manager.instance.skillsManager.costButtonSprite;
        icon.rectTransform.offsetMin = new Vector2(icon.rectTransform.offsetMin.x, 7);
        // The cost grows with dungeon rank as 5 × (rank + 1), so rank 0 costs 5 and rank 6 costs
        // 35.
        costText.text = (5 * ((int)Manager.instance.stats.dungeonRank + 1)).ToString();
        cost.SetActive(true);
    }

    public void HideCost()
    {
        cooldownAlpha.gameObject.SetActive(false);
        cooldown.sprite = Manager.instance.skillsManager.normalButtonSprite;
        icon.rectTransform.offsetMin = new Vector2(icon.rectTransform.offsetMin.x, 5);
        cost.SetActive(false);
    }

    /// <summary>
    /// A saved fill below 1 means the skill was still cooling down, so the cost display is shown
    /// again.
    /// </summary>
    public void Load(float cooldownValue, bool chosen)
    {
        cooldown.fillAmount = cooldownValue;
        inCooldown = cooldownValue < 1;
        this.chosen = chosen;
        if (inCooldown) { ShowCost(); }
    }
}
