// The start: plays the engine host's part. It gives the engine the project's settings, registers a
// builder for each scene, loads Menu, then runs frames and reads typed commands from standard input.
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Setup(args.Length > 0 ? args[0] : null);
        Engine.LoadScene("Menu");
        Engine.Step();
        Engine.Step();
        var commands = new Commands(System.Console.Out);
        string line;
        while (!Engine.quitRequested && (line = System.Console.In.ReadLine()) != null)
        {
            commands.Run(line);
        }
        return 0;
    }

    public const int MonsterShots = 13, AdventurerShots = 14, SelectionBox = 15, Floor = 18;

    static void IgnorePair(int a, int b)
    {
        Physics.ignoredLayers.Add((a, b));
        Physics.ignoredLayers.Add((b, a));
    }

    // Layer table, collision matrix and data folder, then one builder per scene the scripts load.
    public static void Setup(string dataFolder)
    {
        LayerMask.layers.Clear();
        LayerMask.layers["Default"] = 0;
        LayerMask.layers["Ignore Raycast"] = 2;
        LayerMask.layers["Wall"] = 8;
        LayerMask.layers["Monsters"] = 10;
        LayerMask.layers["AdventurersCombat"] = 11;
        LayerMask.layers["AdventurersFollow"] = 12;
        LayerMask.layers["Leader"] = 16;
        // Shots fly on layers of their own: monsters' and the core's touch only adventurers,
        // adventurers' only monsters and the core (layer 17). The selection box touches only
        // monsters (layer 10), not the core. The walkable floor (Floor) touches nothing.
        Physics.ignoredLayers.Clear();
        for (int layer = 0; layer < 32; layer++)
        {
            if (layer != 11 && layer != 12 && layer != 16) IgnorePair(MonsterShots, layer);
            if (layer != 10 && layer != 17) IgnorePair(AdventurerShots, layer);
            if (layer != 10) IgnorePair(SelectionBox, layer);
            IgnorePair(Floor, layer);
        }
        if (dataFolder != null) Application.persistentDataPath = System.IO.Path.GetFullPath(dataFolder);
        Engine.sceneBuilders["Menu"] = MenuScene.Build;
        Engine.sceneBuilders["Loading"] = LoadingScene.Build;
        Engine.sceneBuilders["Intro"] = IntroScene.Build;
        Engine.sceneBuilders["Game"] = GameScene.Build;
        Engine.sceneBuilders["LastBattle"] = LastBattleScene.Build;
        Engine.sceneBuilders["GoodEnding"] = EndingScenes.BuildGood;
        Engine.sceneBuilders["BadEnding"] = EndingScenes.BuildBad;
    }
}
