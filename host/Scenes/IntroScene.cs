// The Intro scene: IntroManager with the story texts, the dialog, the castle and dungeon maps with
// their characters, music (3 clips) and fx (6 clips) as IntroManager indexes them, and
// CameraScriptIntro on the main camera.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class IntroScene
{
    public static void Build()
    {
        Camera camera = global::Build.Add<Camera>("Main Camera");
        CameraScriptIntro cameraScript = camera.gameObject.AddComponent<CameraScriptIntro>();
        cameraScript.thisCamera = camera;

        GameObject canvas = global::Build.Object("Canvas");
        canvas.AddComponent<Canvas>();
        IntroManager intro = global::Build.Add<IntroManager>("IntroManager");
        intro.introCamera = cameraScript;
        intro.storyTexts = new List<Text>();
        for (int i = 1; i <= 6; i++)
        {
            Text text = global::Build.Add<Text>("StoryText_" + i, canvas.transform);
            text.color = new Color(1, 1, 1, 0);
            intro.storyTexts.Add(text);
        }
        intro.bg = global::Build.Add<Image>("Background", canvas.transform);
        intro.dialog = global::Build.Add<Dialog>("Dialog", canvas.transform);
        intro.dialog.gameObject.SetActive(false);

        // The castle: the hero (dungeon master), the king, 4 wizards and 4 royal knights; the
        // wizards and knights 3-4 come in later.
        intro.castleMap = global::Build.Object("CastleMap");
        Transform castle = intro.castleMap.transform;
        intro.dungeonMaster = Character("DungeonMaster", castle);
        intro.dungeonMasterSpriteRenderer = intro.dungeonMaster.GetComponent<SpriteRenderer>();
        intro.king = Character("King", castle);
        intro.wizard_1 = Character("Wizard_1", castle, false);
        intro.wizard_1_SpriteRenderer = intro.wizard_1.GetComponent<SpriteRenderer>();
        intro.wizard_2 = Character("Wizard_2", castle, false);
        intro.wizard_2_SpriteRenderer = intro.wizard_2.GetComponent<SpriteRenderer>();
        intro.wizard_3 = Character("Wizard_3", castle, false);
        intro.wizard_4 = Character("Wizard_4", castle, false);
        intro.royalKnight_1 = Character("RoyalKnight_1", castle);
        intro.royalKnight_2 = Character("RoyalKnight_2", castle);
        intro.royalKnight_3 = Character("RoyalKnight_3", castle, false);
        intro.royalKnight_4 = Character("RoyalKnight_4", castle, false);
        intro.bubble = global::Build.Add<SpriteRenderer>("Bubble", castle);
        intro.bubble.color = new Color(1, 1, 1, 0);
        intro.trapParticles = global::Build.Add<ParticleSystem>("TrapParticles", castle);
        intro.magicExplosion = global::Build.Add<Animator>("MagicExplosion", castle);

        intro.dungeonMap = global::Build.Object("DungeonMap");
        intro.dungeonDoor = global::Build.Add<SpriteRenderer>("DungeonDoor", intro.dungeonMap.transform);
        intro.dungeonDoorFloor = global::Build.Object("DungeonDoorFloor", intro.dungeonMap.transform);
        intro.dungeonDoorFloor.SetActive(false);
        intro.dungeonMap.SetActive(false);

        intro.musicSource = global::Build.Add<AudioSource>("MusicSource", intro.transform);
        intro.fxSource = global::Build.Add<AudioSource>("FxSource", intro.transform);
        intro.fxDrainSource = global::Build.Add<AudioSource>("FxDrainSource", intro.transform);
        intro.musicList = Clips("Music_", 3);
        intro.fxList = Clips("Fx_", 6);
    }

    private static Animator Character(string name, Transform map, bool active = true)
    {
        Animator animator = global::Build.Add<Animator>(name, map);
        animator.gameObject.AddComponent<SpriteRenderer>();
        animator.gameObject.SetActive(active);
        return animator;
    }

    private static List<AudioClip> Clips(string prefix, int count)
    {
        var clips = new List<AudioClip>();
        for (int i = 0; i < count; i++) clips.Add(new AudioClip { name = prefix + i });
        return clips;
    }
}
