/*
 * Gathers a game's saved state into one serializable object: a single record for things such as
 * the stats, core or tutorial, and a list for things that repeat, such as tiles, monsters or
 * raids. Lists start empty; single records stay null until assigned.
 */
using System.Collections.Generic;

[System.Serializable]
public class SaveData
{
    public StatsData statsData;
    public List<TileData> tilesData = new List<TileData>();
    public List<MonsterData> monstersData = new List<MonsterData>();
    public List<TrapData> trapsData = new List<TrapData>();
    public CoreData coreData;
    public TreasureData treasureData;
    public List<BuildingData> buildingsData = new List<BuildingData>();
    public List<ResearchData> researchData = new List<ResearchData>();
    public MagicInfuserData magicInfuserData;
    public List<RaidsData> raidsData = new List<RaidsData>();
    public TravelingMerchantData travelingMerchantData;
    public List<PartyData> partiesData = new List<PartyData>();
    public List<SkillsData> skillsData = new List<SkillsData>();
    public TutorialData tutorialData;
}
