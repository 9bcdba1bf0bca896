/*
 * Drives the building info popup. UpdateInfo fills in the name, icon and buff text and shows the
 * panel, and the button methods act on the building last shown. The panel has two layouts, action
 * buttons or a cost and description view, which ShowButtons and ShowDescription switch between.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingsInfo : MonoBehaviour
{
    public Text buildingName;
    public Image buildingIcon;
    public Text buff;
    public GameObject buttons;
    public Button useButton;
    public GameObject costHolder;
    public Text essenceCost, goldCost, description;
    public Button closeButton;

    public Building currentBuilding;

    public ButtonsCost buttonsCost;
    public CanvasGroup canvasGroup;

    public void UpdateInfo(Building info, bool show = false, bool showButtons = true)
    {
        // With show false, the panel is refreshed only when the building's selection object is
        // active, so refreshing an unselected building does nothing.
        if(show || (!show && info.selection.activeInHierarchy))
        {
            currentBuilding = info;
            buildingName.text = info.typeName;
            buildingIcon.sprite = Manager.instance.buildingsManager.buildingsIcon[info.id];

            // Buildings with BuffType None leave the buff text unchanged; its parent is hidden
            // below and the Use button is shown instead.
            switch(info.buffType)
            {
                case Building.BuffType.Damage:
                    buff.text = "+" + info.buffAmount + "% damage";
                    break;
                case Building.BuffType.Hp:
                    buff.text = "+" + info.buffAmount + "% hp";
                    break;
                case Building.BuffType.AttackSpeed:
                    buff.text = "+" + info.buffAmount + "% attack speed";
                    break;
            }

            useButton.gameObject.SetActive(info.buffType == Building.BuffType.None);
            buff.transform.parent.gameObject.SetActive(info.buffType != Building.BuffType.None);

            // Action buttons are visible only while no day is running.
            if (showButtons) ShowButtons(!Manager.instance.dayStarted);
            Manager.instance.HideInfos();
            HideCosts();

            Manager.instance.ShowPopupAnimation(canvasGroup);
        }
    }

    public void Use()
    {
        (currentBuilding as IUsable)?.Use();
    }

    public void PickUp()
    {
        Manager.instance.buildingsManager.PickUpBuilding(currentBuilding);
    }

    public void Sell()
    {
        currentBuilding.Sell();
        Manager.instance.soundManager.PlayFxSound(25);
        HideInfo();
    }

    public void ShowSellCost()
    {
        if (currentBuilding != null)
        {
            // Shows the amounts Sell refunds, with zero in the middle cost slot.
            buttonsCost.UpdateCosts(currentBuilding.essenceCost, 0, currentBuilding.goldCost);
        }
    }

    public void HideCosts()
    {
        buttonsCost.gameObject.SetActive(false);
    }

    public void ShowButtons(bool show)
    {
        buttons.SetActive(show);
        costHolder.SetActive(false);
        description.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(true);
    }

    public void ShowDescription(Building info)
    {
        buttons.SetActive(false);
        essenceCost.text = "Cost: " + info.essenceCost;
        goldCost.text = info.goldCost.ToString();
        costHolder.SetActive(true);
        description.text = info.description;
        description.gameObject.SetActive(true);
        closeButton.gameObject.SetActive(false);

        // Passing false for showButtons keeps UpdateInfo from calling ShowButtons, which would
        // hide the cost holder and description just shown.
        UpdateInfo(info, true, false);
    }

    public void HideInfo()
    {
        // Skips the hide animation when the panel is already inactive.
        if (gameObject.activeInHierarchy)
        {
            Manager.instance.HidePopupAnimation(canvasGroup);
        }
    }
}
