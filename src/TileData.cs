[System.Serializable]
public class TileData
{
    public int indexRow;
    public int indexCol;
    public int pathPrefab;
    public float pathRotation;
    // Sized like Tile.directions, one entry per slot: the linked neighbour's (row, col), or
    // (-1, -1) when the slot is empty.
    public Vector2S[] directions = new Vector2S[4];
}
