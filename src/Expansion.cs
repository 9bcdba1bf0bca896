/*
 * Runs the mode for buying expansion tiles. ShowExpansions hides the placed tiles, puts a price
 * label on each purchasable tile and fades the labels in. BuyExpansion moves a tile from
 * availableExpansions into the manager's tile list once its gold is spent. Purchases are accepted
 * only after the fade-in completes and until Cancel clears the flag. While a save is loading,
 * BuyExpansion applies a purchase directly and skips the price and flag checks.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.UI;

public class Expansion : MonoBehaviour
{
    public CanvasGroup tilesPricesCanvasGroup;
    public List<TilePrice> tilesPricesList;
    public List<Tile> availableExpansions;
    public int colCount;

    bool canBuy;

    public void ShowExpansions()
    {
        Manager.instance.editor.ChangeEditChoice(Editor.EditChoices.Expansion);

        Manager.instance.tilesHolder.SetActive(false);
        this.gameObject.SetActive(true);

        Manager.instance.inEditMode = true;
        tilesPricesCanvasGroup.DOFade(1, 0.2f).OnComplete(() => 
        {
            canBuy = true;
        });

        for (int index = 0; index < availableExpansions.Count; ++index)
        {
            Tile tile = availableExpansions[index];
            // Labels are paired with tiles by index, so tilesPricesList needs at least as many
            // entries as availableExpansions.
            TilePrice tilePrice = tilesPricesList[index];
            tilePrice.transform.position = tile.transform.position;
            if (tile.border.color.a < 1f)
            {
                tile.SetNormalColorTile();
            }
            // The cost is the squared distance to the first entrance tile minus 100, rounded. For
            // example, a tile 15 units away costs 225 - 100 = 125, and a tile closer than 10 units
            // gets a negative cost.
            tilePrice.UpdateCost(Mathf.RoundToInt(Mathf.Pow(Vector3.Distance(tile.transform.position, Manager.instance.pathsManager.dungeonEntrances[0].entranceTile.transform.position),2)-100));
            tilePrice.tile = tile;
            tile.tilePrice = tilePrice;
        }
        Manager.instance.editor.ShowCancel(Cancel);

        Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Expansion, 1);
    }

    public void Cancel()
    {
        canBuy = false;
        Manager.instance.tilesHolder.SetActive(true);
        this.gameObject.SetActive(false);
        tilesPricesCanvasGroup.DOFade(0, 0.2f).OnComplete(() =>
        {
            foreach(TilePrice tilePrice in tilesPricesList)
            {
                tilePrice.gameObject.SetActive(false);
            }
        });
    }

    public void BuyExpansion(Tile tile)
    {
        if (Manager.instance.saveManager.isLoading == true)
        {
            // A transparent border and the Ignore Raycast layer make the bought tile look and act
            // like a placed tile that can no longer be clicked to buy.
            tile.border.color = new Color32(255, 255, 255, 0);
            tile.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
            availableExpansions.Remove(tile);
            Manager.instance.tiles.Add(tile);
            tile.transform.SetParent(Manager.instance.tilesHolder.transform);
            return;
        }

        if (canBuy == false)
        {
            return;
        }
        if (tile.tilePrice == null)
        {
            return;
        }
        if (Manager.instance.stats.SpendGold(tile.tilePrice.cost) == true)
        {
            tile.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
            availableExpansions.Remove(tile);
            tile.tilePrice.gameObject.SetActive(false);
            // The tile and its label are unlinked in both directions, so the label can be reused
            // and a second click returns early.
            tile.tilePrice.tile = null;
            tile.tilePrice = null;
            tile.transform.SetParent(Manager.instance.tilesHolder.transform);
            tile.HideColorTile();
            Manager.instance.tiles.Add(tile);
            Manager.instance.soundManager.PlayFxSound(22);

            // Buying the last available expansion unlocks the achievement.
            if(availableExpansions.Count == 0)
            {
                Manager.instance.UnlockAchievement("achivement_16");
            }
        }
    }
}
