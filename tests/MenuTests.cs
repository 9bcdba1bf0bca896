// The menu, new game, loading screen, intro, continue/load, options, tutorial toggle and
// quit, driven through the host's scene builders and commands.
#pragma warning disable SYSLIB0011
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class MenuTests
{
    // A save file as SaveManager.SaveGame writes it: a SaveData, BinaryFormatter, SaveData_N.gd.
    private static void WriteSave(int slot, int day, int rank = 0, float musicVolume = 0.7f)
    {
        // The stats are derived from the day: day 7 gives 70 essence, 7 souls and 35 gold. A rank
        // of 3 is shown as "Rank C".
        var save = new SaveData
        {
            statsData = new StatsData { currentDay = day, dungeonRank = rank, currentEssence = 10 * day, currentSouls = day, currentGold = 5 * day, currentMagicStones = 1, musicVolume = musicVolume, fxVolume = 0.5f }
        };
        using FileStream file = File.Create(Application.persistentDataPath + "/SaveData_" + slot + ".gd");
        new BinaryFormatter().Serialize(file, save);
    }

    /// <summary>
    /// Builds the same path that WriteSave uses, so tests can corrupt a save or check whether it
    /// exists.
    /// </summary>
    private static string SavePath(int slot) => Application.persistentDataPath + "/SaveData_" + slot + ".gd";

    [Fact]
    public void MenuOpensWithEachSaveInItsSlotCard()
    {
        using var s = new Scene();
        WriteSave(2, 3);
        WriteSave(4, 7, rank: 3, musicVolume: 0.25f);
        // A cut-off save is skipped, and the scan goes on past it.
        File.WriteAllBytes(SavePath(3), File.ReadAllBytes(SavePath(2)).Take(100).ToArray());
        // Storing 0 for Tutorial makes the toggle start off. With no stored value it starts on, as
        // TutorialToggleIsKeptInPlayerPrefs shows.
        PlayerPrefs.SetInt("Tutorial", 0);
        PlayerPrefs.Save();
        s.Load("Menu");

        MenuManager menu = s.Get<MenuManager>();
        // Slot N sits at index N-1, so saves in slots 2 and 4 give {0,3,0,7,0}.
        Assert.Equal(new[] { 0, 3, 0, 7, 0 }, SceneManagerStatic.saveSlotsDays);
        Assert.Equal(new[] { false, true, false, true, false }, menu.saveSlots.Select(x => x.gameObject.activeSelf));
        Assert.Equal("Day 7", menu.saveSlots[3].dayText.text);
        Assert.Equal("Rank C", menu.saveSlots[3].rankText.text);
        Assert.Equal("<sprite index=0> 70", menu.saveSlots[3].essenceText.text);
        // The menu takes its music volume of 0.25 from the slot 4 save, not 0.7 from slot 2.
        Assert.Equal(0.25f, SceneManagerStatic.musicVolume);
        Assert.True(menu.continueButton.activeSelf && menu.loadButton.activeSelf);
        Assert.False(menu.tutorialToggle.isOn);
        s.NoExceptions();
    }

    [Fact]
    public void NewGameWarnsThenDeletesSavesAndGoesToIntro()
    {
        using var s = new Scene();
        WriteSave(1, 4);
        s.Load("Menu");

        s.Run("call MenuManager SelectNewGame");
        Assert.True(s.Get<MenuManager>().newGameWarningPopup.activeSelf);
        Assert.Equal("Menu", s.ActiveScene);

        // NewGame deletes every save, clears the slot days and sets newGame. It then goes through
        // Loading, which reaches Intro within two seconds.
        s.Run("call MenuManager NewGame");
        Assert.False(File.Exists(SavePath(1)));
        Assert.Equal(new[] { 0, 0, 0, 0, 0 }, SceneManagerStatic.saveSlotsDays);
        Assert.True(SceneManagerStatic.newGame);
        Assert.Equal("Loading", s.ActiveScene);
        s.Wait(2);
        Assert.Equal("Intro", s.ActiveScene);
        s.NoExceptions();
    }

    [Fact]
    public void LoadingFillsTheBarThenLoadsTheTargetScene()
    {
        using var s = new Scene();
        // The Loading scene reads the static sceneToLoad, so it must be set before Loading is
        // loaded.
        SceneManagerStatic.sceneToLoad = "Intro";
        s.Load("Loading");

        UnityEngine.UI.Image fill = s.Get<LoadingManager>().loadingFill;
        float lastFill = fill.fillAmount;
        // Steps one frame at a time for at most 300 frames, recording the fill before each frame.
        // lastFill ends as the last value seen while Loading was active, which must be 1.
        for (int i = 0; i < 300 && s.ActiveScene == "Loading"; i++)
        {
            lastFill = fill.fillAmount;
            s.Commands.Frame();
        }
        Assert.Equal(1f, lastFill);
        Assert.Equal("Intro", s.ActiveScene);
        s.NoExceptions();
    }

    [Fact]
    public void IntroDialogAdvancesOnClicksThenGameStartsAsNewGame()
    {
        using var s = new Scene();
        s.Load("Menu");
        // No save exists here, so Continue is hidden. SelectNewGame also goes on to Intro without
        // the warning popup.
        Assert.False(s.Get<MenuManager>().continueButton.activeSelf);
        s.Run("call MenuManager SelectNewGame");
        s.Wait(2);
        Assert.Equal("Intro", s.ActiveScene);

        // The intro plays for forty seconds before the King's dialog is expected.
        s.Wait(40);
        Dialog dialog = s.Get<IntroManager>().dialog;
        Assert.True(dialog.gameObject.activeSelf);
        Assert.Equal("King", dialog.talkerName.text);
        Assert.StartsWith("Welcome Hero", dialog.talkerText.text);
        s.Run("click");
        Assert.Equal("You did a great job! We thank you for that.", dialog.talkerText.text);

        // Finish ends the intro early. Game then loads as a new game on day 0.
        s.Run("call IntroManager Finish");
        s.Wait(4);
        Assert.Equal("Game", s.ActiveScene);
        Assert.True(SceneManagerStatic.newGame);
        Manager game = Manager.instance;
        Assert.Equal(0, game.currentDay);
        Assert.True(game.objetive.gameObject.activeSelf);
        Assert.False(game.saveManager.canvasGroup.gameObject.activeSelf);
        Assert.True(game.soundManager.musicSource.isPlaying);
        s.NoExceptions();
    }

    [Fact]
    public void ContinueLoadsTheNewestSlotInGame()
    {
        using var s = new Scene();
        WriteSave(1, 9);
        WriteSave(3, 12, rank: 3);
        s.Load("Menu");

        // Slot 3 is chosen over slot 1. Its day of 12 gives 120 essence through WriteSave, and
        // rank 3 loads as Ranks.C.
        s.Run("call MenuManager Continue");
        s.Wait(4);
        Assert.Equal("Game", s.ActiveScene);
        Assert.Equal(3, SceneManagerStatic.slotToLoad);
        Assert.False(SceneManagerStatic.newGame);
        Assert.Equal(12, Manager.instance.currentDay);
        Assert.Equal(120, Manager.instance.stats.currentEssence);
        Assert.Equal(Manager.Ranks.C, Manager.instance.stats.dungeonRank);
        Assert.False(Manager.instance.saveManager.isLoading);
        s.NoExceptions();
    }

    [Fact]
    public void LoadingAnOlderSlotAsksThenDeletesNewerSaves()
    {
        using var s = new Scene();
        WriteSave(1, 9);
        WriteSave(2, 6);
        WriteSave(3, 12);
        s.Load("Menu");
        MenuManager menu = s.Get<MenuManager>();

        // Slot 1 holds day 9 while slot 3 holds day 12, so selecting it raises the popup instead
        // of loading.
        s.Run("call MenuManager ShowSaves", "call MenuManager SelectSlot 1");
        Assert.True(menu.latestSavePopup.activeSelf);
        Assert.Equal("Menu", s.ActiveScene);

        // Only the save with a higher day than the chosen one is deleted. Slot 3 (day 12) goes,
        // but slot 2 (day 6) stays even though its slot number is higher.
        s.Run("call MenuManager LoadPreviousGame");
        Assert.True(File.Exists(SavePath(1)) && File.Exists(SavePath(2)));
        Assert.False(File.Exists(SavePath(3)));
        Assert.Equal(new[] { 9, 6, 0, 0, 0 }, SceneManagerStatic.saveSlotsDays);
        s.Wait(2);
        Assert.Equal("Game", s.ActiveScene);
        Assert.Equal(1, SceneManagerStatic.slotToLoad);
        Assert.Equal(9, Manager.instance.currentDay);
        s.NoExceptions();
    }

    [Fact]
    public void OptionsSlidersStoreAndApplyVolumes()
    {
        using var s = new Scene();
        s.Load("Menu");

        // Music volume is stored and also applied to the playing music source, while for the sound
        // slider only the stored static value is checked.
        s.Run("call OptionsManager OnMusicSliderChange 0.3", "call OptionsManager OnSoundSliderChange 0.2");
        Assert.Equal(0.3f, SceneManagerStatic.musicVolume);
        Assert.Equal(0.3f, s.Get<MenuManager>().soundManager.musicSource.volume);
        Assert.Equal(0.2f, SceneManagerStatic.fxVolume);
        s.NoExceptions();
    }

    [Fact]
    public void TutorialToggleIsKeptInPlayerPrefs()
    {
        using var s = new Scene();
        s.Load("Menu");
        Assert.True(s.Get<MenuManager>().tutorialToggle.isOn);

        s.Run("call MenuManager ToggleTutorial false");
        // The preference is written as Tutorial=0 to PlayerPrefs.txt in the host's data folder.
        // Unload drops the values held in memory, so the next Menu reads the file again.
        Assert.Contains("Tutorial=0", File.ReadAllLines(s.DataFolder + "/PlayerPrefs.txt"));
        PlayerPrefs.Unload();
        s.Load("Menu");
        Assert.False(s.Get<MenuManager>().tutorialToggle.isOn);
        s.NoExceptions();
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        using var s = new Scene();
        s.Load("Menu");
        s.Run("call MenuManager QuitGame");
        // QuitGame sets Engine.quitRequested in the host.
        Assert.True(Engine.quitRequested);
    }
}
