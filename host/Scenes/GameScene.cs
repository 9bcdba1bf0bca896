// The Game scene as the editor would have set it up: Manager and every manager, panel and HUD
// part it references, the tile grid with its expansions, entrances and crow-nest tiles, the raid
// map, the merchant, the research tree and the tutorial, wired as the scripts read them. The
// prefabs come from GamePrefabs.Wire.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Ranks = Manager.Ranks;

public static class GameScene
{
    // The grid: 3.75 units a cell, row 4 / column 8 at the origin of the tiles' parent
    // (Manager.CalculateMatrix reads local positions). Rows 0..8 and columns 4..12 fill the
    // camera's 40 x 36 map; the dungeon starts on rows 1..7, columns 7..12 and the other tiles are
    // for sale. The doors lie east of column 12, on the rows of the three entrances (0 opened; 1 and
    // 2 open on days 30 and 60).
    const float Cell = 3.75f;
    const int FirstRow = 0, LastRow = 8, FirstCol = 4, LastCol = 12, DungeonFirstRow = 1, DungeonLastRow = 7, DungeonFirstCol = 7;
    static readonly int[] entranceRows = { 4, 1, 7 };

    // Tutorial tasks in TutorialManager.Tasks order: objectives each has (the highest index its
    // CompleteTaskObjetive calls pass, plus one). Each task ends on its information and the OK
    // button (TutorialTask.ClickOkButton); tasks without objectives show it at once.
    static readonly int[] taskObjectives = { 2, 2, 2, 1, 0, 0, 3, 0, 0, 1, 2, 0, 2, 4, 2, 1, 2, 2, 3 };

    // Raid map: villages in villageIndex order. The tutorial raids "Eaglehorn" and RaidSummary
    // names "Dragonfall"; the scripts name no other village, so the others have no name text.
    // name, difficulty (raider power for 100%), gold min/max, magic stones min/max, travel days
    static readonly (string name, int difficulty, int goldMin, int goldMax, int stonesMin, int stonesMax, int days)[] villages =
    {
        ("Eaglehorn",   20,  20,  40, 0, 1, 2),
        ("",            50,  40,  80, 1, 2, 3),
        ("",           100,  80, 150, 1, 3, 4),
        ("",           160, 120, 220, 2, 4, 5),
        ("Dragonfall", 250, 200, 300, 3, 5, 6),
    };

    // Raider types (Raids.RemoveAllRaiders walks 3): essence cost, power; research steps for each.
    static readonly (int cost, int power, int costStep, int powerStep)[] raiders = { (10, 10, -2, 2), (25, 25, -5, 5), (50, 60, -10, 10) };

    // The base monster of each family and the rank that unlocks it (Stats.DungeonRankUp).
    static readonly (string name, Ranks rank)[] families =
    {
        ("goblin", Ranks.F), ("imp", Ranks.F), ("skeleton", Ranks.F), ("spiderling", Ranks.E),
        ("smalllizard", Ranks.D), ("undead", Ranks.C), ("vampire", Ranks.B),
    };

    public static void Build()
    {
        // The managers' root comes first, so Manager.Awake sets Manager.instance before the other
        // roots wake.
        Transform managers = Make.Object("Managers").transform;
        Manager m = Make.Add<Manager>("Manager", managers);
        m.pathsManager = Make.Add<PathsManager>("PathsManager", managers);
        m.coreManager = Make.Add<CoreManager>("CoreManager", managers);
        m.monstersManager = Make.Add<MonstersManager>("MonstersManager", managers);
        m.partyManager = Make.Add<PartyManager>("PartyManager", managers);
        m.trapsManager = Make.Add<TrapsManager>("TrapsManager", managers);
        m.treasureChestManager = Make.Add<TreasureChestManager>("TreasureChestManager", managers);
        m.buildingsManager = Make.Add<BuildingsManager>("BuildingsManager", managers);
        m.statusEffectManager = Make.Add<StatusEffectManager>("StatusEffectManager", managers);
        m.mapManager = Make.Add<MapManager>("MapManager", managers);
        m.soundManager = Make.Add<SoundManager>("SoundManager", managers);
        m.saveManager = Make.Add<SaveManager>("SaveManager", managers);
        m.stats = Make.Add<Stats>("Stats", managers);
        m.maxMonstersInTile = 3;
        m.tiles = new List<Tile>();
        m.magicElementsSprites = Make.Sprites("MagicElement", 8);
        m.magicElementsMaterials = new List<Material>();
        for (int i = 1; i <= 8; i++) m.magicElementsMaterials.Add(new Material { name = "Magic_" + (Manager.MagicElements)i });
        Lists(m);
        SoundLists(m.soundManager);

        // Main camera looking down on the map, and the world-space canvas (damage numbers, crow-nest
        // panels) that the research tree hides.
        GameObject cameraObject = Make.Object("Main Camera");
        cameraObject.transform.position = new Vector3(0, 110, 0);
        cameraObject.transform.rotation = Quaternion.Euler(90, 0, 0);
        Camera camera = cameraObject.AddComponent<Camera>();
        camera.orthographicSize = 10;
        m.mainCamera = cameraObject.AddComponent<CameraScript>();
        m.mainCamera.thisCamera = camera;
        m.mainCamera.minZoom = 4;
        m.canvasCamera = Make.Add<Canvas>("CanvasCamera");
        m.canvasCamera.transform.rotation = Quaternion.Euler(90, 0, 0);

        GameObject overlay = Make.Object("CanvasOverlay");
        ((RectTransform)overlay.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        overlay.AddComponent<Canvas>();
        m.canvasOverlayScaler = overlay.AddComponent<CanvasScaler>();
        Transform ui = overlay.transform;

        Transform dungeon = Dungeon(m);
        Hud(m, ui);
        EditorPanel(m, ui);
        InfoPanels(m, ui);
        Skills(m, ui, dungeon);
        Tutorial(m, ui);
        RaidMap(m, ui);
        Merchant(m, ui, dungeon);

        // Kept by EndingSaveMonsters.Awake for the last battle: a root of its own.
        Make.Add<EndingSaveMonsters>("EndingSaveMonsters");

        GamePrefabs.Wire(m);

        // What refers to prefabs: the research nodes, the infuser's monster cards, the icons.
        Research(m);
        InfuserMonsters(m);
        m.partyManager.adventurersIcons = Make.Sprites("AdventurerIcon", m.partyManager.adventurersPrefabs.Count);
    }

    // ---- managers' values and the lists the scripts index (empty lists start empty anyway) ----

    static void Lists(Manager m)
    {
        Stats s = m.stats;
        (s.currentEssence, s.maxEssence, s.currentSouls, s.maxSouls, s.currentGold, s.maxGold) = (200, 500, 20, 50, 100, 500);
        (s.essencePerKill, s.soulPerKill, s.goldPerKill) = (5, 1, 2);

        m.monstersManager.monstersIcons = Make.Sprites("MonsterIcon", m.monstersManager.monstersDictionary.Count);
        m.trapsManager.trapsIcons = Make.Sprites("TrapIcon", 3);
        m.buildingsManager.buildingsIcon = Make.Sprites("BuildingIcon", 8);
        // Sprite 0 for the plain chest, one more per treasure research node (IncreaseMaxGold uses
        // cost - 1, and those nodes cost 2, 3, 4).
        m.treasureChestManager.treasureChestSprites = Make.Sprites("TreasureChest", 4);
        m.statusEffectManager.statusEffectSprites = Make.Sprites("StatusEffect", System.Enum.GetValues(typeof(StatusEffectManager.StatusEffectValues)).Length);
        m.pathsManager.dungeonEntrances = new List<Entrance>();
        m.pathsManager.dungeonEntrancesOpened = new List<Entrance>();

        // One sprite per dungeon rank F..S.
        MapManager map = m.mapManager;
        map.wallSprites = Make.Sprites("Wall", 7);
        map.wallCornerSprites = Make.Sprites("WallCorner", 7);
        map.floorSprites = Make.Sprites("Floor", 7);
        map.closedEntranceSprites = Make.Sprites("ClosedEntrance", 7);
        map.openedEntranceSprites = Make.Sprites("OpenedEntrance", 7);
    }

    // fxList covers every index the scripts play, Sound's constants (63..66) included.
    static void SoundLists(SoundManager sound)
    {
        sound.musicSource = Make.Add<AudioSource>("MusicSource", sound.transform);
        sound.fxSource = Make.Add<AudioSource>("FxSource", sound.transform);
        sound.fxList = Make.Clips("Fx", Sound.TROLL_SPIT + 1);
        sound.musicList = Make.Clips("Music", 2); // 0 the merchant, 1 the raid map
        sound.buildMusicList = Make.Clips("BuildMusic", 3);
        sound.battleMusicList = Make.Clips("BattleMusic", 3);
    }

    // ---- the dungeon: tiles, expansions, entrances, crow-nest tiles, walls ----

    static Transform Dungeon(Manager m)
    {
        // The dungeon sits one cell west of the world origin, so the doors' cell is centred on
        // x 15: the boss's stop before its dialog (x 16, AStarScriptBoss) and the cutscene camera
        // (x 15.5, PartyManager) are at the door, outside the entrance tiles (x 9.4..13.1).
        GameObject dungeon = Make.Object("Dungeon");
        dungeon.transform.position = new Vector3(-Cell, 0, 0);
        m.surface = dungeon.AddComponent<NavMeshSurface>();
        m.surface.layerMask = 1 << Program.Floor;
        // The path pieces are placed under the PathsManager: it stands under the surface.
        m.pathsManager.transform.SetParent(dungeon.transform);
        m.tilesHolder = Make.Object("Tiles", dungeon.transform);
        Expansion expansion = Make.Add<Expansion>("Expansions", dungeon.transform, false);
        expansion.availableExpansions = new List<Tile>();
        expansion.tilesPricesList = new List<TilePrice>();
        expansion.tilesPricesCanvasGroup = Make.Add<CanvasGroup>("Prices", expansion.transform);
        expansion.tilesPricesCanvasGroup.alpha = 0;
        expansion.colCount = LastCol - FirstCol + 1;
        m.dungeonExpansion = expansion;

        var grid = new Dictionary<(int, int), Tile>();
        for (int row = FirstRow; row <= LastRow; row++)
        {
            for (int col = FirstCol; col <= LastCol; col++)
            {
                bool owned = row >= DungeonFirstRow && row <= DungeonLastRow && col >= DungeonFirstCol;
                Tile tile = NewTile("Tile_r" + row.ToString("00") + "_c" + col.ToString("00"), owned ? m.tilesHolder.transform : expansion.transform, Grid(row, col), !owned);
                grid[(row, col)] = tile;
                if (owned)
                {
                    m.tiles.Add(tile);
                }
                else
                {
                    expansion.availableExpansions.Add(tile);
                    TilePrice price = Make.Add<TilePrice>("Price_r" + row.ToString("00") + "_c" + col.ToString("00"), expansion.tilesPricesCanvasGroup.transform, false);
                    expansion.tilesPricesList.Add(price);
                }
            }
        }

        // Entrances: the agent sits on the entrance tile (it validates paths from there), the door
        // one cell east of it, the spawn point outside the door.
        PathsManager paths = m.pathsManager;
        MapManager map = m.mapManager;
        for (int i = 0; i < entranceRows.Length; i++)
        {
            bool open = i == 0;
            Entrance entrance = Make.Add<Entrance>("Entrance_" + i, dungeon.transform);
            entrance.transform.localPosition = Grid(entranceRows[i], LastCol);
            entrance.entranceTile = grid[(entranceRows[i], LastCol)];
            entrance.entranceTile.entranceTile = open;
            entrance.agent = entrance.gameObject.AddComponent<NavMeshAgent>();
            entrance.agent.enabled = open;
            entrance.dungeonDoor = Make.Add<SpriteRenderer>("Door", entrance.transform);
            entrance.dungeonDoor.transform.localPosition = new Vector3(Cell, 0, 0);
            entrance.dungeonDoor.sprite = open ? map.openedEntranceSprites[0] : map.closedEntranceSprites[0];
            entrance.dungeonDoorFloor = Make.Add<SpriteRenderer>("DoorFloor", entrance.dungeonDoor.transform, open);
            entrance.dungeonDoorFloor.sprite = map.floorSprites[0];
            entrance.entrancePath = Make.Object("EntrancePath", entrance.dungeonDoor.transform, open);
            // The door's floor, from the entrance tile's edge across the door's cell.
            entrance.navs = new List<GameObject> { Make.Object("Nav", entrance.dungeonDoor.transform, open) };
            entrance.navs[0].layer = Program.Floor;
            Make.Box(entrance.navs[0], new Vector3(Cell, 0.1f, GamePrefabs.Lane), false);
            entrance.startSpawn = Make.Object("Spawn", entrance.transform).transform;
            entrance.startSpawn.localPosition = new Vector3(2 * Cell, 0, 0);
            paths.dungeonEntrances.Add(entrance);
            if (open) paths.dungeonEntrancesOpened.Add(entrance);
        }
        paths.dungeonExit = Make.Object("DungeonExit", dungeon.transform).transform;
        paths.dungeonExit.localPosition = Grid(entranceRows[0], LastCol + 2);

        // Crow-nest tiles, one beside each door (rows -10, -11, -12 name them to the save and to
        // crowNestsInfosList), shown only while a crow nest is being placed.
        BuildingsManager buildings = m.buildingsManager;
        buildings.crowNestsTiles = new List<Tile>();
        Transform nests = Make.Object("CrowNestTiles", dungeon.transform, false).transform;
        for (int i = 0; i < entranceRows.Length; i++)
        {
            Tile tile = NewTile("CrowNestTile_" + i, nests, Grid(entranceRows[i] - 1, LastCol + 1), true);
            tile.crowNestTile = true;
            tile.index_row = -10 - i;
            tile.index_col = LastCol + 1;
            buildings.crowNestsTiles.Add(tile);
        }

        // The walls around the grid and their corners, drawn with the rank's sprites.
        map.wallsSpriteRenderers = new List<SpriteRenderer>();
        map.wallsCornersSpriteRenderers = new List<SpriteRenderer>();
        float north = Grid(FirstRow, 0).z + Cell, south = Grid(LastRow, 0).z - Cell;
        float west = Grid(0, FirstCol).x - Cell, east = Grid(0, LastCol).x + Cell;
        Transform walls = Make.Object("Walls", dungeon.transform).transform;
        foreach (var (name, x, z) in new[] { ("North", 0f, north), ("South", 0f, south), ("West", west, 0f), ("East", east, 0f) })
        {
            SpriteRenderer wall = Make.Add<SpriteRenderer>("Wall_" + name, walls);
            wall.transform.localPosition = new Vector3(x, 0, z);
            wall.sprite = map.wallSprites[0];
            map.wallsSpriteRenderers.Add(wall);
        }
        foreach (var (name, x, z) in new[] { ("NW", west, north), ("NE", east, north), ("SW", west, south), ("SE", east, south) })
        {
            SpriteRenderer corner = Make.Add<SpriteRenderer>("WallCorner_" + name, walls);
            corner.transform.localPosition = new Vector3(x, 0, z);
            corner.sprite = map.wallCornerSprites[0];
            map.wallsCornersSpriteRenderers.Add(corner);
        }

        // The box selection: a ground sprite with a trigger box, off until the mouse is pressed.
        m.multipleSelection = Make.Add<MultipleSelection>("MultipleSelection", dungeon.transform, false);
        m.multipleSelection.transform.rotation = Quaternion.Euler(90, 0, 0);
        m.multipleSelection.spriteRenderer = m.multipleSelection.gameObject.AddComponent<SpriteRenderer>();
        m.multipleSelection.mainCollider = Make.Box(m.multipleSelection.gameObject, Vector3.zero, true);
        m.multipleSelection.mainCollider.enabled = false;
        m.multipleSelection.gameObject.layer = Program.SelectionBox;
        return dungeon.transform;
    }

    static Tile NewTile(string name, Transform parent, Vector3 position, bool shown)
    {
        Tile tile = Make.Add<Tile>(name, parent);
        tile.transform.localPosition = position;
        tile.gameObject.tag = "Tile";
        tile.gameObject.layer = LayerMask.NameToLayer(shown ? "Default" : "Ignore Raycast");
        tile.mainCollider = Make.Box(tile.gameObject, new Vector3(Cell, 1, Cell), true);
        tile.border = Make.Add<SpriteRenderer>("Border", tile.transform);
        tile.border.transform.localRotation = Quaternion.Euler(90, 0, 0);
        tile.border.color = shown ? Color.white : new Color(1, 1, 1, 0);
        return tile;
    }

    static Vector3 Grid(int row, int col)
    {
        return new Vector3((col - 8) * Cell, 0, (4 - row) * Cell);
    }

    // ---- the overlay: resources, day, speeds, console, popups ----

    static void Hud(Manager m, Transform ui)
    {
        Stats s = m.stats;
        m.resources = Rect("Resources", ui, false);
        (s.essenceText, s.essenceFill) = Resource("Essence", m.resources, s.currentEssence, s.maxEssence);
        (s.soulsText, s.soulsFill) = Resource("Souls", m.resources, s.currentSouls, s.maxSouls);
        (s.goldText, s.goldFill) = Resource("Gold", m.resources, s.currentGold, s.maxGold);
        s.magicStonesText = Label("MagicStones", m.resources, s.currentMagicStones.ToString());
        s.threatFill = Make.Add<Image>("Threat", m.resources);
        s.threatFill.fillAmount = 0;
        s.rankText = Label("Rank", m.resources, s.dungeonRank.ToString());

        m.currentDayText = Label("DayBanner", ui, "", false);
        m.currentDayUIText = Label("Day", ui, "DAY 0");
        m.gameSpeeds = new List<Button> { NewButton("Speed_1", ui), NewButton("Speed_2", ui), NewButton("Speed_3", ui) };
        m.mouseIcon = Make.Add<Image>("MouseIcon", ui, false);
        m.objetive = Make.Add<CanvasGroup>("Objective", ui, false);

        Console console = Make.Add<Console>("Console", ui);
        console.content = Rect("Content", console.transform);
        console.layout = console.gameObject.AddComponent<VerticalLayoutAnimated>();
        console.layout.spacing = 4;
        m.console = console;

        OptionsManager options = Make.Add<OptionsManager>("Options", ui);
        options.pause = Make.Add<CanvasGroup>("Pause", options.transform, false);
        options.musicSlider = Make.Add<Slider>("MusicSlider", options.pause.transform);
        options.soundSlider = Make.Add<Slider>("SoundSlider", options.pause.transform);
        m.optionsManager = options;

        m.gameOverHolder = Make.Add<GameOver>("GameOver", ui, false);
        m.gameOverHolder.loadLastDayCanvasGroup = Make.Add<CanvasGroup>("LoadLastDay", m.gameOverHolder.transform);
        m.gameOverHolder.mainMenuCanvasGroup = Make.Add<CanvasGroup>("MainMenu", m.gameOverHolder.transform);
        foreach (CanvasGroup group in new[] { m.gameOverHolder.loadLastDayCanvasGroup, m.gameOverHolder.mainMenuCanvasGroup })
        {
            group.alpha = 0;
            group.interactable = false;
        }

        // The rank-up screen and its notes for ranks E, D, C, B (DungeonRankUp.ShowInfo).
        m.dungeonRankUp = Make.Add<DungeonRankUp>("DungeonRankUp", ui, false);
        m.dungeonRankUp.animationRect = Rect("Animation", m.dungeonRankUp.transform);
        m.dungeonRankUp.animationHolder = m.dungeonRankUp.animationRect.gameObject;
        m.dungeonRankUp.infoHolder = Make.Object("Info", m.dungeonRankUp.transform, false);
        m.dungeonRankUp.infos = new List<DungeonRankUpInfos>();
        foreach (Ranks rank in new[] { Ranks.E, Ranks.D, Ranks.C, Ranks.B })
        {
            DungeonRankUpInfos info = Make.Add<DungeonRankUpInfos>("Rank" + rank, m.dungeonRankUp.infoHolder.transform, false);
            info.canvasGroup = new List<CanvasGroup> { Make.Add<CanvasGroup>("Unlock_0", info.transform), Make.Add<CanvasGroup>("Unlock_1", info.transform) };
            m.dungeonRankUp.infos.Add(info);
        }

        m.partyManager.bossDialog = Make.Add<BossDialog>("BossDialog", ui, false);
        m.partyManager.newHeroWhiteFlash = Make.Add<Image>("WhiteFlash", ui, false);

        // Shown until SaveManager.LoadGame has run.
        m.saveManager.canvasGroup = Make.Add<CanvasGroup>("LoadingOverlay", ui);
    }

    static (Text, Image) Resource(string name, Transform parent, int current, int max)
    {
        Text text = Label(name, parent, current.ToString());
        Image fill = Make.Add<Image>(name + "Fill", parent);
        fill.fillAmount = (float)current / max;
        return (text, fill);
    }

    // ---- the editor: bottom buttons, tabs (dungeon, monsters, traps, buildings), cancel ----

    static void EditorPanel(Manager m, Transform ui)
    {
        RectTransform buttons = Rect("EditorButtons", ui, false);
        foreach (string name in new[] { "OpenEditor", "StartDay", "ManageSkills" }) NewButton(name, buttons);

        Editor editor = Make.Add<Editor>("Editor", ui, false);
        editor.rectTransform = (RectTransform)editor.transform;
        editor.buttons = buttons;
        editor.editorBg = Rect("Background", editor.transform);
        editor.sideButtons = Rect("SideButtons", editor.transform);
        editor.backToTabs = NewButton("BackToTabs", editor.transform, false);
        editor.close = NewButton("CloseEditor", editor.transform);
        editor.tabsHolder = Make.Object("Tabs", editor.transform);
        editor.back = Make.Add<Cancel>("Cancel", ui, false);
        editor.back.rectTransform = (RectTransform)editor.back.transform;
        editor.tabsContent = new List<GameObject>();
        m.editor = editor;

        // Tab 0: the dungeon's pieces; the chest button's image shows the chest's current sprite.
        Transform dungeonTab = Tab(editor, "Dungeon");
        NewButton("Edit_Path", dungeonTab);
        NewButton("Edit_Core", dungeonTab);
        m.treasureChestManager.treasureChestEditor = NewButton("Edit_TreasureChest", dungeonTab).image;
        NewButton("Edit_Expansion", dungeonTab);

        // Tab 1: the monsters, in a scroll view (Editor.ChooseTab counts the children of child 0's
        // child 0), one button per monstersDictionary entry; the first three types are available
        // from the start, the others unlock with the rank.
        Transform monstersTab = Tab(editor, "Monsters");
        editor.monstersTab = (RectTransform)monstersTab;
        Transform content = Make.Object("Content", Make.Object("Viewport", monstersTab).transform).transform;
        m.monstersManager.monstersEditor = m.monstersManager.monstersDictionary.OrderBy(p => p.Value)
            .Select(p => NewButton("Monster_" + p.Key, content, p.Value < 3).gameObject).ToList();

        Transform trapsTab = Tab(editor, "Traps");
        m.trapsManager.trapsEditor = new[] { "spikes", "fire", "magic" }.Select(n => NewButton("Trap_" + n, trapsTab).gameObject).ToList();

        // Tab 3: buildings in BuildingsManager's dictionary order; the blacksmith (rank D) and the
        // transmutator (rank C) unlock later.
        Transform buildingsTab = Tab(editor, "Buildings");
        m.buildingsManager.buildingsEditor = new[] { "blacksmith", "armory", "alchemist", "arcanist", "warroom", "transmutator", "magicinfuser", "crownest" }
            .Select(n => NewButton("Building_" + n, buildingsTab, n != "blacksmith" && n != "transmutator").gameObject).ToList();
    }

    static Transform Tab(Editor editor, string name)
    {
        GameObject tab = Make.Object("Tab_" + name, editor.transform, false);
        editor.tabsContent.Add(tab);
        return tab.transform;
    }

    // ---- info panels: each panel's CanvasGroup is on the panel, which starts hidden ----

    static void InfoPanels(Manager m, Transform ui)
    {
        MonsterInfo monster = Panel<MonsterInfo>("MonsterInfo", ui);
        monster.canvasGroup = monster.GetComponent<CanvasGroup>();
        monster.buttonsCost = Costs(monster.transform);
        m.monstersManager.monsterInfo = monster;

        MultipleMonstersInfo multiple = Panel<MultipleMonstersInfo>("MultipleMonstersInfo", ui);
        multiple.canvasGroup = multiple.GetComponent<CanvasGroup>();
        multiple.buttonsCost = Costs(multiple.transform);
        m.monstersManager.multipleMonstersInfo = multiple;

        CoreInfo core = Panel<CoreInfo>("CoreInfo", ui);
        core.canvasGroup = core.GetComponent<CanvasGroup>();
        m.coreManager.coreInfo = core;

        TreasureChestInfo chest = Panel<TreasureChestInfo>("TreasureChestInfo", ui);
        chest.canvasGroup = chest.GetComponent<CanvasGroup>();
        m.treasureChestManager.treasureChestInfo = chest;

        AdventurerInfo adventurer = Panel<AdventurerInfo>("AdventurerInfo", ui);
        adventurer.canvasGroup = adventurer.GetComponent<CanvasGroup>();
        m.partyManager.adventurerInfo = adventurer;

        TrapInfo trap = Panel<TrapInfo>("TrapInfo", ui);
        trap.canvasGroup = trap.GetComponent<CanvasGroup>();
        m.trapsManager.trapInfo = trap;

        // BuildingsInfo hides the buff text's parent for buildings without a buff.
        BuildingsInfo building = Panel<BuildingsInfo>("BuildingInfo", ui);
        building.canvasGroup = building.GetComponent<CanvasGroup>();
        building.buttonsCost = Costs(building.transform);
        building.buff = Label("Buff", Make.Object("BuffHolder", building.transform).transform);
        m.buildingsManager.buildingInfo = building;

        TransmutatorInfo transmutator = Panel<TransmutatorInfo>("TransmutatorInfo", ui);
        transmutator.canvasGroup = transmutator.GetComponent<CanvasGroup>();
        transmutator.essenceToConvert = 100;
        m.transmutatorInfo = transmutator;

        // The magic infuser: a snapping scroll of monster cards (filled once the prefabs exist),
        // whose moves start the snap, and the 8 elements in MagicElements order
        // (elementsList[element - 1]).
        MagicInfuserInfo infuser = Panel<MagicInfuserInfo>("MagicInfuserInfo", ui);
        infuser.canvasGroup = infuser.GetComponent<CanvasGroup>();
        infuser.monstersSnap = Make.Add<MonstersScrollSnap>("Monsters", infuser.transform);
        infuser.monstersSnap.magicInfuserInfo = infuser;
        infuser.monstersSnap.scrollRect = infuser.monstersSnap.gameObject.AddComponent<ScrollRect>();
        infuser.monstersSnap.scrollRect.content = Rect("Content", infuser.monstersSnap.transform);
        infuser.monstersSnap.scrollRect.onValueChanged.AddListener(infuser.monstersSnap.StartScroll);
        infuser.monstersInfuserList = new List<MagicInfuserMonster>();
        infuser.elementsList = new List<MagicInfuserElement>();
        for (int i = 1; i <= 8; i++)
        {
            var name = (Manager.MagicElements)i;
            MagicInfuserElement element = Make.Add<MagicInfuserElement>("Element_" + name, infuser.transform);
            element.rectTransform = (RectTransform)element.transform;
            element.rectTransform.anchoredPosition = new Vector2(-105 + 30 * (i - 1), -60);
            element.elementName = name;
            element.elementIcon = element.gameObject.AddComponent<Image>();
            element.elementIcon.sprite = m.magicElementsSprites[i - 1];
            infuser.elementsList.Add(element);
        }
        m.magicInfuserInfo = infuser;

        // Crow-nest panels over the map, one per crow-nest tile and entrance; each lists the 8
        // elements (Magic_<element> / Count / CountText: CrowNestInfo reads the text's grandparent).
        m.buildingsManager.crowNestsInfosList = new List<CrowNestInfo>();
        for (int i = 0; i < entranceRows.Length; i++)
        {
            CrowNestInfo info = Make.Add<CrowNestInfo>("CrowNestInfo_" + i, m.canvasCamera.transform, false);
            info.transform.position = m.buildingsManager.crowNestsTiles[i].transform.position + new Vector3(0, 1, Cell / 2);
            info.entrance = m.pathsManager.dungeonEntrances[i];
            info.rectTransform = (RectTransform)info.transform;
            info.adventurersMagic = new List<GameObject>();
            info.adventurersMagicText = new List<Text>();
            for (int e = 1; e <= 8; e++)
            {
                GameObject magic = Make.Object("Magic_" + (Manager.MagicElements)e, info.transform, false);
                info.adventurersMagic.Add(magic);
                info.adventurersMagicText.Add(Label("CountText", Make.Object("Count", magic.transform).transform, "0"));
            }
            m.buildingsManager.crowNestsInfosList.Add(info);
        }
    }

    static ButtonsCost Costs(Transform panel)
    {
        return Make.Add<ButtonsCost>("Costs", panel, false);
    }

    // ---- skills bar: one button per SkillsManager.Skills, 0..2 unlocked with the first monsters ----

    static void Skills(Manager m, Transform ui, Transform dungeon)
    {
        SkillsManager skills = Make.Add<SkillsManager>("SkillsManager", ui);
        // The target area on the ground: a trigger box, off until a skill is cast.
        skills.skillSelection = Make.Add<SkillSelection>("SkillSelection", dungeon, false);
        skills.skillSelection.spriteRenderer = skills.skillSelection.gameObject.AddComponent<SpriteRenderer>();
        skills.skillSelection.mainCollider = Make.Box(skills.skillSelection.gameObject, new Vector3(2 * Cell, 2, 2 * Cell), true);
        skills.skillSelection.mainCollider.enabled = false;
        skills.skillsHolder = Rect("Skills", skills.transform, false);
        skills.bg = Rect("Background", skills.skillsHolder);
        skills.descriptionHolder = Make.Object("Description", skills.transform, false);
        skills.description = Label("DescriptionText", skills.descriptionHolder.transform);
        skills.close = Make.Object("CloseSkills", skills.transform, false);
        skills.skillsList = new List<Skill>();
        foreach (SkillsManager.Skills kind in System.Enum.GetValues(typeof(SkillsManager.Skills)))
        {
            bool unlocked = (int)kind < 3;
            Skill skill = Make.Add<Skill>("Skill_" + kind, skills.skillsHolder, unlocked);
            skill.unlocked = unlocked;
            skill.cooldownAlpha = Make.Add<Image>("CooldownAlpha", skill.transform, false);
            skill.checkmark = Make.Object("Checkmark", skill.transform, false);
            skill.cost = Make.Object("Cost", skill.transform, false);
            skill.costText = Label("CostText", skill.cost.transform);
            skills.skillsList.Add(skill);
        }
        m.skillsManager = skills;
    }

    // ---- tutorial: 19 tasks in Tasks order, task 0 shown ----

    static void Tutorial(Manager m, Transform ui)
    {
        TutorialManager tutorial = Make.Add<TutorialManager>("TutorialManager", ui);
        tutorial.tutorialHolder = Make.Object("Tutorial", tutorial.transform);
        tutorial.canvasGroup = tutorial.tutorialHolder.AddComponent<CanvasGroup>();
        tutorial.tutorialToggle = Make.Add<Toggle>("TutorialToggle", m.optionsManager.pause.transform);
        tutorial.tasks = new List<TutorialTask>();
        for (int i = 0; i < taskObjectives.Length; i++)
        {
            TutorialTask task = Make.Add<TutorialTask>("Task_" + (TutorialManager.Tasks)i, tutorial.tutorialHolder.transform, i == 0);
            task.objectives = Make.Add<CanvasGroup>("Objectives", task.transform);
            task.information = Make.Add<CanvasGroup>("Information", task.transform);
            task.information.alpha = taskObjectives[i] == 0 ? 1 : 0;
            task.objectivesChecks = new List<Image>();
            for (int j = 0; j < taskObjectives[i]; j++) task.objectivesChecks.Add(Make.Add<Image>("Check_" + j, task.objectives.transform));
            tutorial.tasks.Add(task);
        }
        m.tutorialManager = tutorial;
    }

    // ---- the war room's raid map: villages, raiders, travel stops ----

    static void RaidMap(Manager m, Transform ui)
    {
        Raids raids = Make.Add<Raids>("Raids", ui, false);
        raids.raidPartySprites = Make.Sprites("RaidParty", 2); // 0 travelling, 1 back with the loot
        raids.attackKingdomPopup = Make.Add<CanvasGroup>("AttackKingdom", raids.transform, false);

        VillageInfo villageInfo = Make.Add<VillageInfo>("VillageInfo", raids.transform, false);
        raids.villageInfo = villageInfo;
        raids.raidersList = new List<Raider>();
        for (int i = 0; i < raiders.Length; i++)
        {
            Raider raider = Make.Add<Raider>("Raider_" + i, villageInfo.transform);
            (raider.raiderCost, raider.raiderPower) = (raiders[i].cost, raiders[i].power);
            raider.raiderCountText = Label("Count", raider.transform, "0");
            raids.raidersList.Add(raider);
        }
        raids.raidPartyInfo = Panel<RaidPartyInfo>("RaidPartyInfo", raids.transform);
        raids.raidPartyInfo.canvasGroup = raids.raidPartyInfo.GetComponent<CanvasGroup>();
        raids.summary = Panel<RaidSummary>("RaidSummary", raids.transform);
        raids.summary.canvasGroup = raids.summary.GetComponent<CanvasGroup>();

        // Each village's party walks from the dungeon stop (index 0) one stop a day: its path has
        // one stop more than its travel days (RaidParty.UpdateInfo), the village's at the end.
        Transform map = Rect("Map", raids.transform);
        RaidTravelPath home = NewStop("Stop_Dungeon", map, new Vector3(-800, 0, 0));
        raids.villages = new List<Village>();
        for (int v = 0; v < villages.Length; v++)
        {
            var row = villages[v];
            Village village = Make.Add<Village>("Village_" + v, map);
            Vector3 place = new Vector3(-300 + 250 * v, 300 - 150 * v, 0);
            village.transform.localPosition = place;
            village.villageIndex = v;
            village.villageName = Label("Name", village.transform, row.name);
            (village.villageDifficulty, village.villageTravelTime) = (row.difficulty, row.days);
            (village.villageGoldLootMin, village.villageGoldLootMax) = (row.goldMin, row.goldMax);
            (village.villageMagicStonesLootMin, village.villageMagicStonesLootMax) = (row.stonesMin, row.stonesMax);
            village.raidersCount = raiders.Select(r => 0).ToList();
            village.attackIcon = Make.Add<Image>("AttackIcon", village.transform, false);

            RaidParty party = Make.Add<RaidParty>("RaidParty_" + v, map, false);
            party.village = village;
            party.icon = party.gameObject.AddComponent<Image>();
            party.currentTravelPath = home;
            party.villageTravelPath = new List<RaidTravelPath> { home };
            for (int d = 1; d <= row.days; d++)
            {
                party.villageTravelPath.Add(NewStop("Stop_" + v + "_" + d, map, Vector3.Lerp(home.transform.localPosition, place, (float)d / row.days)));
            }
            village.raidParty = party;
            raids.villages.Add(village);
        }
        m.raids = raids;
    }

    static RaidTravelPath NewStop(string name, Transform map, Vector3 position)
    {
        RaidTravelPath stop = Make.Add<RaidTravelPath>(name, map);
        stop.transform.localPosition = position;
        return stop;
    }

    // ---- the traveling merchant: away until day 10, unit prices in gold ----

    static void Merchant(Manager m, Transform ui, Transform dungeon)
    {
        TravelingMerchant merchant = Make.Add<TravelingMerchant>("TravelingMerchant", dungeon, false);
        merchant.transform.localPosition = Grid(LastRow, LastCol + 1);
        Make.Box(merchant.gameObject, new Vector3(Cell, 1, Cell), true);
        (merchant.essenceCost, merchant.soulsCost, merchant.magicStonesCost) = (1, 5, 25);
        Make.Add<TravelingMerchantHorse>("Horse", merchant.transform);

        TravelingMerchantInfo info = Make.Add<TravelingMerchantInfo>("TravelingMerchantInfo", ui, false);
        info.infoHolder = Make.Object("Shop", info.transform, false);
        info.dialog = Make.Add<TravelingMerchantDialog>("MerchantDialog", info.transform, false);
        merchant.info = info;
        m.travelingMerchant = merchant;
    }

    // ---- the research tree: one node per research effect and per evolution ----

    static void Research(Manager m)
    {
        ResearchTree tree = Make.Add<ResearchTree>("ResearchTree", null, false);
        tree.canvas = tree.gameObject.AddComponent<Canvas>();
        tree.overlay = Make.Object("ResearchOverlay", null, false);
        // The view fills the screen; the nodes take twice its width and height, room to pan.
        MiddleClickScrollRect scroll = Make.Add<MiddleClickScrollRect>("Scroll", tree.transform);
        ((RectTransform)scroll.transform).sizeDelta = new Vector2(1920, 1080);
        scroll.content = Rect("Nodes", scroll.transform);
        scroll.content.sizeDelta = new Vector2(3840, 2160);
        tree.allNodes = new List<ResearchInfo>();
        m.researchTree = tree;

        // The nodes' order is the save's: keep it.
        ResearchInfo Node(string name, int cost, int quantity, Ranks rank, System.Action<ResearchInfo> effect = null, Entity evolution = null)
        {
            ResearchInfo node = Make.Add<ResearchInfo>("Research_" + name, scroll.content);
            (node.cost, node.quantity, node.rank, node.entityPrefab) = (cost, quantity, rank, evolution);
            node.lockedOverlay = Make.Object("Locked", node.transform, rank > Ranks.F);
            node.unlockedMark = Make.Object("Unlocked", node.transform, false);
            if (effect != null) node.onUnlock.AddListener(() => effect(node));
            tree.allNodes.Add(node);
            return node;
        }

        Stats stats = m.stats;
        Node("MaxEssence", 1, 100, Ranks.F, stats.IncreaseMaxEssence);
        Node("EssencePerKill", 2, 1, Ranks.E, stats.IncreaseEssencePerKill);
        Node("MaxSouls", 1, 25, Ranks.F, stats.IncreaseMaxSouls);
        Node("SoulPerKill", 3, 1, Ranks.D, stats.IncreaseSoulPerKill);
        for (int i = 1; i <= 3; i++) Node("MaxGold_" + i, i + 1, 250, (Ranks)(i - 1), stats.IncreaseMaxGold);
        Node("GoldPerKill", 2, 1, Ranks.E, stats.IncreaseGoldPerKill);

        MonstersManager monsters = m.monstersManager;
        Monster Prefab(string name) => monsters.monstersPrefabs[monsters.monstersDictionary[name]];
        foreach (var (name, rank) in families)
        {
            Node(name + "_Damage", 2, 2, rank, Prefab(name).IncreaseDamageByResearch);
            Node(name + "_Hp", 2, 10, rank, Prefab(name).IncreaseHpByResearch);
            Node(name + "_AttackSpeed", 3, 10, rank, Prefab(name).IncreaseAttackSpeedByResearch);
        }
        // The editor's events call by name on the target, so the core's own versions answer.
        Node("Core_Damage", 2, 5, Ranks.F, info => Engine.Send(m.coreManager.corePrefab, "IncreaseDamageByResearch", info));
        Node("Core_Hp", 2, 50, Ranks.F, info => Engine.Send(m.coreManager.corePrefab, "IncreaseHpByResearch", info));
        // Buff buildings in BuildingsManager's dictionary order: blacksmith, armory, alchemist.
        string[] buffBuildings = { "Blacksmith", "Armory", "Alchemist" };
        for (int i = 0; i < buffBuildings.Length; i++)
        {
            Node(buffBuildings[i] + "_Buff", 2, 5, i == 0 ? Ranks.D : Ranks.E, m.buildingsManager.buildingsPrefabs[i].IncreaseBuffAmount);
        }
        for (int i = 0; i < raiders.Length; i++)
        {
            Raider raider = m.raids.raidersList[i];
            Node("Raider_" + i + "_Cost", 2, raiders[i].costStep, Ranks.E, raider.ReduceCost);
            Node("Raider_" + i + "_Power", 2, raiders[i].powerStep, Ranks.E, raider.IncreasePower);
        }
        Node("Transmutator_Cost", 3, -20, Ranks.C, m.transmutatorInfo.UpdateEssenceCostToConvert);

        // Evolutions: each form is one step after the form it comes from; rank and cost grow with
        // the step from the family's base (unlock rank + step, capped at S).
        var step = new Dictionary<string, (int depth, Ranks baseRank)>();
        foreach (var (name, rank) in families) step[name] = (0, rank);
        foreach (var evolution in monsters.monstersEvolutionsDictionary)
        {
            var from = step[evolution.Key];
            step[evolution.Value] = (from.depth + 1, from.baseRank);
            Ranks rank = (Ranks)System.Math.Min((int)from.baseRank + from.depth + 1, (int)Ranks.S);
            Node("Evolve_" + evolution.Value, 3 * (from.depth + 1), 0, rank, null, Prefab(evolution.Value));
        }
    }

    // One card per monster type, in monstersDictionary order (the save matches them by position).
    static void InfuserMonsters(Manager m)
    {
        MagicInfuserInfo infuser = m.magicInfuserInfo;
        foreach (Monster prefab in m.monstersManager.monstersPrefabs)
        {
            MagicInfuserMonster card = Make.Add<MagicInfuserMonster>("Infuse_" + prefab.name, infuser.monstersSnap.scrollRect.content);
            card.monsterPrefab = prefab;
            infuser.monstersInfuserList.Add(card);
        }
    }

    // ---- small helpers ----

    static RectTransform Rect(string name, Transform parent, bool active = true)
    {
        return (RectTransform)Make.Object(name, parent, active).transform;
    }

    // A popup panel: hidden, with the CanvasGroup that Manager.ShowPopupAnimation fades on itself.
    static T Panel<T>(string name, Transform parent) where T : Component
    {
        T panel = Make.Add<T>(name, parent, false);
        panel.gameObject.AddComponent<CanvasGroup>();
        return panel;
    }

    static Text Label(string name, Transform parent, string text = "", bool active = true)
    {
        Text label = Make.Add<Text>(name, parent, active);
        label.text = text;
        return label;
    }

    static Button NewButton(string name, Transform parent, bool active = true)
    {
        Button button = Make.Add<Button>(name, parent, active);
        button.gameObject.AddComponent<Image>();
        return button;
    }
}
