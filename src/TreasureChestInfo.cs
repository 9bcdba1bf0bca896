/*
 * Popup for the treasure chest showing its sprite and the gold capacity. It offers pick-up and
 * sell buttons only before the day starts, and a description view that swaps the buttons for text.
 * Selling goes through the chest and then closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class TreasureChestInfo : MonoBehaviour
{
    public Image icon;
    public Text capacity;

    public TreasureChest treasure;

    public GameObject buttons;
    public Text description;
    public Button closeButton;

    public CanvasGroup canvasGroup;

    /// <summary>
    /// Other info popups and the core info popup are hidden first, so this popup is the only one
    /// shown.
    /// </summary>
    public void UpdateInfo(bool showButtons = true)
    {
        // The icon comes from the prefab, whose sprite UpdateChestSprite keeps in line with the
        // placed chest.
        icon.sprite = Manager.instance.treasureChestManager.treasureChestPrefab.spriteRenderer.sprite;
        capacity.text = "Capacity: " + Manager.instance.stats.maxGold;

        if(showButtons)
        {
            // Buttons are shown only while the day has not started.
            ShowButtons(!Manager.instance.dayStarted);
        }

        Manager.instance.HideInfos();
        Manager.instance.HidePopupAnimation(Manager.instance.coreManager.coreInfo.canvasGroup);
        Manager.instance.ShowPopupAnimation(canvasGroup);
    }

    public void ShowButtons(bool show)
    {
        buttons.SetActive(show);
        description.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Passes false to UpdateInfo so the buttons hidden here are not turned back on.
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
        Manager.instance.treasureChestManager.PickUpTreasureChest();
    }

    public void Sell()
    {
        treasure.Sell();
        HideInfo();
    }

    public void HideInfo()
    {
        if (gameObject.activeInHierarchy)
        {
            Manager.instance.HidePopupAnimation(canvasGroup);
        }
    }
}
