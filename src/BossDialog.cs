using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a boss's intro lines one at a time in a dialog panel. NewBossTexts copies the lines,
/// resets the index, shows the first line and opens the panel. Every left click then calls
/// ShowBossTalk, which plays a click sound and advances one line. After the last line the panel
/// closes and the boss's Powerup runs.
/// </summary>
public class BossDialog : MonoBehaviour {
    public AStarScriptBoss aStarScriptBoss;
    public Image talkerIcon;
    public TextMeshProUGUI talkerName;
    public Text talkerText;
    List<string> textsList = new List<string>();
    int textIndex = 0;

    public void NewBossTexts(Sprite icon, string bossName, List<string> texts, AStarScriptBoss script) {
        talkerIcon.sprite = icon;
        talkerName.text = bossName;
        aStarScriptBoss = script;

        textsList = new List<string>(texts);
        textIndex = 0;

        ShowBossTalk();
        gameObject.SetActive(true);
    }

    public void ShowBossTalk() {
        Manager.instance.soundManager.PlayButtonClickFxSound();
        
        // With three lines textIndex goes 0, 1, 2, 3, so the fourth call sees 3 > 2 and closes the
        // panel.
        if (textIndex > textsList.Count - 1) {
            gameObject.SetActive(false);
            aStarScriptBoss.bossInterface.Powerup();
        } else {
            talkerText.text = textsList[textIndex];
            textIndex += 1;
        }
    }

    void Update() {
        // Clicks are read only while the panel is active, so hiding it stops the dialog from
        // advancing.
        if (gameObject.activeInHierarchy) {
            if (Input.GetMouseButtonDown(0)) {
                ShowBossTalk();
            }
        }
    }
}
