/*
 * Static values that outlive scene loads: the slot to load, each of the five slots' saved day, and
 * volumes.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SceneManagerStatic
{
    public static bool newGame;
    public static string sceneToLoad;
    public static int slotToLoad;
    public static List<int> saveSlotsDays = new List<int> { 0, 0, 0, 0, 0 };
    public static float musicVolume = 0.7f;
    public static float fxVolume = 0.7f;
}
