// The editor, paths, validation, core, chest, monsters, buildings and expansions,
// through the Game scene's builder and the host's commands; then the rules they rest on: each
// manager's placement checks, path validation, path pieces, links and erasing, tiles across a save.
using System.Linq;
using UnityEngine;
using Xunit;
using V = PathsManager.PathValidation;

public class DungeonEditTests
{
    /// <summary>
    /// Five tiles along row 4, dragged west from the entrance at column 12 to column 8; each step
    /// of the drag links the tile to the one before it.
    /// </summary>
    const string Corridor = "drag Tile_r04_c12 Tile_r04_c11 Tile_r04_c10 Tile_r04_c09 Tile_r04_c08";
    /// <summary>
    /// Edit choice 1 is path drawing (the first test checks that it sets EditChoices.Path), so
    /// every drag after these lines lays or erases paths.
    /// </summary>
    static readonly string[] PathMode = { "call Editor OpenEditor", "call Editor ChangeEditChoice 1" };

    /// <summary>
    /// Every test reads the managers through this singleton, so each assertion sees the scene that
    /// was loaded last.
    /// </summary>
    static Manager M => Manager.instance;

    /// <summary>
    /// Starts the Game scene fresh: newGame is set before Load, whereas the save test clears it and
    /// picks a slot so that the same Load restores a save instead.
    /// </summary>
    static Scene NewGame()
    {
        var s = new Scene();
        SceneManagerStatic.newGame = true;
        s.Load("Game");
        // The 1.5 seconds let the scene finish starting up, which includes the first path
        // validation, before a test acts on it.
        s.Wait(1.5f);
        return s;
    }

    // A new game with a corridor from the entrance (column 12) to column 8 and the core on column 8.
    static Scene Dungeon()
    {
        Scene s = NewGame();
        s.Run(PathMode);
        // Edit choice 2 places the core, so the click puts it on the corridor's west end.
        s.Run(Corridor, "call Editor ChangeEditChoice 2", "click Tile_r04_c08");
        return s;
    }

    // "r04_c10" is the tile Tile_r04_c10; other names are taken as they are.
    static Tile T(string name) => Commands.Find((name.StartsWith("r") ? "Tile_" : "") + name).GetComponent<Tile>();

    /// <summary>
    /// Gives the chosen prefab and its turn as one string, such as "PathCorner 0", so a piece can
    /// be checked with a single Assert.Equal.
    /// </summary>
    static string Piece(Tile t) => t.pathPrefab.name + " " + t.pathRotation;

    // What the console said while the lines ran.
    static string Said(Scene s, params string[] lines)
    {
        // The length of the output before the lines run marks where this call's text begins, so a
        // message already printed earlier cannot satisfy a later Contains.
        int from = s.Output.ToString().Length;
        s.Run(lines);
        return s.Output.ToString().Substring(from);
    }

    // Clicks each tile in turn: each is refused with its message ("" for none) and nothing placed.
    static void Refused(Scene s, params (string tile, string message)[] cases)
    {
        // An empty message means the click must print no "[console]" line at all, which is how
        // silent refusals are checked.
        foreach (var (name, message) in cases)
        {
            Tile tile = T(name);
            (Entity entity, int monsters) = (tile.entityInTile, tile.monsters.Count);
            // The tile's entity and monster count are taken before the click, so the second
            // assertion proves the refused click placed nothing and removed nothing.
            string said = Said(s, "click " + tile.name);
            Assert.True(message == "" ? !said.Contains("[console]") : said.Contains(message), name + ": " + said);
            Assert.True(tile.entityInTile == entity && tile.monsters.Count == monsters, name);
        }
    }

    // Monsters mode with a goblin held, placed on each tile given.
    static void Goblins(Scene s, params string[] tiles)
    {
        // Edit choice 3 is monsters mode, and CreateMonster sets the goblin as the held monster;
        // each click after that buys one goblin and places it.
        s.Run("call Editor ChangeEditChoice 3", "call MonstersManager CreateMonster goblin");
        s.Run(tiles.Select(t => "click Tile_" + t).ToArray());
    }

    // A press on a tile with the pointer on a point (host clicks pick their spots); what was said.
    static string PressAt(Scene s, string tile, Vector3 at)
    {
        int from = s.Output.ToString().Length;
        // The pointer is moved to the screen spot of the world point first, and a frame runs so
        // that the position is read before the press, because the tile's OnMouseDown depends on
        // where the pointer is.
        Input.mousePosition = Camera.Main.WorldToScreenPoint(at);
        s.Commands.Frame();
        Input.Press(0);
        // The tile's OnMouseDown is queued between press and release, each with its own frame, the
        // same order a real click goes through.
        Engine.QueueMouse(T(tile).gameObject, "OnMouseDown");
        s.Commands.Frame();
        Input.Release(0);
        s.Commands.Frame();
        return s.Output.ToString().Substring(from);
    }

    // ---- through the scene and the commands ----

    [Fact]
    public void EditorOpensTabsAndChoicesAndClosesHidingTiles()
    {
        using Scene s = NewGame();
        Editor editor = M.editor;
        s.Run("call Editor OpenEditor", "call Editor ChooseTab 1", "call Editor ChangeEditChoice 1");
        // Tab 1 shows its content while the tab row hides, and choosing a tool puts the game into
        // edit mode.
        Assert.True(editor.editorOpen && editor.tabsContent[1].activeSelf && !editor.tabsHolder.activeSelf && M.inEditMode);
        Assert.Equal(Editor.EditChoices.Path, editor.editChoice);
        // While editing, every tile is on layer 0 with an opaque border; after closing, every tile
        // moves to layer 2 and its border goes fully transparent.
        Assert.All(M.tiles, t => Assert.True(t.gameObject.layer == 0 && t.border.color.a == 1));

        // ShowTabs runs before closing so that the tab row is expected active afterwards; the 0.5
        // s wait lets the close finish before the editor is expected inactive.
        s.Run("call Editor ShowTabs", "call Editor CloseEditor", "wait 0.5");
        Assert.Equal(Editor.EditChoices.None, editor.editChoice);
        Assert.False(M.inEditMode || editor.editorOpen || editor.gameObject.activeSelf);
        Assert.True(editor.tabsHolder.activeSelf && editor.buttons.gameObject.activeSelf);
        Assert.All(M.tiles, t => Assert.True(t.gameObject.layer == 2 && t.border.color.a == 0));

        // Opened again while it still slides out, it stays open.
        s.Run("call Editor OpenEditor", "call Editor CloseEditor", "wait 0.1", "call Editor OpenEditor", "wait 0.5");
        Assert.True(editor.editorOpen && editor.gameObject.activeSelf);
        s.NoExceptions();
    }

    [Fact]
    public void DraggingLinksTilesAndLaysTheirPieces()
    {
        using Scene s = NewGame();
        s.Run(PathMode);
        // This drag turns at column 10 and runs north to row 2, so c10 gets a corner and r02_c10
        // an end.
        s.Run("drag Tile_r04_c12 Tile_r04_c11 Tile_r04_c10 Tile_r03_c10 Tile_r02_c10");
        Tile c11 = T("r04_c11"), c10 = T("r04_c10");
        // Neighbours are held as Up, Right, Down, Left: c11 has the entrance (c12) on its right
        // and c10 on its left.
        Assert.Equal(new[] { null, T("r04_c12"), null, c10 }, c11.directions);
        Assert.Equal(new[] { T("r03_c10"), c11, null, null }, c10.directions);
        // The entrance counts its door (east) as linked.
        Assert.Equal(new[] { "PathStraight 90", "PathStraight 90", "PathCorner 0", "PathStraight 0", "PathEnd 180" },
            new[] { "r04_c12", "r04_c11", "r04_c10", "r03_c10", "r02_c10" }.Select(n => Piece(T(n))));
        // The placed path object records its tile and sits at the tile's position.
        Assert.Same(c10, c10.path.tile);
        Assert.True(c10.transform.position == c10.path.transform.position);
        // The whole five-tile drag plays that clip exactly once, not once per tile.
        Assert.Equal(1, M.soundManager.fxSource.oneShots.Count(c => c == M.soundManager.fxList[36]));
        // When the drag ends, the selection state is cleared and no tiles are left waiting for an
        // update.
        Assert.False(M.pathsManager.isSelecting || M.pathsManager.tilesToUpdate.Count > 0);
        s.NoExceptions();
    }

    [Fact]
    public void DungeonIsValidOnlyWithTheCoreReachableAndNoMonstersAtTheEntrance()
    {
        using Scene s = NewGame();
        PathsManager paths = M.pathsManager;
        // A new game has no core, so validation fails with CoreError and prints its message while
        // the scene loads.
        Assert.Equal((V.Invalid, V.CoreError), (paths.isValid, paths.isCorePathValid));
        Assert.Contains("[console] Invalid path to Core", s.Output.ToString());

        s.Run(PathMode);
        s.Run(Corridor, "call Editor ChangeEditChoice 2", "click Tile_r04_c08");
        // Placing the core on the corridor's end makes the dungeon valid and clears the stored
        // core message.
        Assert.Equal(V.Valid, paths.isValid);
        Assert.True(paths.pathToCoreValidationInfo == null);

        // Cut, the corridor no longer joins the core; joined again through r05_c09, it does.
        Assert.Contains("[console] Invalid path to Core", Said(s, "call Editor ChangeEditChoice 1", "drag Tile_r04_c09 Tile_r04_c10"));
        Assert.Equal((V.Invalid, V.CoreError), (paths.isValid, paths.isCorePathValid));
        // Starting on the empty r05_c09, the drag links r05_c09 to c09 and c09 back to c10, so the
        // core is reached again.
        s.Run("drag Tile_r05_c09 Tile_r04_c09 Tile_r04_c10");
        Assert.Equal(V.Valid, paths.isValid);

        Goblins(s, "r04_c10");
        Monster goblin = M.monstersManager.monstersList[0];
        // The goblin is added to the entrance's list by hand because placing it there is refused
        // (see the monsters refusal test); only validation catches it.
        T("r04_c12").monsters.Add(goblin);
        Assert.Contains("Monsters are not allowed at the Dungeon entrance", Said(s, "call PathsManager ValidatePath"));
        Assert.Equal((V.Invalid, V.EntranceError), (paths.isValid, paths.isCorePathValid));
        T("r04_c12").monsters.Remove(goblin);
        s.Run("call PathsManager ValidatePath");
        Assert.Equal(V.Valid, paths.isValid);
        Assert.True(paths.entranceWithMonstersInfo == null);

        // A chest on a piece that touches no other path is out of reach.
        s.Run("call Editor ChangeEditChoice 1", "drag Tile_r02_c08 Tile_r02_c09", "call Editor ChangeEditChoice 5");
        Assert.Contains("[console] Invalid path to Treasure Chest", Said(s, "click Tile_r02_c08"));
        // The core path stays valid while the whole dungeon is invalid, so the chest's reach is
        // judged apart from isCorePathValid.
        Assert.Equal((V.Invalid, V.Valid), (paths.isValid, paths.isCorePathValid));
        s.NoExceptions();
    }

    [Fact]
    public void CoreIsPlacedMovedAndRemoved()
    {
        using Scene s = Dungeon();
        CoreManager cores = M.coreManager;
        Core core = cores.core;
        Assert.Same(core, T("r04_c08").entityInTile);

        // The core is clicked with the editor closed, which opens its info panel.
        s.Run("call Editor CloseEditor", "click Core(Clone)");
        Assert.True(cores.coreInfo.gameObject.activeSelf);
        Assert.Equal("500", cores.coreInfo.hp.text);

        // PickUp holds the core and the next tile click drops it there; after the move the game is
        // out of edit mode and validation has followed the core to its new tile.
        s.Run("call CoreInfo PickUp", "click Tile_r04_c10");
        Assert.False(cores.corePickUp || M.inEditMode);
        Assert.Null(T("r04_c08").entityInTile);
        Assert.Same(core, T("r04_c10").entityInTile);
        Assert.True(T("r04_c10").transform.position == core.transform.position);
        Assert.Same(T("r04_c10"), M.pathsManager.coreTile);
        Assert.Equal(V.Valid, M.pathsManager.isValid);

        // Selling deactivates the core object instead of clearing the manager's field, then
        // validation runs again: the dungeon turns invalid and a core message is stored.
        s.Run("click Core(Clone)", "call CoreInfo Sell");
        Assert.False(core.gameObject.activeSelf);
        Assert.True(T("r04_c10").entityInTile == null && M.pathsManager.coreTile == null);
        Assert.Equal(V.Invalid, M.pathsManager.isValid);
        Assert.NotNull(M.pathsManager.pathToCoreValidationInfo);
        s.NoExceptions();
    }

    [Fact]
    public void TreasureChestIsPlacedMovedAndRemoved()
    {
        using Scene s = Dungeon();
        TreasureChestManager chests = M.treasureChestManager;
        // r04_c09 is a corridor tile between the core and the entrance.
        s.Run("call Editor ChangeEditChoice 5", "click Tile_r04_c09");
        Assert.Same(chests.treasureChest, T("r04_c09").entityInTile);
        Assert.Same(T("r04_c09"), M.pathsManager.treasureChestsTile);
        Assert.Equal(V.Valid, M.pathsManager.isValid);

        s.Run("call Editor CloseEditor", "click TreasureChest(Clone)");
        Assert.True(chests.treasureChestInfo.gameObject.activeSelf);
        Assert.Equal("Capacity: 500", chests.treasureChestInfo.capacity.text);

        // The chest moves as the core does, and the paths manager's chest tile follows it.
        s.Run("call TreasureChestInfo PickUp", "click Tile_r04_c10");
        Assert.False(chests.treasureChestPickUp);
        Assert.Null(T("r04_c09").entityInTile);
        Assert.Same(chests.treasureChest, T("r04_c10").entityInTile);
        Assert.Same(T("r04_c10"), M.pathsManager.treasureChestsTile);

        s.Run("click TreasureChest(Clone)", "call TreasureChestInfo Sell");
        // Unlike the core, the sold chest leaves the manager's field null.
        Assert.True(chests.treasureChest == null && T("r04_c10").entityInTile == null);
        Assert.Null(M.pathsManager.treasureChestsTile);
        s.NoExceptions();
    }

    [Fact]
    public void MonstersAreBoughtAndPlacedUntilShortOrTheTileIsFull()
    {
        using Scene s = Dungeon();
        MonstersManager monsters = M.monstersManager;
        // Tab 1 is the one the monsters tools sit on.
        s.Run("call Editor ChooseTab 1", "call Editor ChangeEditChoice 3", "call MonstersManager CreateMonster goblin");
        // Three clicks on the same tile buy and place three goblins; together they leave 170
        // Essence.
        s.Run("click Tile_r04_c10", "click Tile_r04_c10", "click Tile_r04_c10");
        Assert.Equal(170, M.stats.currentEssence);
        Tile c10 = T("r04_c10");
        Assert.Equal(3, c10.monsters.Count);
        // The manager's list holds the same monsters, in the same order as the tile's list.
        Assert.Equal(c10.monsters, monsters.monstersList);
        // Each placed monster has its navigation agent on, a solid (non-trigger) collider and a
        // reference to its tile.
        Assert.All(c10.monsters, m => Assert.True(m.agent.enabled && !m.mainCollider.isTrigger && m.currentTile == c10));

        // A fourth goblin on the tile is refused, so three is the limit per tile.
        Assert.Contains("Monster limit reached in path", Said(s, "click Tile_r04_c10"));
        // The dragon is refused for Souls, and the check below shows the refusal spent neither
        // Essence nor Souls.
        Assert.Contains("Not enough Souls", Said(s, "call MonstersManager CreateMonster dragon", "click Tile_r04_c09"));
        Assert.Equal((170, 20), (M.stats.currentEssence, M.stats.currentSouls));
        Assert.Empty(T("r04_c09").monsters);
        s.NoExceptions();
    }

    [Fact]
    public void MonsterIsInspectedMovedSoldAndEvolved()
    {
        using Scene s = Dungeon();
        Goblins(s, "r04_c10", "r04_c11");
        s.Run("call Editor CloseEditor", "wait 0.5");
        Monster goblin = T("r04_c10").monsters[0];
        MonsterInfo info = M.monstersManager.monsterInfo;
        // The goblin is clicked directly, since it stands on a tile and is not named by a command.
        s.Commands.Click(goblin.gameObject);
        Assert.Same(goblin, info.currentMonster);
        Assert.Equal("Goblin", info.monsterName.text);
        // The evolve button stays hidden until the research for the next form is unlocked.
        Assert.True(goblin.selection.activeSelf && info.buttons.activeSelf && !info.evolveButton.gameObject.activeSelf);

        s.Run("call MonsterInfo PickUp", "click Tile_r04_c09");
        Assert.Same(goblin, Assert.Single(T("r04_c09").monsters));
        Assert.Empty(T("r04_c10").monsters);
        // The moved goblin ends up inside the new tile's collider bounds, not just in the tile's
        // list.
        Assert.True(T("r04_c09").mainCollider.bounds.Contains(goblin.transform.position));
        Assert.Contains(goblin, M.monstersManager.monstersList);
        Assert.False(M.monstersManager.monsterPickedUp || M.inEditMode);

        s.Commands.Click(goblin.gameObject);
        s.Run("call MonsterInfo Sell");
        Assert.Equal(190, M.stats.currentEssence);
        Assert.Empty(T("r04_c09").monsters);
        // A sold monster leaves both its tile and the manager's list.
        Assert.DoesNotContain(goblin, M.monstersManager.monstersList);

        // Evolving needs the research node of the next form.
        (M.stats.dungeonRank, M.stats.currentMagicStones) = (Manager.Ranks.E, 3);
        s.Run("call ResearchTree UnlockNode " + M.researchTree.allNodes.FindIndex(n => n.name == "Research_Evolve_hobgoblin"), "wait 1");
        s.Commands.Click(T("r04_c11").monsters[0].gameObject);
        Assert.True(info.evolveButton.gameObject.activeSelf);
        s.Run("call MonsterInfo Evolve");
        // Evolving replaces the goblin with a new Hobgoblin object in its tile, in the manager's
        // list and in the open info panel; Essence falls from the 190 left after the sale to 160.
        Monster evolved = Assert.Single(T("r04_c11").monsters);
        Assert.IsType<Hobgoblin>(evolved);
        Assert.Equal(new[] { evolved }, M.monstersManager.monstersList);
        Assert.Equal((160, 15), (M.stats.currentEssence, M.stats.currentSouls));
        Assert.Same(evolved, info.currentMonster);
        s.NoExceptions();
    }

    [Fact]
    public void BuildingIsBoughtBuffsLinkedTilesMovesSellsAndIsUsed()
    {
        using Scene s = Dungeon();
        Goblins(s, "r04_c10");
        Monster goblin = T("r04_c10").monsters[0];
        // Tab 3 and edit choice 6 are the building tools; the armory goes on c09, which is linked
        // to the goblin's tile c10.
        s.Run("call Editor ChooseTab 3", "call Editor ChangeEditChoice 6", "call BuildingsManager CreateBuilding armory", "click Tile_r04_c09");
        Building armory = (Building)T("r04_c09").entityInTile;
        Assert.Equal((140, 80), (M.stats.currentEssence, M.stats.currentGold));
        // The armory buffs monsters on linked tiles, here 10 extra hp, and the buffed tile records
        // the armory.
        Assert.Equal(10, goblin.BuffHp);
        Assert.Contains(armory, T("r04_c10").buffedBy);

        s.Run("call Editor CloseEditor", "click Armory(Clone)");
        Assert.Equal("+10% hp", M.buildingsManager.buildingInfo.buff.text);
        // Picking the armory up removes its buff while it is held; dropping it on c11, which is
        // also linked to c10, puts the buff back.
        s.Run("call BuildingsInfo PickUp");
        Assert.Equal(0, goblin.BuffHp);
        s.Run("click Tile_r04_c11");
        Assert.True(T("r04_c11").entityInTile is Armory && T("r04_c09").entityInTile == null);
        Assert.Equal(10, goblin.BuffHp);
        // Moving a building costs nothing: Essence and Gold are unchanged from the purchase.
        Assert.Equal((140, 80), (M.stats.currentEssence, M.stats.currentGold));

        s.Run("click Armory(Clone)", "call BuildingsInfo Sell");
        // The sale adds back the 50 Essence and 20 Gold the armory took, removes the buff and
        // empties the buildings list.
        Assert.Equal((190, 100), (M.stats.currentEssence, M.stats.currentGold));
        Assert.Equal(0, goblin.BuffHp);
        Assert.Null(T("r04_c11").entityInTile);
        Assert.Empty(M.buildingsManager.buildingsList);

        // Buildings have their own action: the transmutator's Use opens its panel.
        s.Run("call Editor OpenEditor", "call Editor ChangeEditChoice 6", "call BuildingsManager CreateBuilding transmutator", "click Tile_r04_c09",
            "call Editor CloseEditor", "click Transmutator(Clone)", "call BuildingsInfo Use");
        Assert.True(M.transmutatorInfo.gameObject.activeSelf);
        s.NoExceptions();
    }

    [Fact]
    public void ExpansionIsBoughtWithGoldByItsDistanceToTheEntrance()
    {
        using Scene s = NewGame();
        Tile tile = T("r00_c12");
        // ShowExpansions lists the tiles that can be bought, and each shows its price; the wait
        // lets the list appear.
        s.Run("call Editor OpenEditor", "call Expansion ShowExpansions", "wait 0.5");
        // Four cells (15 units) from the entrance: 15² - 100.
        Assert.Equal(125, tile.tilePrice.cost);
        // With the starting Gold the price cannot be paid; the refusal keeps the tile on offer.
        Assert.Contains("Not enough Gold", Said(s, "click Tile_r00_c12"));
        Assert.Contains(tile, M.dungeonExpansion.availableExpansions);

        // GainGold 100 makes the price affordable and the purchase leaves 75, so 125 was taken
        // once.
        s.Run("call Stats GainGold 100", "click Tile_r00_c12", "call Expansion Cancel");
        Assert.Equal(75, M.stats.currentGold);
        Assert.DoesNotContain(tile, M.dungeonExpansion.availableExpansions);
        // A bought tile joins the dungeon's tiles under the tiles holder and drops its price tag.
        Assert.Contains(tile, M.tiles);
        Assert.Same(M.tilesHolder.transform, tile.transform.parent);
        Assert.True(tile.tilePrice == null && tile.gameObject.activeInHierarchy);

        s.Run("call Editor ChangeEditChoice 1", "drag Tile_r00_c12 Tile_r01_c12");
        // The new tile can be linked like any other: it becomes r01_c12's Up neighbour.
        Assert.Same(tile, T("r01_c12").directions[0]);
        s.NoExceptions();
    }

    // ---- the rules ----

    [Fact]
    public void CoreAndChestRefuseTilesWithTheirMessages()
    {
        using Scene s = Dungeon();
        Goblins(s, "r04_c10");
        s.Run("call Editor ChangeEditChoice 2");
        // A core already stands on the dungeon, so a second one is refused before any tile check.
        Refused(s, ("r04_c09", "You can only place 1 Core"));
        // Holding the core allows the per-tile checks to be reached: a tile with no path, the
        // entrance and a tile with monsters are each refused with their own message.
        s.Run("call CoreInfo PickUp");
        Refused(s, ("r05_c10", "There is no path to place the Core"), ("r04_c12", "The Core cannot be placed at the Dungeon entrance"),
            ("r04_c10", "You cannot do that, there are monsters placed here"));
        // The held core goes to c09, then chest mode runs the same checks, now including a tile
        // already occupied by the core.
        s.Run("click Tile_r04_c09", "call Editor ChangeEditChoice 5");
        Refused(s, ("r05_c10", "There is no path to place the Treasure Chest"), ("r04_c09", "This path is already occupied"),
            ("r04_c10", "You cannot do that, there are monsters placed here"));
        // The chest, unlike the core, may stand on the entrance.
        s.Run("click Tile_r04_c12");
        // After the chest stands on the entrance, any further chest is refused, and both objects
        // have stayed where they were put.
        Refused(s, ("r04_c11", "You can only place 1 Treasure Chest"));
        Assert.Same(M.treasureChestManager.treasureChest, T("r04_c12").entityInTile);
        Assert.Same(M.coreManager.core, T("r04_c09").entityInTile);
        s.NoExceptions();
    }

    [Fact]
    public void MonstersAndBuildingsRefuseTilesWithTheirMessages()
    {
        using Scene s = Dungeon();
        Goblins(s, "r04_c10");
        // Monsters may stand on a tile next to the core's but not on the core's own tile; a tile
        // with no path is refused without any message.
        Refused(s, ("r04_c12", "Cannot place monsters at the Dungeon entrance"), ("r04_c08", "This path is already occupied"), ("r05_c10", ""));
        // Nor on a monster.
        Assert.Contains("Cannot place monsters here", PressAt(s, "r04_c10", M.monstersManager.monstersList[0].transform.position));
        Assert.Single(M.monstersManager.monstersList);

        // No building chosen yet, then a war room: one only.
        s.Run("call Editor ChangeEditChoice 6");
        // With no building chosen, a click is ignored without a message.
        Refused(s, ("r04_c09", ""));
        s.Run("call BuildingsManager CreateBuilding warroom");
        Refused(s, ("r05_c10", "There is no path to place the building"), ("r04_c12", "Buildings cannot be placed at the Dungeon entrance"),
            ("r04_c10", "You cannot do that, there are monsters placed here"), ("r04_c08", "This path is already occupied"));
        // After the war room is placed, building mode and the war room are chosen again, so the
        // second try reaches the one-per-dungeon check.
        s.Run("click Tile_r04_c09", "call Editor ChangeEditChoice 6", "call BuildingsManager CreateBuilding warroom");
        Refused(s, ("r04_c11", "Cannot place another War Room"));
        // Crow nests go on the crow-nest tiles, one each.
        s.Run("call BuildingsManager CreateBuilding crownest", "click CrowNestTile_0", "call Editor ChangeEditChoice 6", "call BuildingsManager CreateBuilding crownest");
        Refused(s, ("CrowNestTile_0", "There is already a Crow Nest here"));
        // buildingsList holds the war room and the nest, while crowNestsList holds only the nest.
        Assert.Equal(2, M.buildingsManager.buildingsList.Count);
        Assert.Single(M.buildingsManager.crowNestsList);
        s.NoExceptions();
    }

    [Fact]
    public void ValidationFailsWithoutAnEntranceAgentAndKeepsOneMessage()
    {
        using Scene s = Dungeon();
        PathsManager paths = M.pathsManager;
        // Matches console entries by their exact text, so the count below sees only the core
        // message.
        bool CoreMessage(ConsoleInformation i) => i != null && i.informationText.text == "Invalid path to Core";
        // With the entrance's navigation agent off, validation cannot reach the core even though
        // the path is whole.
        paths.dungeonEntrancesOpened[0].agent.enabled = false;
        // Validating twice must still leave a single core message, because a repeated failure does
        // not add a second one.
        s.Run("call PathsManager ValidatePath", "call PathsManager ValidatePath");
        Assert.Equal((V.Invalid, V.CoreError), (paths.isValid, paths.isCorePathValid));
        Assert.Single(M.console.informations, CoreMessage);

        paths.dungeonEntrancesOpened[0].agent.enabled = true;
        // The short wait gives the console time to drop the message once validation passes.
        s.Run("call PathsManager ValidatePath", "wait 0.1");
        Assert.Equal(V.Valid, paths.isValid);
        Assert.DoesNotContain(M.console.informations, CoreMessage);
        s.NoExceptions();
    }

    [Fact]
    public void PathPieceAndTurnFollowTheLinkedSides()
    {
        using Scene s = NewGame();
        Tile tile = T("r02_c09");
        Tile[] around = { T("r01_c09"), T("r02_c10"), T("r03_c09"), T("r02_c08") };
        // Linked sides (Up Right Down Left) -> piece and its counter-clockwise turn.
        var cases = new (string sides, string piece)[]
        {
            ("U", "PathEnd 0"), ("L", "PathEnd 90"), ("D", "PathEnd 180"), ("R", "PathEnd 270"),
            ("UD", "PathStraight 0"), ("RL", "PathStraight 90"),
            ("UR", "PathCorner 0"), ("UL", "PathCorner 90"), ("DL", "PathCorner 180"), ("RD", "PathCorner 270"),
            ("URL", "PathT 0"), ("UDL", "PathT 90"), ("RDL", "PathT 180"), ("URD", "PathT 270"), ("URDL", "PathCross 0"),
        };
        foreach (var (sides, piece) in cases)
        {
            // Each case sets the four neighbours by letter, taking a tile from `around` where the
            // letter is present and null where it is not, before CheckProperPath picks the piece.
            for (int i = 0; i < 4; i++) tile.directions[i] = sides.Contains("URDL"[i]) ? around[i] : null;
            tile.CheckProperPath();
            Assert.Equal(piece, Piece(tile));
        }

        // The old piece goes; with no side linked the last choice stays.
        M.pathsManager.PlacePath(tile);
        Path old = tile.path;
        tile.directions = new Tile[4];
        tile.CheckProperPath();
        // The wait lets the old path object finish being destroyed, so its reference compares
        // equal to null.
        s.Wait(0.1f);
        Assert.True(old == null && tile.path == null);
        Assert.Equal("PathCross 0", Piece(tile));

        // The entrance's door (east) counts as a linked side.
        Tile entrance = T("r04_c12");
        entrance.CheckProperPath();
        // With no links of its own, the entrance counts only its east door and gets the same piece
        // as case "R"; adding Up makes it "UR", a corner at 0.
        Assert.Equal("PathEnd 270", Piece(entrance));
        entrance.directions[0] = T("r03_c12");
        entrance.CheckProperPath();
        Assert.Equal("PathCorner 0", Piece(entrance));
        s.NoExceptions();
    }

    [Fact]
    public void DragFromAPathErasesLinksBothWaysAndBareTilesLoseTheirPiece()
    {
        using Scene s = NewGame();
        s.Run(PathMode);
        // Starting on an empty tile joins the corridor: a cross at column 10.
        s.Run(Corridor, "drag Tile_r03_c10 Tile_r04_c10 Tile_r05_c10");
        Tile c09 = T("r04_c09"), c10 = T("r04_c10"), below = T("r05_c10");
        Assert.Equal("PathCross 0", Piece(c10));
        Assert.Same(c10, below.directions[0]);

        // Starting on the path c09, the drag erases each link it crosses, c09 to c10 and c10 to
        // r05_c10, on both tiles.
        s.Run("drag Tile_r04_c09 Tile_r04_c10 Tile_r05_c10");
        Assert.Equal(new[] { T("r03_c10"), T("r04_c11"), null, null }, c10.directions);
        Assert.Null(c09.directions[1]);
        // c10 keeps Up and Right (a corner at 0), while c09 keeps only Left and becomes an end at
        // 90.
        Assert.Equal(("PathCorner 0", "PathEnd 90"), (Piece(c10), Piece(c09)));
        // r05_c10 has no links left, so its path object and its prefab choice are both cleared.
        Assert.True(below.directions.All(d => d == null) && below.path == null && below.pathPrefab == null);
        // The erased directions are only kept for the length of a drag and are empty once it ends.
        Assert.All(M.tiles, t => Assert.Empty(t.erasedDirections));

        // Over tiles it is not linked to, a drag from a path changes nothing.
        s.Run("drag Tile_r04_c09 Tile_r05_c09");
        Assert.Null(T("r05_c09").path);
        Assert.Equal("PathEnd 90", Piece(c09));

        // Cut off, the entrance keeps its piece toward the door.
        s.Run("drag Tile_r04_c12 Tile_r04_c11");
        // With the link to c11 erased, the entrance still faces its door as an end at 270, while
        // c11 keeps only its link to c10.
        Assert.Equal(("PathEnd 270", "PathEnd 90"), (Piece(T("r04_c12")), Piece(T("r04_c11"))));
        Assert.NotNull(T("r04_c12").path);
        s.NoExceptions();
    }

    [Fact]
    public void TileLinksAndPiecesComeBackFromASave()
    {
        using Scene s = NewGame();
        // An expansion is bought first so that the save must bring back a tile that was not part
        // of the starting layout.
        s.Run("call Stats GainGold 100", "call Editor OpenEditor", "call Expansion ShowExpansions", "wait 0.5", "click Tile_r00_c12", "call Expansion Cancel");
        s.Run(PathMode);
        // The paths are the corridor, a branch through column 10 to r05_c09, and column 12 from
        // the bought tile down to the entrance; the core then goes on c08.
        s.Run(Corridor, "drag Tile_r03_c10 Tile_r04_c10 Tile_r05_c10 Tile_r05_c09", "drag Tile_r00_c12 Tile_r01_c12 Tile_r02_c12 Tile_r03_c12 Tile_r04_c12",
            "call Editor ChangeEditChoice 2", "click Tile_r04_c08");
        // Builds one line per tile, sorted by name: its four neighbour names (blank for none), its
        // prefab name and turn, and whether a path object exists.
        string[] Tiles() => M.tiles.OrderBy(t => t.name)
            .Select(t => t.name + ":" + string.Join(",", t.directions.Select(d => d?.name)) + ":" + t.pathPrefab?.name + t.pathRotation + (t.path != null))
            .ToArray();
        string[] saved = Tiles();
        // The entrance is linked Up and Left and counts its door on the Right, so it has the "URL"
        // piece, PathT 0, with a path object.
        Assert.Contains("Tile_r04_c12:Tile_r03_c12,,,Tile_r04_c11:PathT0True", saved);

        s.Run("call SaveManager SaveGame");
        (SceneManagerStatic.newGame, SceneManagerStatic.slotToLoad) = (false, 1);
        s.Load("Game");
        s.Wait(1.5f);
        // isLoading has gone false before the tiles are compared, so the lines below see the
        // loaded state.
        Assert.False(M.saveManager.isLoading);
        Assert.Equal(saved, Tiles());
        Assert.Contains(T("r00_c12"), M.tiles);
        s.NoExceptions();
    }

    [Fact]
    public void MonstersAreSelectedByCtrlDoubleClickAndBoxAndMovedTogether()
    {
        using Scene s = Dungeon();
        Goblins(s, "r04_c10", "r04_c11");
        s.Run("call MonstersManager CreateMonster imp");
        // The imp is placed by a press at the centre of r04_c09, and monsters mode is still on.
        PressAt(s, "r04_c09", T("r04_c09").transform.position);
        s.Run("call Editor CloseEditor", "wait 0.5");
        Monster[] goblins = { T("r04_c10").monsters[0], T("r04_c11").monsters[0] };
        Monster imp = T("r04_c09").monsters[0];
        MultipleSelection selection = M.multipleSelection;
        MultipleMonstersInfo group = M.monstersManager.multipleMonstersInfo;

        s.Commands.Click(goblins[0].gameObject);
        try
        {
            // Left Control is held for the second click so that the imp is added to the goblin's
            // selection instead of replacing it; finally clears it so the key cannot carry into
            // later clicks.
            Input.held.Add(KeyCode.LeftControl);
            s.Commands.Click(imp.gameObject);
        }
        finally
        {
            Input.held.Clear();
        }
        Assert.Equal(new[] { goblins[0], imp }, selection.targets);
        Assert.Equal("2 monsters selected", group.totalMonsters.text);

        // The wait keeps the two clicks below from pairing with the earlier ones; as a double
        // click they select every goblin, starting with the one clicked.
        s.Wait(1);
        s.Commands.Click(goblins[1].gameObject);
        s.Commands.Click(goblins[1].gameObject);
        Assert.Equal(new[] { goblins[1], goblins[0] }, selection.targets);
        Assert.True(goblins.All(g => g.selection.activeSelf) && !imp.selection.activeSelf);

        // A box over columns 9 and 10 of rows 3 to 5.
        s.Run("wait 1", "drag Tile_r03_c09 Tile_r04_c10 Tile_r05_c10");
        Assert.Equal(new[] { goblins[0], imp }, selection.targets.OrderBy(m => m.name));

        // Both picked-up monsters end on c10, c09 is left empty, the game leaves edit mode, and
        // there are still three monsters in all.
        s.Run("call MultipleMonstersInfo PickUp", "click Tile_r04_c10", "click Tile_r04_c10");
        Assert.Equal(new[] { goblins[0], imp }, T("r04_c10").monsters.OrderBy(m => m.name));
        Assert.Empty(T("r04_c09").monsters);
        Assert.False(M.monstersManager.multipleMonstersPickedUp || M.inEditMode);
        Assert.Equal(3, M.monstersManager.monstersList.Count);

        // A group evolve that none can afford empties the selection and closes its popup.
        (M.stats.dungeonRank, M.stats.currentMagicStones) = (Manager.Ranks.E, 3);
        s.Run("call ResearchTree UnlockNode " + M.researchTree.allNodes.FindIndex(n => n.name == "Research_Evolve_hobgoblin"), "wait 1");
        // With Essence at zero, no goblin can pay for its evolution.
        M.stats.currentEssence = 0;
        s.Commands.Click(goblins[1].gameObject);
        s.Commands.Click(goblins[1].gameObject);
        Assert.Equal(2, selection.targets.Count);
        // The failed group evolve clears the two selected goblins and hides the group panel.
        s.Run("call MultipleMonstersInfo Evolve", "wait 0.5");
        Assert.Empty(selection.targets);
        Assert.False(group.gameObject.activeSelf);
        s.NoExceptions();
    }
}
