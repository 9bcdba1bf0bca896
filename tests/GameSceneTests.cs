// The Game scene through its builder: a new game starts and idles, the tutorial's tasks, console
// messages, camera pan and zoom.
using System.Linq;
using UnityEngine;
using Xunit;

public class GameSceneTests
{
    /// <summary>
    /// Sets the static newGame flag before Load so that the Game scene starts as a new game and
    /// loads no save slot. Because the flag is static, it has to be set again for each scene built
    /// here.
    /// </summary>
    static Scene NewGame()
    {
        var s = new Scene();
        SceneManagerStatic.newGame = true;
        s.Load("Game");
        return s;
    }

    [Fact]
    public void NewGameStartsAndIdles()
    {
        using Scene s = NewGame();
        // Thirty seconds of idling must pass without an exception. The checks after it show the
        // idle state of a new game: no save in progress, the objective shown, music playing and an
        // invalid path, since a new dungeon has no core.
        s.Wait(30);
        s.NoExceptions();
        Manager m = s.Get<Manager>();
        Assert.False(m.saveManager.isLoading);
        Assert.False(m.saveManager.canvasGroup.gameObject.activeSelf);
        Assert.True(m.objetive.gameObject.activeSelf);
        Assert.True(m.editor.buttons.gameObject.activeSelf);
        Assert.True(m.soundManager.musicSource.isPlaying);
        Assert.Equal(PathsManager.PathValidation.Invalid, m.pathsManager.isValid);
        // The row is read from the tile name, so Tile_r04_c12 has index_row 4.
        Assert.Equal(4, m.tiles.Single(t => t.name == "Tile_r04_c12").index_row);
    }

    [Fact]
    public void TutorialTasksAdvanceInOrderThroughTheirObjectivesAndOkButton()
    {
        using Scene s = NewGame();
        s.Wait(2);
        TutorialManager tutorial = s.Get<TutorialManager>();
        // Path objectives are ignored while the Camera task is current.
        s.Run("call Editor OpenEditor", "call Editor CloseEditor", "key LeftArrow");
        Assert.Equal(0, tutorial.taskIndex);
        Assert.Equal(1, tutorial.objectiveIndex);
        // One scroll step on top of the left-arrow pan completes the Camera task's two objectives.
        Input.nextScroll = new Vector2(0, 1);
        s.Wait(1.5f);
        Assert.Equal(2, tutorial.tasks[0].objectivesCompleted);
        // The task moves on only through its OK button. After that, tasks[1] is active and the
        // editor calls count toward its objectives.
        s.Run("call Task_Camera ClickOkButton");
        s.Wait(1);
        Assert.Equal(1, tutorial.taskIndex);
        Assert.False(tutorial.tasks[0].gameObject.activeSelf);
        Assert.True(tutorial.tasks[1].gameObject.activeSelf);
        s.Run("call Editor OpenEditor", "call Editor ChangeEditChoice 1");
        Assert.Equal(2, tutorial.tasks[1].objectivesCompleted);
        s.NoExceptions();
    }

    [Fact]
    public void ConsoleKeepsEightMessagesAndPlainOnesFade()
    {
        using Scene s = NewGame();
        s.Wait(2);
        // The new dungeon has no core: "Invalid path to Core" is shown as an essential message.
        Console console = s.Get<Console>();
        ConsoleInformation core = Assert.Single(console.informations);
        Assert.True(core.essencial);
        // Nine plain messages are added on top of the essential one. The list keeps eight entries,
        // and the essential core message stays among them.
        for (int i = 0; i < 9; i++) console.NewInformation("Not enough Essence");
        s.Wait(1);
        Assert.Contains("[console] Not enough Essence", s.Output.ToString());
        Assert.Equal(8, console.informations.Count);
        Assert.Contains(core, console.informations);
        // After eleven more seconds every plain message has faded out, and only the essential one
        // is left.
        s.Wait(11);
        Assert.Equal(new[] { core }, console.informations);
        s.NoExceptions();
    }

    [Fact]
    public void CameraPansWithinTheMapAndZooms()
    {
        using Scene s = NewGame();
        s.Wait(1);
        CameraScript cam = s.Get<CameraScript>();
        float size = cam.thisCamera.orthographicSize, x = cam.transform.position.x;
        // The finally block releases the held key even if an assert inside fails.
        try
        {
            s.Run("key LeftArrow hold", "wait 0.1");
            Assert.True(cam.transform.position.x < x);
            s.Run("wait 5");
        }
        finally
        {
            s.Run("key LeftArrow release");
        }
        // Held far past the edge: the view's left side stops at the map's (40 wide, centred).
        float halfWidth = cam.thisCamera.orthographicSize * Screen.width / Screen.height;
        Assert.Equal(halfWidth - 20, cam.transform.position.x, 3);

        // A wheel input of 4 shrinks orthographicSize by exactly one unit within half a second.
        s.Run("wheel 4", "wait 0.5");
        Assert.Equal(size - 1, cam.thisCamera.orthographicSize, 3);
        s.NoExceptions();
    }
}
