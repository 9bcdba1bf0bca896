// The last battle and the endings, through the host's scene builders.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class EndingTests
{
    // A new game with a path and two monsters on it (the no-monster refusal first), then
    // Manager.AttackKingdom: the LastBattle scene with the kept monsters.
    static Scene LastBattle()
    {
        var s = new Scene();
        SceneManagerStatic.newGame = true;
        s.Load("Game");
        s.Wait(2);
        s.Run("call Manager AttackKingdom");
        Assert.Contains("[console] There are no monsters in the Dungeon", s.Output.ToString());
        Assert.Equal("Game", s.ActiveScene);
        s.Run("call Editor OpenEditor", "call Editor ChangeEditChoice 1", "drag Tile_r04_c10 Tile_r04_c11 Tile_r04_c12",
            "call Editor ChangeEditChoice 3", "call MonstersManager CreateMonster goblin", "click Tile_r04_c10",
            "call MonstersManager CreateMonster imp", "click Tile_r04_c11", "call Editor CloseEditor", "call Manager AttackKingdom");
        Assert.Equal("LastBattle", s.ActiveScene);
        s.Wait(0.1f);
        return s;
    }

    static void WaitFor(Scene s, Func<bool> done, float seconds = 120)
    {
        for (float t = 0; t < seconds && !done(); t += 0.5f) s.Wait(0.5f);
        Assert.True(done());
    }

    // The defenders that stand now (the walls and their archers included) fall at the first hit and
    // do no harm.
    static void Weaken(Scene s)
    {
        foreach (Adventurer a in s.All<Adventurer>())
        {
            a.currentHp = 1;
            a.currentDamage = 0;
        }
    }

    // The monsters break the outside wall into the city, beat its defenders, break the city wall
    // into the castle yard, beat its defenders: the good ending, without the objects kept for the
    // battle.
    [Fact]
    public void LastBattleWonLeadsToTheGoodEnding()
    {
        using Scene s = LastBattle();
        LastBattleManager battle = s.Get<LastBattleManager>();
        Monster[] monsters = s.All<Monster>().Where(m => !(m is DungeonMaster)).ToArray();
        Assert.Equal(new[] { "Goblin", "Imp" }, monsters.Select(m => m.typeName));
        Assert.All(monsters, m => Assert.True(m.gameObject.activeInHierarchy && m.currentTarget == battle.outsideWall));
        Weaken(s);
        WaitFor(s, () => battle.index == 1);
        Assert.Equal(Entity.States.Dead, battle.outsideWall.state);
        s.Wait(0.1f);
        Weaken(s);
        WaitFor(s, () => monsters.Any(m => m.currentTarget == battle.cityWall));
        Assert.All(battle.cityAdventurers, a => Assert.True(a.state == Entity.States.Dead));
        WaitFor(s, () => battle.index == 2);
        s.Wait(0.1f);
        Weaken(s);
        WaitFor(s, () => s.ActiveScene == "GoodEnding");
        Assert.Null(s.Get<Manager>());
        Assert.Null(Engine.Find("CanvasCamera"));
        Assert.Null(s.Get<SoundManager>());
        Assert.Null(s.Get<PartyManager>());
        Assert.Null(s.Get<EndingSaveMonsters>());
        Assert.Null(s.Get<Monster>());
        s.NoExceptions();
    }

    // The two weak monsters fall at the outside wall, whose archers then shoot the dungeon
    // master down: the bad ending, without the objects kept for the battle, then Menu.
    [Fact]
    public void LastBattleLostLeadsToTheBadEnding()
    {
        using Scene s = LastBattle();
        LastBattleManager battle = s.Get<LastBattleManager>();
        WaitFor(s, () => s.ActiveScene == "BadEnding", 300);
        Assert.Equal(0, battle.index);
        Assert.Equal(Entity.States.Dead, battle.dungeonMaster.state);
        Assert.Null(s.Get<Manager>());
        Assert.Null(s.Get<EndingSaveMonsters>());
        Assert.Null(s.Get<Monster>());
        WaitFor(s, () => s.ActiveScene == "Menu", 60);
        s.NoExceptions();
    }

    // The good ending's dialog advances on clicks, StartStory skips to the story (later
    // clicks bring no dialog back), and the story's end loads Menu; the bad ending plays by itself,
    // its lines by phrase name, and Finish loads Menu.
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
        s.Run("call GoodEndingManager StartStory", "click", "click", "click", "click", "click");
        Assert.False(dialog.gameObject.activeSelf);
        s.Wait(2);
        GoodEndingManager good = s.Get<GoodEndingManager>();
        Assert.Equal("With the perish of the King", good.storyTexts[0].text);
        // Each pair's second line shows three seconds after its first: the fourth by 12 s, the
        // sixth by 17 s.
        s.Wait(10);
        Assert.Equal(1, good.storyTexts[3].color.a);
        s.Wait(5);
        Assert.Equal(1, good.storyTexts[5].color.a);
        Assert.False(dialog.gameObject.activeSelf);
        s.Wait(30);
        Assert.Equal("Menu", s.ActiveScene);

        s.Load("BadEnding");
        s.Wait(2);
        BadEndingManager bad = s.Get<BadEndingManager>();
        Assert.Equal(new[] { "Bold Kingdom", "Minions defeat" }, bad.storyTexts.Take(2).Select(t => t.text));
        s.Wait(10);
        Assert.Equal(1, bad.storyTexts[3].color.a);
        s.Wait(5);
        Assert.Equal(1, bad.storyTexts[5].color.a);
        s.Run("call BadEndingManager Finish");
        Assert.Equal("Menu", s.ActiveScene);
        s.NoExceptions();
    }
}
