// Jobs 34 (the last battle) and 35 (the endings), through the host's scene builders.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EndingTests
{
    // Job 35: the good ending's dialog advances on clicks, StartStory skips to the story, and the
    // story's end loads Menu; the bad ending plays by itself into Menu, its lines by phrase name.
    [Fact]
    public void EndingsTellTheStoryThenLoadMenu()
    {
        using var s = new Scene();
        s.Load("GoodEnding");
        s.Wait(4.5f);
        EndingDialog dialog = s.Get<EndingDialog>();
        Assert.True(dialog.gameObject.activeSelf);
        Assert.Equal("DM Text_1", dialog.talkerText.text);
        s.Run("click");
        Assert.Equal(("King", "King Text_1"), (dialog.talkerName.text, dialog.talkerText.text));
        s.Run("click");
        Assert.Equal(("Dungeon Master", "DM Text_2"), (dialog.talkerName.text, dialog.talkerText.text));
        s.Run("call GoodEndingManager StartStory");
        Assert.False(dialog.gameObject.activeSelf);
        s.Wait(2);
        GoodEndingManager good = s.Get<GoodEndingManager>();
        Assert.Equal("With the perish of the King", good.storyTexts[0].text);
        s.Wait(45);
        Assert.Equal("Menu", s.ActiveScene);

        s.Load("BadEnding");
        s.Wait(2);
        BadEndingManager bad = s.Get<BadEndingManager>();
        Assert.Equal(new[] { "Bold Kingdom", "Minions defeat" }, bad.storyTexts.Take(2).Select(t => t.text));
        s.Wait(46);
        Assert.Equal("Menu", s.ActiveScene);
        s.NoExceptions();
    }
}
