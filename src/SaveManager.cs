/*
 * Writes the whole game state into one of five rotating save files and rebuilds the scene from a
 * chosen file. SaveGame picks the slot with the lowest recorded day, collects each subsystem's
 * state from Manager.instance into a SaveData object through the Save* methods, and serializes it
 * with BinaryFormatter. LoadGame reads the slot named by SceneManagerStatic.slotToLoad through
 * SaveDataBinder, runs the Load* methods in a fixed order, then validates paths and fades out the
 * loading cover after a short delay. Tiles are saved as row and column pairs and turned back into
 * live objects by GetTile, which also finds crow-nest tiles and can buy expansions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Core position plus its HP and damage-free day count; LoadCore restores the position and day
/// count, and LoadCoreHp restores the HP in a later step.
/// </summary>
[System.Serializable]
public class CoreData
{
    public int indexRow;
    public int indexCol;
    public int currentHp;
    public int daysWithoutTakingDamage;
}

/// <summary>
/// Written only when a treasure chest exists, so a null treasureData in a save means there was no
/// chest.
/// </summary>
[System.Serializable]
public class TreasureData
{
    public int indexRow;
    public int indexCol;
}

/// <summary>
/// Building ID plus tile coordinates; a row of -10 or below marks a crow-nest tile, which GetTile
/// matches by row alone.
/// </summary>
[System.Serializable]
public class BuildingData
{
    public int buildingID;
    public int indexRow;
    public int indexCol;
}

/// <summary>
/// nodeID is the node's position in researchTree.allNodes, so loading depends on that list keeping
/// the same order.
/// </summary>
[System.Serializable]
public class ResearchData
{
    public int nodeID;
}

[System.Serializable]
public class DecorationData
{
    public int decorationID;
    public int parentIndex;
    public Vector3S position;
    public int indexRow;
    public int indexCol;
}

/// <summary>
/// One MagicElement value per infuser entry, cast to int and kept in the same order as
/// monstersInfuserList.
/// </summary>
[System.Serializable]
public class MagicInfuserData
{
    public List<int> magicList = new List<int>();
}

/// <summary>
/// Kept only for villages with a raid running or a reward pending; villageIndex is the village's
/// position in raids.villages.
/// </summary>
[System.Serializable]
public class RaidsData
{
    public int villageIndex;
    public int daysRemaining;
    public int probability;
    public bool succeeded;
    public int goldLooted;
    public int magicStonesLooted;
}

/// <summary>
/// showDialog starts true, so a merchant block without that field restored still shows the dialog.
/// </summary>
[System.Serializable]
public class TravelingMerchantData
{
    public bool active;
    public int daysWithoutMerchant;
    public int daysWithMerchant;
    public int essence;
    public int souls;
    public int magicStones;
    public bool showDialog = true;
}

[System.Serializable]
public class TutorialData
{
    public int taskIndex;
    public int objectiveIndex;
}

/// <summary>
/// entrance is an index into pathsManager.dungeonEntrances, or -1 when the party's entrance is not
/// in that list.
/// </summary>
[System.Serializable]
public class PartyData
{
    public int memberLimit;
    public int membersCount;
    public int membersRange;
    public List<int> membersIndexes = new List<int>();
    public List<int> membersMagic = new List<int>();
    public bool spawnThief;
    public int entrance;
}

/// <summary>
/// One entry per skill in skillsList order; a cooldownFill below 1 means the skill was still
/// cooling down when saved.
/// </summary>
[System.Serializable]
public class SkillsData
{
    public float cooldownFill;
    public bool chosen;
}

/// <summary>
/// Holds a neighbour tile's coordinates as x = row and y = column, with (-1, -1) meaning no
/// neighbour.
/// </summary>
[System.Serializable]
public struct Vector2S
{
    public float x, y;

    public Vector2S(float x, float y)
    {
        this.x = x;
        this.y = y;
    }
}

/// <summary>
/// Positions go through this struct because SaveDataBinder rejects types from other assemblies,
/// UnityEngine's Vector3 included.
/// </summary>
[System.Serializable]
public struct Vector3S
{
    public float x, y, z;

    public Vector3S(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }
    public Vector3S(Vector3 vector3)
    {
        x = vector3.x;
        y = vector3.y;
        z = vector3.z;
    }
}

/// <summary>
/// Limits which types BinaryFormatter may create while reading a save, throwing
/// SerializationException for any type IsAllowed rejects.
/// </summary>
sealed class SaveDataBinder : SerializationBinder
{
    public override Type BindToType(string assemblyName, string typeName)
    {
        // Assembly.Load throws for an assembly name it cannot load; a name that loads but has no
        // such type gives null and is rejected on the next line.
        Type type = Assembly.Load(assemblyName).GetType(typeName);
        if (type == null || !IsAllowed(type))
        {
            throw new SerializationException("Unexpected type in save data: " + typeName);
        }
        return type;
    }

    /// <summary>
    /// Checks recursively: arrays by their element type, then primitives, enums, string, decimal
    /// and DateTime, then System.Collections.Generic types whose type arguments all pass, and
    /// otherwise only types from this assembly that don't derive from UnityEngine.Object. For
    /// example, List&lt;CoreData&gt; passes, while List&lt;GameObject&gt; fails on its argument.
    /// </summary>
    static bool IsAllowed(Type type)
    {
        if (type.IsArray) { return IsAllowed(type.GetElementType()); }
        if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)) { return true; }
        if (type.IsGenericType && type.Namespace == "System.Collections.Generic")
        {
            foreach (Type argument in type.GetGenericArguments())
            {
                if (!IsAllowed(argument)) { return false; }
            }
            return true;
        }
        return type.Assembly == typeof(SaveManager).Assembly && !typeof(UnityEngine.Object).IsAssignableFrom(type);
    }
}

public class SaveManager : MonoBehaviour
{
    /// <summary>
    /// Stays true from scene start until the delayed step in LoadGame runs, whether or not a save
    /// file was found.
    /// </summary>
    public bool isLoading = true;
    /// <summary>
    /// The loading cover that hides the scene while it is rebuilt; LoadGame fades it out and
    /// deactivates it.
    /// </summary>
    public CanvasGroup canvasGroup;

    /// <summary>
    /// Awake runs before any Start in the scene, so the cover is already visible before LoadGame
    /// rebuilds the scene behind it.
    /// </summary>
    void Awake()
    {
        canvasGroup.gameObject.SetActive(true);
    }

    /// <summary>
    /// Min and then IndexOf give the first slot with the lowest day. For days {3, 7, 2, 7, 5} that
    /// is index 2; when all are 0 it is index 0.
    /// </summary>
    public int GetOldestSlot()
    {
        int min = SceneManagerStatic.saveSlotsDays.Min();
        return SceneManagerStatic.saveSlotsDays.IndexOf(min);
    }

    /// <summary>
    /// IndexOf gives the first slot with the highest day, so with days {3, 7, 2, 7, 5} the result
    /// is index 1, not 3.
    /// </summary>
    public int GetNewestSlot()
    {
        int max = SceneManagerStatic.saveSlotsDays.Max();
        return SceneManagerStatic.saveSlotsDays.IndexOf(max);
    }

    public void LoadLastDay()
    {
        // File names use one-based slot numbers, so newest index 1 becomes slotToLoad 2, which is
        // SaveData_2.gd.
        SceneManagerStatic.slotToLoad = GetNewestSlot() + 1;
        SceneManager.LoadScene("Loading");
    }

    public void SaveGame()
    {
        // Each save overwrites the slot with the oldest day, so the five files hold the five most
        // recent saves.
        int oldest = GetOldestSlot();

        // The old file is removed before it is recreated; File.Delete does nothing when the slot
        // was never written.
        File.Delete(Application.persistentDataPath + "/SaveData_" + (oldest+1) + ".gd");

        SaveData save = CreateSaveGameObject();
        BinaryFormatter bf = new BinaryFormatter();
        using FileStream file = File.Create(Application.persistentDataPath + "/SaveData_" + (oldest+1) + ".gd");
        bf.Serialize(file, save);
        file.Close();

        // Records the saved day under the slot index, so GetOldestSlot and GetNewestSlot see this
        // save on their next call.
        SceneManagerStatic.saveSlotsDays[oldest] = save.statsData.currentDay;

        Debug.Log("GAME SAVED");
    }

    /// <summary>
    /// Each Save* step fills its own part of the SaveData; the treasure and infuser parts stay null
    /// when there is nothing to save, and their Load* steps then return early.
    /// </summary>
    private SaveData CreateSaveGameObject()
    {
        SaveData save = new SaveData();

        SaveStats(save);
        SaveTiles(save);
        SaveMonsters(save);
        SaveTraps(save);
        SaveCore(save);
        SaveTreasure(save);
        SaveBuildings(save);
        SaveResearchTree(save);
        SaveMagicInfuser(save);
        SaveRaids(save);
        SaveTravelingMerchant(save);
        SaveParties(save);
        SaveSkills(save);
        SaveTutorial(save);

        return save;
    }

    public void LoadGame()
    {
        // With no file for the slot, every restore step is skipped and the scene keeps its built
        // state, but the delayed step below still runs.
        if(File.Exists(Application.persistentDataPath + "/SaveData_" + SceneManagerStatic.slotToLoad + ".gd"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            // Reading goes through SaveDataBinder, so a file naming any type outside its allowed
            // set throws instead of loading.
            bf.Binder = new SaveDataBinder();
            using FileStream file = File.Open(Application.persistentDataPath + "/SaveData_" + SceneManagerStatic.slotToLoad + ".gd", FileMode.Open);
            SaveData save = (SaveData)bf.Deserialize(file);
            file.Close();

            // Order matters. Stats come first because LoadCore applies one rank-up per dungeonRank
            // level. Tiles come before anything placed on a tile. LoadCoreHp runs after research,
            // so its max-HP check sees the values the earlier steps left.
            LoadStats(save);
            LoadTiles(save);
            LoadMonsters(save);
            LoadTraps(save);
            LoadCore(save);
            LoadTreasure(save);
            LoadBuildings(save);
            LoadResearchTree(save);
            LoadCoreHp(save);
            LoadMagicInfuser(save);
            LoadRaids(save);
            LoadTravelingMerchant(save);
            LoadParties(save);
            LoadSkills(save);
            LoadTutorial(save);
            // Entrances are checked only after every path, building and party has been placed.
            Manager.instance.pathsManager.CheckOpenEntrance();
        }
        // DOTween's third argument makes the delay use unscaled time, so a paused time scale does
        // not hold up the load.
        DOVirtual.DelayedCall(0.5f, () =>
        {
            Manager.instance.pathsManager.ValidatePath(true);
            isLoading = false;
            // The fade waits another 0.5 s and lasts 0.5 s, so the cover is gone about 1.5 s after
            // LoadGame is called.
            canvasGroup.DOFade(0, 0.5f).SetDelay(0.5f).OnComplete(() =>
            {
                canvasGroup.gameObject.SetActive(false);
                // The first objective is shown only for a new game still on day 0, not when a
                // saved day 0 is loaded.
                if (SceneManagerStatic.newGame && Manager.instance.currentDay == 0)
                {
                    Manager.instance.ShowObjective();
                }
                Manager.instance.editor.ShowButtons(true);
                Manager.instance.ShowResources(true);
                Manager.instance.soundManager.PlayBuildMusic(1, 0);
            });
        },
            true);
    }

    /// <summary>
    /// The rank is stored as its int value and cast back to Manager.Ranks in LoadStats; both
    /// volumes come from SceneManagerStatic.
    /// </summary>
    void SaveStats(SaveData save)
    {
        StatsData stats = new StatsData();
        stats.currentDay = Manager.instance.currentDay;
        stats.currentEssence = Manager.instance.stats.currentEssence;
        stats.currentSouls = Manager.instance.stats.currentSouls;
        stats.currentGold = Manager.instance.stats.currentGold;
        stats.currentMagicStones = Manager.instance.stats.currentMagicStones;
        stats.threatValue = Manager.instance.stats.threatValue;
        stats.dungeonRank = (int)Manager.instance.stats.dungeonRank;
        stats.musicVolume = SceneManagerStatic.musicVolume;
        stats.fxVolume = SceneManagerStatic.fxVolume;
        save.statsData = stats;
    }

    /// <summary>
    /// Sets the raw values first, then refreshes the rank, the resource texts, the threat target
    /// and the volumes from them.
    /// </summary>
    void LoadStats(SaveData save)
    {
        if (save.statsData == null) { return; }

        Manager.instance.currentDay = save.statsData.currentDay;
        Manager.instance.currentDayUIText.text = "DAY " + Manager.instance.currentDay;
        Manager.instance.stats.currentEssence = save.statsData.currentEssence;
        Manager.instance.stats.currentSouls = save.statsData.currentSouls;
        Manager.instance.stats.currentGold = save.statsData.currentGold;
        Manager.instance.stats.currentMagicStones = save.statsData.currentMagicStones;
        Manager.instance.stats.threatValue = save.statsData.threatValue;
        Manager.instance.stats.dungeonRank = (Manager.Ranks)save.statsData.dungeonRank;

        Manager.instance.stats.LoadDungeonRankUp();

        Manager.instance.stats.UpdateEssenceText();
        Manager.instance.stats.UpdateSoulsText();
        Manager.instance.stats.UpdateGoldText();
        Manager.instance.stats.UpdateMagicStonesText();
        Manager.instance.stats.GetThreatValueNeeded();

        Manager.instance.stats.rankText.text = Manager.instance.stats.dungeonRank.ToString();

        Manager.instance.researchTree.LoadUnlockedNodes();

        Manager.instance.soundManager.UpdateVolumes();
    }

    /// <summary>
    /// The path prefab is stored as its index in pathsPrefabs, so a prefab that is not in that list
    /// is saved as -1 and skipped on load.
    /// </summary>
    void SaveTiles(SaveData save)
    {
        for(int i = 0; i < Manager.instance.tiles.Count; i++)
        {
            Tile tile = Manager.instance.tiles[i];

            TileData tileData = new TileData();
            tileData.indexRow = tile.index_row;
            tileData.indexCol = tile.index_col;
            tileData.pathPrefab = Manager.instance.pathsManager.pathsPrefabs.IndexOf(tile.pathPrefab);
            tileData.pathRotation = tile.pathRotation;

            // Neighbours are saved as coordinates rather than references, one per entry of
            // tile.directions, with (-1, -1) for an empty direction.
            for(int j = 0; j < tile.directions.Length; j++)
            {
                Tile t = tile.directions[j];
                if(t != null)
                {
                    tileData.directions[j] = new Vector2S(t.index_row, t.index_col);
                }
                else
                {
                    tileData.directions[j] = new Vector2S(-1,-1);
                }
            }

            save.tilesData.Add(tileData);
        }
    }

    /// <summary>
    /// Each saved tile with a path gets its prefab, rotation and neighbours back and is placed
    /// again; sprites and the navmesh are rebuilt once after the loop, not per tile.
    /// </summary>
    void LoadTiles(SaveData save)
    {
        if(save.tilesData == null) { return; }

        for(int i = 0; i < save.tilesData.Count; i++)
        {
            TileData tileData = save.tilesData[i];

            Tile tile = GetTile(tileData.indexRow, tileData.indexCol);

            // Skips tiles that GetTile cannot find and tiles saved with pathPrefab -1.
            if(tile != null && tileData.pathPrefab >= 0)
            {
                tile.pathPrefab = Manager.instance.pathsManager.pathsPrefabs[tileData.pathPrefab];
                tile.pathRotation = tileData.pathRotation;

                for(int j = 0; j < tile.directions.Length; j++)
                {
                    Vector2S vector = tileData.directions[j];
                    // An empty direction (-1, -1) normally finds no tile, so that direction keeps
                    // its current value; a lookup that matches an available expansion buys it
                    // here.
                    Tile t = GetTile((int)vector.x, (int)vector.y);
                    if(t != null)
                    {
                        tile.directions[j] = t;
                    }
                }

                tile.CheckProperPath();
                Manager.instance.pathsManager.PlacePath(tile);
            }
        }

        Manager.instance.mapManager.UpdateSprites();
        Manager.instance.surface.BuildNavMesh();
    }

    /// <summary>
    /// Saves initPos rather than the current transform position, and each monster must have a
    /// currentTile when the save is made.
    /// </summary>
    void SaveMonsters(SaveData save)
    {
        for (int i = 0; i < Manager.instance.monstersManager.monstersList.Count; i++)
        {
            Monster monster = Manager.instance.monstersManager.monstersList[i];

            MonsterData monsterData = new MonsterData();
            monsterData.monsterID = monster.id;
            monsterData.position = new Vector3S(monster.initPos);
            monsterData.indexRow = monster.currentTile.index_row;
            monsterData.indexCol = monster.currentTile.index_col;
            monsterData.experience = monster.experience;
            monsterData.newMonster = Manager.instance.monstersManager.newMonstersList.Contains(monster);
            save.monstersData.Add(monsterData);
        }
    }

    void LoadMonsters(SaveData save)
    {
        if (save.monstersData == null) { return; }

        for(int i = 0; i < save.monstersData.Count; i++)
        {
            MonsterData monsterData = save.monstersData[i];
            Monster monster = Manager.instance.monstersManager.CreateMonster(monsterData.monsterID);
            monster.currentTile = GetTile(monsterData.indexRow, monsterData.indexCol);
            monster.transform.position = new Vector3(monsterData.position.x, monsterData.position.y, monsterData.position.z);
            // The saved experience is added on top of whatever the new monster starts with.
            monster.GainExperience(monsterData.experience);
            Manager.instance.monstersManager.PlaceMonster(monster.currentTile, false);
            // Restores the new-monster marking that SaveMonsters recorded by checking membership
            // in newMonstersList.
            if (monsterData.newMonster) { Manager.instance.monstersManager.newMonstersList.Add(monster); }
        }
    }

    void SaveTraps(SaveData save)
    {
        for (int i = 0; i < Manager.instance.trapsManager.trapsList.Count; i++)
        {
            Trap trap = Manager.instance.trapsManager.trapsList[i];

            TrapData trapData = new TrapData();
            trapData.trapID = trap.id;
            trapData.indexRow = trap.currentTile.index_row;
            trapData.indexCol = trap.currentTile.index_col;
            trapData.experience = trap.experience;
            save.trapsData.Add(trapData);
        }
    }

    /// <summary>
    /// Relies on trapsManager.currentTrap still being the trap just created and placed when the
    /// experience is added.
    /// </summary>
    void LoadTraps(SaveData save)
    {
        if (save.trapsData == null) { return; }

        for (int i = 0; i < save.trapsData.Count; i++)
        {
            TrapData trapData = save.trapsData[i];
            Manager.instance.trapsManager.CreateTrap(trapData.trapID);
            Manager.instance.trapsManager.PlaceTrap(GetTile(trapData.indexRow, trapData.indexCol));
            Manager.instance.trapsManager.currentTrap.GainExperience(trapData.experience);
        }
    }

    void SaveCore(SaveData save)
    {
        CoreData core = new CoreData();
        core.indexRow = Manager.instance.coreManager.core.currentTile.index_row;
        core.indexCol = Manager.instance.coreManager.core.currentTile.index_col;
        core.currentHp = Manager.instance.coreManager.core.currentHp;
        core.daysWithoutTakingDamage = Manager.instance.coreManager.core.daysWithoutTakingDamage;
        save.coreData = core;
    }

    /// <summary>
    /// Replays IncreaseStatsByRankUp once per rank level, so a dungeonRank with int value 3 gives
    /// three calls. This needs LoadStats to have set the rank already.
    /// </summary>
    void LoadCore(SaveData save)
    {
        if (save.coreData == null) { return; }

        Manager.instance.coreManager.PlaceCore(GetTile(save.coreData.indexRow, save.coreData.indexCol), false);
        Manager.instance.coreManager.core.daysWithoutTakingDamage = save.coreData.daysWithoutTakingDamage;

        for (int i = 0; i < (int)Manager.instance.stats.dungeonRank; i++)
        {
            Manager.instance.coreManager.core.IncreaseStatsByRankUp();
        }
    }

    void LoadCoreHp(SaveData save)
    {
        if (save.coreData == null) { return; }

        Manager.instance.coreManager.core.currentHp = save.coreData.currentHp;
        // The health bar is shown only when the restored HP is below the current maximum.
        if (Manager.instance.coreManager.core.currentHp < Manager.instance.coreManager.core.currentMaxHp) { Manager.instance.coreManager.core.ShowHealthBar(); }
        Manager.instance.coreManager.core.UpdateCoreSprite(false);
    }

    /// <summary>
    /// With no chest, treasureData stays unset and LoadTreasure does nothing.
    /// </summary>
    void SaveTreasure(SaveData save)
    {
        if(Manager.instance.treasureChestManager.treasureChest == null) { return; }
        TreasureData treasure = new TreasureData();
        treasure.indexRow = Manager.instance.treasureChestManager.treasureChest.currentTile.index_row;
        treasure.indexCol = Manager.instance.treasureChestManager.treasureChest.currentTile.index_col;
        save.treasureData = treasure;
    }

    void LoadTreasure(SaveData save)
    {
        if (save.treasureData == null) { return; }

        Manager.instance.treasureChestManager.PlaceTreasureChest(GetTile(save.treasureData.indexRow, save.treasureData.indexCol), false);
    }

    void SaveBuildings(SaveData save)
    {
        for (int i = 0; i < Manager.instance.buildingsManager.buildingsList.Count; i++)
        {
            Building building = Manager.instance.buildingsManager.buildingsList[i];

            BuildingData buildingData = new BuildingData();
            buildingData.buildingID = building.id;
            buildingData.indexRow = building.currentTile.index_row;
            buildingData.indexCol = building.currentTile.index_col;
            save.buildingsData.Add(buildingData);
        }
    }

    /// <summary>
    /// Each building is created by ID and then placed on its tile; crow-nest rows of -10 or below
    /// resolve through GetTile's crow-nest list.
    /// </summary>
    void LoadBuildings(SaveData save)
    {
        if (save.buildingsData == null) { return; }

        for(int i = 0; i < save.buildingsData.Count; i++)
        {
            BuildingData buildingData = save.buildingsData[i];
            Manager.instance.buildingsManager.CreateBuilding(buildingData.buildingID);
            Manager.instance.buildingsManager.PlaceBuilding(GetTile(buildingData.indexRow, buildingData.indexCol), false);
        }
    }

    void SaveResearchTree(SaveData save)
    {
        for(int i = 0; i < Manager.instance.researchTree.unlockedNodes.Count; i++)
        {
            ResearchInfo research = Manager.instance.researchTree.unlockedNodes[i];

            ResearchData researchData = new ResearchData();
            // IndexOf gives the node's position in allNodes, and UnlockNode is later called with
            // that same number.
            researchData.nodeID = Manager.instance.researchTree.allNodes.IndexOf(research);
            save.researchData.Add(researchData);
        }
    }

    void LoadResearchTree(SaveData save)
    {
        if(save.researchData == null) { return; }

        for(int i = 0; i < save.researchData.Count; i++)
        {
            ResearchData researchData = save.researchData[i];
            Manager.instance.researchTree.UnlockNode(researchData.nodeID);
        }
    }

    /// <summary>
    /// Writes infuser data only when the list has entries; otherwise magicInfuserData stays null.
    /// </summary>
    void SaveMagicInfuser(SaveData save)
    {
        MagicInfuserData magicInfuserData = null;
        if(Manager.instance.magicInfuserInfo.monstersInfuserList.Count > 0)
        {
            magicInfuserData = new MagicInfuserData();
            for(int i = 0; i < Manager.instance.magicInfuserInfo.monstersInfuserList.Count; i++)
            {
                MagicInfuserMonster monster = Manager.instance.magicInfuserInfo.monstersInfuserList[i];
                magicInfuserData.magicList.Add((int)monster.monsterPrefab.MagicElement); 
            }
            save.magicInfuserData = magicInfuserData;
        }
    }

    void LoadMagicInfuser(SaveData save)
    {
        if (save.magicInfuserData == null) { return; }

        for (int i = 0; i < save.magicInfuserData.magicList.Count; i++)
        {
            // Each saved element is written back to the infuser entry at the same position, so the
            // entries must come in the same order as when saved.
            Manager.instance.magicInfuserInfo.monstersInfuserList[i].monsterPrefab.MagicElement = (Manager.MagicElements)save.magicInfuserData.magicList[i];
        }

        // The monsters are gathered and infused again only after all elements are set.
        Manager.instance.magicInfuserInfo.GetMonsters();
        Manager.instance.magicInfuserInfo.InfuseAll();
    }

    void SaveRaids(SaveData save)
    {
        for(int i = 0; i < Manager.instance.raids.villages.Count; i++)
        {
            Village village = Manager.instance.raids.villages[i];
            if(village.raidInProgress || village.rewardAvailable)
            {
                RaidsData data = new RaidsData();
                // IndexOf returns the first match, which equals i as long as villages holds no
                // duplicates.
                data.villageIndex = Manager.instance.raids.villages.IndexOf(village);
                data.daysRemaining = village.raidDaysRemaining;
                data.probability = village.raidSuccessProbability;
                data.succeeded = village.succeeded;
                data.goldLooted = village.goldLooted;
                data.magicStonesLooted = village.magicStonesLooted;
                save.raidsData.Add(data);
            }
        }
    }

    void LoadRaids(SaveData save)
    {
        if (save.raidsData == null) { return; }

        for(int i = 0; i < save.raidsData.Count; i++)
        {
            RaidsData data = save.raidsData[i];
            Village village = Manager.instance.raids.villages[data.villageIndex];
            Manager.instance.raids.ContinueRaid(village, data);
        }
    }

    void SaveTravelingMerchant(SaveData save)
    {
        TravelingMerchantData data = new TravelingMerchantData();
        // activeInHierarchy is saved, so the merchant counts as inactive if a parent object is
        // off.
        data.active = Manager.instance.travelingMerchant.gameObject.activeInHierarchy;
        data.daysWithoutMerchant = Manager.instance.travelingMerchant.daysWithoutMerchant;
        data.daysWithMerchant = Manager.instance.travelingMerchant.daysWithMerchant;
        data.essence = Manager.instance.travelingMerchant.info.maxEssenceCount;
        data.souls = Manager.instance.travelingMerchant.info.maxSoulsCount;
        data.magicStones = Manager.instance.travelingMerchant.info.maxMagicStonesCount;
        data.showDialog = Manager.instance.travelingMerchant.showMerchantDialog;
        save.travelingMerchantData = data;
    }

    void LoadTravelingMerchant(SaveData save)
    {
        if (save.travelingMerchantData == null) { return; }

        Manager.instance.travelingMerchant.daysWithoutMerchant = save.travelingMerchantData.daysWithoutMerchant;
        Manager.instance.travelingMerchant.daysWithMerchant = save.travelingMerchantData.daysWithMerchant;
        Manager.instance.travelingMerchant.info.maxEssenceCount = save.travelingMerchantData.essence;
        Manager.instance.travelingMerchant.info.maxSoulsCount = save.travelingMerchantData.souls;
        Manager.instance.travelingMerchant.info.maxMagicStonesCount = save.travelingMerchantData.magicStones;
        Manager.instance.travelingMerchant.showMerchantDialog = save.travelingMerchantData.showDialog;
        // The merchant is activated or deactivated only after all its counters and limits are set.
        Manager.instance.travelingMerchant.gameObject.SetActive(save.travelingMerchantData.active);
    }

    void SaveParties(SaveData save)
    {
        for(int i = 0; i < Manager.instance.partyManager.parties.Count; i++)
        {
            Party party = Manager.instance.partyManager.parties[i];
            PartyData data = new PartyData();
            data.memberLimit = party.memberLimit;
            data.membersCount = party.membersCount;
            data.membersRange = party.membersRange;
            // The member lists are copied, so later changes to the party do not change the saved
            // data.
            data.membersIndexes = new List<int>(party.membersIndexes);
            data.membersMagic = new List<int>(party.membersMagic);
            data.spawnThief = party.spawnThief;
            data.entrance = Manager.instance.pathsManager.dungeonEntrances.IndexOf(party.entrance);
            save.partiesData.Add(data);
        }
    }

    void LoadParties(SaveData save)
    {
        if(save.partiesData == null) { return; }

        for(int i = 0; i < save.partiesData.Count; i++)
        {
            Manager.instance.partyManager.LoadParty(save.partiesData[i]);
        }
    }

    void SaveSkills(SaveData save)
    {
        for(int i = 0; i < Manager.instance.skillsManager.skillsList.Count; i++)
        {
            Skill skill = Manager.instance.skillsManager.skillsList[i];
            SkillsData data = new SkillsData();
            data.chosen = skill.chosen;
            data.cooldownFill = skill.cooldown.fillAmount;
            save.skillsData.Add(data);
        }
    }

    void LoadSkills(SaveData save)
    {
        if(save.skillsData == null) { return; }
        // chosenSkillsList is rebuilt from scratch with the positions of skills loaded as chosen,
        // then ChooseSkills applies it.
        Manager.instance.skillsManager.chosenSkillsList.Clear();
        for (int i = 0; i < save.skillsData.Count; i++)
        {
            SkillsData data = save.skillsData[i];
            // Saved entries are matched to skills by position, so skillsList must keep the order
            // it had when saved.
            Skill skill = Manager.instance.skillsManager.skillsList[i];
            skill.Load(data.cooldownFill, data.chosen);
            if (skill.chosen) { Manager.instance.skillsManager.chosenSkillsList.Add(i); }
        }
        Manager.instance.skillsManager.ChooseSkills();
    }

    void SaveTutorial(SaveData save)
    {
        TutorialData tutorialData = new TutorialData();
        tutorialData.taskIndex = Manager.instance.tutorialManager.taskIndex;
        tutorialData.objectiveIndex = Manager.instance.tutorialManager.objectiveIndex;
        save.tutorialData = tutorialData;
    }

    void LoadTutorial(SaveData save)
    {
        if(save.tutorialData == null) { return; }

        Manager.instance.tutorialManager.taskIndex = save.tutorialData.taskIndex;
        Manager.instance.tutorialManager.objectiveIndex = save.tutorialData.objectiveIndex;

        // The task and objective indexes are set before LoadTutorial runs.
        Manager.instance.tutorialManager.LoadTutorial();
    }

    /// <summary>
    /// Finds a tile by its coordinates. A row of -10 or below searches crow-nest tiles by row
    /// alone, so (-10, 5) returns the first crow nest on row -10 whatever its column. Any other row
    /// searches the map tiles, then the available expansions. Returns null when nothing matches.
    /// </summary>
    Tile GetTile(int row, int col)
    {
        if(row <= -10)
        {
            for(int i = 0; i < Manager.instance.buildingsManager.crowNestsTiles.Count; i++)
            {
                Tile t = Manager.instance.buildingsManager.crowNestsTiles[i];
                if(t.index_row == row)
                {
                    return t;
                }
            }
        }
        else
        {
            for (int i = 0; i < Manager.instance.tiles.Count; i++)
            {
                Tile t = Manager.instance.tiles[i];
                if (t.index_row == row && t.index_col == col)
                {
                    return t;
                }
            }

            for (int i = 0; i < Manager.instance.dungeonExpansion.availableExpansions.Count; i++)
            {
                Tile t = Manager.instance.dungeonExpansion.availableExpansions[i];
                if (t.index_row == row && t.index_col == col)
                {
                    // A match among available expansions is bought before it is returned, so this
                    // lookup changes the map as it loads.
                    Manager.instance.dungeonExpansion.BuyExpansion(t);
                    return t;
                }
            }
        }
        
        return null;
    }
}
