/// <summary>
/// Saved day, resource counters, threat and dungeon rank, plus music and effects volumes.
/// </summary>
[System.Serializable]
public class StatsData
{
    public int currentDay;
    public int currentEssence;
    public int currentSouls;
    public int currentGold;
    public int currentMagicStones;
    public int threatValue;
    public int dungeonRank;
    public float musicVolume;
    public float fxVolume;
}
