/*
 * Stores a tile's cost, writes it with a sprite icon into the label, and shows the object.
 */
using UnityEngine;
using TMPro;

public class TilePrice : MonoBehaviour
{
    public int cost;
    public TextMeshProUGUI costText;
    public Tile tile;

    public void UpdateCost(int cost)
    {
        this.cost = cost;
        costText.text = "Cost:\n" + cost + " <sprite index=0>";
        gameObject.SetActive(true);

    }
}
