// The two ending scenes as the editor would have set them up. GoodEnding: GoodEndingManager with its
// dialog (EndingDialog), the throne room's characters, 6 story texts, music (2 clips) and fx
// (8 clips) as it indexes them. BadEnding: BadEndingManager with 6 story texts, music (1 clip).
// No text is written here: the scripts set every line (BadEnding and EndingDialog through
// LeanLocalization by phrase name).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class EndingScenes
{
    public static void BuildGood()
    {
        Transform canvas = Canvas();
        GoodEndingManager ending = global::Build.Add<GoodEndingManager>("GoodEndingManager");
        ending.storyTexts = StoryTexts(canvas);
        ending.theEnd = Hidden(global::Build.Add<Text>("TheEnd", canvas));
        ending.bg = global::Build.Add<Image>("Background", canvas);
        ending.dialog = global::Build.Add<EndingDialog>("Dialog", canvas);
        ending.dialog.gameObject.SetActive(false);

        // The throne room: the dungeon master walks in from the left toward the king, his two
        // warlocks and five royal knights; the warlocks' fireballs show up during the fight.
        Transform room = global::Build.Object("ThroneRoom").transform;
        ending.dungeonMaster = Character("DungeonMaster", room, -8f, 0f);
        ending.dungeonMasterSpriteRenderer = ending.dungeonMaster.GetComponent<SpriteRenderer>();
        ending.king = Character("King", room, 4f, 0f);
        ending.warlock_1 = Character("Warlock_1", room, 3f, 1f);
        ending.warlock_2 = Character("Warlock_2", room, 3f, -1f);
        ending.royalKnight_1 = Character("RoyalKnight_1", room, 2f, 1.5f);
        ending.royalKnight_2 = Character("RoyalKnight_2", room, 2f, -1.5f);
        ending.royalKnight_3 = Character("RoyalKnight_3", room, 1.5f, 0f);
        ending.royalKnight_4 = Character("RoyalKnight_4", room, 0.5f, 1.5f);
        ending.royalKnight_5 = Character("RoyalKnight_5", room, 0.5f, -1.5f);
        ending.bubble = global::Build.Add<SpriteRenderer>("Bubble", room);
        ending.bubble.color = new Color(1, 1, 1, 0);
        ending.fireball_1 = Character("Fireball_1", room, 2.5f, 1f);
        ending.fireball_2 = Character("Fireball_2", room, 2.5f, -1f);
        ending.fireball_1.gameObject.SetActive(false);
        ending.fireball_2.gameObject.SetActive(false);

        ending.musicSource = global::Build.Add<AudioSource>("MusicSource", ending.transform);
        ending.fxSource = global::Build.Add<AudioSource>("FxSource", ending.transform);
        ending.musicList = Clips("Music_", 2);
        ending.fxList = Clips("Fx_", 8);
    }

    public static void BuildBad()
    {
        Transform canvas = Canvas();
        BadEndingManager ending = global::Build.Add<BadEndingManager>("BadEndingManager");
        ending.storyTexts = StoryTexts(canvas);
        ending.theEnd = Hidden(global::Build.Add<Text>("TheEnd", canvas));
        ending.bg = global::Build.Add<Image>("Background", canvas);
        ending.musicSource = global::Build.Add<AudioSource>("MusicSource", ending.transform);
        ending.fxSource = global::Build.Add<AudioSource>("FxSource", ending.transform);
        ending.musicList = Clips("Music_", 1);
        ending.fxList = new List<AudioClip>();
    }

    // Main camera facing the room (the endings are staged in x/y), and the screen canvas the
    // texts sit on.
    private static Transform Canvas()
    {
        global::Build.Add<Camera>("Main Camera").transform.position = new Vector3(0, 0, -10);
        GameObject canvas = global::Build.Object("Canvas");
        canvas.AddComponent<Canvas>();
        return canvas.transform;
    }

    // Six story lines, in pairs one above the other, transparent and set aside to slide in.
    private static List<Text> StoryTexts(Transform canvas)
    {
        var texts = new List<Text>();
        for (int i = 0; i < 6; i++)
        {
            Text text = Hidden(global::Build.Add<Text>("StoryText_" + (i + 1), canvas));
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

    private static Animator Character(string name, Transform room, float x, float y)
    {
        Animator animator = global::Build.Add<Animator>(name, room);
        animator.gameObject.AddComponent<SpriteRenderer>();
        animator.transform.localPosition = new Vector3(x, y, 0);
        return animator;
    }

    private static List<AudioClip> Clips(string prefix, int count)
    {
        var clips = new List<AudioClip>();
        for (int i = 0; i < count; i++) clips.Add(new AudioClip { name = prefix + i });
        return clips;
    }
}
