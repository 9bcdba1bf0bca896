/*
 * Handles placing, picking up and re-placing traps on path tiles. CreateTrap or UnlockTrap selects
 * a prefab through trapID, which PlaceTrap then instantiates and charges for in essence.
 * PickUpTrap takes an existing trap off its tile and keeps it in currentTrap until
 * PlacePickedUpTrap puts it on a new tile at no cost. Both placement paths go through Validate,
 * which checks the trap limit and the target tile. trapsList holds every trap on the board, and
 * ResetTraps and the limit check work only on that list.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrapsManager : MonoBehaviour
{
    public List<Trap> trapsPrefabs;
    public List<GameObject> trapsEditor;
    public TrapInfo trapInfo;

    public Trap currentTrap;
    public List<Trap> trapsList;
    public bool trapPickedUp;
    /// <summary>
    /// Overwritten by ValidadeTrapLimit on every check.
    /// </summary>
    int trapsLimitCount = 0;

    /// <summary>
    /// Index into trapsPrefabs and trapsEditor; -1 until a trap is chosen.
    /// </summary>
    int trapID = -1;
    /// <summary>
    /// Maps a trap name to its prefab index. An unknown name makes the lookup throw
    /// KeyNotFoundException.
    /// </summary>
    Dictionary<string, int> trapsDictionary = new Dictionary<string, int>()
    {
        { "spikes", 0 },
        { "fire", 1 },
        { "magic", 2 }
    };

    public List<Sprite> trapsIcons;

    void Start()
    {
        ResetAllPrefabs();
    }

    /// <summary>
    /// Copies each prefab's initialDamage and initChanceToActivate back into BaseDamage and
    /// chanceToActivate, so every trap instantiated afterwards starts from those values.
    /// </summary>
    void ResetAllPrefabs()
    {
        for (int i = 0; i < trapsPrefabs.Count; i++)
        {
            var trap = trapsPrefabs[i];
            trap.BaseDamage = trap.initialDamage;
            trap.chanceToActivate = trap.initChanceToActivate;
        }
    }

    public void CreateTrap(string name)
    {
        trapID = trapsDictionary[name];
    }

    public void CreateTrap(int trapID)
    {
        this.trapID = trapID;
    }

    public void PlaceTrap(Tile tile)
    {
        if (Validate(tile))
        {
            // The rotation of 90 degrees around X lays the sprite flat on the tile. The instance
            // is created before the essence check because essenceCost is read from it.
            currentTrap = Instantiate(trapsPrefabs[trapID], tile.transform.position, Quaternion.Euler(new Vector3(90, 0, 0)), transform);
            currentTrap.id = trapID;

            if (Manager.instance.stats.CheckEssence(currentTrap.essenceCost))
            {
                Manager.instance.stats.SpendEssence(currentTrap.essenceCost);

                tile.entityInTile = currentTrap;
                currentTrap.currentTile = tile;

                trapsList.Add(currentTrap);

                // Reports objective index 1 of the traps tutorial task.
                Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Traps, 1);

                if (currentTrap is SpikeTrap) Manager.instance.soundManager.PlayFxSound(30);
                else if (currentTrap is FireTrap) Manager.instance.soundManager.PlayFxSound(31);
                else if (currentTrap is MagicTrap) Manager.instance.soundManager.PlayFxSound(32);
            }
            else
            {
                // If the essence check fails, the instance is discarded, so nothing is charged and
                // the tile stays free.
                Destroy(currentTrap.gameObject);
            }

        }
    }

    /// <summary>
    /// The trap leaves the board: its tile is freed, it is hidden and it is dropped from trapsList,
    /// so ResetTraps skips it and it no longer counts toward the limit. The same object stays in
    /// currentTrap and trapID for PlacePickedUpTrap.
    /// </summary>
    public void PickUpTrap(Trap trap)
    {
        if (Manager.instance.editor.editorOpen)
        {
            Manager.instance.editor.HideEditor(false);
        }
        else
        {
            Manager.instance.editor.buttons.gameObject.SetActive(false);
        }

        trapPickedUp = true;
        currentTrap = trap;
        trapID = currentTrap.id;

        currentTrap.currentTile.entityInTile = null;
        currentTrap.gameObject.SetActive(false);
        trapsList.Remove(currentTrap);

        trapInfo.HideInfo();

        Manager.instance.editor.ChangeEditChoice(Editor.EditChoices.Traps);
        Manager.instance.SetMouseIcon(currentTrap.spriteRenderer.sprite);
    }

    /// <summary>
    /// Moves the held trap onto the tile without charging essence, returns it to trapsList and
    /// leaves edit mode. If validation fails, the trap stays held and hidden.
    /// </summary>
    public void PlacePickedUpTrap(Tile tile)
    {
        if (Validate(tile))
        {
            Manager.instance.editor.ShowButtons(false);
            trapPickedUp = false;

            currentTrap.transform.position = tile.transform.position;
            tile.entityInTile = currentTrap;
            currentTrap.currentTile = tile;
            currentTrap.gameObject.SetActive(true);
            trapsList.Add(currentTrap);
            // A local copy is kept because currentTrap is cleared before the sound choice is made.
            Trap placedTrap = currentTrap;
            currentTrap = null;

            Manager.instance.editor.HideTiles();
            Manager.instance.inEditMode = false;
            Manager.instance.editor.ChangeEditChoice(Editor.EditChoices.None);

            if (placedTrap is SpikeTrap) Manager.instance.soundManager.PlayFxSound(30);
            else if (placedTrap is FireTrap) Manager.instance.soundManager.PlayFxSound(31);
            else if (placedTrap is MagicTrap) Manager.instance.soundManager.PlayFxSound(32);
        }
    }

    /// <summary>
    /// The checks run in a fixed order: the trap limit, then whether the tile has a path, then
    /// whether the tile holds an entity, then whether it holds monsters. Only the first failure is
    /// reported to the console.
    /// </summary>
    public bool Validate(Tile tile)
    {
        if (!ValidadeTrapLimit())
        {
            Manager.instance.console.NewInformation("Maximum number of Traps reached");
            return false;
        }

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
                    Manager.instance.console.NewInformation("This path is already occupied");
                }
            }
            else
            {
                Manager.instance.console.NewInformation("This path is already occupied");
            }
        }
        else
        {
            Manager.instance.console.NewInformation("There is no path to place the Trap");
        }

        return false;
    }

    /// <summary>
    /// The limit is fixed at 999, so a placement is refused only once 999 traps are already in
    /// trapsList.
    /// </summary>
    bool ValidadeTrapLimit()
    {
        trapsLimitCount = 999;

        return trapsList.Count < trapsLimitCount;
    }

    /// <summary>
    /// Only traps currently in trapsList have their activated flag cleared.
    /// </summary>
    public void ResetTraps()
    {
        for (int i = 0; i < trapsList.Count; i++)
        {
            trapsList[i].activated = false;
        }
    }

    /// <summary>
    /// Shows the trap's editor button. This also leaves trapID set to that trap.
    /// </summary>
    public void UnlockTrap(string name)
    {
        trapID = trapsDictionary[name];
        trapsEditor[trapID].SetActive(true);
    }
}
