// The two ending scenes as the editor would have set them up. GoodEnding: GoodEndingManager with its
// dialog (EndingDialog), the throne room's characters, 6 story texts, music (2 clips) and fx
// (8 clips) as it indexes them. BadEnding: BadEndingManager with 6 story texts, music (1 clip).
// The only text written here is TheEnd's, which no script sets: the scripts set every other line
// (BadEnding and EndingDialog through LeanLocalization by phrase name).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class EndingScenes
{
    public static void BuildGood()
    {
        Transform canvas = Canvas();
        GoodEndingManager ending = Make.Add<GoodEndingManager>("GoodEndingManager");
        ending.storyTexts = StoryTexts(canvas);
        ending.theEnd = Hidden(Make.Add<Text>("TheEnd", canvas));
        ending.theEnd.text = "The End";
        ending.bg = Make.Add<Image>("Background", canvas);
        ending.dialog = Make.Add<EndingDialog>("Dialog", canvas);
        ending.dialog.gameObject.SetActive(false);

        // The throne room: the dungeon master walks in from the left toward the king, his two
        // warlocks and five royal knights; the warlocks' fireballs show up during the fight.
        Transform room = Make.Object("ThroneRoom").transform;
        ending.dungeonMaster = Make.Character("DungeonMaster", room, -8f, 0f);
        ending.dungeonMasterSpriteRenderer = ending.dungeonMaster.GetComponent<SpriteRenderer>();
        ending.king = Make.Character("King", room, 4f, 0f);
        ending.warlock_1 = Make.Character("Warlock_1", room, 3f, 1f);
        ending.warlock_2 = Make.Character("Warlock_2", room, 3f, -1f);
        ending.royalKnight_1 = Make.Character("RoyalKnight_1", room, 2f, 1.5f);
        ending.royalKnight_2 = Make.Character("RoyalKnight_2", room, 2f, -1.5f);
        ending.royalKnight_3 = Make.Character("RoyalKnight_3", room, 1.5f, 0f);
        ending.royalKnight_4 = Make.Character("RoyalKnight_4", room, 0.5f, 1.5f);
        ending.royalKnight_5 = Make.Character("RoyalKnight_5", room, 0.5f, -1.5f);
        ending.bubble = Make.Add<SpriteRenderer>("Bubble", room);
        ending.bubble.color = new Color(1, 1, 1, 0);
        ending.fireball_1 = Make.Character("Fireball_1", room, 2.5f, 1f, false);
        ending.fireball_2 = Make.Character("Fireball_2", room, 2.5f, -1f, false);

        ending.musicSource = Make.Add<AudioSource>("MusicSource", ending.transform);
        ending.fxSource = Make.Add<AudioSource>("FxSource", ending.transform);
        ending.musicList = Make.Clips("Music", 2);
        ending.fxList = Make.Clips("Fx", 8);
    }

    public static void BuildBad()
    {
        Transform canvas = Canvas();
        BadEndingManager ending = Make.Add<BadEndingManager>("BadEndingManager");
        ending.storyTexts = StoryTexts(canvas);
        ending.theEnd = Hidden(Make.Add<Text>("TheEnd", canvas));
        ending.theEnd.text = "The End";
        ending.bg = Make.Add<Image>("Background", canvas);
        ending.musicSource = Make.Add<AudioSource>("MusicSource", ending.transform);
        ending.fxSource = Make.Add<AudioSource>("FxSource", ending.transform);
        ending.musicList = Make.Clips("Music", 1);
        ending.fxList = new List<AudioClip>();
    }

    // Main camera facing the room (the endings are staged in x/y), and the screen canvas the
    // texts sit on.
    private static Transform Canvas()
    {
        Make.Add<Camera>("Main Camera").transform.position = new Vector3(0, 0, -10);
        GameObject canvas = Make.Object("Canvas");
        canvas.AddComponent<Canvas>();
        return canvas.transform;
    }

    // Six story lines, in pairs one above the other, transparent and set aside to slide in.
    private static List<Text> StoryTexts(Transform canvas)
    {
        var texts = new List<Text>();
        for (int i = 0; i < 6; i++)
        {
            Text text = Hidden(Make.Add<Text>("StoryText_" + (i + 1), canvas));
            text.rectTransform.anchoredPosition = new Vector2(-200, i % 2 == 0 ? 60 : -60);
            texts.Add(text);
        }
        return texts;
    }

    private static Text Hidden(Text text)
    {
        text.color = new Color(1, 1, 1, 0);
        return text;
    }
}
