// Traps, the research tree (and evolving a monster), the transmutator, the magic infuser, raids,
// the traveling merchant and the crow nest through the Game scene's builder and the host's
// commands; then the rules they rest on.
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Ranks = Manager.Ranks;
using Element = Manager.MagicElements;

/// <summary>
/// Each test builds a dungeon with NewDungeon, drives the game with Scene.Run command strings
/// ("call Type Method args", "click", "drag"), and then asserts on the state reachable from
/// Manager.instance. Most tests end with NoExceptions, so a hidden error during the run also fails
/// them.
/// </summary>
public class BuildingJobsTests
{
    // A new game with a valid dungeon: entrance row 4 runs west to the core on column 8, with the
    // chest on a branch north of column 10 and a dead end south of column 11.
    static Scene NewDungeon()
    {
        var s = new Scene();
        // Set before Load, as Reload does with false and a slot, so the Game scene starts a new
        // game rather than reading a save.
        SceneManagerStatic.newGame = true;
        s.Load("Game");
        // Lets the scene's startup run before any command is sent to it.
        s.Wait(2);
        // Edit choice 1 drags path tiles, 2 clicks the core onto r04_c08 and 5 clicks the chest
        // onto r03_c10. The first drag is the five-tile corridor, the second joins the northern
        // branch at column 10 and the third the southern dead end at column 11. The editor is
        // still open on return, and the Place calls that follow do not reopen it.
        s.Run("call Editor OpenEditor", "call Editor ChangeEditChoice 1",
            "drag Tile_r04_c12 Tile_r04_c11 Tile_r04_c10 Tile_r04_c09 Tile_r04_c08",
            "drag Tile_r03_c10 Tile_r04_c10", "drag Tile_r05_c11 Tile_r04_c11",
            "call Editor ChangeEditChoice 2", "click Tile_r04_c08",
            "call Editor ChangeEditChoice 5", "click Tile_r03_c10");
        // Checked here so that a broken layout fails at this point, not later as a confusing
        // building or trap assertion.
        Assert.Equal(PathsManager.PathValidation.Valid, Manager.instance.pathsManager.isValid);
        return s;
    }

    // The editor's choice first, then the kind, then a click on the tile (edit choices: 3 monsters,
    // 4 traps, 6 buildings).
    static void Place(Scene s, int choice, string create, string tile, bool close = true)
    {
        // Choice, kind and click go in one Run, in the order the comment above gives; the create
        // command only picks what the click will place.
        s.Run("call Editor ChangeEditChoice " + choice, create, "click " + tile);
        // With close false the caller stays in the same edit mode and can keep clicking tiles, as
        // the trap test does to try a tile off the path and an occupied one.
        if (close) s.Run("call Editor CloseEditor");
    }

    /// <summary>
    /// The building kind is the lowercase name CreateBuilding takes; Use below refers to the placed
    /// object by its capitalised name.
    /// </summary>
    static void PlaceBuilding(Scene s, string name, string tile) => Place(s, 6, "call BuildingsManager CreateBuilding " + name, tile);

    static void PlaceMonster(Scene s, string name, string tile) => Place(s, 3, "call MonstersManager CreateMonster " + name, tile);

    // Clicking a placed building opens its panel, whose Use button does the building's job.
    static void Use(Scene s, string building) => s.Run("click " + building + "(Clone)", "call BuildingsInfo Use");

    static void Unlock(Scene s, string node)
    {
        // The node is found by its full name "Research_" + node and sent by its index in allNodes.
        // FindIndex gives -1 when no name matches, and that value is passed on as it is.
        s.Run("call ResearchTree UnlockNode " + Manager.instance.researchTree.allNodes.FindIndex(n => n.name == "Research_" + node));
    }

    /// <summary>
    /// Starts and ends the day at once without running any frames, so it moves the calendar forward
    /// (raids, merchant, parties) without any combat.
    /// </summary>
    static void Day(Scene s) => s.Run("call Manager StartDay", "call Manager EndDay");

    static void WaitUntil(Scene s, Func<bool> done, float seconds)
    {
        // Runs at most seconds * 60 frames and stops early once done holds; for 20 seconds that is
        // up to 1200 frames. The assert then fails the test if the condition never came true.
        for (int i = 0; i < seconds * 60 && !done(); i++) s.Commands.Frame();
        Assert.True(done());
    }

    // Saves to the slot SaveGame picks, then starts the Game scene from that slot.
    static Manager Reload(Scene s)
    {
        // Gives pending work a short time to finish before saving.
        s.Wait(0.5f);
        // Read before SaveGame runs, because writing a save can change which slot is the oldest.
        int slot = Manager.instance.saveManager.GetOldestSlot() + 1;
        s.Run("call SaveManager SaveGame");
        SceneManagerStatic.newGame = false;
        SceneManagerStatic.slotToLoad = slot;
        s.Load("Game");
        s.Wait(2);
        // A load still running after two seconds would leave the checks that follow looking at
        // half-restored state.
        Assert.False(Manager.instance.saveManager.isLoading);
        // Loading the scene replaces the Manager, so callers must swap their old reference for
        // this one, as the tests do with m = Reload(s).
        return Manager.instance;
    }

    /// <summary>
    /// Counts over the whole output since the scene began, so counts add up across a test. TrimEnd
    /// drops a trailing '\r' or spaces, and a line must equal "[console] " plus the message
    /// exactly.
    /// </summary>
    static int Count(Scene s, string message) => s.Output.ToString().Split('\n').Count(l => l.TrimEnd() == "[console] " + message);

    [Fact]
    public void TrapIsBoughtOnAPathShownMovedAndRestored()
    {
        using Scene s = NewDungeon();
        Manager m = Manager.instance;
        TrapsManager traps = m.trapsManager;
        // Taken before the trap is bought, so the single charge for it can be checked.
        int essence = m.stats.currentEssence;
        // r02_c09 is not a path tile, which gives the "no path" refusal counted below; the editor
        // stays open for the next clicks.
        Place(s, 4, "call TrapsManager CreateTrap spikes", "Tile_r02_c09", false);
        // The first click places the spike trap, and the second finds the tile taken by it.
        s.Run("click Tile_r04_c11", "click Tile_r04_c11");
        Trap trap = Assert.Single(traps.trapsList);
        Assert.IsType<SpikeTrap>(trap);
        // The trap knows its tile and the tile holds the trap; both links are checked again after
        // the move and the sale.
        Assert.Same(trap, trap.currentTile.entityInTile);
        // Only the one successful placement is charged; the two refusals cost nothing.
        Assert.Equal(essence - trap.essenceCost, m.stats.currentEssence);
        Assert.Equal(1, Count(s, "There is no path to place the Trap"));
        Assert.Equal(1, Count(s, "This path is already occupied"));
        // Five essence is below the spike trap's cost, as the "Not enough Essence" refusal below
        // shows.
        m.stats.currentEssence = 5;
        s.Run("click Tile_r04_c09", "call Editor CloseEditor");
        Assert.Equal(1, Count(s, "Not enough Essence"));
        Assert.Single(traps.trapsList);

        s.Run("click SpikeTrap(Clone)");
        Assert.True(traps.trapInfo.gameObject.activeSelf && traps.trapInfo.buttons.activeSelf);
        // The info panel reads the spike trap's base damage of 10; after 12 experience and rank E
        // the reloaded trap deals 12.
        Assert.Equal(("Spike Trap", "Damage: 10"), (traps.trapInfo.trapName.text, traps.trapInfo.damage.text));
        s.Run("call TrapInfo PickUp", "click Tile_r04_c09");
        Assert.Equal("Tile_r04_c09", trap.currentTile.name);
        Assert.Null(m.tiles.Single(t => t.name == "Tile_r04_c11").entityInTile);
        // Still 5 after PickUp and the new click, so moving a placed trap is free.
        Assert.Equal(5, m.stats.currentEssence);

        trap.GainExperience(12);
        m = Reload(s);
        Trap loaded = Assert.Single(m.trapsManager.trapsList);
        // Position, experience, rank and damage all come back from the save.
        Assert.Equal(("Tile_r04_c09", 12, Ranks.E, 12), (loaded.currentTile.name, loaded.experience, loaded.rank, loaded.currentDamage));
        s.Run("click SpikeTrap(Clone)", "call TrapInfo Sell");
        Assert.Empty(m.trapsManager.trapsList);
        Assert.Null(loaded.currentTile.entityInTile);
        // Selling returns the full essenceCost on top of the 5 left.
        Assert.Equal(5 + loaded.essenceCost, m.stats.currentEssence);
        s.NoExceptions();
    }

    [Fact]
    public void TrapFiresOnceADayAndLearnsFromItsKills()
    {
        using Scene s = NewDungeon();
        Manager m = Manager.instance;
        Place(s, 4, "call TrapsManager CreateTrap spikes", "Tile_r04_c11");
        Trap trap = m.trapsManager.trapsList[0];
        // A chance of 100 makes the trap fire on the first adventurer, and 1000 base damage makes
        // that hit lethal.
        trap.chanceToActivate = 100;
        trap.BaseDamage = 1000;

        s.Run("call PartyManager CreateParty");
        Adventurer[] party = m.partyManager.allAdventurersAlive.ToArray();
        // The party needs time to walk from the entrance to r04_c11, so this allows up to 20
        // seconds.
        WaitUntil(s, () => trap.activated, 20);
        // The attack collider is on only briefly after the trap fires; 0.3 seconds later it is off
        // again.
        Assert.True(trap.attackCollider.enabled);
        s.Wait(0.3f);
        Assert.False(trap.attackCollider.enabled);
        // The hit killed whoever stood on the trap; the others cross it while it is spent and die
        // at the core. The trap fired once and learnt one point from each of its kills.
        int killed = party.Count(a => a == null || a.state == Entity.States.Dead);
        Assert.InRange(killed, 1, party.Length - 1);
        WaitUntil(s, () => !m.dayStarted, 60);
        // Counted through the animator's recorded triggers, so a second firing on the same day
        // would show up here.
        Assert.Equal(1, trap.animator.triggers.Count(t => t == "Activate"));
        Assert.Equal(killed, trap.experience);
        // The end of the day resets activated, which lets the trap fire again the next day.
        Assert.False(trap.activated);

        s.Wait(1);
        s.Run("call PartyManager CreateParty");
        // CreateParty starts the next day; the trap fires again and the trigger count reaches 2.
        WaitUntil(s, () => trap.activated, 20);
        Assert.Equal(2, trap.animator.triggers.Count(t => t == "Activate"));
        s.NoExceptions();
    }

    [Fact]
    public void ArcanistOpensTheResearchTreeWhoseNodesApplyAndUnlockEvolution()
    {
        using Scene s = NewDungeon();
        Manager m = Manager.instance;
        // Rank E and 10 stones let both nodes below pass the rank and cost checks.
        m.stats.dungeonRank = Ranks.E;
        m.stats.currentMagicStones = 10;
        PlaceMonster(s, "goblin", "Tile_r04_c09");
        PlaceBuilding(s, "arcanist", "Tile_r05_c11");
        Use(s, "Arcanist");
        Assert.True(m.researchTree.canvas.gameObject.activeSelf && m.researchTree.overlay.activeSelf);
        // The research tree hides the canvas camera while it is open, and Close brings it back.
        Assert.False(m.canvasCamera.gameObject.activeSelf);

        Monster goblin = m.monstersManager.monstersList[0];
        Unlock(s, "MaxEssence");
        Unlock(s, "goblin_Damage");
        // The stones fall from 10 to 7, so the two nodes cost 3 together. The research test shows
        // MaxEssence costs 1, which leaves 2 for goblin_Damage.
        Assert.Equal((600, 7), (m.stats.maxEssence, m.stats.currentMagicStones));
        // The placed goblin and the goblin prefab both rise to 6, so research changes monsters
        // already placed and those placed later.
        Assert.Equal((6, 6), (goblin.currentDamage, m.monstersManager.monstersPrefabs[0].currentDamage));
        // The arcanist shows one particle per stone.
        Assert.Equal(7, m.buildingsManager.currentArcanist.particle.particleCount);

        s.Run("call ResearchTree Close");
        Assert.True(m.canvasCamera.gameObject.activeSelf);
        s.NoExceptions();
    }

    // Placed under the engine's default particle cap, far above the stones, with no live
    // particles: the cap comes down to the stones and Start runs through.
    [Fact]
    public void ArcanistStartsUnderACapAboveItsLiveParticles()
    {
        using Scene s = NewDungeon();
        Manager m = Manager.instance;
        m.stats.currentMagicStones = 10;
        // Prefab 3 is the arcanist. MainModule is a struct, but in Unity setting a property on it
        // changes the particle system itself, so the prefab's cap becomes 1000 here.
        var prefabParticles = ((Arcanist)m.buildingsManager.buildingsPrefabs[3]).particle.main;
        prefabParticles.maxParticles = 1000;
        PlaceBuilding(s, "arcanist", "Tile_r05_c11");
        // After placement the clone's cap has come down from 1000 to the 10 stones.
        Assert.Equal(10, m.buildingsManager.currentArcanist.particle.main.maxParticles);
        s.NoExceptions();
    }

    [Fact]
    public void ResearchIsRefusedWhenShortUnlockedOrAboveTheRankAndRestoredUnpaid()
    {
        using Scene s = NewDungeon();
        Manager m = Manager.instance;
        Unlock(s, "MaxEssence");
        // A new game has too few magic stones for MaxEssence, so the first try is refused.
        Assert.Equal(1, Count(s, "Not enough Magic Stones"));
        m.stats.currentMagicStones = 5;
        Unlock(s, "MaxEssence");
        // The second try on the same node gives the "already unlocked" message and is not charged.
        Unlock(s, "MaxEssence");
        // EssencePerKill is refused on rank alone, since 4 stones are still left after MaxEssence.
        Unlock(s, "EssencePerKill");
        Assert.Equal(1, Count(s, "This research is already unlocked"));
        Assert.Equal(1, Count(s, "This research needs Dungeon Rank E"));
        Assert.Equal(new[] { "Research_MaxEssence" }, m.researchTree.unlockedNodes.Select(n => n.name));
        // One stone was spent, 5 to 4, and maxEssence rose to 600.
        Assert.Equal((4, 600), (m.stats.currentMagicStones, m.stats.maxEssence));

        m = Reload(s);
        Assert.Equal(new[] { "Research_MaxEssence" }, m.researchTree.unlockedNodes.Select(n => n.name));
        // The loaded game keeps both the unlocked node and its effect, and does not charge for the
        // node again.
        Assert.Equal((4, 600), (m.stats.currentMagicStones, m.stats.maxEssence));
        // Nodes still locked show their locked overlay after a load.
        Assert.True(m.researchTree.allNodes.Single(n => n.name == "Research_EssencePerKill").lockedOverlay.activeSelf);
        s.NoExceptions();
    }

    [Fact]
    public void TransmutatorTurnsEssenceIntoAMagicStone()
    {
        using Scene s = NewDungeon();
        Manager m = Manager.instance;
        PlaceBuilding(s, "transmutator", "Tile_r05_c11");
        Use(s, "Transmutator");
        Assert.True(m.transmutatorInfo.gameObject.activeSelf);
        // The panel shows the price of one conversion, 100 essence.
        Assert.Equal("Spend 100 essence", m.transmutatorInfo.exchangeText.text);
        m.stats.currentEssence = 150;
        // From 150, the first Convert leaves 50 and gives a stone; the second finds 50 below 100
        // and is refused.
        s.Run("call TransmutatorInfo Convert", "call TransmutatorInfo Convert");
        Assert.Equal((50, 1), (m.stats.currentEssence, m.stats.currentMagicStones));
        Assert.Equal(1, Count(s, "Not enough Essence"));
        // Only the successful conversion needs to have set the Activate trigger.
        Assert.Equal("Activate", m.buildingsManager.currentTransmutator.animator.lastTrigger);
        s.NoExceptions();
    }

    [Fact]
    public void InfuserGivesAMonsterTypeItsElementKeptInTheSave()
    {
        using Scene s = NewDungeon();
        Manager m = Manager.instance;
        PlaceMonster(s, "goblin", "Tile_r04_c09");
        PlaceMonster(s, "imp", "Tile_r04_c10");
        PlaceBuilding(s, "magicinfuser", "Tile_r05_c11");
        Use(s, "MagicInfuser");
        MagicInfuserInfo info = m.magicInfuserInfo;
        Assert.True(info.gameObject.activeSelf);
        // The infuser lists one active card per monster type placed, goblin then imp, and selects
        // the first one.
        Assert.Equal(new[] { "Infuse_Goblin", "Infuse_Imp" }, info.monstersInfuserList.Where(c => c.gameObject.activeSelf).Select(c => c.name));
        Assert.Equal("Goblin", info.monsterName.text);

        s.Run("call MagicInfuserInfo SelectElement Element_Fire", "call MagicInfuserInfo InfuseAll");
        // Run on the live Manager and again on the reloaded one, so the same checks prove the save
        // kept the infusion.
        void Check(Manager game)
        {
            MonstersManager monsters = game.monstersManager;
            // InfuseAll gave Fire to the selected type, the goblin, both on its prefab and on the
            // goblin already placed.
            Assert.Equal(Element.Fire, monsters.monstersPrefabs[0].MagicElement);
            // The goblin was placed first and, as the expected order shows, has the lower id; the
            // imp keeps None.
            Assert.Equal(new[] { Element.Fire, Element.None }, monsters.monstersList.OrderBy(x => x.id).Select(x => x.MagicElement));
            // The infuser's elements array is indexed by the element's value minus one.
            Assert.True(game.buildingsManager.currentMagicInfuser.elements[(int)Element.Fire - 1].activeSelf);
        }
        Check(m);
        // Only the goblin type was infused; the imp prefab is untouched.
        Assert.Equal(Element.None, m.monstersManager.monstersPrefabs[1].MagicElement);
        Check(Reload(s));
        s.NoExceptions();
    }

    [Fact]
    public void WarRoomSendsRaidsThatTravelDayByDayAndBringLootOnlyFromSuccess()
    {
        using Scene s = NewDungeon();
        Manager m = Manager.instance;
        PlaceBuilding(s, "warroom", "Tile_r05_c11");
        Use(s, "WarRoom");
        Assert.True(m.raids.gameObject.activeSelf);
        // Eaglehorn (difficulty 20, 2 days) with one raider of power 25; village 1 (3 days) with none.
        int essence = m.stats.currentEssence;
        // Raider type 1 goes to Eaglehorn; Village_1 is started with no raiders at all.
        s.Run("call VillageInfo ShowInfo Village_0", "call VillageInfo AddRaider 1", "call Raids StartRaid",
            "call VillageInfo ShowInfo Village_1", "call Raids StartRaid", "call Raids Close");
        // Only the one raider was charged; starting a raid costs nothing else.
        Assert.Equal(essence - m.raids.raidersList[1].raiderCost, m.stats.currentEssence);
        // Power 25 against difficulty 20 gives 125%, capped at 100; with no raiders the chance is
        // 0.
        Assert.Equal((100, 0), (m.raids.villages[0].raidSuccessProbability, m.raids.villages[1].raidSuccessProbability));
        // A raid with no chance still starts, and its party shows on the map.
        Assert.True(m.raids.villages.Take(2).All(v => v.raidInProgress && v.raidParty.gameObject.activeSelf));

        Day(s);
        m = Reload(s);
        Village eaglehorn = m.raids.villages[0], village = m.raids.villages[1];
        Assert.True(eaglehorn.raidInProgress && village.raidInProgress);
        // Each day takes one from the days left, 2 to 1 and 3 to 2, and the save keeps the counts.
        Assert.Equal((1, 2), (eaglehorn.raidDaysRemaining, village.raidDaysRemaining));
        // After one day the party is on the second point of its travel path.
        Assert.Same(eaglehorn.raidParty.villageTravelPath[1], eaglehorn.raidParty.currentTravelPath);
        Assert.True(m.buildingsManager.currentWarRoom.pins[0].activeSelf);

        Day(s);
        // With its days used up, Eaglehorn's raid ends, shows "Raid completed" and leaves a reward
        // waiting.
        Assert.True(eaglehorn.rewardAvailable && !eaglehorn.raidInProgress && village.raidInProgress);
        Assert.Equal(1, Count(s, "Raid completed"));
        Day(s);
        // On the third day village 1's party reaches the last point of its path.
        Assert.Same(village.raidParty.villageTravelPath.Last(), village.raidParty.currentTravelPath);

        int gold = m.stats.currentGold, stones = m.stats.currentMagicStones;
        Use(s, "WarRoom");
        s.Run("call RaidParty_0 ShowInfo");
        Assert.Equal("SUCCESS!", m.raids.summary.status.text);
        // The loot is paid when the summary opens, not when the raid ends.
        Assert.Equal((gold + eaglehorn.goldLooted, stones + eaglehorn.magicStonesLooted), (m.stats.currentGold, m.stats.currentMagicStones));
        s.Run("call RaidParty_1 ShowInfo");
        Assert.Equal("FAILURE!", m.raids.summary.status.text);
        // The failed raid adds no gold.
        Assert.Equal(gold + eaglehorn.goldLooted, m.stats.currentGold);
        // Viewing both summaries clears each reward flag and the war room's icon.
        Assert.False(eaglehorn.rewardAvailable || village.rewardAvailable || m.buildingsManager.currentWarRoom.rewardAvailableIcon.activeSelf);
        s.NoExceptions();
    }

    [Fact]
    public void RaidChanceFollowsPowerAgainstDifficultyAndUnsentRaidersAreRefunded()
    {
        using Scene s = NewDungeon();
        Manager m = Manager.instance;
        PlaceBuilding(s, "warroom", "Tile_r05_c11");
        Use(s, "WarRoom");
        s.Run("call VillageInfo ShowInfo Village_1");
        VillageInfo info = m.raids.villageInfo;
        Village village = m.raids.villages[1];
        int essence = m.stats.currentEssence;

        // Difficulty 50: power 10 gives 20%, 60 is capped at 100%, 35 gives 70%.
        s.Run("call VillageInfo AddRaider 0");
        Assert.Equal((20, "Success rate: 20%"), (info.currentProbability, info.probability.text));
        // Two type 1 raiders of power 25 bring the total to 60, 120%, which is capped.
        s.Run("call VillageInfo AddRaider 1", "call VillageInfo AddRaider 1");
        Assert.Equal(100, info.currentProbability);
        s.Run("call VillageInfo RemoveRaider 1");
        // Removing one leaves 10 + 25 = 35 power, which gives 70%.
        Assert.Equal((70, 35), (info.currentProbability, village.currentRaidersPower));
        Assert.Equal(new[] { 1, 1, 0 }, village.raidersCount);
        Assert.Equal(("1", "1"), (m.raids.raidersList[0].raiderCountText.text, m.raids.raidersList[1].raiderCountText.text));
        // The remaining raiders cost 35 together; the removed one's cost came back.
        Assert.Equal(essence - 35, m.stats.currentEssence);

        m.stats.currentEssence = 20;
        s.Run("call VillageInfo AddRaider 2");
        Assert.Equal(1, Count(s, "Not enough Essence"));
        // Raider type 2 costs more than 20, so the add is refused and nothing is counted.
        Assert.Equal(0, village.raidersCount[2]);

        s.Run("call Raids Close");
        Assert.False(m.raids.gameObject.activeSelf);
        // Closing without starting a raid refunds the raiders still chosen: 20 + 35 = 55, and
        // power and counts go back to 0.
        Assert.Equal((55, 0), (m.stats.currentEssence, village.currentRaidersPower));
        Assert.Equal(new[] { 0, 0, 0 }, village.raidersCount);
        s.NoExceptions();
    }

    [Fact]
    public void MerchantComesAfterTenDaysSellsForGoldAndLeavesAfterThree()
    {
        using Scene s = NewDungeon();
        Manager m = Manager.instance;
        TravelingMerchant merchant = m.travelingMerchant;
        TravelingMerchantInfo shop = merchant.info;
        // Nine days are not enough; the tenth Day makes the merchant arrive.
        for (int d = 0; d < 9; d++) Day(s);
        Assert.False(merchant.gameObject.activeSelf);
        Day(s);
        Assert.True(merchant.gameObject.activeSelf);
        Assert.Equal(1, Count(s, "Traveling Merchant arrived"));
        // Stock at rank F: 30-49 essence, 5-9 souls, 2 magic stones.
        Assert.InRange(shop.maxSoulsCount, 5, 9);
        Assert.Equal(2, shop.maxMagicStonesCount);

        // The first click starts the dialog, its lines go on with clicks, then the shop opens.
        s.Run("click TravelingMerchant");
        Assert.True(shop.dialog.gameObject.activeSelf);
        // Up to ten clicks, stopping as soon as the dialog closes and the shop opens.
        for (int i = 0; i < 10 && shop.dialog.gameObject.activeSelf; i++) s.Run("click");
        Assert.True(shop.gameObject.activeSelf && shop.infoHolder.activeSelf);

        m.stats.currentGold = 20;
        s.Run("call TravelingMerchantInfo UpdateMagicStonesAmount 1", "call TravelingMerchantInfo Buy");
        // One magic stone costs more than 20 gold, so the buy is refused and nothing changes.
        Assert.Equal((20, 0), (m.stats.currentGold, m.stats.currentMagicStones));
        Assert.Equal(1, Count(s, "Not enough Gold"));
        int souls = m.stats.currentSouls;
        s.Run("call TravelingMerchantInfo UpdateMagicStonesAmount -1", "call TravelingMerchantInfo UpdateSoulsAmount 2", "call TravelingMerchantInfo Buy");
        // Two souls take 20 gold down to 10, so a soul costs 5.
        Assert.Equal((10, souls + 2), (m.stats.currentGold, m.stats.currentSouls));
        // A finished purchase resets the chosen amounts, so the total reads 0.
        Assert.Equal("TOTAL: 0", shop.totalText.text);

        // A soul chosen but not bought is not charged when the merchant comes back.
        s.Run("call TravelingMerchantInfo UpdateSoulsAmount 1", "call TravelingMerchantInfo HideInfo");
        Day(s);
        Day(s);
        Assert.True(merchant.gameObject.activeSelf);
        Day(s);
        // After arriving the merchant stays through two more Day calls and leaves on the third.
        Assert.False(merchant.gameObject.activeSelf);
        Assert.Equal(1, Count(s, "Traveling Merchant departed"));
        // Ten more days bring it back, as on the first visit.
        for (int d = 0; d < 10; d++) Day(s);
        Assert.True(merchant.gameObject.activeSelf);
        s.Run("click TravelingMerchant", "call TravelingMerchantInfo Buy");
        Assert.True(shop.infoHolder.activeSelf);
        // Buy with nothing chosen leaves the gold at 10, so the soul left in the cart earlier was
        // cleared.
        Assert.Equal((10, "TOTAL: 0"), (m.stats.currentGold, shop.totalText.text));
        s.NoExceptions();
    }

    [Fact]
    public void CrowNestShowsTheNextPartiesAtItsEntrance()
    {
        using Scene s = NewDungeon();
        Manager m = Manager.instance;
        // A crow nest is placed on its own CrowNestTile, not on a dungeon tile.
        PlaceBuilding(s, "crownest", "CrowNestTile_0");
        CrowNest nest = Assert.Single(m.buildingsManager.crowNestsList);
        CrowNestInfo info = nest.info;
        // The nest's panel is the first one the buildings manager holds.
        Assert.Same(m.buildingsManager.crowNestsInfosList[0], info);

        Day(s);
        // Only parties that use the panel's entrance count toward the number shown.
        int members = m.partyManager.parties.Where(p => p.entrance == info.entrance).Sum(p => p.membersCount);
        Assert.True(members > 1 && info.gameObject.activeSelf);
        Assert.Equal(members + " adventurers", info.adventurersCount.text);
        // The nest also plays its Warning animation once parties are known.
        Assert.Equal("Warning", nest.animator.lastTrigger);

        // On a boss day the panel names the boss instead.
        m.partyManager.spawnBoss = true;
        m.partyManager.bossEntrance = info.entrance;
        // Clicking the nest refreshes its panel, which now shows the boss flags set just above.
        s.Run("click CrowNest(Clone)");
        Assert.Equal("BOSS", info.adventurersCount.text);
        s.NoExceptions();
    }
}
