/// <summary>
/// One saved monster: id, position, grid cell, experience and newMonster flag.
/// </summary>
[System.Serializable]
public class MonsterData
{
    public int monsterID;
    public Vector3S position;
    public int indexRow;
    public int indexCol;
    public int experience;
    public bool newMonster;
}
