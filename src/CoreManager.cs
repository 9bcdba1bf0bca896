/*
 * Owns the single Core instance and its placement rules. Start resets the prefab's stats.
 * PlaceCore instantiates the core the first time and afterwards moves and reactivates the same
 * object. Picking the core up sells it off its tile, and PlacePickedUpCore, or its cancel, puts it
 * back and leaves edit mode. Validate checks a tile in a fixed order and reports the first problem
 * to the console.
 */
using UnityEngine;

public class CoreManager : MonoBehaviour
{
    public Core corePrefab;
    public Core core;
    public CoreInfo coreInfo;
    public bool corePickUp;

    void Start()
    {
        ResetPrefab();
    }

    /// <summary>
    /// Sets the prefab's buffs to zero and its base stats to the initial values, so a core
    /// instantiated from it starts from those numbers.
    /// </summary>
    void ResetPrefab()
    {
        corePrefab.BuffDamage = corePrefab.BuffHp = 0;
        corePrefab.BuffAttackSpeed = 0;

        //damage
        corePrefab.BaseDamage = corePrefab.initialDamage;
        //maxHp
        corePrefab.BaseMaxHp = corePrefab.initialHp;
        //attackSpeed
        corePrefab.BaseAttackCooldown = corePrefab.initialAttackCooldown;
    }

    /// <summary>
    /// With canceled set, validation is skipped so the core can return to the tile it was picked up
    /// from. The health bar is hidden at full HP and refreshed otherwise.
    /// </summary>
    public void PlaceCore(Tile tile, bool canceled = false)
    {
        if (canceled || Validate(tile))
        {
            if(core == null)
                core = Instantiate(corePrefab, tile.transform.position, Quaternion.Euler(new Vector3(90, 0, 0)), transform);
            else
            {
                core.transform.position = tile.transform.position;
                core.gameObject.SetActive(true);
            }

            core.currentTile = tile;
            tile.entityInTile = core;
            coreInfo.core = core;
            Manager.instance.pathsManager.coreTile = tile;

            Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.DungeonCore, 1);

            Manager.instance.soundManager.PlayFxSound(5, 1f);

            if(core.healthBar != null)
            {
                if (core.currentHp == core.currentMaxHp)
                    core.healthBar.gameObject.SetActive(false);
                else
                    core.healthBar.UpdateHealthBar();
            }
        }
    }

    /// <summary>
    /// The core is sold off its tile and deactivated, and its current sprite becomes the cursor.
    /// Cancel is wired to put it back where it was.
    /// </summary>
    public void PickUpCore()
    {
        //Close editor menu if its open
        if (Manager.instance.editor.editorOpen)
            Manager.instance.editor.HideEditor(false);
        else
            Manager.instance.editor.buttons.gameObject.SetActive(false);

        corePickUp = true;
        core.Sell();

        coreInfo.HideInfo();

        //Set icon
        Manager.instance.editor.ChangeEditChoice(Editor.EditChoices.Core);
        Manager.instance.SetMouseIcon(core.spriteRenderer.sprite);
        Manager.instance.editor.ShowCancel(CancelPickUp);
    }

    private void CancelPickUp()
    {
        PlacePickedUpCore(core.currentTile, true);
    }

    /// <summary>
    /// Placement closes edit mode and clears corePickUp only when the tile is valid or the pick-up
    /// was cancelled.
    /// </summary>
    public void PlacePickedUpCore(Tile tile, bool canceled = false)
    {
        if (canceled || Validate(tile))
        {
            //Hide back and buttons
            Manager.instance.editor.ShowButtons(false);
            Manager.instance.editor.back.Hide();

            //Place
            PlaceCore(tile, canceled);
            corePickUp = false;

            //Close edit mode
            Manager.instance.editor.HideTiles();
            Manager.instance.inEditMode = false;

            Manager.instance.editor.ChangeEditChoice(Editor.EditChoices.None);

            Manager.instance.soundManager.PlayFxSound(5, 1f);
        }
    }

    /// <summary>
    /// A tile passes only if no core is active and the tile is on a path, is not an entrance, has
    /// no entity and has no monsters. The first failing check logs its message and returns false.
    /// During a pick-up the core is inactive, so the first check passes.
    /// </summary>
    public bool Validate(Tile tile)
    {
        if (core == null || core.gameObject.activeInHierarchy == false)
        {
            if (tile.path != null)
            {
                if (tile.entranceTile == false)
                {
                    if (tile.entityInTile == null)
                    {
                        if (tile.monsters.Count == 0)
                            return true;
                        else
                            Manager.instance.console.NewInformation("You cannot do that, there are monsters placed here", essencial: false);
                    }
                    else
                        Manager.instance.console.NewInformation("This path is already occupied", essencial: false);
                }
                else
                    Manager.instance.console.NewInformation("The Core cannot be placed at the Dungeon entrance", essencial: false);
            }
            else
                Manager.instance.console.NewInformation("There is no path to place the Core", essencial: false);
        }
        else
            Manager.instance.console.NewInformation("You can only place 1 Core", essencial: false);

        return false;
    }

    /// <summary>
    /// Clears the path manager's core tile and deactivates the core.
    /// </summary>
    public void CoreRemoved()
    {
        Manager.instance.pathsManager.coreTile = null;
        core.gameObject.SetActive(false);
    }
}
