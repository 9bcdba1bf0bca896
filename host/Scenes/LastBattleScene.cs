// The LastBattle scene as the editor would have set it up. Manager.AttackKingdom carries the
// Manager, the camera canvas, the SoundManager, the PartyManager and the player's monsters
// (EndingSaveMonsters) into it; LastBattleManager lines the monsters up at x -15..-24 and sends
// them at the outside wall. Three areas lie side by side along x, one camera pan (25.1) apart:
// outside (the outside wall with its archers), the city (its defenders, then the city wall with
// its archers) and the castle yard (its defenders); each later area starts inactive.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public static class LastBattleScene
{
    // The defenders are the Game's adventurer prefabs, which live on with the PartyManager
    // (adventurersPrefabs: Swordsman 0, Archer 1, Assassin 2, Mage 3, Healer 4): index, x, z.
    static readonly (int prefab, float x, float z)[] cityDefenders =
    {
        (0, 19f, -2f), (0, 19f, 2f), (2, 20f, 0f), (1, 23f, -3f), (3, 23f, 3f),
    };
    static readonly (int prefab, float x, float z)[] castleYardDefenders =
    {
        (0, 44f, -2f), (0, 44f, 2f), (2, 45f, 0f), (1, 48f, -3f), (3, 48f, 3f), (4, 49f, 0f),
    };

    // The walls (x, hp) and their archers: hp, damage, attack cooldown, arrow speed.
    const float OutsideWallX = 9f, CityWallX = 34f;
    const int OutsideWallHp = 250, CityWallHp = 400, ArchersPerWall = 4;
    static readonly (int hp, int damage, float cooldown, int arrowSpeed) archer = (20, 3, 3f, 12);

    // The dungeon master waits ahead of the monsters, within the outside wall archers' reach (15 at
    // least), who shoot it once no monster is nearer: hp, damage, attack cooldown, range, chase range, speed.
    static readonly (int hp, int damage, float cooldown, float range, float chase, float speed) master = (600, 25, 1.0f, 0.6f, 4f, 2.0f);

    static ArcherArrowLastBattle arrowPrefab;

    public static void Build()
    {
        PartyManager partyManager = Manager.instance.partyManager;

        Camera camera = Make.Add<Camera>("Main Camera");
        camera.orthographicSize = 7;
        camera.transform.position = new Vector3(0, 20, 0);
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        CameraScriptLastBattle cameraScript = camera.gameObject.AddComponent<CameraScriptLastBattle>();
        cameraScript.thisCamera = camera;

        // The battle's music and sounds play on the SoundManager carried over from the Game.
        LastBattleManager battle = Make.Add<LastBattleManager>("LastBattleManager");
        battle.mainCamera = cameraScript;
        battle.soundManager = Manager.instance.soundManager;
        GameObject canvas = Make.Object("Canvas");
        canvas.AddComponent<Canvas>();
        battle.bg = Make.Add<UnityEngine.UI.Image>("Background", canvas.transform);
        battle.wallHealthBar = Make.Add<HealthBar>("WallHealthBar");
        battle.wallHealthBar.healthBar = Make.Object("Fill", battle.wallHealthBar.transform).transform;

        battle.outsideHolder = Make.Object("Outside");
        battle.outsideWall = MakeWall("OutsideWall", Wall.Location.Outside, OutsideWallX, OutsideWallHp, battle);

        battle.cityHolder = Make.Object("City");
        battle.cityWall = MakeWall("CityWall", Wall.Location.City, CityWallX, CityWallHp, battle);
        battle.cityAdventurersHolder = Make.Object("CityDefenders");
        battle.cityAdventurers = Defenders("City", cityDefenders, battle.cityAdventurersHolder, partyManager);

        battle.castleYardHolder = Make.Object("CastleYard");
        Make.Add<SpriteRenderer>("Castle", battle.castleYardHolder.transform).transform.position = new Vector3(58f, 0, 0);
        battle.castleYardAdventurersHolder = Make.Object("CastleYardDefenders");
        battle.castleYardAdventurers = Defenders("CastleYard", castleYardDefenders, battle.castleYardAdventurersHolder, partyManager);
        battle.wallHealthBar.target = battle.outsideWall;

        // The dungeon master walks and takes knockback like the Game's monsters (agent and body with
        // drag on its own object).
        DungeonMaster dm = battle.dungeonMaster = (DungeonMaster)Unit(typeof(DungeonMaster), "DungeonMaster", "Dungeon Master", LayerMask.NameToLayer("Monsters"), "Monster", null);
        HealthBar(dm);
        Stats(dm, master.hp, master.damage, master.cooldown);
        dm.distanceToAttack = master.range;
        dm.distanceToChase = master.chase;
        dm.agent = dm.gameObject.AddComponent<NavMeshAgent>();
        dm.agent.speed = master.speed;
        dm.rgbd = dm.gameObject.AddComponent<Rigidbody>();
        dm.rgbd.drag = 10;
        dm.transform.position = new Vector3(-3f, 0, 0);

        foreach (GameObject later in new[] { battle.cityHolder, battle.cityAdventurersHolder, battle.castleYardHolder, battle.castleYardAdventurersHolder })
        {
            later.SetActive(false);
        }
    }

    // A wall across the way (z -6..6) with a gate and two wall pieces whose sprites change when it
    // falls, and its archers standing on top of it (y 3). Monsters fight it as an "Adventurer" (on
    // AdventurersCombat, the layer their masks and shots reach; the archers' line of sight does
    // not stop at it); its hp shows on the battle's wall health bar.
    static Wall MakeWall(string name, Wall.Location location, float x, int hp, LastBattleManager battle)
    {
        Transform area = (location == Wall.Location.Outside ? battle.outsideHolder : battle.cityHolder).transform;
        Wall wall = (Wall)Unit(typeof(Wall), name, "Wall", LayerMask.NameToLayer("AdventurersCombat"), "Adventurer", area);
        ((BoxCollider)wall.mainCollider).size = new Vector3(1f, 1f, 12f);
        wall.transform.position = new Vector3(x, 0, 0);
        wall.location = location;
        Stats(wall, hp, 0, 0f);
        wall.healthBar = battle.wallHealthBar;
        wall.gates = new List<GameObject> { Make.Object(name + "Gate", wall.transform) };
        wall.walls = new List<SpriteRenderer>();
        for (int i = 0; i < 2; i++)
        {
            SpriteRenderer piece = Make.Add<SpriteRenderer>(name + "Piece_" + (i + 1), wall.transform);
            piece.transform.localPosition = new Vector3(0, 0, i == 0 ? -3.5f : 3.5f);
            wall.walls.Add(piece);
        }

        wall.archers = new List<Adventurer>();
        for (int i = 0; i < ArchersPerWall; i++)
        {
            var a = (ArcherLastBattle)Unit(typeof(ArcherLastBattle), name + "Archer_" + (i + 1), "Archer", LayerMask.NameToLayer("AdventurersCombat"), "Adventurer", area);
            ((BoxCollider)a.mainCollider).size = new Vector3(0.3f, 1f, 0.3f);
            a.transform.position = new Vector3(x, 3f, -4.5f + 3f * i);
            HealthBar(a);
            Stats(a, archer.hp, archer.damage, archer.cooldown);
            a.arrowPrefab = ArrowPrefab();
            wall.archers.Add(a);
        }
        return wall;
    }

    // An arrow (an asset, so built once): a small trigger box flying by its own rigidbody on the
    // adventurers' shot layer, tagged as an adventurer's shot, which the monsters take damage from.
    static ArcherArrowLastBattle ArrowPrefab()
    {
        if (arrowPrefab != null) return arrowPrefab;
        arrowPrefab = Make.Prefab<ArcherArrowLastBattle>("ArcherArrowLastBattle");
        arrowPrefab.gameObject.tag = "AdventurerAttackProjectile";
        arrowPrefab.gameObject.layer = Program.AdventurerShots;
        arrowPrefab.mainCollider = Make.Box(arrowPrefab.gameObject, new Vector3(0.1f, 0.1f, 0.1f), true);
        arrowPrefab.rgbd = arrowPrefab.gameObject.AddComponent<Rigidbody>();
        arrowPrefab.speed = archer.arrowSpeed;
        return arrowPrefab;
    }

    // The area's defenders, copies of the adventurer prefabs, already fighting (their Update only
    // attacks in Combat; no party of theirs sets it here).
    static List<Adventurer> Defenders(string area, (int prefab, float x, float z)[] places, GameObject holder, PartyManager partyManager)
    {
        var list = new List<Adventurer>();
        for (int i = 0; i < places.Length; i++)
        {
            Adventurer prefab = partyManager.adventurersPrefabs[places[i].prefab];
            Adventurer a = Object.Instantiate(prefab, new Vector3(places[i].x, 0, places[i].z), Quaternion.identity, holder.transform);
            a.name = area + "_" + prefab.name + "_" + (i + 1);
            a.SetState(Entity.States.Combat);
            list.Add(a);
        }
        return list;
    }

    // An entity of the scene: its box (body and click area) and a sprite with its animator.
    static Entity Unit(System.Type type, string name, string typeName, int layer, string tag, Transform parent)
    {
        Entity e = (Entity)Make.Object(name, parent).AddComponent(type);
        e.gameObject.layer = layer;
        e.gameObject.tag = tag;
        e.typeName = typeName;
        e.mainCollider = e.clickArea = e.gameObject.AddComponent<BoxCollider>();
        e.spriteRenderer = Make.Add<SpriteRenderer>("Sprite", e.transform);
        e.animator = e.spriteRenderer.gameObject.AddComponent<Animator>();
        return e;
    }

    static void HealthBar(Entity e)
    {
        e.healthBar = Make.Add<HealthBar>("HealthBar", e.transform);
        e.healthBar.target = e;
        e.healthBar.healthBar = Make.Object("Fill", e.healthBar.transform).transform;
    }

    static void Stats(Entity e, int hp, int damage, float cooldown)
    {
        e.initialHp = hp;
        e.initialDamage = damage;
        e.initialAttackCooldown = cooldown;
        e.BaseMaxHp = hp;
        e.BaseDamage = damage;
        e.BaseAttackCooldown = cooldown;
    }
}
