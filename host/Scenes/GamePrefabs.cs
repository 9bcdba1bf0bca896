// The Game scene's prefabs, as the editor's prefab assets would have been: every kind the scripts
// Instantiate, with the components, layer, tag and stats its scripts read (one table per kind),
// put into the managers' prefab fields and lists in the order the scripts index them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using P = MonstersManager.MonsterPassive;
using Hero = (System.Type type, int hp, int damage, float cooldown, float range, float coreRange, float speed);

public static class GamePrefabs
{
    // Layers the scripts' masks imply: monsters hit 8|9|11|12|16 (adventurers), adventurers hit
    // 8|9|10|17. The core, the one target adventurers attack that is not a monster, is on 17, the
    // layer only their masks include. Traps, buildings, the chest and paths stay on Default; shots fly
    // on the host's shot layers (Program.MonsterShots, AdventurerShots).
    const int MonstersLayer = 10, FollowLayer = 12, CoreLayer = 17;

    // Monsters in MonstersManager.monstersDictionary order (ids index monstersPrefabs).
    // type, passive (family), essence, souls, hp, damage, attack cooldown, attack range, chase range, speed
    static readonly (Type type, P passive, int essence, int souls, int hp, int damage, float cooldown, float range, float chase, float speed)[] monsters =
    {
        (typeof(Goblin),          P.Goblin,        10,    0,   30,    4, 1.0f, 0.5f,   3f, 2.0f),
        (typeof(Imp),             P.Imp,           15,    0,   20,    5, 1.5f, 2.5f,   4f, 2.0f),
        (typeof(Skeleton),        P.Skeleton,      15,    0,   35,    4, 1.2f, 0.5f,   3f, 1.8f),
        (typeof(SmallLizard),     P.SmallLizard,   20,    0,   25,    4, 1.5f, 2.5f,   4f, 1.8f),
        (typeof(Spiderling),      P.Spiderling,    15,    0,   25,    3, 0.8f, 0.5f,   3f, 2.5f),
        (typeof(Undead),          P.Undead,        20,    0,   40,    4, 1.4f, 0.5f,   3f, 1.5f),
        (typeof(Vampire),         P.Vampire,       25,    0,   30,    5, 1.2f, 0.5f,   3f, 2.2f),
        (typeof(Hobgoblin),       P.Goblin,        40,    5,   60,    8, 1.0f, 0.5f,   3f, 2.0f),
        (typeof(Ogre),            P.Goblin,        80,   15,  120,   14, 1.6f, 0.6f,   3f, 1.6f),
        (typeof(Demon),           P.Imp,           45,    5,   45,   10, 1.5f, 2.8f,   4f, 2.0f),
        (typeof(Lizard),          P.SmallLizard,   50,    5,   55,    9, 1.5f, 2.8f,   4f, 1.8f),
        (typeof(Wyvern),          P.SmallLizard,   90,   15,  100,   15, 1.5f, 3.0f, 4.5f, 2.2f),
        (typeof(Spider),          P.Spiderling,    40,    5,   50,    7, 0.8f, 0.5f,   3f, 2.5f),
        (typeof(GreaterSpider),   P.Spiderling,    80,   15,   95,   12, 0.8f, 0.5f,   3f, 2.5f),
        (typeof(SkeletonKnight),  P.Skeleton,      45,    5,   75,    9, 1.2f, 0.5f,   3f, 1.8f),
        (typeof(SkeletonKing),    P.Skeleton,      90,   15,  150,   16, 1.2f, 0.6f,   3f, 1.8f),
        (typeof(VampireNoble),    P.Vampire,       55,    5,   65,   10, 1.2f, 0.5f,   3f, 2.2f),
        (typeof(VampireKing),     P.Vampire,      100,   15,  130,   18, 1.1f, 0.6f,   3f, 2.2f),
        (typeof(Ghoul),           P.Undead,        45,    5,   80,    9, 1.4f, 0.5f,   3f, 1.5f),
        (typeof(Lich),            P.Undead,        95,   15,   90,   17, 2.0f, 3.0f, 4.5f, 1.5f),
        (typeof(GreaterDemon),    P.Imp,           90,   15,   90,   18, 1.5f, 3.0f, 4.5f, 2.0f),
        (typeof(HeavenlyDemon),   P.Imp,          150,   30,  160,   28, 1.4f, 3.0f, 4.5f, 2.0f),
        (typeof(DemonLord),       P.Imp,          250,   50,  260,   42, 1.3f, 3.2f,   5f, 2.0f),
        (typeof(OgreGeneral),     P.Goblin,       150,   30,  220,   24, 1.5f, 0.6f,   3f, 1.6f),
        (typeof(Oni),             P.Goblin,       250,   50,  350,   38, 1.4f, 0.7f,   3f, 1.7f),
        (typeof(Arachne),         P.Spiderling,   150,   30,  170,   20, 0.8f, 0.6f,   3f, 2.5f),
        (typeof(QueenArachne),    P.Spiderling,   250,   50,  280,   32, 0.8f, 0.7f,   3f, 2.5f),
        (typeof(Dragon),          P.SmallLizard,  160,   30,  190,   26, 1.5f, 3.2f,   5f, 2.2f),
        (typeof(ElderDragon),     P.SmallLizard,  260,   50,  320,   40, 1.4f, 3.5f,   5f, 2.2f),
    };

    // Adventurers in PartyManager's index order: parties draw from the first 3 before day 10, the
    // Mage (3) joins on day 10 and the Healer (4) on day 20. Then the thief, then the bosses by rank
    // F..A (bossesPrefabs[(int)dungeonRank]; their achievements 01..06 follow the same order).
    // type, hp, damage, attack cooldown, attack range, range to the core, speed
    static readonly Hero[] adventurers =
    {
        (typeof(Swordsman),      40,  6, 1.2f, 0.5f, 0.6f, 1.5f),
        (typeof(Archer),         25,  5, 1.5f, 3.0f, 3.0f, 1.5f),
        (typeof(Assassin),       30,  8, 0.8f, 0.5f, 0.6f, 1.8f),
        (typeof(Mage),           22,  9, 2.0f, 3.0f, 3.0f, 1.4f),
        (typeof(Healer),         25,  3, 1.5f, 3.0f, 3.0f, 1.4f),
    };
    static readonly Hero thief = (typeof(Thief), 20, 0, 1.0f, 0f, 0f, 2.0f);
    static readonly Hero[] bosses =
    {
        (typeof(FakeHero),      300, 15, 1.2f, 0.6f, 0.8f, 1.5f),
        (typeof(EnslavedTroll), 600, 25, 1.8f, 0.7f, 0.9f, 1.3f),
        (typeof(Archbishop),    900, 30, 1.5f, 0.6f, 0.8f, 1.4f),
        (typeof(Warlock),      1200, 35, 2.0f, 3.0f, 3.0f, 1.4f),
        (typeof(RoyalGuard),   1800, 45, 1.3f, 0.6f, 0.8f, 1.5f),
        (typeof(NewHero),      2500, 60, 1.0f, 0.6f, 0.8f, 1.6f),
    };

    // The core (typeName "Core": adventurers and AStarScript test it) and the chest ("Treasure":
    // the thief looks for it). hp, damage, attack cooldown, attack range
    static readonly (int hp, int damage, float cooldown, float range) core = (500, 15, 1.2f, 5f);

    // Traps in TrapsManager's dictionary order: spikes 0, fire 1, magic 2.
    // type, essence, damage, chance to activate (percent)
    static readonly (Type type, int essence, int damage, int chance)[] traps =
    {
        (typeof(SpikeTrap), 20, 10, 60),
        (typeof(FireTrap),  35, 15, 45),
        (typeof(MagicTrap), 50, 22, 35),
    };

    // Buildings in BuildingsManager's dictionary order. type, buff, buff amount (percent), essence, gold
    static readonly (Type type, Building.BuffType buff, int amount, int essence, int gold)[] buildings =
    {
        (typeof(Blacksmith),   Building.BuffType.Damage,      10,  50, 20),
        (typeof(Armory),       Building.BuffType.Hp,          10,  50, 20),
        (typeof(Alchemist),    Building.BuffType.AttackSpeed, 10,  50, 20),
        (typeof(Arcanist),     Building.BuffType.None,         0, 100, 50),
        (typeof(WarRoom),      Building.BuffType.None,         0,  80, 40),
        (typeof(Transmutator), Building.BuffType.None,         0,  80, 30),
        (typeof(MagicInfuser), Building.BuffType.None,         0, 120, 60),
        (typeof(CrowNest),     Building.BuffType.None,         0,  30, 10),
    };

    // Shots: monsters' and the core's are tagged "MonsterAttackProjectile" (Adventurer takes them),
    // adventurers' "AdventurerAttackProjectile" (Monster and Core take them). Arrows stick in the
    // monster they hit. name, type, speed, destroyed after the hit, burns (Fireball.inflictOvertimeDamage)
    static readonly (string name, Type type, int speed, bool destroyAfterHit, bool burns)[] shots =
    {
        ("Fireball",     typeof(Fireball),     6, true,  false), // imps, demons, lich
        ("FireBreath",   typeof(Fireball),     6, true,  true),  // the lizard family (bleeding passive)
        ("CoreAttack",   typeof(CoreAttack),   8, true,  false),
        ("ArcherArrow",  typeof(ArcherArrow),  8, false, false),
        ("MageFireball", typeof(MageFireball), 6, true,  false), // mage and warlock
        ("HealerPotion", typeof(HealerPotion), 6, true,  false),
    };

    // Path pieces in the order Tile.pathsSides gives: end, straight, corner, T, cross, with their open
    // sides unturned (bits 1 up, 2 right, 4 down, 8 left, as Tile.pathsSides); each has one sprite
    // per dungeon rank F..S (Path.UpdateSprite).
    static readonly (string name, int sides)[] paths = { ("PathEnd", 1), ("PathStraight", 5), ("PathCorner", 3), ("PathT", 11), ("PathCross", 15) };
    static readonly Vector3[] sideDirections = { new Vector3(0, 1, 0), new Vector3(1, 0, 0), new Vector3(0, -1, 0), new Vector3(-1, 0, 0) };
    public const float Lane = 1.5f;

    // Box sizes are local. Monsters are instantiated upright (Quaternion.identity); everything else
    // turned 90 degrees about x, lying on the ground, so its local y is the world's z.
    static readonly Vector3 monsterBox = new Vector3(0.4f, 1f, 0.4f), heroBox = Lying(0.4f), bossBox = Lying(0.6f);

    static Vector3 Lying(float width, float height = 1f)
    {
        return new Vector3(width, width, height);
    }

    class Set
    {
        public List<Monster> monsters = new List<Monster>();
        public List<Adventurer> adventurers = new List<Adventurer>();
        public List<Boss> bosses = new List<Boss>();
        public List<Trap> traps = new List<Trap>();
        public List<Building> buildings = new List<Building>();
        public List<Path> paths = new List<Path>();
        public Thief thief;
        public Core core;
        public TreasureChest chest;
        public Explosion explosion;
        public DamageNumber damageNumber;
        public StatusEffect statusEffect;
        public ConsoleInformation information;
    }

    // Prefab assets outlive scenes and keep what the scripts change on them (the managers reset
    // them on Start), so they are built once per engine run and reused by every Game scene.
    static Set set;

    public static void Wire(Manager manager)
    {
        if (set == null || set.core == null) set = MakeSet(manager.raids.villages.Count);
        manager.monstersManager.monstersPrefabs = new List<Monster>(set.monsters);
        manager.monstersManager.explosionPrefab = set.explosion;
        manager.partyManager.adventurersPrefabs = new List<Adventurer>(set.adventurers);
        manager.partyManager.bossesPrefabs = new List<Boss>(set.bosses);
        manager.partyManager.thiefPrefab = set.thief;
        manager.trapsManager.trapsPrefabs = new List<Trap>(set.traps);
        manager.buildingsManager.buildingsPrefabs = new List<Building>(set.buildings);
        manager.pathsManager.pathsPrefabs = new List<Path>(set.paths);
        manager.coreManager.corePrefab = set.core;
        manager.treasureChestManager.treasureChestPrefab = set.chest;
        manager.damageNumberPrefab = set.damageNumber;
        manager.statusEffectManager.statusEffectPrefab = set.statusEffect;
        manager.console.informationPrefab = set.information;
    }

    static Set MakeSet(int villages)
    {
        var s = new Set();
        var shot = new Dictionary<string, Projectile>();
        foreach (var row in shots)
        {
            Projectile p = (Projectile)Make.Prefab(row.name).AddComponent(row.type);
            bool monsterShot = row.type == typeof(Fireball) || row.type == typeof(CoreAttack);
            p.gameObject.tag = monsterShot ? "MonsterAttackProjectile" : "AdventurerAttackProjectile";
            p.gameObject.layer = monsterShot ? Program.MonsterShots : Program.AdventurerShots;
            p.mainCollider = Make.Box(p.gameObject, new Vector3(0.2f, 0.2f, 0.2f), true);
            p.rgbd = p.gameObject.AddComponent<Rigidbody>();
            p.speed = row.speed;
            p.destroyAfterHit = row.destroyAfterHit;
            p.destroyDelay = 0.5f;
            if (p is Fireball f) f.inflictOvertimeDamage = row.burns;
            shot[row.name] = p;
        }

        foreach (var row in monsters)
        {
            Monster m = (Monster)Unit(row.type, MonstersLayer, "Monster", monsterBox, row.speed);
            m.monsterPassive = row.passive;
            m.essenceCost = row.essence;
            m.soulsCost = row.souls;
            Stats(m, row.hp, row.damage, row.cooldown, row.range, 0f);
            m.distanceToChase = row.chase;
            // Carried until placed: Monster.Placed turns the agent on and the trigger off.
            m.agent.enabled = false;
            m.mainCollider.isTrigger = true;
            FieldInfo fireball = row.type.GetField("fireballPrefab");
            if (fireball != null) fireball.SetValue(m, shot[row.passive == P.SmallLizard ? "FireBreath" : "Fireball"]);
            s.monsters.Add(m);
        }

        foreach (var row in adventurers) s.adventurers.Add(MakeAdventurer(row));
        s.thief = (Thief)MakeAdventurer(thief);
        s.thief.gameObject.AddComponent<AStarScriptThief>().thief = s.thief;
        foreach (var row in bosses)
        {
            Boss b = (Boss)MakeAdventurer(row, bossBox);
            var path = b.gameObject.AddComponent<AStarScriptBoss>();
            path.boss = b;
            path.partyLeader = b;
            path.agent = b.agent;
            b.aStarScript = path;
            row.type.GetField("aStarScriptBoss").SetValue(b, path);
            s.bosses.Add(b);
        }
        ((Warlock)s.bosses[3]).fireballPrefab = (MageFireball)shot["MageFireball"];
        Archbishop archbishop = (Archbishop)s.bosses[2];
        archbishop.halo = Make.Object("Halo", archbishop.transform, false);
        archbishop.halo.transform.localScale = Vector3.zero;
        ((NewHero)s.bosses[5]).sword = Make.Object("Sword", s.bosses[5].transform, false);
        ((EnslavedTroll)s.bosses[1]).spitParticle = Make.Add<ParticleSystem>("SpitParticle", s.bosses[1].transform, false);
        ((Archer)s.adventurers[1]).arrowPrefab = (ArcherArrow)shot["ArcherArrow"];
        ((Mage)s.adventurers[3]).fireballPrefab = (MageFireball)shot["MageFireball"];
        ((Healer)s.adventurers[4]).potionPrefab = (HealerPotion)shot["HealerPotion"];

        s.core = (Core)Unit(typeof(Core), CoreLayer, "Monster", Lying(1.5f), 0f);
        Stats(s.core, core.hp, core.damage, core.cooldown, core.range, 0f);
        s.core.coreAttack = (CoreAttack)shot["CoreAttack"];
        s.core.coreSprites = Make.Sprites("Core", 4);
        s.core.liquid = Make.Add<Animator>("Liquid", s.core.transform);
        s.chest = (TreasureChest)Unit(typeof(TreasureChest), 0, "Untagged", Lying(1.2f), 0f);
        s.chest.typeName = "Treasure";

        foreach (var row in traps)
        {
            Trap t = (Trap)Unit(row.type, 0, "Untagged", Lying(2.5f), 0f);
            t.mainCollider.isTrigger = true;
            t.essenceCost = row.essence;
            t.initChanceToActivate = t.chanceToActivate = row.chance;
            Stats(t, 0, row.damage, 0f, 0f, 0f);
            GameObject attack = Make.Object("Attack", t.transform);
            attack.tag = "TrapAttack";
            t.attackCollider = Make.Box(attack, Lying(2.5f), true);
            t.attackCollider.enabled = false;
            s.traps.Add(t);
        }

        foreach (var row in buildings)
        {
            Building b = (Building)Unit(row.type, 0, "Untagged", Lying(2.5f), 0f);
            b.buffType = row.buff;
            b.initBuffAmount = b.buffAmount = row.amount;
            b.essenceCost = row.essence;
            b.goldCost = row.gold;
            b.obstacle = b.gameObject.AddComponent<NavMeshObstacle>();
            s.buildings.Add(b);
        }
        // The Arcanist's stones start with no particles: its count follows the stones from 0.
        var arcanist = (Arcanist)s.buildings[3];
        arcanist.particle = Make.Add<ParticleSystem>("Particle", arcanist.transform);
        var particles = arcanist.particle.main;
        particles.maxParticles = 0;
        var warRoom = (WarRoom)s.buildings[4];
        warRoom.pins = new List<GameObject>();
        for (int i = 0; i < villages; i++) warRoom.pins.Add(Make.Object("Pin_" + i, warRoom.transform, false));
        warRoom.rewardAvailableIcon = Make.Object("RewardAvailable", warRoom.transform, false);
        var infuser = (MagicInfuser)s.buildings[6];
        infuser.elements = new List<GameObject>();
        foreach (Manager.MagicElements e in Enum.GetValues(typeof(Manager.MagicElements)))
        {
            if (e != Manager.MagicElements.None) infuser.elements.Add(Make.Object("Element_" + e, infuser.transform, false));
        }

        foreach (var (name, sides) in paths)
        {
            Path p = Make.Prefab<Path>(name);
            p.gameObject.tag = "Path";
            Make.Box(p.gameObject, Lying(3.75f, 0.1f), false);
            // The floor the navigation builds on: the centre and a strip to the tile's edge on each
            // open side, turned with the piece.
            GameObject floor = Make.Object("Floor", p.transform);
            floor.layer = Program.Floor;
            Make.Box(floor, Lying(Lane, 0.1f), false);
            for (int side = 0; side < 4; side++)
            {
                if ((sides & (1 << side)) == 0) continue;
                Vector3 d = sideDirections[side];
                BoxCollider strip = Make.Box(floor, new Vector3(d.x == 0 ? Lane : 1.875f, d.y == 0 ? Lane : 1.875f, 0.1f), false);
                strip.center = d * 0.9375f;
            }
            p.spriteRenderer = Make.Add<SpriteRenderer>("Sprite", p.transform);
            p.spritesList = Make.Sprites(name, Enum.GetValues(typeof(Manager.Ranks)).Length);
            s.paths.Add(p);
        }

        s.explosion = Make.Prefab<Explosion>("Explosion");
        s.explosion.gameObject.tag = "AreaDamage";
        s.explosion.explosionCollider = Make.Box(s.explosion.gameObject, Lying(2.5f), true);
        s.explosion.explosionCollider.enabled = false;

        s.damageNumber = Make.Prefab<DamageNumber>("DamageNumber");
        s.damageNumber.damageText = Make.Add<Text>("DamageText", s.damageNumber.transform);

        s.statusEffect = Make.Prefab<StatusEffect>("StatusEffect");
        s.statusEffect.rectTransform = (RectTransform)s.statusEffect.transform;
        s.statusEffect.spriteRenderer = s.statusEffect.gameObject.AddComponent<SpriteRenderer>();

        // ConsoleInformation reads its height from child 0 and the layout its own sizeDelta.
        s.information = Make.Prefab<ConsoleInformation>("ConsoleInformation");
        s.information.rectTransform = (RectTransform)s.information.transform;
        s.information.rectTransform.sizeDelta = new Vector2(420, 40);
        RectTransform panel = (RectTransform)Make.Add<Image>("Panel", s.information.transform).transform;
        panel.sizeDelta = new Vector2(420, 40);
        s.information.icon = Make.Add<Image>("Icon", panel);
        s.information.iconText = Make.Add<Text>("IconText", s.information.icon.transform);
        s.information.informationText = Make.Add<Text>("InformationText", panel);
        return s;
    }

    static Adventurer MakeAdventurer(Hero row, Vector3? size = null)
    {
        Adventurer a = (Adventurer)Unit(row.type, FollowLayer, "Adventurer", size ?? heroBox, row.speed);
        Stats(a, row.hp, row.damage, row.cooldown, row.range, row.coreRange);
        return a;
    }

    // An entity's prefab: its box (body and click area) on the root, a sprite with its animator,
    // the status icons holder, health bar, selection marker and web (hidden until used), and, for
    // units that move, a NavMeshAgent on the root. typeName is the class name in
    // words ("SmallLizard" -> "Small Lizard"), whose lower-case form without spaces is the
    // dictionaries' key.
    static Entity Unit(Type type, int layer, string tag, Vector3 size, float speed)
    {
        string name = type.Name;
        Entity e = (Entity)Make.Prefab(name).AddComponent(type);
        e.gameObject.layer = layer;
        e.gameObject.tag = tag;
        e.typeName = System.Text.RegularExpressions.Regex.Replace(name, "(?<=[a-z])(?=[A-Z])", " ");
        e.mainCollider = e.clickArea = Make.Box(e.gameObject, size, false);
        e.spriteRenderer = Make.Add<SpriteRenderer>("Sprite", e.transform);
        e.animator = e.spriteRenderer.gameObject.AddComponent<Animator>();
        e.statusEffects = Make.Add<StatusEffectsEntity>("StatusEffects", e.transform, false);
        e.healthBar = Make.Add<HealthBar>("HealthBar", e.transform, false);
        e.healthBar.target = e;
        e.healthBar.healthBar = Make.Object("Fill", e.healthBar.transform).transform;
        e.selection = Make.Object("Selection", e.transform, false);
        e.immobilizeWeb = Make.Object("ImmobilizeWeb", e.transform, false);
        // Units that move get the agent and a body: the body takes the critical-hit knockback and
        // its drag stops the slide. What never moves (the core, chest, traps, buildings) has no
        // body, so a critical hit leaves the core on its tile.
        if (speed > 0)
        {
            e.agent = e.gameObject.AddComponent<NavMeshAgent>();
            e.agent.speed = speed;
            e.rgbd = e.gameObject.AddComponent<Rigidbody>();
            e.rgbd.drag = 10;
        }
        else Placeholders.keepNull.Add((e, "rgbd"));
        return e;
    }

    static void Stats(Entity e, int hp, int damage, float cooldown, float range, float coreRange)
    {
        e.initialHp = e.currentHp = e.currentMaxHp = hp;
        e.initialDamage = e.currentDamage = damage;
        e.initialAttackCooldown = e.attackCooldown = cooldown;
        e.distanceToAttack = range;
        e.distanceToAttackCore = coreRange;
        // The serialized base values behind BaseMaxHp/BaseDamage/BaseAttackCooldown, whose setters
        // need the running scene.
        Base(e, "baseMaxHp", hp);
        Base(e, "baseDamage", damage);
        Base(e, "baseAttackCooldown", cooldown);
    }

    static void Base(Entity e, string field, object value)
    {
        typeof(Entity).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(e, value);
    }
}
