using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class TmpLastBattle
{
    private readonly ITestOutputHelper o;
    public TmpLastBattle(ITestOutputHelper o) { this.o = o; }

    [Fact]
    public void Debug()
    {
        using var s = new Scene();
        SceneManagerStatic.newGame = true;
        s.Load("Game");
        s.Wait(5);
        s.Run("call Editor OpenEditor", "call Editor ChangeEditChoice 1", "drag Tile_r04_c10 Tile_r04_c11 Tile_r04_c12",
            "call Editor ChangeEditChoice 3", "call MonstersManager CreateMonster goblin");
        var mmx = s.Get<Manager>().monstersManager; o.WriteLine("mm " + mmx.transform.name + " go " + mmx.gameObject.name + " tp " + mmx.transform.parent?.name + " same " + ReferenceEquals(mmx.transform, mmx.gameObject.transform)); mmx.CreateMonster("imp"); o.WriteLine("direct " + mmx.currentMonster.transform.parent?.name);
        var cm = s.Get<Manager>().monstersManager.currentMonster; o.WriteLine("cm " + cm.transform.parent.name + " prefab? " + Engine.IsPrefab(cm.gameObject) + " src " + Engine.IsPrefab(s.Get<Manager>().monstersManager.monstersPrefabs[0].gameObject));
        s.Run("click Tile_r04_c10",
            "call MonstersManager CreateMonster imp", "click Tile_r04_c11", "call Editor CloseEditor");
        var ms = s.Get<Manager>().monstersManager.monstersList.ToList(); o.WriteLine("all " + s.All<Monster>().Length + " objs " + Engine.objects.Count(g => g.GetComponent<Monster>() != null));
        o.WriteLine(string.Join(",", ms.Select(m => m.name + " " + m.transform.parent?.name + " " + m.gameObject.activeSelf)));
        foreach (var m in ms) { var t = m.transform; string c = ""; while (t != null) { c += t.name + "/"; t = t.parent; } o.WriteLine(c + " prefab " + Engine.IsPrefab(m.gameObject)); }
        o.WriteLine("mm parent " + s.Get<Manager>().monstersManager.transform.parent?.name);
        Engine.Step();
        s.Run("call Manager AttackKingdom");
        o.WriteLine(s.ActiveScene + " " + string.Join(",", ms.Select(m => m.name + " " + (m == null) + " " + m.transform.parent?.name)));
        o.WriteLine(string.Join("\n", Engine.exceptions));
        o.WriteLine(s.Output.ToString());
    }
}
