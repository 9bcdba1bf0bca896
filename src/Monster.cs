/*
 * Places a defending unit on a tile, has it fight the nearest visible adventurer and walk back to
 * its spot after battle, and handles mouse selection of monsters. Placed adds the monster to
 * shared manager lists and to its tile. Sell and Dead take it out of those lists again, and Dead
 * also removes it from every party's combat list. ChooseTarget, BattleEnded and
 * MoveToInitialPosition share the state, warnedToAttack and goingToInitPos fields, which carry a
 * monster from idle to combat and back. StartDay and DayExperience track experience earned per
 * day.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Monster : Entity, ISellable, IKillable
{

    [SerializeField] private List<Tile> placementTiles = new List<Tile>();
    public MonstersManager.MonsterPassive monsterPassive;

    public int essenceCost;
    public int soulsCost;

    /// <summary>
    /// Lets ChooseTarget engage an adventurer beyond distanceToChase, but only when that
    /// adventurer's tile is adjacent; BattleEnded clears it.
    /// </summary>
    public bool warnedToAttack;
    public bool goingToInitPos;
    /// <summary>
    /// Recorded in Placed after any snap onto the tile, and used by MoveToInitialPosition as the
    /// point to return to.
    /// </summary>
    public Vector3 initPos;

    // store the amount of xp at the beginning of the day, to track how much the monster get in the day
    public int startOfDayExperience;

    // sum the total amount of experience earned in all battles and in day
    // reset this at the end of the day
    public int endOfDayExperience;

    public bool revivedAsUndead;

    /// <summary>
    /// Double-click state: a second click within 0.5 seconds of clickTime counts as a double click.
    /// </summary>
    private bool oneClick;
    private float clickTime;
    /// <summary>
    /// Destroyed and cleared when the monster dies.
    /// </summary>
    public List<GameObject> stuckProjectiles;

    public void Start()
    {
        base.Start();
    }

    public void DayExperience(int exp)
    {
        // Adds to the day's running total; StartDay resets it to zero.
        endOfDayExperience += exp;
    }

    public void Placed(bool pickedUp = false)
    {
        // Snaps the monster inside its tile first, so initPos is a position on the tile.
        CheckIfOutsideOfTile();
        initPos = transform.position;
        currentTile.monsters.Add(this);
        agent.enabled = true;
        mainCollider.isTrigger = false;
        Manager.instance.monstersManager.monstersList.Add(this);
        // Monsters restored by loading or placed again after pick-up are not added to the
        // new-monsters list.
        if (!Manager.instance.saveManager.isLoading && !pickedUp)
        {
            Manager.instance.monstersManager.newMonstersList.Add(this);
        }
    }

    public override void Heal(int amount)
    {
        base.Heal(amount);
        Manager.instance.monstersManager.monsterInfo.UpdateHp(this);
    }

    public void RankUp()
    {
    }

    public void StartDay()
    {
        startOfDayExperience = experience;
        endOfDayExperience = 0;
    }

    public void ChooseTarget()
    {
        // Placed enables the agent, so a monster that has not been placed picks no target.
        if (!agent.enabled)
            return;

        // A target is kept until it turns invisible or dies, so the monster does not switch to a
        // closer adventurer in the middle of a fight.
        if (currentTarget != null)
        {
            if (currentTarget.invisible || currentTarget.state == States.Dead)
            {
                currentTarget = null;
            }
            else
            {
                return;
            }
        }

        // Linear search for the closest visible living adventurer; because the test is strict, the
        // first of equally distant adventurers wins.
        float smallestDistance = Mathf.Infinity;
        Adventurer targetAdventurer = null;
        for (int i = 0; i < Manager.instance.partyManager.allAdventurersAlive.Count; i++)
        {
            Adventurer adventurer = Manager.instance.partyManager.allAdventurersAlive[i];
            if (!adventurer.invisible)
            {
                float distance = Vector3.Distance(transform.position, adventurer.transform.position);
                if (distance < smallestDistance)
                {
                    smallestDistance = distance;
                    targetAdventurer = adventurer;
                }
            }
        }

        if (targetAdventurer == null) 
            return;
        if (targetAdventurer.party == null) 
            return;
        // During the ending, any nearest adventurer is engaged at once, with no distance check and
        // no party-state update.
        if (Manager.instance.inEnding)
        {
            currentTarget = targetAdventurer;
            state = States.Combat;
            return;
        }

            // Within distanceToChase the target is engaged directly. Beyond it, the target is
            // engaged only if warned and the target's tile is adjacent. A Thief is checked by its
            // own currentTile and other adventurers by their party's tile.
            if (smallestDistance <= distanceToChase || warnedToAttack)
            {
                if (smallestDistance > distanceToChase)
                {
                    Thief thief = targetAdventurer as Thief;
                    if (thief == null)
                    {
                        if (!CheckAdjacentTile(targetAdventurer.party.currentTile))
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (!CheckAdjacentTile(thief.currentTile))
                        {
                            return;
                        }
                    }
                }

                currentTarget = targetAdventurer;

                // Only the change from Idle warns the tile, registers the monster with the party
                // and puts the party into combat. A monster already fighting only takes the new
                // target.
                if (state == States.Idle)
                {
                    goingToInitPos = false;
                    currentTile.WarnMonsterToAttack();
                    state = States.Combat;
                    if (!targetAdventurer.party.monstersInCombat.Contains(this))
                    {
                        targetAdventurer.party.monstersInCombat.Add(this);
                    }

                    targetAdventurer.party.SetPartyState(Party.States.Combat);
                }
            }
    }

    public void BattleEnded()
    {
        goingToInitPos = true;
        warnedToAttack = false;
        state = States.Idle;

        spriteRenderer.enabled = true;

        // clear all effects
        RemoveStatusEffects();

        if (ExplodeOnDeath == true)
        {
            ExplodeOnDeath = false;
        }

        overtimeOnHit = false;

        // Removed from every party, not only its target's, since it may have been registered with
        // more than one.
        for (int i = 0; i < Manager.instance.partyManager.parties.Count; i++)
        {
            Manager.instance.partyManager.parties[i].monstersInCombat.Remove(this);
        }

        damagedBy.Clear();
    }

    public void MoveToInitialPosition()
    {
        // Within 0.1 units it counts as arrived: the agent is warped exactly onto initPos and the
        // layer is set back to "Monsters".
        if (Vector3.Distance(initPos, transform.position) < 0.1f)
        {
            gameObject.layer = LayerMask.NameToLayer("Monsters");
            goingToInitPos = false;
            agent.Warp(initPos);
        }
        else
        {
            if (agent != null && agent.enabled)
            {
                agent.SetDestination(initPos);
            }
        }
    }

    public void CheckIfOutsideOfTile()
    {
        if (!currentTile.mainCollider.bounds.Contains(transform.position))
        {
            agent.Warp(currentTile.transform.position);
        }
    }

    /// <summary>
    /// True when tile is one of the non-null neighbours in currentTile.directions, or currentTile
    /// itself. Since the check sits inside the loop, the same-tile case only counts if at least one
    /// direction is non-null.
    /// </summary>
    public bool CheckAdjacentTile(Tile tile)
    {
        if (currentTile == null || tile == null)
            return false;

        foreach (Tile dir in currentTile.directions)
        {
            if (dir == null)
                continue;

            if (tile == dir || tile == currentTile)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Refunds the full essence and souls cost, then destroys the object after removing it from the
    /// manager and tile lists.
    /// </summary>
    public void Sell()
    {
        Manager.instance.monstersManager.monstersList.Remove(this);
        Manager.instance.monstersManager.newMonstersList.Remove(this);
        currentTile.monsters.Remove(this);
        Manager.instance.stats.GainEssence(essenceCost);
        Manager.instance.stats.GainSouls(soulsCost);
        Destroy(gameObject);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Path")
        {
            // The collider is a trigger only until Placed, so while a monster is being placed,
            // touching a path sets its current tile.
            if (mainCollider.isTrigger)
            {
                Path path = other.GetComponentInParent<Path>();
                currentTile = path.tile;
            }
        }
        else if (other.tag == "AdventurerAttackProjectile")
        {
            Projectile projectile = other.GetComponent<Projectile>();
            // Damage is attributed to the projectile's owner.
            TakeDamage(projectile.owner, 0);
        }
    }

    private void OnMouseDown()
    {
        // selection pattern:
        // user can press on monster to select it
        // also, can have multiple monsters selected when holding control
        if (Manager.instance.inEnding)
            return;

        MonsterSelected();
    }

    public void MonsterSelected()
    {
        // Clicks that land on UI are ignored.
        if (EventSystem.current.IsPointerOverGameObject())
            return;

        if (Manager.instance.inEditMode)
            return;

        // check if user double clicked
        if (Time.time - clickTime > 0.5f)
            oneClick = false;

        if (!oneClick)
        {
            oneClick = true;
            clickTime = Time.time;
        }
        else
        {
            // double clicked
            for (int i = 0; i < Manager.instance.monstersManager.monstersList.Count; i++)
            {
                Monster monster = Manager.instance.monstersManager.monstersList[i];
                if (monster == this) 
                    continue;
                if (monster.typeName == typeName)
                {
                    if(!Manager.instance.multipleSelection.targets.Contains(monster))
                    {
                        Manager.instance.multipleSelection.targets.Add(monster);
                        monster.selection.SetActive(true);
                    }
                }
            }

            if (Manager.instance.multipleSelection.targets.Count > 1)
            {
                Manager.instance.monstersManager.monsterInfo.gameObject.SetActive(false);
                Manager.instance.monstersManager.multipleMonstersInfo.UpdateInfo();
            }
            oneClick = false;
            return;
        }

       // Control toggles this monster in or out of the selection. The panel then follows the
       // count: several selected shows the group info, one shows single info, none hides both.
       bool isControlPressed = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);

        if (isControlPressed)
        {
            if (!Manager.instance.multipleSelection.targets.Contains(this))
            {
                Manager.instance.multipleSelection.targets.Add(this);
                selection.SetActive(true);
            }
            else
            {
                Manager.instance.multipleSelection.targets.Remove(this);
                selection.SetActive(false);
            }

            if (Manager.instance.multipleSelection.targets.Count > 1)
            {
                Manager.instance.monstersManager.monsterInfo.gameObject.SetActive(false);
                Manager.instance.monstersManager.multipleMonstersInfo.UpdateInfo();
            }
            else if (Manager.instance.multipleSelection.targets.Count == 1)
            {
                Manager.instance.monstersManager.monsterInfo.UpdateInfo(Manager.instance.multipleSelection.targets[0], true, true);
                Manager.instance.monstersManager.multipleMonstersInfo.gameObject.SetActive(false);
            }
            else
            {
                Manager.instance.monstersManager.monsterInfo.HideInfo();
                Manager.instance.monstersManager.multipleMonstersInfo.HideInfo();
            }
        }
        else
        {
            // A plain click replaces the whole selection with this monster.
            Manager.instance.multipleSelection.DeselectAll();
            if (!Manager.instance.multipleSelection.targets.Contains(this))
            {
                Manager.instance.multipleSelection.targets.Add(this);
            }
            
            Manager.instance.monstersManager.monsterInfo.UpdateInfo(this, true, true);
            Manager.instance.monstersManager.multipleMonstersInfo.gameObject.SetActive(false);
            selection.SetActive(true);
        }
    }

    public void Dead()
    {
        Manager.instance.monstersManager.monsterInfo.UpdateHp(this);
        // Projectiles stuck in the monster are destroyed before it leaves the manager lists.
        for (int i = 0; i < stuckProjectiles.Count; i++)
        {
            Destroy(stuckProjectiles[i]);
        }
        stuckProjectiles.Clear();
        if (ExplodeOnDeath == true)
        {
            Explode();
        }

        Manager.instance.monstersManager.monstersList.Remove(this);
        Manager.instance.monstersManager.newMonstersList.Remove(this);
        for (int i = 0; i < Manager.instance.partyManager.parties.Count; i++)
        {
            Manager.instance.partyManager.parties[i].monstersInCombat.Remove(this);
        }

        // A monster revived as undead is not added to the dead list.
        if (revivedAsUndead == false)
        {
            Manager.instance.monstersManager.monstersDead.Add(this);
        }
    }
}
