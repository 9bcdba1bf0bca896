using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// One cell of the dungeon grid, on an object tagged "Tile" whose trigger collider is mainCollider.
/// In edit mode a click goes to the manager of the current edit choice; in Path mode a drag over
/// neighbouring tiles links them, or erases their links when it began on a tile with a path.
/// </summary>
public class Tile : MonoBehaviour
{
    public int index_row;
    public int index_col;

    public BoxCollider mainCollider;
    public SpriteRenderer border;
    public TilePrice tilePrice;

    public List<Monster> monsters = new List<Monster>();
    public Entity entityInTile;
    public List<Building> buffedBy = new List<Building>();
    public bool entranceTile;
    public bool crowNestTile;

    public Path path;
    public Path pathPrefab;
    public float pathRotation;

    /// <summary>
    /// Path-linked neighbour per grid side: 0 up (row - 1), 1 right (col + 1), 2 down (row + 1),
    /// 3 left (col - 1). Empty sides are null.
    /// </summary>
    public Tile[] directions = new Tile[4];
    public List<Tile> erasedDirections = new List<Tile>();

    /// <summary>
    /// Linked sides of each piece in pathsPrefabs at pathRotation 0, as bits of the directions
    /// slots, in list order: 0 end (up), 1 straight (up, down), 2 corner (up, right), 3 T (left, up,
    /// right), 4 cross.
    /// </summary>
    static readonly int[] pathsSides = { 1, 5, 3, 11, 15 };

    Tween borderTween;

    private void OnMouseDown()
    {
        if (EventSystem.current.IsPointerOverGameObject())
            return;

        if (!Manager.instance.inEditMode)
            return;

        switch (Manager.instance.editor.editChoice)
        {
            case Editor.EditChoices.Path:
                // A drag that starts on a tile with a path erases links instead of adding them.
                Manager.instance.pathsManager.ResetSelectedTiles();
                Manager.instance.pathsManager.isSelecting = true;
                Manager.instance.pathsManager.selectedEmptyTile = path == null;
                Manager.instance.pathsManager.tilesToUpdate.Add(this);
                break;

            case Editor.EditChoices.Core:
                if (Manager.instance.coreManager.corePickUp)
                    Manager.instance.coreManager.PlacePickedUpCore(this);
                else
                    Manager.instance.coreManager.PlaceCore(this);

                Manager.instance.pathsManager.ValidatePath();
                break;

            case Editor.EditChoices.TreasureChest:
                if (Manager.instance.treasureChestManager.treasureChestPickUp)
                    Manager.instance.treasureChestManager.PlacePickedUpTreasureChest(this);
                else
                    Manager.instance.treasureChestManager.PlaceTreasureChest(this);

                Manager.instance.pathsManager.ValidatePath();
                break;

            case Editor.EditChoices.Monsters:
                if (Manager.instance.monstersManager.monsterPickedUp || Manager.instance.monstersManager.multipleMonstersPickedUp)
                    Manager.instance.monstersManager.PlacePickedUpMonster(this);
                else
                    Manager.instance.monstersManager.PlaceMonster(this);
                break;

            case Editor.EditChoices.Traps:
                if (Manager.instance.trapsManager.trapPickedUp)
                    Manager.instance.trapsManager.PlacePickedUpTrap(this);
                else
                    Manager.instance.trapsManager.PlaceTrap(this);
                break;

            case Editor.EditChoices.Buildings:
                if (Manager.instance.buildingsManager.buildingPickedUp)
                    Manager.instance.buildingsManager.PlacePickedUpBuilding(this);
                else
                    Manager.instance.buildingsManager.PlaceBuilding(this);

                Manager.instance.pathsManager.ValidatePath();
                break;

            case Editor.EditChoices.Expansion:
                // Only tiles shown for sale carry a price.
                if (tilePrice != null)
                    Manager.instance.dungeonExpansion.BuyExpansion(this);
                break;
        }
    }

    /// <summary>
    /// While the button is held, a tile entered next to the last selected one is linked to it both
    /// ways, or marked for erasing both ways; other tiles are skipped.
    /// </summary>
    private void OnMouseEnter()
    {
        PathsManager pathsManager = Manager.instance.pathsManager;

        if (!pathsManager.isSelecting || !Input.GetMouseButton(0))
            return;

        Tile last = pathsManager.tilesToUpdate[pathsManager.tilesToUpdate.Count - 1];
        int side = last.GetNeighbourSide(this);

        if (side == -1)
            return;

        if (pathsManager.selectedEmptyTile)
        {
            last.directions[side] = this;
            directions[(side + 2) % 4] = last;
        }
        else
        {
            last.erasedDirections.Add(this);
            erasedDirections.Add(last);
        }

        // Kept last in the list, so coming back over a selected tile goes on from there.
        pathsManager.tilesToUpdate.Remove(this);
        pathsManager.tilesToUpdate.Add(this);
    }

    /// <summary>
    /// Sent to the tile the drag began on. Tiles that would keep no link lose their path here,
    /// because CreatePath places a piece on every tile it gets; tiles an erase leaves unchanged are
    /// dropped.
    /// </summary>
    private void OnMouseUp()
    {
        PathsManager pathsManager = Manager.instance.pathsManager;

        if (!pathsManager.isSelecting)
            return;

        bool changed = false;

        for (int i = pathsManager.tilesToUpdate.Count - 1; i > -1; i--)
        {
            Tile tile = pathsManager.tilesToUpdate[i];

            if (!pathsManager.selectedEmptyTile && !tile.HasErasedLink())
            {
                tile.erasedDirections.Clear();
                pathsManager.tilesToUpdate.RemoveAt(i);
            }
            else if (tile.GetLinkedSides() == 0)
            {
                tile.EraseDirection();
                tile.erasedDirections.Clear();

                if (tile.path != null)
                    Destroy(tile.path.gameObject);

                tile.path = null;
                tile.pathPrefab = null;
                pathsManager.tilesToUpdate.RemoveAt(i);
                changed = true;
            }
        }

        changed |= pathsManager.tilesToUpdate.Count > 0;

        pathsManager.CreatePath();
        pathsManager.ResetSelectedTiles();

        if (changed)
            pathsManager.ValidatePath();
    }

    public bool CheckMonstersInPath()
    {
        return monsters.Count < Manager.instance.maxMonstersInTile;
    }

    public void WarnMonsterToAttack()
    {
        for (int i = 0; i < monsters.Count; i++)
        {
            if (monsters[i] != null)
                monsters[i].warnedToAttack = true;
        }
    }

    public void EraseDirection()
    {
        for (int i = 0; i < directions.Length; i++)
        {
            if (directions[i] != null && erasedDirections.Contains(directions[i]))
                directions[i] = null;
        }
    }

    /// <summary>
    /// Removes the old piece and picks pathPrefab and pathRotation for the linked sides; the caller
    /// places the new piece. pathRotation turns the piece counter-clockwise as seen from above, 90
    /// degrees per side (up to left). With no linked side the choice is kept as it is.
    /// </summary>
    public void CheckProperPath()
    {
        if (path != null)
        {
            Destroy(path.gameObject);
            path = null;
        }

        int sides = GetLinkedSides();

        for (int shape = 0; shape < pathsSides.Length; shape++)
        {
            int turned = pathsSides[shape];

            for (int turns = 0; turns < 4; turns++)
            {
                if (turned == sides)
                {
                    pathPrefab = Manager.instance.pathsManager.pathsPrefabs[shape];
                    pathRotation = turns * 90;
                    return;
                }

                // One turn counter-clockwise: up to left, right to up, down to right, left to down.
                turned = ((turned >> 1) | (turned << 3)) & 15;
            }
        }
    }

    public void SetNormalColorTile()
    {
        borderTween.Kill();
        border.color = Color.white;
    }

    /// <summary>
    /// instant true hides the border at once; false fades it out.
    /// </summary>
    public void HideColorTile(bool instant = false)
    {
        borderTween.Kill();

        if (instant)
            border.color = new Color(1, 1, 1, 0);
        else
            borderTween = border.DOFade(0, 0.3f);
    }

    /// <summary>
    /// Bits of the directions slots whose links are not marked for erasing, plus the door side of
    /// an opened entrance.
    /// </summary>
    int GetLinkedSides()
    {
        int sides = 0;

        for (int i = 0; i < directions.Length; i++)
        {
            if (directions[i] != null && !erasedDirections.Contains(directions[i]))
                sides |= 1 << i;
        }

        if (entranceTile)
        {
            for (int i = 0; i < Manager.instance.pathsManager.dungeonEntrances.Count; i++)
            {
                Entrance entrance = Manager.instance.pathsManager.dungeonEntrances[i];

                if (entrance.entranceTile == this)
                {
                    Vector3 door = entrance.dungeonDoor.transform.position - transform.position;

                    if (Mathf.Abs(door.x) > Mathf.Abs(door.z))
                        sides |= door.x > 0 ? 2 : 8;
                    else
                        sides |= door.z > 0 ? 1 : 4;
                }
            }
        }

        return sides;
    }

    bool HasErasedLink()
    {
        for (int i = 0; i < directions.Length; i++)
        {
            if (directions[i] != null && erasedDirections.Contains(directions[i]))
                return true;
        }

        return false;
    }

    /// <summary>
    /// The directions slot that points at tile, or -1 when it is not a grid neighbour.
    /// </summary>
    int GetNeighbourSide(Tile tile)
    {
        int rows = tile.index_row - index_row;
        int cols = tile.index_col - index_col;

        if (Mathf.Abs(rows) + Mathf.Abs(cols) != 1)
            return -1;

        if (rows == -1) return 0;
        if (cols == 1) return 1;
        if (rows == 1) return 2;
        return 3;
    }
}
