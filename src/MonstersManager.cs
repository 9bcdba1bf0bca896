/*
 * Keeps the monster prefabs and the lookup tables that tie reduced names to prefab indices,
 * evolution targets and passive texts, and drives creating, placing, moving and evolving monsters.
 * A new monster is held as currentMonster and follows the mouse in Update while monster edit mode
 * or a pick-up is active. PlaceMonster or PlacePickedUpMonster commit it to a tile once Validate
 * passes. currentMonster is shared state that CreateMonster and Update destroy, so each commit
 * path sets it to null or to the next held monster. StartMonsters, ResetMonsters and
 * SnapToInitPosition walk monstersList and monstersDead to start monsters' days and restore them
 * after battles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Manager;

public class MonstersManager : MonoBehaviour
{
    public enum MonsterPassive
    {
        Goblin,
        Skeleton,
        Imp,
        Spiderling,
        SmallLizard,
        Undead,
        Vampire
    }

    /// <summary>
    /// Indexed by the values of monstersDictionary. The same index selects the entry in
    /// monstersEditor and is stored in Monster.id.
    /// </summary>
    public List<Monster> monstersPrefabs;
    public List<GameObject> monstersEditor;

    public MonsterInfo monsterInfo;
    public MultipleMonstersInfo multipleMonstersInfo;

    public Monster currentMonster;

    /// <summary>
    /// Monsters currently in play. Picked-up monsters are taken out of it, and dead ones are moved
    /// back in by ResetMonsters.
    /// </summary>
    public List<Monster> monstersList;

    public List<Monster> newMonstersList;
    /// <summary>
    /// Monsters that died. ResetMonsters revives them, returns them to monstersList and then
    /// empties this list.
    /// </summary>
    public List<Monster> monstersDead;

    public List<Sprite> monstersIcons;

    /// <summary>
    /// While true, Update keeps the held monster following the mouse even outside monster edit
    /// mode.
    /// </summary>
    public bool monsterPickedUp;

    /// <summary>
    /// Set by PickUpMultipleMonster. PlacePickedUpMonster then hands the player the next selected
    /// monster until the selection is empty.
    /// </summary>
    public bool multipleMonstersPickedUp;

    public Explosion explosionPrefab;

    /// <summary>
    /// Index of the prefab last created or unlocked, starting at -1. PlaceMonster and its clone
    /// step index monstersPrefabs with it.
    /// </summary>
    int monsterID = -1;

    /// <summary>
    /// Keys are reduced names: a type name lowercased with spaces removed, as MultipleMonstersInfo
    /// builds them. For example, "Skeleton Knight" becomes "skeletonknight", which maps to 14.
    /// </summary>
    public Dictionary<string, int> monstersDictionary = new()
    {
        { "goblin", 0 },
        { "imp", 1 },
        { "skeleton", 2 },
        { "smalllizard", 3 },
        { "spiderling", 4 },
        { "undead", 5 },
        { "vampire", 6 },
        { "hobgoblin", 7 },
        { "ogre", 8 },
        { "demon", 9 },
        { "lizard", 10 },
        { "wyvern", 11 },
        { "spider", 12 },
        { "greaterspider", 13 },
        { "skeletonknight", 14 },
        { "skeletonking", 15 },
        { "vampirenoble", 16 },
        { "vampireking", 17 },
        { "ghoul", 18 },
        { "lich", 19 },
        { "greaterdemon", 20 },
        { "heavenlydemon", 21 },
        { "demonlord", 22 },
        { "ogregeneral", 23 },
        { "oni", 24 },
        { "arachne", 25 },
        { "queenarachne", 26 },
        { "dragon", 27 },
        { "elderdragon", 28 },
    };
    /// <summary>
    /// Maps each reduced name to the form it evolves into, forming chains such as goblin,
    /// hobgoblin, ogre, ogregeneral, oni. Final forms have no key, so EvolutionUnlocked returns
    /// false for them.
    /// </summary>
    public Dictionary<string, string> monstersEvolutionsDictionary = new()
    {
        { "goblin", "hobgoblin" },
        { "hobgoblin", "ogre" },
        { "ogre", "ogregeneral" },
        { "ogregeneral", "oni" },
        { "imp", "demon" },
        { "demon", "greaterdemon" },
        { "greaterdemon", "heavenlydemon" },
        { "heavenlydemon", "demonlord" },
        { "skeleton", "skeletonknight" },
        { "skeletonknight", "skeletonking" },
        { "smalllizard", "lizard" },
        { "lizard", "wyvern" },
        { "wyvern", "dragon" },
        { "dragon", "elderdragon" },
        { "spiderling", "spider" },
        { "spider", "greaterspider" },
        { "greaterspider", "arachne" },
        { "arachne", "queenarachne" },
        { "undead", "ghoul" },
        { "ghoul", "lich" },
        { "vampire", "vampirenoble" },
        { "vampirenoble", "vampireking" },
    };

    /// <summary>
    /// Passive description texts keyed by the integers 0 to 6.
    /// </summary>
    public Dictionary<int, string> monstersPassivesDictionary = new()
    {
        { 0, "Chance to reduce target's damage on hit" },
        { 1, "Chance to become enraged when low on life" },
        { 2, "Chance to explode on death" },
        { 3, "Chance to immobilize target on hit" },
        { 4, "Chance to inflict bleeding on hit" },
        { 5, "Chance to raise adventurers from death" },
        { 6, "Chance to steal hit points on hit" },

    };

    private void Start()
    {
        ResetAllPrefabs();
    }

    /// <summary>
    /// Sets every prefab in monstersPrefabs back to its initial damage, HP and attack cooldown,
    /// with zero buffs and no magic element. Start runs this once.
    /// </summary>
    private void ResetAllPrefabs()
    {
        for (int i = 0; i < monstersPrefabs.Count; i++)
        {
            Monster monster = monstersPrefabs[i];
            monster.BuffDamage = monster.BuffHp = 0;
            monster.BuffAttackSpeed = 0.0f;

            monster.BaseDamage = monster.initialDamage;
            monster.BaseMaxHp = monster.initialHp;
            monster.BaseAttackCooldown = monster.initialAttackCooldown;
            monster.MagicElement = Manager.MagicElements.None;
        }
    }

    /// <summary>
    /// Replaces any held monster with a new instance of the named prefab at the origin, parented to
    /// this manager. A name missing from monstersDictionary makes the indexer throw.
    /// </summary>
    public void CreateMonster(string name)
    {
        DestroyIfExists();

        monsterID = monstersDictionary[name];
        currentMonster = Instantiate(monstersPrefabs[monsterID], Vector2.zero, Quaternion.identity, this.transform);
        currentMonster.id = monsterID;
    }

    /// <summary>
    /// Works like the name overload but takes an index, and returns the instance so EvolveMonster
    /// can work on it. The instance also becomes currentMonster.
    /// </summary>
    public Monster CreateMonster(int monsterID)
    {
        DestroyIfExists();

        this.monsterID = monsterID;
        currentMonster = Instantiate(monstersPrefabs[monsterID], Vector2.zero, Quaternion.identity, this.transform);
        currentMonster.id = monsterID;

        return currentMonster;
    }

    /// <summary>
    /// Commits the held monster to a tile and charges its costs. Both currencies are checked before
    /// either is spent, so a shortfall spends nothing and leaves the monster held.
    /// </summary>
    public void PlaceMonster(Tile tile, bool clone = true)
    {
        if (!Validate(tile))
            return;

        Monster prefab = monstersPrefabs[monsterID];

        if (!Manager.instance.stats.CheckEssence(prefab.essenceCost) || !Manager.instance.stats.CheckSouls(currentMonster.soulsCost))
            return;

        Manager.instance.stats.SpendEssence(prefab.essenceCost);
        Manager.instance.stats.SpendSouls(currentMonster.soulsCost);

        Manager.instance.soundManager.PlayFxSound(39, 1f);

        currentMonster.currentTile = tile;
        currentMonster.Placed();

        CheckForBuffTile(tile);

        // Cleared before cloning, because CreateMonster destroys whatever currentMonster holds,
        // which here would be the monster just placed.
        currentMonster = null;

        // With clone set, a fresh copy of the same prefab is held so the player can keep placing;
        // monsterID still names that prefab.
        if (clone)
            CreateMonster(monsterID);

        Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Monsters, 1);
    }

    /// <summary>
    /// Lifts a placed monster for moving. It is detached from its tile and monstersList and loses
    /// its tile buffs, and navigation is turned off with its collider made a trigger while it is
    /// dragged.
    /// </summary>
    public void PickUpMonster(Monster monster)
    {
        if (Manager.instance.editor.editorOpen)
            Manager.instance.editor.HideEditor(false);
        else
            Manager.instance.editor.buttons.gameObject.SetActive(false);

        monsterPickedUp = true;

        currentMonster = monster;
        currentMonster.currentTile.monsters.Remove(currentMonster);
        RemoveBuffs(monster);

        currentMonster.agent.enabled = false;
        currentMonster.mainCollider.isTrigger = true;

        monstersList.Remove(currentMonster);
        monsterInfo.HideInfo();
        Manager.instance.editor.ChangeEditChoice(Editor.EditChoices.Monsters);
    }

    /// <summary>
    /// Drops a picked-up monster on a tile without charging any cost, then reapplies that tile's
    /// buffs.
    /// </summary>
    public void PlacePickedUpMonster(Tile tile)
    {
        if (!Validate(tile))
            return;

        Manager.instance.soundManager.PlayFxSound(39, 1f);
        monsterPickedUp = false;

        currentMonster.currentTile = tile;
        currentMonster.Placed(true);

        CheckForBuffTile(tile);

        // In a multiple pick-up, the placed monster leaves the selection and the next one is shown
        // and held. The early return keeps edit mode on and the editor hidden until the last one
        // is placed.
        if (multipleMonstersPickedUp)
        {
            Manager.instance.multipleSelection.targets.Remove(currentMonster);

            if (Manager.instance.multipleSelection.targets.Count > 0)
            {
                currentMonster = Manager.instance.multipleSelection.targets[0];
                monsterID = currentMonster.id;
                currentMonster.gameObject.SetActive(true);
                monsterInfo.UpdateInfo(currentMonster);

                if (currentMonster.MagicElement != MagicElements.None)
                    currentMonster.magicElementParticle.Play();
                return;
            }

            multipleMonstersPickedUp = false;
            monsterInfo.HideInfo();

            if (Manager.instance.editor.editorOpen)
                Manager.instance.editor.ShowEditor(false);
            else
                Manager.instance.editor.buttons.gameObject.SetActive(true);
        }
        else
        {
            if (Manager.instance.editor.editorOpen)
                Manager.instance.editor.ShowEditor(false);
            else
                Manager.instance.editor.buttons.gameObject.SetActive(true);
        }

        if (currentMonster.MagicElement != MagicElements.None)
            currentMonster.magicElementParticle.Play();

        // Cleared so that Update and CreateMonster won't destroy the monster now standing on the
        // tile.
        currentMonster = null;

        Manager.instance.editor.HideTiles();
        Manager.instance.inEditMode = false;
        Manager.instance.editor.ChangeEditChoice(Editor.EditChoices.None);
    }

    /// <summary>
    /// Lifts every selected monster at once. All of them leave their tiles and monstersList, but
    /// only the first stays active and becomes currentMonster; the rest stay hidden until
    /// PlacePickedUpMonster reaches them.
    /// </summary>
    public void PickUpMultipleMonster()
    {
        if (Manager.instance.editor.editorOpen)
            Manager.instance.editor.HideEditor(false);
        else
            Manager.instance.editor.buttons.gameObject.SetActive(false);

        multipleMonstersPickedUp = true;

        for (int i = 0; i < Manager.instance.multipleSelection.targets.Count; i++)
        {
            Monster monster = Manager.instance.multipleSelection.targets[i];

            monster.currentTile.monsters.Remove(monster);
            RemoveBuffs(monster);

            monster.agent.enabled = false;
            monster.mainCollider.isTrigger = true;
            monster.selection.SetActive(false);

            monstersList.Remove(monster);
            monster.gameObject.SetActive(i == 0? true : false);

            if (i == 0)
            {
                currentMonster = monster;
                monsterID = currentMonster.id;
                monsterInfo.UpdateInfo(currentMonster);
            }
        }

        multipleMonstersInfo.gameObject.SetActive(false);
        Manager.instance.editor.ChangeEditChoice(Editor.EditChoices.Monsters);
    }

    /// <summary>
    /// True when the reduced name has a next evolution and some node in unlockedNodes holds that
    /// evolution's prefab, compared by reference.
    /// </summary>
    public bool EvolutionUnlocked(Monster monster, string reducedName)
    {
        if (!monstersEvolutionsDictionary.ContainsKey(reducedName))
            return false;

        string monsterName = monstersEvolutionsDictionary[reducedName];
        int monsterID = monstersDictionary[monsterName];

        for (int i = 0; i < Manager.instance.researchTree.unlockedNodes.Count; i++)
        {
            if (Manager.instance.researchTree.unlockedNodes[i].entityPrefab == monstersPrefabs[monsterID])
                return true;
        }

        return false;
    }

    /// <summary>
    /// Replaces previousMonster with its next evolution and charges only the cost difference; for
    /// example, essence cost 10 evolving to 25 spends 15. Through CreateMonster it first destroys
    /// any held monster. On a shortfall the new instance is destroyed, previousMonster is kept, and
    /// the method returns null.
    /// </summary>
    public Monster EvolveMonster(string reducedName, Monster previousMonster, bool multiple = false)
    {
        string monsterName = monstersEvolutionsDictionary[reducedName];
        int monsterID = monstersDictionary[monsterName];

        Monster newMonster = CreateMonster(monsterID);

        int essenceCost = newMonster.essenceCost - previousMonster.essenceCost;
        int soulCost = newMonster.soulsCost - previousMonster.soulsCost;

        if (!Manager.instance.stats.CheckEssence(essenceCost) || !Manager.instance.stats.CheckSouls(soulCost))
        {
            Destroy(newMonster.gameObject);
            currentMonster = null;
            return null;
        }

        Manager.instance.stats.SpendEssence(essenceCost);
        Manager.instance.stats.SpendSouls(soulCost);

        newMonster.transform.position = previousMonster.transform.position;
        newMonster.currentTile = previousMonster.currentTile;

        newMonster.Placed();

        // CheckForBuffTile acts on currentMonster, which CreateMonster set to newMonster.
        CheckForBuffTile(newMonster.currentTile);

        // The old monster is taken out of both lists and off its tile before it is destroyed.
        monstersList.Remove(previousMonster);
        newMonstersList.Remove(previousMonster);
        newMonster.currentTile.monsters.Remove(previousMonster);

        Destroy(previousMonster.gameObject);

        // Batch evolution skips the single-monster info panel, because MultipleMonstersInfo
        // refreshes its own.
        if (!multiple)
            monsterInfo.UpdateInfo(newMonster, true, true);

        currentMonster = null;

        return newMonster;
    }

    /// <summary>
    /// Checks in order for a held monster and a tile with a path, a tile that isn't the entrance,
    /// no entity on the tile, room left in the path, and no crowding. Each later check posts its
    /// own console message, while a null monster, tile or path returns false silently.
    /// </summary>
    private bool Validate(Tile tile)
    {
        if (currentMonster != null && tile != null && tile.path != null)
        {
            if(!tile.entranceTile)
            {
                if (tile.entityInTile == null)
                {
                    if (tile.CheckMonstersInPath())
                    {
                        // Bit mask combining the Wall and Monsters layers, looked up by name.
                        int layerMask = (1 << LayerMask.NameToLayer("Wall")) | (1 << LayerMask.NameToLayer("Monsters"));

                        // Half the collider's bounds size gives the box half-extents. The spot
                        // counts as free when the box overlaps fewer than two colliders.
                        if (Physics.OverlapBox(currentMonster.transform.position, currentMonster.mainCollider.bounds.size / 2, currentMonster.transform.rotation, layerMask).Length < 2)
                            return true;
                        else
                            Manager.instance.console.NewInformation("Cannot place monsters here");
                    }
                    else
                        Manager.instance.console.NewInformation("Monster limit reached in path");
                }
                else
                    Manager.instance.console.NewInformation("This path is already occupied");
            }
            else
                Manager.instance.console.NewInformation("Cannot place monsters at the Dungeon entrance");
        }

        return false;
    }

    /// <summary>
    /// Grants one achievement for names in the first group and another for names in the second. It
    /// then enables the editor entry at the name's index and unlocks the skill numbered by the
    /// prefab's MonsterPassive value. It also overwrites monsterID.
    /// </summary>
    public void UnlockMonster(string name)
    {
        if (name == "hobgoblin" || name == "demon" || name == "skeletonknight")
        {
            Manager.instance.UnlockAchievement("achievement_13");
        }
        else if (name == "skeletonking" || name == "demonlord" || name == "oni" ||
            name == "elderdragon" || name == "vampireking" || name == "queenarachne" || name == "lich")
        {
            Manager.instance.UnlockAchievement("achievement_14");
        }

        monsterID = monstersDictionary[name];
        Monster monster = monstersPrefabs[monsterID];

        monstersEditor[monsterID].SetActive(true);
        Manager.instance.skillsManager.UnlockSkill((int)monster.monsterPassive);
    }

    private void Update()
    {
        // && binds tighter than ||, so this reads as (edit mode with the Monsters choice) or
        // either pick-up flag. Otherwise any held monster is destroyed.
        if (Manager.instance.inEditMode && Manager.instance.editor.editChoice == Editor.EditChoices.Monsters || (monsterPickedUp || multipleMonstersPickedUp))
        {
            if (currentMonster != null)
            {
                // Only x and z come from the mouse's world point; y is fixed at 0.
                Vector3 mousePosition = Manager.instance.mainCamera.thisCamera.ScreenToWorldPoint(Input.mousePosition);
                currentMonster.transform.position = new Vector3(mousePosition.x, 0, mousePosition.z);
            }
        }
        else
            DestroyIfExists();
    }

    private void DestroyIfExists()
    {
        if(currentMonster != null)
            Destroy(currentMonster.gameObject);
    }

    /// <summary>
    /// Recomputes the held monster's buffs from zero by summing every building in tile.buffedBy;
    /// for example, Damage buffs of 2 and 3 give BuffDamage 5. Each building plays its sound. Does
    /// nothing when no monster is held.
    /// </summary>
    public void CheckForBuffTile(Tile tile)
    {
        if (currentMonster == null)
            return;

        currentMonster.BuffDamage = 0;
        currentMonster.BuffHp = 0;
        currentMonster.BuffAttackSpeed = 0;

        for (int i = 0; i < tile.buffedBy.Count; i++)
        {
            Building buff = tile.buffedBy[i];

            switch (buff.buffType)
            {
                case Building.BuffType.Damage:
                    currentMonster.BuffDamage += buff.buffAmount;
                    break;
                case Building.BuffType.Hp:
                    currentMonster.BuffHp += buff.buffAmount;
                    break;
                case Building.BuffType.AttackSpeed:
                    currentMonster.BuffAttackSpeed += buff.buffAmount;
                    break;
            }

            buff.PlayBuffSound();
        }
    }

    /// <summary>
    /// Zeroes the tile buffs and removes the matching DamageUp, HpUp and AttackSpeedUp status
    /// effects. It is called before a monster leaves its tile.
    /// </summary>
    public void RemoveBuffs(Monster monster)
    {
        monster.BuffDamage = 0;
        monster.BuffHp = 0;
        monster.BuffAttackSpeed = 0;

        Manager.instance.statusEffectManager.RemoveStatusFromEntity(monster, StatusEffectManager.StatusEffectValues.DamageUp, true);
        Manager.instance.statusEffectManager.RemoveStatusFromEntity(monster, StatusEffectManager.StatusEffectValues.HpUp, true);
        Manager.instance.statusEffectManager.RemoveStatusFromEntity(monster, StatusEffectManager.StatusEffectValues.AttackSpeedUp, true);
    }

    public void StartMonsters()
    {
        // Walks backwards so RemoveAt doesn't skip entries. Entries that compare equal to null are
        // pruned instead of started.
        for (int i = monstersList.Count - 1; i > -1; i--)
        {
            Monster monster = monstersList[i];

            if (monster != null)
                monster.StartDay();
            else
                monstersList.RemoveAt(i);
        }
    }

    /// <summary>
    /// Heals each living monster to full, then moves each dead one back into monstersList and
    /// revives it. monstersDead is cleared only after all of them are moved.
    /// </summary>
    public void ResetMonsters()
    {
        for (int i = 0; i < monstersList.Count; i++)
        {
            Monster monster = monstersList[i];

            monster.Heal(monster.currentMaxHp);
            monster.BattleEnded();
        }

        for (int i = 0; i < monstersDead.Count; i++)
        {
            Monster monster = monstersDead[i];

            Manager.instance.monstersManager.monstersList.Add(monster);

            monster.Revive();
            monster.BattleEnded();
        }

        monstersDead.Clear();
    }

    /// <summary>
    /// Monsters still walking back are warped straight to initPos and put back on the Monsters
    /// layer.
    /// </summary>
    public void SnapToInitPosition()
    {
        for (int i = 0; i < monstersList.Count; i++)
        {
            Monster monster = monstersList[i];

            if (monster.goingToInitPos)
            {
                monster.gameObject.layer = LayerMask.NameToLayer("Monsters");
                monster.goingToInitPos = false;
                monster.agent.Warp(monster.initPos);
            }
        }
    }
}
