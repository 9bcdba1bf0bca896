/*
 * Feeds a two-speaker conversation into one shared UI panel. Each Show call swaps in that
 * speaker's icon and name, shows the speaker's next line and then advances that speaker's private
 * index. The two speakers keep separate indices, so the order of the lines across speakers depends
 * only on the order in which the caller invokes the two methods.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Dialog : MonoBehaviour
{
    public Image talkerIcon;
    public Text talkerName;
    public Text talkerText;

    List<string> kingTextsList = new List<string> {"Welcome Hero, congratulations on getting rid of all the evil lurking in these lands!",
        "You did a great job! We thank you for that.",
        "But now your work is not needed anymore and you are too dangerous to let go.",
        "I'm sorry for using such an underhanded method but you are too strong to confront head on.",
        "So first let's drain your magic power and then get rid of you.",
        "What is he doing?! You two, protect me! The others, KILL HIM NOW!",
        "Do you think I will let you escape?! Go after him! Kill him while he is weakened!",
    };
    List<string> dungeonMasterTextsList = new List<string> 
    {
        "What are you doing?! After everything that I've done and sacrificed, are you going to betray me?!",
        "Ugh! I will not be done by something like this!",
        "I feel weak, there is not much magic power left in me. I need to get out of here before reinforcements arrive.",
        "Heed my words you coward! I will destroy this Kingdom that betrayed me and fulfill my revenge!",
        "Somehow I managed to escape. Now I need to find a place to regain my magic power.",
        "Also, I'll need a powerful army if I want to destroy the Kingdom.",
        "This seems like a nice place. I'll create a Dungeon here so I can achieve my goal.",
        "The Dungeon will keep me safe while I also gather monsters to create my army.",
        "I purged all the evil in these lands for you King, but now, I'll become the same evil that you were so afraid of!"
    };
    /// <summary>
    /// Index of the next line for each speaker. It starts at zero and only ever increases, so each
    /// line is shown once per component; a caller must not call again after the last line, because
    /// the list indexer would go out of range.
    /// </summary>
    int kingTextIndex;
    int dungeonMasterTextIndex;

    public Sprite kingIcon;
    public Sprite dungeonMasterIcon;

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
        // The panel shows the name Hero here, while the sprite and the line list are the
        // dungeonMaster ones.
        talkerName.text = "Hero";
        talkerText.text = dungeonMasterTextsList[dungeonMasterTextIndex];
        dungeonMasterTextIndex++;
    }
}
