/*
 * One raider type, with its essence cost (refunded as essence by Raids.RemoveAllRaiders), its
 * power and its two labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class Raider : MonoBehaviour
{
    public int raiderCost;
    public Text raiderCostText;
    public Text raiderCountText;
    public int raiderPower;

    void OnEnable()
    {
        raiderCostText.text = raiderCost.ToString();
    }

    public void ReduceCost(ResearchInfo info)
    {
        // Adds info.quantity, so the sign of the quantity decides which way the cost moves.
        raiderCost += info.quantity;
    }

    public void IncreasePower(ResearchInfo info)
    {
        raiderPower += info.quantity;
    }

    public void Reset()
    {
        // Resets only the displayed count.
        raiderCountText.text = "0";
    }
}
