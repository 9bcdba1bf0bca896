// The day cycle through the Game scene's builder and the host's commands (start, combat, deaths
// and rewards, thief, skills, end of day, boss, game over, save and load, achievements); then the
// rules they rest on: damage rolls, status effects, rewards and rank-ups, undead rising, a killed
// thief's gold, boss achievements, threat and rank, the later entrances, and what a load keeps.
#pragma warning disable SYSLIB0011
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Steam = Steamworks.SteamUserStats;

/// <summary>
/// Each test starts a new Game scene with Steam's recorded achievements cleared, usually lays out
/// the corridor with Build, and then either runs whole days with Day or drives single frames while
/// checking Manager state.
/// </summary>
public class DayTests
{
    /// <summary>
    /// Re-reads Manager.instance on every use, so it follows the new Manager after Load,
    /// LoadLastDay or a return to the menu.
    /// </summary>
    static Manager M => Manager.instance;

    /// <summary>
    /// Choice 3 places a goblin on r04_c11, and choice 4 places spikes on r04_c09; both tiles are
    /// on the corridor Build drags.
    /// </summary>
    static readonly string[] Goblin = { "call Editor ChangeEditChoice 3", "call MonstersManager CreateMonster goblin", "click Tile_r04_c11" };
    static readonly string[] Spikes = { "call Editor ChangeEditChoice 4", "call TrapsManager CreateTrap spikes", "click Tile_r04_c09" };

    static Scene NewGame()
    {
        var s = new Scene();
        // Clears the achievements recorded earlier, since several tests compare the full list.
        Steam.Reset();
        SceneManagerStatic.newGame = true;
        // What the intro leaves for the Loading scene, which LoadLastDay goes through.
        SceneManagerStatic.sceneToLoad = "Game";
        s.Load("Game");
        // Gives the new scene time to start before commands are sent.
        s.Wait(1.5f);
        return s;
    }

    // A corridor from entrance 0 (r04_c12) to the core on r04_c08, the chest on a branch at r03_c10;
    // the extra editor lines (monsters, traps) run before the editor closes.
    static Scene Build(Scene s, params string[][] extra)
    {
        // Unlike the building tests' dungeon, this layout has no dead end south of the corridor.
        s.Run("call Editor OpenEditor", "call Editor ChangeEditChoice 1", "drag Tile_r04_c12 Tile_r04_c11 Tile_r04_c10 Tile_r04_c09 Tile_r04_c08",
            "drag Tile_r03_c10 Tile_r04_c10", "call Editor ChangeEditChoice 2", "click Tile_r04_c08", "call Editor ChangeEditChoice 5", "click Tile_r03_c10");
        // Each array runs in order while the editor is still open, so monsters and traps can be
        // placed before it closes.
        foreach (string[] lines in extra) s.Run(lines);
        s.Run("call Editor CloseEditor");
        // Lets path validation and placement settle after the editor closes.
        s.Wait(0.5f);
        return s;
    }

    static Scene Dungeon(params string[][] extra) => Build(NewGame(), extra);

    // Starts the day (unless started) at speed 3 and runs frames until it ends and the autosave ran.
    static void Day(Scene s, Action eachFrame = null)
    {
        // Callers that must see the party first start the day themselves; calling CreateParty
        // again is skipped then.
        if (!M.dayStarted) s.Run("call PartyManager CreateParty");
        // Alpha3 selects game speed 3, as the start test checks through Time.timeScale.
        s.Run("key Alpha3");
        // The loop ends at 7200 frames or at the end of the day, and eachFrame runs after every
        // frame so callers can watch state change while the day goes on.
        for (int i = 0; i < 7200 && M.dayStarted; i++)
        {
            s.Commands.Frame();
            eachFrame?.Invoke();
        }
        // A day still running after all frames fails here, with a message, rather than in later
        // checks.
        Assert.False(M.dayStarted, "the day did not end");
        s.Wait(0.5f);
    }

    static Tile T(string name) => Commands.Find("Tile_" + name).GetComponent<Tile>();

    static Adventurer[] Members() => M.partyManager.parties.SelectMany(p => p.adventurers).ToArray();

    /// <summary>
    /// Deals 1000 more than the remaining hp, with no attacker given.
    /// </summary>
    static void Kill(Entity e) => e.TakeDamage(null, e.currentHp + 1000);

    /// <summary>
    /// The save file path for a slot, used to check autosaves and to write a save by hand.
    /// </summary>
    static string SavePath(int slot) => Application.persistentDataPath + "/SaveData_" + slot + ".gd";

    // ---- through the scene and the commands ----

    [Fact]
    public void StartRefusesAnInvalidDungeonThenThePartyWalksThePathAtTheChosenSpeed()
    {
        using Scene s = NewGame();
        s.Run("call PartyManager CreateParty");
        // An invalid dungeon refuses the start, and the console says why.
        Assert.False(M.dayStarted);
        Assert.Contains(M.console.informations, i => i.informationText.text == "Invalid path to Core");

        Build(s);
        s.Run("call PartyManager CreateParty");
        Party party = Assert.Single(M.partyManager.parties);
        Entrance door = M.pathsManager.dungeonEntrances[0];
        Assert.True(M.dayStarted);
        Assert.Equal("DAY 1", M.currentDayUIText.text);
        Assert.Equal(party.membersCount, party.adventurers.Count);
        // Every member spawns within half a unit of the entrance's start spawn.
        Assert.All(party.adventurers, a => Assert.True(Vector3.Distance(a.transform.position, door.startSpawn.position) < 0.5f));
        // Only the leader is on the Leader layer and carries the A* pathfinding script.
        Assert.Equal(LayerMask.NameToLayer("Leader"), party.leader.gameObject.layer);
        Assert.NotNull(party.leader.GetComponent<AStarScript>());

        s.Run("key Alpha3");
        Assert.Equal(3, Time.timeScale);
        // The third speed button turns orange while speed 3 is on.
        Assert.Equal((Color)new Color32(255, 143, 0, 255), M.gameSpeeds[2].image.color);
        s.Wait(2);
        // The leader went in by the entrance tile and heads for a tile linked to the one it is on;
        // the others follow it.
        Assert.Equal(door.entranceTile, M.partyManager.pathWalked[0]);
        Assert.Contains(party.destination, party.currentTile.directions);
        // The corridor runs west from r04_c12, so a leader that is inside has a smaller x than
        // that tile.
        Assert.True(party.leader.transform.position.x < T("r04_c12").transform.position.x);
        Assert.All(party.adventurers, a => Assert.True(Vector3.Distance(a.transform.position, party.leader.transform.position) < 1.5f));

        s.Run("key Escape");
        Vector3 at = party.leader.transform.position;
        s.Wait(1);
        // Escape pauses with timeScale 0, and the leader does not move during the second that
        // follows.
        Assert.Equal(0, Time.timeScale);
        Assert.True(M.optionsManager.pause.gameObject.activeSelf);
        Assert.True(at == party.leader.transform.position);
        s.Run("key Escape");
        s.Wait(0.5f);
        // The second Escape resumes at speed 1, not at the speed 3 chosen before pausing.
        Assert.Equal(1, Time.timeScale);
        Assert.False(M.optionsManager.pause.gameObject.activeSelf);
        s.NoExceptions();
    }

    [Fact]
    public void MonstersAndTheCoreFightTheParty()
    {
        using Scene s = Dungeon(Goblin, new[] { "call MonstersManager CreateMonster imp", "click Tile_r04_c10" });
        Monster goblin = s.Get<Goblin>(), imp = s.Get<Imp>();
        // One set for damage numbers and projectiles; Where(seen.Add) keeps each object only the
        // first frame it is seen.
        var seen = new HashSet<Object>();
        var shots = new HashSet<string>();
        int numbers = 0, criticals = 0;
        bool goblinFought = false, level = true;
        // The imp stands a unit above the floor: its fireballs still fly level.
        imp.transform.position += Vector3.up;
        Day(s, () =>
        {
            foreach (DamageNumber d in s.All<DamageNumber>().Where(seen.Add))
            {
                numbers++;
                // A critical is shown in red at font size 30.
                if (d.damageText.fontSize == 30 && d.damageText.color.Equals(Color.red)) criticals++;
            }
            foreach (Projectile p in s.All<Projectile>().Where(seen.Add))
            {
                shots.Add(p.owner.GetType().Name + " " + p.GetType().Name);
                // level stays true only while every projectile either has no rigidbody or moves
                // with no vertical speed.
                level &= p.rgbd == null || p.rgbd.velocity.y == 0;
            }
            // Counts only when the goblin is in combat and has lost hp, not when it is merely in
            // range.
            goblinFought |= goblin.state == Entity.States.Combat && goblin.currentHp < goblin.currentMaxHp;
        });
        Assert.True(goblinFought);
        Assert.Contains("Imp Fireball", shots);
        Assert.True(level);
        Assert.Contains("Core CoreAttack", shots);
        // More than ten numbers and at least one critical over the whole day.
        Assert.True(numbers > 10 && criticals > 0, numbers + " numbers, " + criticals + " criticals");
        Assert.True(imp.experience > 0);
        s.NoExceptions();
    }

    [Fact]
    public void KillsPayEssenceSoulsAndGoldAndFallenMonstersRiseAtTheDaysEnd()
    {
        using Scene s = Dungeon(Goblin);
        Stats st = M.stats;
        (int essence, int souls, int gold) = (st.currentEssence, st.currentSouls, st.currentGold);
        Monster goblin = s.Get<Goblin>();
        s.Run("call PartyManager CreateParty");
        // Taken right after CreateParty, so it is the size of the only party, and every member
        // must die for the day to end.
        int kills = Members().Length;
        bool goblinFell = false;
        // The goblin must fall at some point in the day for the rising checks below to mean
        // anything.
        Day(s, () => goblinFell |= goblin.state == Entity.States.Dead);

        Assert.True(goblinFell);
        // Each kill adds the per-kill amount; for three members essence rises by 3 *
        // essencePerKill.
        Assert.Equal(essence + kills * st.essencePerKill, st.currentEssence);
        Assert.Equal(souls + kills * st.soulPerKill, st.currentSouls);
        Assert.Equal(gold + kills * st.goldPerKill, st.currentGold);
        Assert.True(goblin.experience > 0);
        // The last party's defeat ended the day; the fallen goblin is back at its post, healed.
        Assert.Empty(M.partyManager.parties.SelectMany(p => p.adventurers));
        Assert.Empty(M.monstersManager.monstersDead);
        Assert.Equal(Entity.States.Idle, goblin.state);
        Assert.Equal(goblin.currentMaxHp, goblin.currentHp);
        Assert.Contains(goblin, M.monstersManager.monstersList);
        s.NoExceptions();
    }

    [Fact]
    public void ThiefTurnsInvisibleTakesTheChestsGoldAndEscapes()
    {
        using Scene s = ThiefDay(out Thief thief, out Party party);
        bool wasInvisible = false;
        // Up to 40 seconds; Unity's == null is true once the thief's object is destroyed, which
        // ends the loop.
        for (int i = 0; i < 40 * 60 && thief != null; i++)
        {
            s.Commands.Frame();
            wasInvisible |= thief != null && thief.invisible;
        }
        Assert.True(wasInvisible);
        Assert.True(thief == null, "escaped");
        // The chest's 100 gold left with the thief.
        Assert.Equal(0, M.stats.currentGold);
        Assert.DoesNotContain(M.partyManager.allAdventurersAlive, a => a is Thief);
        Assert.True(M.dayStarted, "the party itself is still in the dungeon");
        s.NoExceptions();
    }

    // Day 6 with the chest holding 100 gold and a party that brings a thief; the party waits at the
    // door until its thief (10 to 20 s behind it) has come in.
    static Scene ThiefDay(out Thief thief, out Party party)
    {
        Scene s = Dungeon();
        // Set to day 5 so that, as the comment above says, the prepared party is day 6's.
        M.currentDay = 5;
        M.partyManager.PrepareNextParty();
        party = M.partyManager.parties[0];
        // Set on the prepared party before CreateParty, which spawns it.
        party.spawnThief = true;
        s.Run("call PartyManager CreateParty");
        // Members with speed 0 stay by the door, so only the thief moves into the dungeon.
        foreach (Adventurer a in party.adventurers) a.agent.speed = 0;
        thief = null;
        // Allows up to 25 seconds for the thief, which follows 10 to 20 seconds behind the party.
        for (int i = 0; i < 25 * 60 && thief == null; i++)
        {
            s.Commands.Frame();
            thief = party.thief;
        }
        Assert.NotNull(thief);
        Assert.Equal(100, M.stats.currentGold);
        return s;
    }

    [Fact]
    public void SkillsAreChosenThenCastOnAClickedSpotAndCoolDownByDays()
    {
        using Scene s = Dungeon();
        SkillsManager sk = M.skillsManager;
        // Marks where the output stands, so the Substring below checks only messages written after
        // this point.
        int said = s.Output.ToString().Length;
        s.Run("call SkillsManager UnlockSkill 3", "call SkillsManager ManageSkills", "call SkillsManager SelectSkill 0",
            "call SkillsManager SelectSkill 3", "call SkillsManager SelectSkill 1", "call SkillsManager SelectSkill 2", "call SkillsManager HideSkills");
        // Skills 0, 3 and 1 are taken; choosing 2 as a fourth is refused with the console message.
        Assert.Equal(new[] { 0, 3, 1 }, sk.chosenSkillsList);
        Assert.Contains("[console] Only 3 Skills at a time can be chosen", s.Output.ToString().Substring(said));

        s.Run("call PartyManager CreateParty");
        // The bar shows the chosen skills in skillsList order (0, 1, 3), not in the order they
        // were chosen.
        Assert.Equal(new[] { "Skill_ReduceDamage", "Skill_Enrage", "Skill_Immobilize" }, sk.skillsList.Where(k => k.gameObject.activeSelf).Select(k => k.name));
        s.Wait(3);
        Adventurer[] party = Members();
        // Selecting the skill and then clicking an adventurer casts it on that spot.
        s.Run("call SkillsManager SelectSkill 3", "click " + party[0].name);
        s.Wait(0.6f);
        // The cast catches every member near the clicked one and stops their agents.
        Assert.All(party, a => Assert.True(a.Immobilized && a.agent.isStopped));
        Skill immobilize = sk.skillsList[3];
        Assert.True(immobilize.inCooldown);
        // The cooldown bar is empty right after the cast and fills as days pass.
        Assert.Equal(0, immobilize.cooldown.fillAmount);

        // In cooldown a cast costs 5 magic stones at rank F.
        s.Run("call SkillsManager SelectSkill 3");
        // Selecting a skill in cooldown does not open the skill selection.
        Assert.False(sk.skillSelection.gameObject.activeSelf);
        M.stats.currentMagicStones = 7;
        s.Wait(5); // the first cast wears off
        // A cast that finds no adventurers costs nothing.
        s.Run("call SkillsManager SelectSkill 3", "click " + M.coreManager.core.name);
        s.Wait(0.3f);
        // The cast on the core hit no adventurers, so the 7 stones are untouched.
        Assert.Equal(7, M.stats.currentMagicStones);
        Assert.Contains("[console] There are no adventurers in the selected area", s.Output.ToString());
        s.Run("call SkillsManager SelectSkill 3", "click " + party[0].name);
        s.Wait(0.3f);
        // The paid cast takes 7 down to 2.
        Assert.Equal(2, M.stats.currentMagicStones);
        Assert.All(party, a => Assert.True(a.Immobilized));

        Day(s);
        // One day filled a fifth of the bar, and the skill is still in cooldown.
        Assert.Equal(0.2f, immobilize.cooldown.fillAmount, 3);
        Assert.True(immobilize.inCooldown);
        s.NoExceptions();
    }

    [Fact]
    public void EndOfDayAddsThreatPreparesTomorrowsPartyAndAutosavesToTheOldestSlot()
    {
        using Scene s = Dungeon(Goblin, Spikes);
        Monster goblin = s.Get<Goblin>();
        Trap trap = s.Get<Trap>();
        Day(s);
        // The day adds the goblin's souls cost, its experience and the day's number, 1 here; the
        // day-30 test adds 30 the same way.
        Assert.Equal(goblin.soulsCost + goblin.experience + 1, M.stats.threatValue);
        Assert.Empty(M.monstersManager.newMonstersList);
        Assert.False(trap.activated);
        // The merchant's counter moves each day it stays away.
        Assert.Equal(1, M.travelingMerchant.daysWithoutMerchant);
        Party next = Assert.Single(M.partyManager.parties);
        // Tomorrow's party is prepared, but its adventurers are not spawned until the day starts.
        Assert.Empty(next.adventurers);
        Assert.True(File.Exists(SavePath(1)));
        // The day-1 autosave went to slot 1, which holds day 1; the other four slots are empty.
        Assert.Equal(new[] { 1, 0, 0, 0, 0 }, SceneManagerStatic.saveSlotsDays);
        Assert.Contains("GAME SAVED", s.Output.ToString());

        Day(s);
        Assert.True(File.Exists(SavePath(2)));
        // The second day's autosave took slot 2, leaving slot 1 with day 1.
        Assert.Equal(new[] { 1, 2, 0, 0, 0 }, SceneManagerStatic.saveSlotsDays);
        s.NoExceptions();
    }

    [Fact]
    public void BossWaitsAtTheDoorTalksPowersUpThenFightsAndItsDefeatIsRecorded()
    {
        // Started on a dungeon that does not validate, a boss day keeps its boss for the next start.
        using Scene s = NewGame();
        M.partyManager.spawnBoss = true;
        // The start is refused on the invalid dungeon, and spawnBoss stays set.
        s.Run("call PartyManager CreateParty");
        Assert.True(M.partyManager.spawnBoss && !M.dayStarted);
        Build(s, Goblin);
        s.Run("call PartyManager CreateParty");
        Boss boss = s.Get<FakeHero>();
        // Cleared once the boss has actually spawned.
        Assert.False(M.partyManager.spawnBoss);
        // The boss's arrival starts a cutscene that locks the camera.
        Assert.True(M.inCutscene && M.mainCamera.blockCamera);

        s.Wait(3.2f);
        BossDialog dialog = M.partyManager.bossDialog;
        Assert.True(dialog.gameObject.activeSelf);
        Assert.Equal("Fake Hero", dialog.talkerName.text);
        Assert.StartsWith("Here it is!", dialog.talkerText.text);
        // It stopped at the door, outside the entrance tile, with the camera on it.
        Assert.Equal(16f, boss.transform.position.x, 1);
        Assert.Null(boss.party.currentTile);
        Assert.Equal(15.5f, M.mainCamera.transform.position.x, 1);

        s.Run("click");
        Assert.StartsWith("Now I just have to clear it", dialog.talkerText.text);
        // Four more clicks go through the rest of the lines and close the dialog.
        s.Run("click", "click", "click", "click");
        Assert.False(dialog.gameObject.activeSelf);
        s.Wait(4);
        // After the dialog the boss enters by the entrance tile and goes west past x 13, which
        // ends the cutscene.
        Assert.Equal(T("r04_c12"), M.partyManager.pathWalked[0]);
        Assert.True(boss.transform.position.x < 13);
        Assert.False(M.inCutscene);

        bool fought = false;
        // Up to 30 seconds for the goblin or the core to hurt the boss.
        for (int i = 0; i < 30 * 60 && !fought; i++)
        {
            s.Commands.Frame();
            fought = boss.currentHp < boss.currentMaxHp;
        }
        Assert.True(fought);
        Kill(boss);
        // The boss's death alone sets bossDefeated and records its achievement.
        Assert.True(M.partyManager.bossDefeated);
        Assert.Contains("achievement_01", Steam.achievements);
        s.Wait(1.5f);
        // The boss was the only adventurer, so the day ends soon after.
        Assert.False(M.dayStarted);
        s.NoExceptions();
    }

    [Fact]
    public void CoresDeathShowsGameOverThenTheLastDayReloadsAndTheMenuReturns()
    {
        using Scene s = Dungeon();
        // One day is played first, so slot 1 holds a day-1 save for LoadLastDay.
        Day(s);
        (int threat, int coreHp) = (M.stats.threatValue, M.coreManager.core.currentHp);
        s.Run("call PartyManager CreateParty");
        // With 1 hp left, the core dies from the first hit that lands.
        M.coreManager.core.currentHp = 1;
        for (int i = 0; i < 60 * 60 && !M.gameOver; i++) s.Commands.Frame();
        Assert.True(M.gameOver);
        Assert.True(M.gameOverHolder.gameObject.activeSelf);
        // Game over hides the editor buttons and the resources bar.
        Assert.False(M.editor.buttons.gameObject.activeSelf || M.resources.gameObject.activeSelf);
        s.Wait(4);
        // The buttons can be used only after the game-over screen has shown for a while.
        Assert.True(M.gameOverHolder.loadLastDayCanvasGroup.interactable && M.gameOverHolder.mainMenuCanvasGroup.interactable);

        // Goes through the Loading scene, which is why NewGame set sceneToLoad.
        s.Run("call SaveManager LoadLastDay");
        s.Wait(3);
        Assert.Equal("Game", s.ActiveScene);
        Assert.Equal(1, SceneManagerStatic.slotToLoad);
        Assert.False(M.gameOver);
        Assert.Equal(1, M.currentDay);
        Assert.Equal(threat, M.stats.threatValue);
        // Threat and core hp are back to their values at the end of day 1.
        Assert.Equal(coreHp, M.coreManager.core.currentHp);

        s.Run("call Manager GoToMainMenu");
        s.Wait(0.5f);
        Assert.Equal("Menu", s.ActiveScene);
        s.NoExceptions();
    }

    [Fact]
    public void DaysAutosaveEverySectionAndAGameSceneLoadsThemBack()
    {
        using Scene s = Dungeon(Goblin, Spikes, new[] { "call Editor ChangeEditChoice 1", "drag Tile_r05_c10 Tile_r04_c10", "call Editor ChangeEditChoice 6", "call BuildingsManager CreateBuilding armory", "click Tile_r05_c10" });
        M.stats.currentMagicStones = 1;
        // Called on the Manager directly, with one stone to pay for node 0.
        M.researchTree.UnlockNode(0);
        s.Run("call SkillsManager ManageSkills", "call SkillsManager SelectSkill 2", "call SkillsManager HideSkills");
        M.tutorialManager.taskIndex = 13;
        // Set by hand, so the load can be checked to bring them back exactly.
        M.tutorialManager.objectiveIndex = 2;
        Day(s);
        // Two days make slot 2 hold the day-2 save that is loaded below.
        Day(s);
        Stats st = M.stats;
        var before = (st.currentEssence, st.currentSouls, st.currentGold, st.threatValue, st.maxEssence, M.coreManager.core.currentHp);
        Monster goblin = s.Get<Goblin>();
        var monster = (goblin.experience, goblin.initPos);
        int trapExperience = s.Get<Trap>().experience;
        Party party = Assert.Single(M.partyManager.parties);
        // Copied now, because the load below replaces this party.
        var members = party.membersIndexes.ToArray();

        SceneManagerStatic.newGame = false;
        SceneManagerStatic.slotToLoad = 2;
        s.Load("Game");
        s.Wait(1.5f);
        st = M.stats;
        // Slot 2 was written at the end of day 2, so the loaded game is on day 2.
        Assert.Equal(2, M.currentDay);
        Assert.Equal(before, (st.currentEssence, st.currentSouls, st.currentGold, st.threatValue, st.maxEssence, M.coreManager.core.currentHp));
        Assert.Same(T("r04_c08"), M.coreManager.core.currentTile);
        Assert.Same(T("r03_c10"), M.treasureChestManager.treasureChest.currentTile);
        goblin = Assert.Single(M.monstersManager.monstersList.OfType<Goblin>());
        Assert.Equal(monster, (goblin.experience, goblin.initPos));
        Assert.Same(T("r04_c11"), goblin.currentTile);
        Trap trap = Assert.Single(M.trapsManager.trapsList);
        Assert.Equal((trapExperience, T("r04_c09")), (trap.experience, trap.currentTile));
        Assert.IsType<Armory>(Assert.Single(M.buildingsManager.buildingsList));
        Assert.Equal(new[] { M.researchTree.allNodes[0] }, M.researchTree.unlockedNodes);
        // The party prepared for tomorrow comes back with the same members, in the same order.
        Assert.Equal(members, Assert.Single(M.partyManager.parties).membersIndexes);
        Assert.Equal(new[] { 2 }, M.skillsManager.chosenSkillsList);
        Assert.Equal((13, 2), (M.tutorialManager.taskIndex, M.tutorialManager.objectiveIndex));
        // The merchant's counter is saved, 2 after two days.
        Assert.Equal(2, M.travelingMerchant.daysWithoutMerchant);
        s.NoExceptions();
    }

    [Fact]
    public void AchievementsAreRecordedWhenTheirEventsHappen()
    {
        // Day 30, whose kills bring the chest to its 500 gold.
        using Scene s = Dungeon();
        // The gold and the day are set together so that day 30's kills bring the gold to 500.
        M.stats.currentGold = 496;
        M.currentDay = 29;
        Day(s);
        Assert.Equal(500, M.stats.currentGold);
        // Both achievements come from the one day, in this order.
        Assert.Equal(new[] { "achivement_17", "achievement_07" }, Steam.achievements);
        s.NoExceptions();
    }

    // ---- the rules ----

    [Fact]
    public void HitsRollEightyToHundredTwentyPercentWithCriticalsKnockbackAndElements()
    {
        using Scene s = Dungeon(Goblin);
        s.Run("call PartyManager CreateParty");
        // Gives the party time to come in by the entrance tile.
        s.Wait(4); // in by the entrance tile
        Adventurer hero = M.partyManager.parties[0].leader;
        Monster goblin = s.Get<Goblin>();
        // A million hp means the 300 hits below cannot kill the hero.
        hero.currentHp = hero.currentMaxHp = 1000000;
        // Knockback pushes the hero away from its own target, the goblin.
        hero.currentTarget = goblin;
        goblin.currentDamage = 100;
        int[] Hits(Manager.MagicElements target, Manager.MagicElements attacker)
        {
            (hero.magicElement, goblin.magicElement) = (target, attacker);
            // Each call rolls one hit of the goblin's 100 damage.
            return Enumerable.Range(0, 300).Select(_ => hero.TakeDamage(goblin)).ToArray();
        }
        int[] plain = Hits(Manager.MagicElements.None, Manager.MagicElements.None);
        // A normal roll gives 80 to 120; a critical, times 1.5, gives up to 180.
        Assert.All(plain, d => Assert.InRange(d, 80, 180));
        Assert.Contains(plain, d => d < 120);
        // About one hit in seven is critical (x1.5) and pushes the target away from its own target.
        Assert.InRange(plain.Count(d => d >= 120), 20, 80);
        // The goblin stands west of the hero, so the push sends the hero east, toward positive x.
        Assert.True(hero.rgbd.velocity.x > 0);
        // The core has no body to push: it stays on its tile.
        Core core = M.coreManager.core;
        (core.currentTarget, core.currentHp, core.currentMaxHp) = (hero, 100000, 100000);
        for (int i = 0; i < 50; i++) core.TakeDamage(hero);
        s.Wait(0.5f);
        // After 50 hits and half a second, the core is still at its tile's exact position.
        Assert.True(core.transform.position == T("r04_c08").transform.position);
        // Ice is weak against fire, fire strong against ice; an element against none wins too.
        Assert.All(Hits(Manager.MagicElements.Ice, Manager.MagicElements.Fire), d => Assert.InRange(d, 100, 225));
        // A weak element multiplies it by 0.75: 60 to 135.
        Assert.All(Hits(Manager.MagicElements.Fire, Manager.MagicElements.Ice), d => Assert.InRange(d, 60, 135));
        Assert.All(Hits(Manager.MagicElements.None, Manager.MagicElements.Dark), d => Assert.InRange(d, 100, 225));
        // A strong hit never goes below 100, so one below 100 shows that wind against holy is not
        // strong.
        Assert.Contains(Hits(Manager.MagicElements.Holy, Manager.MagicElements.Wind), d => d < 100);
        // A monster set to explode on death hits the adventurers around it a second later.
        goblin.ExplodeOnDeath = true;
        // Moves the goblin onto the hero, and the hero is stopped so that the blast still reaches
        // it.
        goblin.agent.Warp(hero.transform.position);
        (hero.agent.speed, hero.rgbd.velocity) = (0, Vector3.zero);
        int hp = hero.currentHp;
        Kill(goblin);
        s.Wait(1.2f);
        // The blast a second after the goblin's death rolls its 100 damage like a normal hit.
        Assert.InRange(hp - hero.currentHp, 80, 180);
        s.NoExceptions();
    }

    [Fact]
    public void StatusEffectsBurnFourTicksImmobiliseEnrageAndWeakenThenWearOff()
    {
        using Scene s = Dungeon(Goblin);
        s.Run("call PartyManager CreateParty");
        // Frozen members stay out of combat, so only the effects set below change their hp and
        // damage.
        foreach (Adventurer a in Members()) a.agent.speed = 0;
        Adventurer hero = M.partyManager.parties[0].leader;
        Monster goblin = s.Get<Goblin>();
        // With the core's damage at 25, each burn tick is 3.
        M.coreManager.core.currentDamage = 25;
        (int hp, int damage) = (hero.currentHp, hero.currentDamage);
        hero.SetOvertimeDamage(M.coreManager.core);
        hero.BecomeImmobilized(1);
        hero.ReduceDamage(1);
        goblin.StartBerserk(1);
        // The hero's effects are listed in the order they were applied.
        Assert.Equal(new[] { StatusEffectManager.StatusEffectValues.DamageOvertime, StatusEffectManager.StatusEffectValues.Immobile, StatusEffectManager.StatusEffectValues.DamageDown },
            hero.statusEffects.statusEffectsList.Select(e => e.status));
        Assert.True(hero.agent.isStopped && hero.immobilizeWeb.activeSelf);
        // DamageDown cuts damage to 80%, rounded up.
        Assert.Equal(Mathf.CeilToInt(damage * 0.8f), hero.currentDamage);
        // Berserk halves the goblin's attack cooldown.
        Assert.Equal(goblin.initialAttackCooldown / 2, goblin.attackCooldown);

        s.Wait(1.5f);
        Assert.False(hero.Immobilized || hero.agent.isStopped || hero.DamageReduced || goblin.Berserk);
        Assert.Equal(damage, hero.currentDamage);
        // After 1.5 seconds all one-second effects have worn off, and the values are back.
        Assert.Equal(goblin.initialAttackCooldown, goblin.attackCooldown);
        // A burn ticks once a second, four times, 10% of its owner's damage rounded up.
        s.Wait(4);
        // Four ticks of 3 took 12 hp.
        Assert.Equal(hp - 4 * 3, hero.currentHp);
        // Once the burn ends, no effects remain in the list.
        Assert.False(hero.OvertimeDamage);
        Assert.Empty(hero.statusEffects.statusEffectsList);
        s.NoExceptions();
    }

    [Fact]
    public void AKillPaysItsDamagersAndGoldOnlyWhileTheChestStandsAndRanksRaiseStats()
    {
        using Scene s = Dungeon(Goblin, Spikes);
        s.Run("call PartyManager CreateParty");
        Adventurer[] party = Members();
        Monster goblin = s.Get<Goblin>();
        Trap trap = s.Get<Trap>();
        Stats st = M.stats;
        (int essence, int gold) = (st.currentEssence, st.currentGold);
        party[0].TakeDamage(goblin, 1);
        // One point from each, so the goblin and the trap both count as damagers of the kill.
        party[0].TakeDamage(trap, 1);
        Kill(party[0]);
        // A rank F adventurer gives its monsters rank + 1 and anything else 1.
        Assert.Equal((1, 1, 1), (goblin.experience, goblin.endOfDayExperience, trap.experience));
        // The chest still stands, so the kill pays gold.
        Assert.Equal(gold + st.goldPerKill, st.currentGold);
        M.treasureChestManager.TreasureChestRemoved();
        Kill(party[1]);
        // With the chest gone, the second kill pays no gold but still pays essence.
        Assert.Equal(gold + st.goldPerKill, st.currentGold);
        Assert.Equal(essence + 2 * st.essencePerKill, st.currentEssence);

        // Each rank: a monster +5 hp and +2 damage; an adventurer its initial hp and half its
        // initial damage times the rank reached.
        goblin.GainExperience(9);
        // The goblin had 1 experience; 9 more make 10 and rank E, with 30 + 5 hp and 4 + 2 damage.
        Assert.Equal((Manager.Ranks.E, 35, 6), (goblin.rank, goblin.currentMaxHp, goblin.currentDamage));
        goblin.GainExperience(30);
        // 30 more reach rank C, two ranks up from E: 35 + 10 hp and 6 + 4 damage.
        Assert.Equal((Manager.Ranks.C, 45, 10), (goblin.rank, goblin.currentMaxHp, goblin.currentDamage));
        Adventurer hero = party[2];
        (int hp, int damage) = (hero.currentMaxHp, hero.currentDamage);
        hero.GainExperience(10);
        // At rank E the adventurer gains its initial hp once and half its initial damage, rounded
        // up.
        Assert.Equal((Manager.Ranks.E, hp + hero.initialHp, damage + Mathf.CeilToInt(hero.initialDamage * 0.5f)), (hero.rank, hero.currentMaxHp, hero.currentDamage));
        s.NoExceptions();
    }

    [Fact]
    public void AnAdventurerAnUndeadKilledMayRiseAsOneThatFallsWithItsParty()
    {
        using Scene s = Dungeon(new[] { "call Editor ChangeEditChoice 3", "call MonstersManager CreateMonster undead", "click Tile_r04_c11" });
        s.Run("call PartyManager CreateParty");
        PartyManager pm = M.partyManager;
        Party party = pm.parties[0];
        Monster undead = s.Get<Undead>();
        foreach (Adventurer a in party.adventurers) a.agent.speed = 0;
        // One kill in ten rises, a second later: kill fresh members until one does.
        var killed = new List<Adventurer>();
        // Up to 100 fresh adventurers, stopping once one has risen.
        for (int i = 0; i < 100 && pm.adventurersUndead.Count == 0; i++)
        {
            Adventurer a = Object.Instantiate(pm.adventurersPrefabs[0], party.entrance.startSpawn.position, Quaternion.Euler(90, 0, 0), pm.transform);
            killed.Add(a);
            (a.party, a.agent.speed) = (party, 0);
            party.AddAdventurer(a);
            pm.allAdventurersAlive.Add(a);
            // One frame lets the new adventurer start before it is hit.
            s.Commands.Frame();
            // The one point from the undead makes it a damager of this kill.
            a.TakeDamage(undead, 1);
            Kill(a);
            // Waits past the one second a rising takes.
            s.Wait(1.1f);
        }
        Monster risen = Assert.Single(pm.adventurersUndead);
        Assert.IsType<Undead>(risen);
        // The dead that did not rise lose their Adventurer component as the risen one does.
        Assert.True(killed.Count > 1 && killed.All(a => a == null));
        Assert.True(risen.revivedAsUndead);
        // The risen one fights on the dungeon's side of the party's combat.
        Assert.Contains(risen, party.monstersInCombat);
        Assert.Contains(risen.statusEffects.statusEffectsList, e => e.status == StatusEffectManager.StatusEffectValues.RiseUndead);
        // It is not added to the player's monsters, so it is not saved or revived.
        Assert.DoesNotContain(risen, M.monstersManager.monstersList);

        // Copied first, since each kill removes its adventurer from the list being walked.
        foreach (Adventurer a in party.adventurers.ToArray()) Kill(a);
        Assert.Equal(Entity.States.Dead, risen.state);
        s.Wait(1.5f);
        Assert.True(risen == null);
        // With all members dead, the day ends, and the risen undead is destroyed.
        Assert.False(M.dayStarted);
        s.NoExceptions();
    }

    [Fact]
    public void AThiefKilledWithTheGoldGivesItBack()
    {
        using Scene s = ThiefDay(out Thief thief, out _);
        // Runs until the thief has emptied the chest, or 40 seconds have passed.
        for (int i = 0; i < 40 * 60 && M.stats.currentGold > 0; i++) s.Commands.Frame();
        Assert.Equal(100, thief.currentGold);
        Kill(thief);
        // The 100 gold comes back, and the kill pays its gold as well.
        Assert.Equal(100 + M.stats.goldPerKill, M.stats.currentGold);
        Assert.Contains("achievement_10", Steam.achievements);
        s.NoExceptions();
    }

    [Fact]
    public void EveryBossDeathUnlocksItsAchievementTheArchbishopsOnlyAtItsSecond()
    {
        using Scene s = Dungeon();
        // Started on the Manager directly, with no party spawned, so only the bosses built below
        // are in the day.
        M.StartDay();
        PartyManager pm = M.partyManager;
        // Each boss prefab gets its own Party on entrance 0, is spawned there and is added to the
        // alive list.
        Boss[] bosses = pm.bossesPrefabs.Select(prefab =>
        {
            Party party = pm.gameObject.AddComponent<Party>();
            pm.parties.Add(party);
            party.entrance = M.pathsManager.dungeonEntrances[0];
            Boss boss = Object.Instantiate(prefab, party.entrance.startSpawn.position, Quaternion.Euler(90, 0, 0), pm.transform);
            boss.party = party;
            party.AddAdventurer(boss, true, true);
            pm.allAdventurersAlive.Add(boss);
            return boss;
        }).ToArray();
        // A short wait lets the spawned bosses start.
        s.Wait(0.1f);
        Archbishop archbishop = Assert.IsType<Archbishop>(bosses[2]);
        // A damage cut running at its first death ends there; the revived boss hits as before it.
        int damage = archbishop.currentDamage;
        archbishop.ReduceDamage(10);
        Kill(archbishop);
        // The archbishop's first death records nothing.
        Assert.Empty(Steam.achievements);
        foreach (Boss boss in bosses.Where(b => b != archbishop)) Kill(boss);
        // Boss i records achievement_0 plus (i + 1); the archbishop, at index 2, is left with 03.
        Assert.Equal(new[] { "achievement_01", "achievement_02", "achievement_04", "achievement_05", "achievement_06" }, Steam.achievements);
        s.Wait(3.5f);
        // The archbishop revives in combat, with full hp and its damage from before the cut.
        Assert.Equal((Entity.States.Combat, archbishop.currentMaxHp, damage), (archbishop.state, archbishop.currentHp, archbishop.currentDamage));
        pm.bossDefeated = false; // set by the others
        Kill(archbishop);
        Assert.True(pm.bossDefeated);
        // Its second death records the last achievement.
        Assert.Equal("achievement_03", Steam.achievements.Last());
        s.NoExceptions();
    }

    [Fact]
    public void ThreatAtTheNextRankSchedulesABossAndAfterItsDefeatRanksUp()
    {
        using Scene s = Dungeon();
        Stats st = M.stats;
        st.threatValue = 300;
        st.CalculateThreatValue();
        // Threat 300 reaches the next rank and schedules a boss at entrance 0.
        Assert.True(M.partyManager.spawnBoss);
        Assert.Same(M.pathsManager.dungeonEntrances[0], M.partyManager.bossEntrance);
        Assert.Equal("A Boss is approaching!", M.partyManager.bossApproachingMessage.informationText.text);
        // No party is prepared while a boss waits.
        Assert.Empty(M.partyManager.parties);

        Core core = M.coreManager.core;
        (int hp, int damage) = (core.currentMaxHp, core.currentDamage);
        M.partyManager.bossDefeated = true;
        st.threatValue = 310;
        st.CalculateThreatValue();
        // With the boss beaten, 310 raises the rank to E; the 10 over 300 carries into the new
        // rank, which needs 1000.
        Assert.Equal((Manager.Ranks.E, "E", 10, 1000), (st.dungeonRank, st.rankText.text, st.threatValue, st.threatNeeded));
        Assert.False(M.partyManager.bossDefeated);
        Assert.True(M.dungeonRankUp.gameObject.activeSelf);
        // Rank E unlocks the spiderling in the monsters editor.
        Assert.True(M.monstersManager.monstersEditor[M.monstersManager.monstersDictionary["spiderling"]].activeSelf);
        // The core gains half its hp and damage, rounded up; with hp 101, (101 + 1) / 2 = 51.
        Assert.Equal((hp + (hp + 1) / 2, damage + (damage + 1) / 2), (core.currentMaxHp, core.currentDamage));
        // A party is prepared again once the boss is beaten.
        Assert.Single(M.partyManager.parties);
        s.NoExceptions();
    }

    [Fact]
    public void DaysThirtyAndSixtyOpenTheOtherEntrancesWithTheirCutscenes()
    {
        using Scene s = Dungeon();
        PathsManager paths = M.pathsManager;
        foreach (int day in new[] { 30, 60 })
        {
            // Day 30 opens entrance 1, and day 60 opens entrance 2.
            Entrance door = paths.dungeonEntrances[day / 30];
            // One day before, so the Day run below ends on day 30 or 60.
            M.currentDay = day - 1;
            int threat = M.stats.threatValue;
            Day(s);
            // The cutscene keeps the new door's agent off until it is over.
            Assert.True(M.inCutscene && !door.agent.enabled);
            s.Wait(1.5f);
            // The camera looks at the new door, shaking.
            Vector3 look = M.mainCamera.transform.position - door.dungeonDoor.transform.position;
            Assert.True(Mathf.Abs(look.x) < 0.5f && Mathf.Abs(look.z) < 0.5f, look.ToString());
            s.Wait(4.5f);
            Assert.False(M.inCutscene);
            Assert.Same(door, paths.dungeonEntrancesOpened.Last());
            // Once open, the door is an entrance with an active path and agent.
            Assert.True(door.agent.enabled && door.entranceTile.entranceTile && door.entrancePath.activeSelf);
            // Only the day's number was added, as in the day-1 check.
            Assert.Equal(threat + day, M.stats.threatValue);
            // The autosave holds the day just played.
            Assert.Equal(day, SceneManagerStatic.saveSlotsDays.Max());
            if (day == 30)
            {
                // The new door has no path yet: the dungeon is invalid until one joins it.
                Assert.Equal(PathsManager.PathValidation.Invalid, paths.isValid);
                // Joins the new door at r01_c12 to the corridor at r04_c09.
                s.Run("call Editor OpenEditor", "call Editor ChangeEditChoice 1", "drag Tile_r01_c12 Tile_r01_c11 Tile_r01_c10 Tile_r01_c09 Tile_r02_c09 Tile_r03_c09 Tile_r04_c09", "call Editor CloseEditor");
                Assert.Equal(PathsManager.PathValidation.Valid, paths.isValid);
            }
        }
        // With all three doors open, parties and members grow on these intervals.
        Assert.Equal((12, 3), (M.partyManager.daysToAddNewParty, M.partyManager.daysToAddNewMember));
        s.NoExceptions();
    }

    // A save file as SaveGame writes it, in slot 1, then a Game scene that loads it.
    static void Load(Scene s, SaveData save)
    {
        // CreateDirectory does nothing if the folder already exists.
        Directory.CreateDirectory(Application.persistentDataPath);
        using (FileStream file = File.Create(SavePath(1))) new BinaryFormatter().Serialize(file, save);
        SceneManagerStatic.newGame = false;
        SceneManagerStatic.slotToLoad = 1;
        s.Load("Game");
        s.Wait(1.5f);
    }

    [Fact]
    public void LoadsKeepTheSavedThreatPartiesAndTutorialProgress()
    {
        // Not NewGame, since this test loads hand-written saves instead of starting a game.
        using var s = new Scene();
        Steam.Reset();
        // From day 30 the loaded game opens entrance 1 without adding the day's threat again.
        var day30 = new SaveData { statsData = new StatsData { currentDay = 30, threatValue = 50 }, magicInfuserData = new MagicInfuserData() };
        Load(s, day30);
        // Threat stays 50 and two entrances are open.
        Assert.Equal((50, 2), (M.stats.threatValue, M.pathsManager.dungeonEntrancesOpened.Count));
        Load(s, day30);
        // Loading the same save again still gives 50.
        Assert.Equal(50, M.stats.threatValue);

        // Rank S prepares no party while loading: the saved ones are the day's.
        var rankS = new SaveData { statsData = new StatsData { currentDay = 12, dungeonRank = (int)Manager.Ranks.S }, tutorialData = new TutorialData { taskIndex = 13, objectiveIndex = 3 } };
        // Member indexes and magic are given for each of the party's three members.
        rankS.partiesData.Add(new PartyData { membersCount = 3, membersIndexes = { 0, 1, 2 }, membersMagic = { 0, 0, 0 } });
        rankS.partiesData.Add(new PartyData { membersCount = 3, membersIndexes = { 2, 2, 0 }, membersMagic = { 0, 0, 0 } });
        Load(s, rankS);
        // Both saved parties come back with their members in order.
        Assert.Equal(new[] { new[] { 0, 1, 2 }, new[] { 2, 2, 0 } }, M.partyManager.parties.Select(p => p.membersIndexes.ToArray()));
        // The tutorial replays every saved objective of its task.
        TutorialTask attack = M.tutorialManager.tasks[13];
        // Objectives 0 to 2 were replayed, so 3 are completed, and the index stays 3.
        Assert.Equal((3, 3), (attack.objectivesCompleted, M.tutorialManager.objectiveIndex));
        Assert.True(attack.gameObject.activeSelf);
        // Replaying the saved infusion earns no achievement.
        Assert.Empty(Steam.achievements);
        s.NoExceptions();
    }
}
