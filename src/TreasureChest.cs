/*
 * A treasure chest placed on a path tile. On start it registers itself with the info panel, and
 * clicking it outside edit mode opens that panel. Selling it frees its tile, deactivates it and
 * destroys it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TreasureChest : Entity, ISellable
{
    void Start()
    {
        Manager.instance.treasureChestManager.treasureChestInfo.treasure = this;
    }

    void Update()
    {
    }

    void OnMouseDown()
    {
        if (EventSystem.current.IsPointerOverGameObject())
            return;

        if (!Manager.instance.inEditMode)
        {
            Manager.instance.treasureChestManager.treasureChestInfo.UpdateInfo();
        }
    }

    public void UpdateChestSprite(int index)
    {
        Manager.instance.treasureChestManager.treasureChestEditor.sprite = Manager.instance.treasureChestManager.treasureChestSprites[index];
        // Also sets the editor icon, so the editor and this chest show the same sprite from the
        // manager's list.
        spriteRenderer.sprite = Manager.instance.treasureChestManager.treasureChestSprites[index];
    }

    /// <summary>
    /// Clears both the tile's entity and the path manager's chest tile before destroying, so no
    /// reference to the removed chest is left there. currentTile itself keeps the old tile.
    /// </summary>
    public void Sell()
    {
        currentTile.entityInTile = null;
        Manager.instance.treasureChestManager.TreasureChestRemoved();
        Manager.instance.pathsManager.treasureChestsTile = null;
        Destroy(gameObject);
    }
}
