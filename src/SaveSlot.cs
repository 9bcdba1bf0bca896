/*
 * Fills one save-slot panel with a save's day, rank and resource counts, then makes the panel
 * visible.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class SaveSlot : MonoBehaviour
{
    public int currentDay;
    public TextMeshProUGUI dayText;
    public TextMeshProUGUI rankText;
    public TextMeshProUGUI essenceText;
    public TextMeshProUGUI soulsText;
    public TextMeshProUGUI goldText;
    public TextMeshProUGUI magicStonesText;
    public GameObject latestSave;

    public enum Ranks
    {
        F,
        E,
        D,
        C,
        B,
        A,
        S
    }

    /// <summary>
    /// The int rank is cast to the local Ranks enum, so 0 shows "Rank F" and 6 shows "Rank S". Each
    /// resource label puts TextMeshPro sprite index 0 before its number.
    /// </summary>
    public void UpdateSlot(int day, int rank, int essence, int souls, int gold, int magicStones)
    {
        currentDay = day;
        dayText.text = "Day " + day;
        rankText.text = "Rank " + (Ranks)rank;
        essenceText.text = "<sprite index=0> " + essence;
        soulsText.text = "<sprite index=0> " + souls;
        goldText.text = "<sprite index=0> " + gold;
        magicStonesText.text = "<sprite index=0> " + magicStones;
        gameObject.SetActive(true);
    }
}
