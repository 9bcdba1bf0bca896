/// <summary>
/// One saved trap: its id, grid cell and accumulated experience.
/// </summary>
[System.Serializable]
public class TrapData
{
    public int trapID;
    public int indexRow;
    public int indexCol;
    public int experience;
}
