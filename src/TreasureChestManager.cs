/*
 * Manages the single treasure chest: placing it, picking it up and putting it down again. Validate
 * allows a placement only when no active chest exists and the tile is a free path tile without
 * monsters. Picking up sells the current chest and enters treasure-chest edit mode with a cancel
 * action. Cancelling puts a chest back on the old tile without validation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TreasureChestManager : MonoBehaviour
{
    public Image treasureChestEditor;

    public TreasureChest treasureChestPrefab;
    public TreasureChest treasureChest;
    public TreasureChestInfo treasureChestInfo;

    public bool treasureChestPickUp;

    public List<Sprite> treasureChestSprites;

    void Start()
    {
        ResetPrefab();
    }

    void ResetPrefab()
    {
        // Starts the prefab and the editor icon on sprite index 0.
        treasureChestPrefab.UpdateChestSprite(0);
    }

    /// <summary>
    /// canceled skips Validate, which is how CancelPickUp returns a chest to its old tile.
    /// </summary>
    public void PlaceTreasureChest(Tile tile, bool canceled = false)
    {
        if ((!canceled && Validate(tile)) || canceled)
        {
            // A chest destroyed by Sell compares equal to null in Unity, so after a pick-up a
            // fresh chest is instantiated from the prefab.
            if(treasureChest == null)
            {
                treasureChest = Instantiate(treasureChestPrefab, tile.transform.position, Quaternion.Euler(new Vector3(90, 0, 0)), transform);
            }
            else
            {
                treasureChest.transform.position = tile.transform.position;
                treasureChest.gameObject.SetActive(true);
            }
            
            tile.entityInTile = treasureChest;
            treasureChest.currentTile = tile;
            // The path manager is given the chest's tile here, and Sell clears it again.
            Manager.instance.pathsManager.treasureChestsTile = tile;
             
            Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.TreasureChest, 0);
            Manager.instance.soundManager.PlayFxSound(9);
        }
    }

    /// <summary>
    /// Selling removes the chest from its tile and the paths, so Validate will accept a new
    /// placement. The cancel button is armed with CancelPickUp.
    /// </summary>
    public void PickUpTreasureChest()
    {
        if (Manager.instance.editor.editorOpen)
        {
            Manager.instance.editor.HideEditor(false);
        }
        else
        {
            Manager.instance.editor.buttons.gameObject.SetActive(false);
        }

        treasureChestPickUp = true;

        treasureChest.Sell();
        treasureChestInfo.HideInfo();

        Manager.instance.editor.ChangeEditChoice(Editor.EditChoices.TreasureChest);
        Manager.instance.SetMouseIcon(treasureChest.spriteRenderer.sprite);
        Manager.instance.editor.ShowCancel(new UnityEngine.Events.UnityAction(CancelPickUp));
    }

    /// <summary>
    /// Uses the tile the chest was on before pick-up, which is still held in currentTile.
    /// </summary>
    void CancelPickUp()
    {
        PlacePickedUpTreasureChest(treasureChest.currentTile, true);
    }

    public void PlacePickedUpTreasureChest(Tile tile, bool canceled = false)
    {
        if ((!canceled && Validate(tile)) || canceled)
        {
            Manager.instance.editor.ShowButtons(false);
            Manager.instance.editor.back.Hide();
            PlaceTreasureChest(tile, canceled);

            treasureChestPickUp = false;

            Manager.instance.editor.HideTiles();
            Manager.instance.inEditMode = false;
            Manager.instance.editor.ChangeEditChoice(Editor.EditChoices.None);

            Manager.instance.soundManager.PlayFxSound(9);
        }
    }

    public bool Validate(Tile tile)
    {
        // Fails while a chest is present and active, so only one chest can be on the board.
        if (treasureChest == null || !treasureChest.gameObject.activeInHierarchy)
        {
            if (tile.path != null)
            {
                if (tile.entityInTile == null)
                {
                    if (tile.monsters.Count == 0)
                    {
                        return true;
                    }
                    else
                    {
                        Manager.instance.console.NewInformation("You cannot do that, there are monsters placed here");
                    }
                }
                else
                {
                    Manager.instance.console.NewInformation("This path is already occupied");
                }
            }
            else
            {
                Manager.instance.console.NewInformation("There is no path to place the Treasure Chest");
            }
        }
        else
        {
            Manager.instance.console.NewInformation("You can only place 1 Treasure Chest");
        }

        return false;
    }

    public void TreasureChestRemoved()
    {
        treasureChest.gameObject.SetActive(false);
    }
}
