/*
 * Shows the ending dialog lines one at a time for two speakers. Each call sets the icon, name and
 * next localized line, then advances that speaker's own counter.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class EndingDialog : MonoBehaviour
{
    public Image talkerIcon;
    public Text talkerName;
    public Text talkerText;
    List<string> kingTextsList = new List<string> { Lean.Localization.LeanLocalization.GetTranslationText("King Text_1"), Lean.Localization.LeanLocalization.GetTranslationText("King Text_2"), Lean.Localization.LeanLocalization.GetTranslationText("King Text_3"), Lean.Localization.LeanLocalization.GetTranslationText("King Text_4") };
    List<string> dungeonMasterTextsList = new List<string> { Lean.Localization.LeanLocalization.GetTranslationText("DM Text_1"), Lean.Localization.LeanLocalization.GetTranslationText("DM Text_2"), Lean.Localization.LeanLocalization.GetTranslationText("DM Text_3") };
    int kingTextIndex;
    int dungeonMasterTextIndex;
    public Sprite kingIcon;
    public Sprite dungeonMasterIcon;


    /// <summary>
    /// Each call moves to the next line. Indexing throws after four calls for the king or three for
    /// the dungeon master, so callers must stay within those counts.
    /// </summary>
    public void ShowKingTalk()
    {
        talkerIcon.sprite = kingIcon;
        talkerName.text = "King";
        talkerText.text = kingTextsList[kingTextIndex];
        kingTextIndex++;
    }

    public void ShowDungeonMasterTalk()
    {
        talkerIcon.sprite = dungeonMasterIcon;
        talkerName.text = "Dungeon Master";
        talkerText.text = dungeonMasterTextsList[dungeonMasterTextIndex];
        dungeonMasterTextIndex++;
    }
}
