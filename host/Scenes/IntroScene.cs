// The Intro scene: IntroManager with the story texts, the dialog, the castle and dungeon maps with
// their characters, music (3 clips) and fx (6 clips) as IntroManager indexes them, and
// CameraScriptIntro on the main camera.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class IntroScene
{
    /// <summary>
    /// Sets up the intro scene's objects and fills in every IntroManager field that this method
    /// assigns.
    /// </summary>
    public static void Build()
    {
        Camera camera = Make.Add<Camera>("Main Camera");
        CameraScriptIntro cameraScript = camera.gameObject.AddComponent<CameraScriptIntro>();
        // The camera script gets a reference to the Camera on its own object.
        cameraScript.thisCamera = camera;

        GameObject canvas = Make.Object("Canvas");
        canvas.AddComponent<Canvas>();
        IntroManager intro = Make.Add<IntroManager>("IntroManager");
        intro.introCamera = cameraScript;
        intro.storyTexts = new List<Text>();
        // This adds StoryText_1 to StoryText_6 in order, so storyTexts[0] is StoryText_1 and
        // storyTexts[5] is StoryText_6.
        for (int i = 1; i <= 6; i++)
        {
            Text text = Make.Add<Text>("StoryText_" + i, canvas.transform);
            // The text is white with alpha 0, so it is fully transparent until something raises
            // its alpha.
            text.color = new Color(1, 1, 1, 0);
            intro.storyTexts.Add(text);
        }
        intro.bg = Make.Add<Image>("Background", canvas.transform);
        intro.dialog = Make.Add<Dialog>("Dialog", canvas.transform);
        // The dialog exists from the start but stays hidden until it is activated.
        intro.dialog.gameObject.SetActive(false);

        // The castle: the hero (dungeon master), the king, 4 wizards and 4 royal knights; the
        // wizards and knights 3-4 come in later.
        intro.castleMap = Make.Object("CastleMap");
        // Every castle character is a child of this transform, and none passes x or y, so each
        // sits at local (0, 0).
        Transform castle = intro.castleMap.transform;
        intro.dungeonMaster = Make.Character("DungeonMaster", castle);
        // Make.Character adds a SpriteRenderer next to the Animator, so GetComponent finds it on
        // the same object.
        intro.dungeonMasterSpriteRenderer = intro.dungeonMaster.GetComponent<SpriteRenderer>();
        intro.king = Make.Character("King", castle);
        intro.wizard_1 = Make.Character("Wizard_1", castle, active: false);
        intro.wizard_1_SpriteRenderer = intro.wizard_1.GetComponent<SpriteRenderer>();
        intro.wizard_2 = Make.Character("Wizard_2", castle, active: false);
        intro.wizard_2_SpriteRenderer = intro.wizard_2.GetComponent<SpriteRenderer>();
        // Wizards 3 and 4 get no sprite renderer field, unlike wizards 1 and 2.
        intro.wizard_3 = Make.Character("Wizard_3", castle, active: false);
        intro.wizard_4 = Make.Character("Wizard_4", castle, active: false);
        intro.royalKnight_1 = Make.Character("RoyalKnight_1", castle);
        intro.royalKnight_2 = Make.Character("RoyalKnight_2", castle);
        intro.royalKnight_3 = Make.Character("RoyalKnight_3", castle, active: false);
        intro.royalKnight_4 = Make.Character("RoyalKnight_4", castle, active: false);
        intro.bubble = Make.Add<SpriteRenderer>("Bubble", castle);
        // The bubble also starts fully transparent.
        intro.bubble.color = new Color(1, 1, 1, 0);
        intro.trapParticles = Make.Add<ParticleSystem>("TrapParticles", castle);
        intro.magicExplosion = Make.Add<Animator>("MagicExplosion", castle);

        intro.dungeonMap = Make.Object("DungeonMap");
        intro.dungeonDoor = Make.Add<SpriteRenderer>("DungeonDoor", intro.dungeonMap.transform);
        intro.dungeonDoorFloor = Make.Object("DungeonDoorFloor", intro.dungeonMap.transform);
        // The door floor is deactivated on its own, so it stays off after the map is switched on.
        intro.dungeonDoorFloor.SetActive(false);
        intro.dungeonMap.SetActive(false);

        // All three audio sources are children of the IntroManager's object.
        intro.musicSource = Make.Add<AudioSource>("MusicSource", intro.transform);
        intro.fxSource = Make.Add<AudioSource>("FxSource", intro.transform);
        intro.fxDrainSource = Make.Add<AudioSource>("FxDrainSource", intro.transform);
        // This gives blank clips Music_0 to Music_2 and Fx_0 to Fx_5.
        intro.musicList = Make.Clips("Music", 3);
        intro.fxList = Make.Clips("Fx", 6);
    }
}
