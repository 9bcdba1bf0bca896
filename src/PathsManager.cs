/*
 * Turns a selection of tiles into placed path pieces, then checks whether each opened dungeon
 * entrance can reach the core tile and, if there is one, the treasure chests tile. CreatePath
 * walks tilesToUpdate, recomputes each tile's path shape and places a new piece through PlacePath.
 * ValidatePath resets and fills the three validation fields and passes error states to
 * HandleValidation. HandleValidation shows console messages and keeps their handles, so a repeated
 * error scales the existing icon instead of adding a message, and a passing check destroys it.
 * Extra entrances open on day thresholds, and UpdatePathsSprites refreshes every path sprite and
 * then the map.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PathsManager : MonoBehaviour
{
	public List<Path> pathsPrefabs;

	/// <summary>
	/// Console message handles set by HandleValidation. Null means no message is showing.
	/// ValidatePath destroys each one once its check passes.
	/// </summary>
	public ConsoleInformation pathToCoreValidationInfo;
	public ConsoleInformation pathToTreasureChestsValidationInfo;
	public ConsoleInformation entranceWithMonstersInfo;

	/// <summary>
	/// Overall result. ValidatePath sets it to Valid only when both the core and treasure results
	/// are Valid, and to Invalid otherwise.
	/// </summary>
	public PathValidation isValid;
	public PathValidation isCorePathValid;
	public PathValidation isTreasurePathValid;

	/// <summary>
	/// ValidatePath turns a plain Invalid into CoreError or TreasureError so HandleValidation can
	/// show the specific message. Other values from Entrance.ValidadeEntrance pass through
	/// unchanged.
	/// </summary>
	public enum PathValidation
	{
		Valid,
		Invalid,
		CoreError,
		TreasureError,
		EntranceError,
	}

	// Selecting tiles for new path
	//=================================================
	public bool isSelecting;
	/// <summary>
	/// When this is false, CreatePath erases a direction on each tile before recomputing its path.
	/// </summary>
	public bool selectedEmptyTile;
	/// <summary>
	/// Tiles waiting for the path change. CreatePath reads them but does not empty the list;
	/// ResetSelectedTiles does.
	/// </summary>
	public List<Tile> tilesToUpdate;

	// Tiles with core and chest
	public Tile coreTile;
	public Tile treasureChestsTile;

	public int pathCost;

	// Dungeon's entrance
	public List<Entrance> dungeonEntrances;
	/// <summary>
	/// ValidatePath checks only the entrances in this list. If it is empty, all three results stay
	/// Invalid and no message is shown.
	/// </summary>
	public List<Entrance> dungeonEntrancesOpened;

	public Transform dungeonExit;
	
	/// <summary>
	/// Processes every selected tile in order. It does not validate the path or clear the
	/// selection, and it plays the sound only if at least one tile was processed.
	/// </summary>
	public void CreatePath()
	{
		for (int x = 0; x < tilesToUpdate.Count; x++)
		{
			Tile tile = tilesToUpdate[x];

			if (!selectedEmptyTile)
				tile.EraseDirection();

			// Cleared after the optional erase, so CheckProperPath always runs with an empty
			// erasedDirections list.
			tile.erasedDirections.Clear();

			tile.CheckProperPath();

			// Place correct path;
			PlacePath(tile);

			// Check if any monster is outside its tile
			// Wait until the ground it grown
			DOVirtual.DelayedCall(0.5f, () =>
			{
				// The lambda captures the tile declared inside this iteration, so each delayed
				// call checks the monsters of its own tile half a second later.
				for (int i = 0; i < tile.monsters.Count; i++)
					tile.monsters[i].CheckIfOutsideOfTile();

			});
		}

		if (tilesToUpdate.Count > 0)
			Manager.instance.soundManager.PlayFxSound(36);
	}


	/// <summary>
	/// The piece is made a child of this manager and lies flat through the 90° X rotation, while
	/// pathRotation turns it about Z. Once tile.path points back to the tile, any building buffs
	/// are reapplied.
	/// </summary>
	public void PlacePath(Tile tile)
	{
		// Path piece
		tile.path = Instantiate(tile.pathPrefab, tile.transform.position, Quaternion.Euler(90, 0, tile.pathRotation), transform);
		tile.path.tile = tile;

		CheckForBuff(tile);
	}

	/// <summary>
	/// Pass false to skip rebuilding the nav mesh surface.
	/// </summary>
	public void ValidatePath(bool buildNavMesh = true)
	{
		if (buildNavMesh)
			Manager.instance.surface.BuildNavMesh();

		// Iterates backwards so that RemoveAt does not shift an unvisited element into an index
		// that has already been checked.
		for (int m = Manager.instance.monstersManager.monstersList.Count - 1; m > -1; m--)
			if (Manager.instance.monstersManager.monstersList[m] == null)
				Manager.instance.monstersManager.monstersList.RemoveAt(m);

		// Reset before checking, so a dungeon with no opened entrance ends up Invalid.
		isValid = PathValidation.Invalid;
		isCorePathValid = PathValidation.Invalid;
		isTreasurePathValid = PathValidation.Invalid;

		// Entrances are checked in list order, and the loop stops at the first one whose core or
		// treasure check fails. If all of them pass, the last entrance's results remain.
		for (int e = 0; e < Manager.instance.pathsManager.dungeonEntrancesOpened.Count; e++)
		{
			Entrance entrance = Manager.instance.pathsManager.dungeonEntrancesOpened[e];

			// Validate path to core
			if (coreTile != null)
			{
				// A plain Invalid from the entrance becomes CoreError so the core message is
				// shown.
				isCorePathValid = entrance.ValidadeEntrance(coreTile);

				if (isCorePathValid == PathValidation.Invalid)
					isCorePathValid = PathValidation.CoreError;
			}
			else
				isCorePathValid = PathValidation.CoreError;

			// Runs for every entrance checked. A Valid result matches no case in HandleValidation,
			// so nothing is printed.
			HandleValidation("core");

			// The treasure check runs only after the core check passes. With no treasureChestsTile
			// it counts as Valid and no message is sent.
			if (isCorePathValid != PathValidation.Valid)
				break;
			else
			{
				// Validade path to treasure chests
				if (treasureChestsTile != null)
				{
					isTreasurePathValid = entrance.ValidadeEntrance(treasureChestsTile);

					if (isTreasurePathValid == PathValidation.Invalid)
						isTreasurePathValid = PathValidation.TreasureError;

					HandleValidation("treasure");

					if (isTreasurePathValid != PathValidation.Valid)
						break;
				}
				else
					isTreasurePathValid = PathValidation.Valid;
			}
		}

		// Each message is removed as soon as its own check passes, even if the other check failed.
		if (isCorePathValid == PathValidation.Valid)
			if (pathToCoreValidationInfo != null)
				Destroy(pathToCoreValidationInfo.gameObject);

		if (isTreasurePathValid == PathValidation.Valid)
			if (pathToTreasureChestsValidationInfo != null)
				Destroy(pathToTreasureChestsValidationInfo.gameObject);

		// Example: core Valid and treasure TreasureError give Invalid, and only the core message
		// was removed above.
		isValid = (isCorePathValid == PathValidation.Valid && isTreasurePathValid == PathValidation.Valid) ? PathValidation.Valid : PathValidation.Invalid;

		// Valid path to Core and Treasure Chests
		if (isValid == PathValidation.Valid)
		{
			if (pathToCoreValidationInfo != null)
				Destroy(pathToCoreValidationInfo.gameObject);

			if (pathToTreasureChestsValidationInfo != null)
				Destroy(pathToTreasureChestsValidationInfo.gameObject);

			// The entrance-with-monsters message is removed only when both checks pass.
			if (entranceWithMonstersInfo != null)
				Destroy(entranceWithMonstersInfo.gameObject);
		}
	}

	/// <summary>
	/// Maps "core" or "treasure" to the matching field. Any other string leaves Invalid, which
	/// prints "Invalid Dungeon".
	/// </summary>
	void HandleValidation(string tile)
	{
		// Send console message
		var pathValidation = PathValidation.Invalid;

		if (tile == "core")
			pathValidation = isCorePathValid;

		else if (tile == "treasure")
			pathValidation = isTreasurePathValid;


		switch (pathValidation)
		{
			// For "core" and "treasure", ValidatePath has already converted Invalid into an error
			// value, so this case is reached only with an unrecognised string.
			case PathValidation.Invalid:
				Manager.instance.console.NewInformation("Invalid Dungeon");
				break;

			case PathValidation.CoreError:
				// Only one core message is kept alive. A repeated failure scales its icon instead
				// of printing it again.
				if (pathToCoreValidationInfo == null)
					pathToCoreValidationInfo = Manager.instance.console.NewInformation("Invalid path to Core", true);
				else
					pathToCoreValidationInfo.ScaleIcon();

				break;

			case PathValidation.TreasureError:
				if (pathToTreasureChestsValidationInfo == null)
					pathToTreasureChestsValidationInfo = Manager.instance.console.NewInformation("Invalid path to Treasure Chest", true);
				else
					pathToTreasureChestsValidationInfo.ScaleIcon();

				break;

			case PathValidation.EntranceError:
				if (entranceWithMonstersInfo == null)
					entranceWithMonstersInfo = Manager.instance.console.NewInformation("Monsters are not allowed at the Dungeon entrance", true);
				else
					entranceWithMonstersInfo.ScaleIcon();

				break;
		}
	}


	/// <summary>
	/// The cast yields null for an empty tile or a non-Building entity, so only buildings reapply
	/// their buffs.
	/// </summary>
	void CheckForBuff(Tile tile)
	{
		// Tile has a building, check if it has buff
		Building building = tile.entityInTile as Building;

		if (building != null)
			building.SetBuffToAdjacentTiles(tile);
	}

	/// <summary>
	/// Empties the selection and turns off both selection flags. CreatePath does not do this
	/// itself.
	/// </summary>
	public void ResetSelectedTiles()
	{
		isSelecting = false;
		selectedEmptyTile = false;

		tilesToUpdate.Clear();
	}

	/// <summary>
	/// Entrances at index 1 and 2 open from day 30 and day 60, so the list needs at least three
	/// entries. While loading, both are opened by day and false is returned. Otherwise the method
	/// returns true at the first OpenEntrance that returns true, so on day 65 a successful open of
	/// entrance 1 means entrance 2 is not tried on that call.
	/// </summary>
	public bool CheckOpenEntrance()
	{
		if (Manager.instance.saveManager.isLoading)
		{
			if (Manager.instance.currentDay >= 30)
				dungeonEntrances[1].OpenEntrance();

			if (Manager.instance.currentDay >= 60)
				dungeonEntrances[2].OpenEntrance();
		}
		else
		{
			if (Manager.instance.currentDay >= 30 && dungeonEntrances[1].OpenEntrance())
				return true;

			if (Manager.instance.currentDay >= 60 && dungeonEntrances[2].OpenEntrance())
				return true;
		}

		return false;
	}

	/// <summary>
	/// Only tiles that have a placed path are refreshed. The map sprites are updated after all the
	/// paths.
	/// </summary>
	public void UpdatePathsSprites()
	{
		for (int p = 0; p < Manager.instance.tiles.Count; p++)
		{
			Tile tile = Manager.instance.tiles[p];

			if (tile.path != null)
			{
				tile.path.UpdateSprite();
				tile.path.ShowDecoration();
			}
		}

		Manager.instance.mapManager.UpdateSprites();
	}
}
