/*
 * Runs the building placement flow. A building is chosen by name or index into buildingID, and
 * Validate checks a target tile against the placement rules. PlaceBuilding then instantiates the
 * prefab, charges essence and gold, registers the building on the tile and in buildingsList, and
 * applies its buffs. Picking up a building destroys its object but keeps its id chosen, so the
 * next placement or a cancel recreates it without charging. The Arcanist, War Room, Transmutator
 * and Magic Infuser are limited to one each through their current fields, and crow nests go only
 * on crow nest tiles.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingsManager : MonoBehaviour
{
    public List<Building> buildingsPrefabs;
    public List<GameObject> buildingsEditor;
    public bool buildingPickedUp;
    private Building currentBuilding;
    public List<Building> buildingsList;
    public BuildingsInfo buildingInfo;
    public List<Sprite> buildingsIcon;

    /// <summary>
    /// -1 means no building is chosen. Validate rejects every tile in that state, and a successful
    /// placement resets to it.
    /// </summary>
    private int buildingID = -1;
    /// <summary>
    /// Maps names to the index shared by buildingsPrefabs, buildingsEditor and buildingsIcon. An
    /// unknown name throws KeyNotFoundException in CreateBuilding and UnlockBuilding.
    /// </summary>
    private Dictionary<string, int> buildingsDictionary = new()
    {
        {"blacksmith", 0},
        {"armory", 1},
        {"alchemist", 2},
        {"arcanist", 3},
        {"warroom", 4},
        {"transmutator", 5},
        {"magicinfuser", 6},
        {"crownest", 7}
    };

    /// <summary>
    /// PlaceBuilding sets these and Validate checks them to keep these building types to one each.
    /// </summary>
    public WarRoom currentWarRoom;
    public Arcanist currentArcanist;
    public Transmutator currentTransmutator;
    public MagicInfuser currentMagicInfuser;
    public List<CrowNest> crowNestsList;
    public List<CrowNestInfo> crowNestsInfosList;
    public List<Tile> crowNestsTiles;

    private void Start()
    {
        // Restores each prefab's buffAmount from initBuffAmount, so new instances start from the
        // base value even if a prefab's buffAmount was raised before.
        ResetAllPrefabs();
    }

    private void ResetAllPrefabs()
    {
        for (int i = 0; i < buildingsPrefabs.Count; i++)
        {
            Building building = buildingsPrefabs[i];
            building.buffAmount = building.initBuffAmount;
        }
    }

    public void CreateBuilding(string name)
    {
        buildingID = buildingsDictionary[name];

        if (buildingID == buildingsDictionary["crownest"])
        {
            // Crow nests use their own tile set: the regular tiles are hidden and the parent of
            // the crow nest tiles is shown.
            Manager.instance.tilesHolder.SetActive(false);
            crowNestsTiles[0].transform.parent.gameObject.SetActive(true);
        }
    }

    public void CreateBuilding(int buildingID)
    {
        this.buildingID = buildingID;
    }

    public void PlaceBuilding(Tile tile, bool canceled = false)
    {
        // A canceled placement skips Validate, which is how a picked-up building is put back on
        // its old tile.
        if ((!canceled && Validate(tile)) || canceled)
        {
            // The instance is created before the cost check and destroyed again below if the cost
            // cannot be paid.
            currentBuilding = Instantiate
                (buildingsPrefabs[buildingID], tile.transform.position, Quaternion.Euler(new Vector3(90, 0, 0)), transform);
            currentBuilding.id = buildingID;

            // Picked-up buildings were paid for when first placed, so they skip both the check and
            // the charge.
            if(buildingPickedUp || (Manager.instance.stats.CheckEssence(currentBuilding.essenceCost) && Manager.instance.stats.CheckGold(currentBuilding.goldCost)))
            {
                if (!buildingPickedUp)
                {
                    Manager.instance.stats.SpendEssence(currentBuilding.essenceCost);
                    Manager.instance.stats.SpendGold(currentBuilding.goldCost);
                }

                if (buildingID == buildingsDictionary["arcanist"])
                {
                    currentArcanist = currentBuilding as Arcanist;
                }
                else if (buildingID == buildingsDictionary["warroom"])
                {
                    currentWarRoom = currentBuilding as WarRoom;
                }
                else if (buildingID == buildingsDictionary["transmutator"])
                {
                    currentTransmutator = currentBuilding as Transmutator;
                }
                else if (buildingID == buildingsDictionary["magicinfuser"])
                {
                    currentMagicInfuser = currentBuilding as MagicInfuser;
                }
                else if (buildingID == buildingsDictionary["crownest"])
                {
                    CrowNest currentCrowNest = currentBuilding as CrowNest;

                    if (currentCrowNest != null)
                    {
                        // Picks the nest's info entry from the tile row: a row of -10 or 10 gives
                        // entry 0, and -12 gives entry 2.
                        currentCrowNest.info = crowNestsInfosList[Mathf.Abs(tile.index_row) - 10];
                        currentCrowNest.info.crowNest = currentCrowNest;
                        if (!crowNestsList.Contains(currentCrowNest)) crowNestsList.Add(currentCrowNest);
                    }
                }

                tile.entityInTile = currentBuilding;
                currentBuilding.currentTile = tile;
                currentBuilding.SetBuffToAdjacentTiles(tile);
                buildingsList.Add(currentBuilding);
                // Clearing the choice makes Validate reject further placements until a new
                // building is chosen.
                buildingID = -1;

                currentBuilding = null;
                Manager.instance.editor.DeselectOption();
                Manager.instance.soundManager.PlayFxSound(0);
            }
            else
            {
                Destroy(currentBuilding.gameObject);
            }
        }
    }

    public void PickUpBuilding(Building building)
    {
        if (Manager.instance.editor.editorOpen) Manager.instance.editor.HideEditor(false);
        else Manager.instance.editor.buttons.gameObject.SetActive(false);

        buildingPickedUp = true;
        currentBuilding = building;
        buildingID = currentBuilding.id;
        // The tile is freed and the buffs removed before the object is destroyed, so monsters lose
        // the buff and the tile can take a new building.
        currentBuilding.currentTile.entityInTile = null;
        currentBuilding.RemoveBuffs();
        buildingsList.Remove(currentBuilding);
        buildingInfo.HideInfo();

        Manager.instance.editor.ChangeEditChoice(Editor.EditChoices.Buildings);
        Manager.instance.SetMouseIcon(building.spriteRenderer.sprite);
        // Destroy runs the building's OnDestroy. For an Arcanist this clears currentArcanist, and
        // for a crow nest it removes the nest from crowNestsList, so the Arcanist limit in
        // Validate does not block placing it again.
        Destroy(building.gameObject);
        Manager.instance.editor.HideEditor(true);

        Manager.instance.editor.ShowCancel(CancelPickUp);
    }

    /// <summary>
    /// Puts the building back on the tile it was lifted from, bypassing Validate through canceled
    /// and the cost through buildingPickedUp.
    /// </summary>
    void CancelPickUp()
    {
        PlacePickedUpBuilding(currentBuilding.currentTile, true);
    }

    public void PlacePickedUpBuilding(Tile tile, bool canceled = false)
    {
        if ((!canceled && Validate(tile)) || canceled)
        {
            Manager.instance.editor.ShowButtons(false);
            Manager.instance.editor.back.Hide();
            PlaceBuilding(tile, canceled);
            // This resets only after PlaceBuilding, which reads the flag to skip the cost of the
            // building being put back.
            buildingPickedUp = false;
            Manager.instance.editor.ShowTabs();
            Manager.instance.editor.HideTiles();
            Manager.instance.inEditMode = false;
            Manager.instance.editor.ChangeEditChoice(Editor.EditChoices.None);
            Manager.instance.soundManager.PlayFxSound(0);
        }
    }

    public bool Validate(Tile tile)
    {
        if (buildingID == -1) return false;

        if (tile != null)
        {
            // A crow nest needs an empty crow nest tile; any other tile is rejected without a
            // console message.
            if(buildingID == buildingsDictionary["crownest"])
            {
                if (tile.crowNestTile)
                {
                    if(tile.entityInTile == null)
                    {
                        return true;
                    }
                    else
                    {
                        Manager.instance.console.NewInformation("There is already a Crow Nest here", false);
                        return false;
                    }
                }
            }
            else
            {
                // Other buildings need a tile with a path that is not the entrance, has no
                // monsters and holds nothing. Each failure reports its reason on the console.
                if (tile.path != null)
                {
                    if (!tile.entranceTile)
                    {
                        if (tile.monsters.Count == 0)
                        {
                            if (tile.entityInTile == null)
                            {
                                // Unique buildings are refused while their current field still
                                // holds an instance.
                                if (buildingID == buildingsDictionary["arcanist"])
                                {
                                    if (currentArcanist != null)
                                    {
                                        Manager.instance.console.NewInformation("Cannot place another Arcanist", false);
                                        return false;
                                    }
                                }
                                else if (buildingID == buildingsDictionary["warroom"])
                                {
                                    if (currentWarRoom != null)
                                    {
                                        Manager.instance.console.NewInformation("Cannot place another War Room", false);
                                        return false;
                                    }
                                }
                                else if (buildingID == buildingsDictionary["transmutator"])
                                {
                                    if (currentTransmutator != null)
                                    {
                                        Manager.instance.console.NewInformation("Cannot place another Transmutator", false);
                                        return false;
                                    }
                                }
                                else if (buildingID == buildingsDictionary["magicinfuser"])
                                {
                                    if (currentMagicInfuser != null)
                                    {
                                        Manager.instance.console.NewInformation("Cannot place another Magic Infuser", false);
                                        return false;
                                    }
                                }

                                return true;
                            }
                            else
                            {
                                Manager.instance.console.NewInformation("This path is already occupied", false);
                            }
                        }
                        else
                        {
                            Manager.instance.console.NewInformation("You cannot do that, there are monsters placed here", false);
                        }
                    }
                    else
                    {
                        Manager.instance.console.NewInformation("Buildings cannot be placed at the Dungeon entrance", false);
                    }
                }
                else
                {
                    Manager.instance.console.NewInformation("There is no path to place the building", false);
                }
            }
        }

        // Reached for a null tile and for every failed check.
        return false;
    }

    public void UnlockBuilding(string name)
    {
        // This also leaves buildingID set to the unlocked building's index, the same field
        // placement reads.
        buildingID = buildingsDictionary[name];
        buildingsEditor[buildingID].SetActive(true);
    }

    /// <summary>
    /// Refreshes the info panel of each registered crow nest.
    /// </summary>
    public void CheckCrowNests()
    {
        for (int i = 0; i < crowNestsList.Count; i++)
        {
            crowNestsList[i].info.UpdateInfo();
        }
    }

    public void HideCrowNestsInfos()
    {
        for (int i = 0; i < crowNestsList.Count; i++)
        {
            crowNestsList[i].info.HideInfo();
        }
    }
}
