/*
 * Runs the adventurer unit that every hero class builds on. It sets the starting rank and
 * experience from the dungeon's rank tables, takes hits from monster projectiles, traps and
 * explosions, and picks the nearest living monster as its target. The class subclasses call
 * FollowLeader and ChooseTarget from their own Update loops. Dead gives experience to each monster
 * in damagedBy, pays out essence, souls and sometimes gold, and removes the unit from its party
 * and the alive list. It may also schedule a delayed rise as an undead monster. AdventurerInfo is
 * kept in step through UpdateHp and UpdateInfo.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using Random = UnityEngine.Random;

public class Adventurer : Entity, IKillable
{
    /// <summary>
    /// Party this adventurer belongs to. Its monstersInCombat list drives target choice, and its
    /// adventurers list loses this unit on death.
    /// </summary>
    public Party party;
    /// <summary>
    /// When true, SetState leaves the physics layer alone and ChooseTarget may reset the party to
    /// Idle. The subclasses' Update also skips FollowLeader for the leader.
    /// </summary>
    public bool isPartyLeader;

    public AStarScript aStarScript;
    public ParticleSystem healParticles;
    /// <summary>
    /// Set only when Dead schedules BecomeUndead. While it is non-null, Dead does not destroy the
    /// component, and OnDestroy kills it.
    /// </summary>
    private Tween undeadTween;

    /// <summary>
    /// Subclass Start methods call this first, so rank is set before they apply per-rank stat
    /// bonuses. The needed experience is the threshold of the next rank. Starting experience is a
    /// random value from the current rank's threshold up to that one.
    /// </summary>
    public void Start()
    {
        base.Start();
        rank = Manager.instance.stats.dungeonRank;
        Manager.Ranks nextRank = Manager.instance.GetNextRank(Manager.instance.stats.dungeonRank);
        experienceNeeded = Manager.instance.ranksExperience[nextRank];

        experience = Random.Range(Manager.instance.ranksExperience[rank], experienceNeeded);
    }
    
    /// <summary>
    /// Also plays the heal particles and refreshes the info panel. UpdateHp only acts if this
    /// adventurer is the one on display.
    /// </summary>
    public override void Heal(int amount)
    {
        base.Heal(amount);
        healParticles.Play();
        Manager.instance.partyManager.adventurerInfo.UpdateHp(this);

    }
    /// <summary>
    /// The damage source depends on the collider's tag: the projectile's owner, the parent Trap, or
    /// the explosion's owner. Each is passed to TakeDamage with 0 as the second argument.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "MonsterAttackProjectile")
        {
            Projectile projectile = other.GetComponent<Projectile>();
            TakeDamage(projectile.owner, 0);

            if(projectile is Fireball)
            {
                Fireball fireball = projectile as Fireball;

                if(fireball.inflictOvertimeDamage)
                {
                    // Ten possible values (0 to 9), so a value of 5 gives a 1 in 10 chance of
                    // overtime damage. An owner with overtimeOnHit forces 5, which makes it
                    // certain.
                    int random = Random.Range(0, 10);

                    if (fireball.owner.overtimeOnHit)
                        random = 5;

                    if(random == 5)
                    {
                        SetOvertimeDamage(fireball.owner);
                    }
                }
            }
        }
        else if(other.tag == "TrapAttack")
        {
            // The Trap is looked up from the collider's object upward, so the trigger collider can
            // sit on a child of the trap.
            Trap trap = other.GetComponentInParent<Trap>();
            TakeDamage(trap, 0);
        }
        else if (other.tag == "AreaDamage")
        {
            Explosion explosion = other.GetComponent<Explosion>();
            TakeDamage(explosion.owner, 0);
        }
    }
    
    /// <summary>
    /// Does nothing during the ending. Otherwise it re-aims the agent at the leader's current
    /// position on every call, but only while the agent is active and enabled.
    /// </summary>
    public void FollowLeader()
    {
        if(Manager.instance.inEnding)
        {
            return;
        }

        if (agent.isActiveAndEnabled)
            agent.SetDestination(party.leader.transform.position);
    }

    /// <summary>
    /// Sets currentTarget to the nearest living monster in the party's shared monstersInCombat list
    /// and prunes dead ones from that list. With no monsters left, the target is cleared. The
    /// leader then switches the party to Idle and asks its pathfinder for the next destination. The
    /// state check means this happens once, not every frame.
    /// </summary>
    public void ChooseTarget()
    {
        if (party.monstersInCombat.Count == 0)
        {
            currentTarget = null;

            if (isPartyLeader && party.state != Party.States.Idle)
            {
                party.SetPartyState(Party.States.Idle);
                party.leader.aStarScript.ChooseNextDestination();
            }

            return;
        }

        // Any monster closer than 999 replaces the current pick. For example, monsters at 4 and
        // 2.5 units leave the one at 2.5 as the target.
        float smallerDistance = 999f;

        for (int i = 0; i < party.monstersInCombat.Count; i++)
        {
            Monster monster = party.monstersInCombat[i];

            if(monster.state == States.Dead)
            {
                // Removing inside a forward loop shifts the next element into index i, so the index
                // steps back to check that monster too.
                party.monstersInCombat.Remove(monster);
                i--;
                continue;
            }

            float distanceToMonster = Vector3.Distance(transform.position, monster.transform.position);

            if(distanceToMonster < smallerDistance)
            {
                smallerDistance = distanceToMonster;
                currentTarget = monster;
            }
        }
    }

    /// <summary>
    /// Non-leaders move to the follow or combat physics layer to match the new state. Other states,
    /// such as Dead, keep the current layer.
    /// </summary>
    public void SetState(States newState)
    {
        state = newState;

        if (isPartyLeader)
            return;

        switch (state)
        {
            case States.Idle:
                gameObject.layer = LayerMask.NameToLayer("AdventurersFollow");
                break;
            case States.Combat:
                gameObject.layer = LayerMask.NameToLayer("AdventurersCombat");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Clicks that land on UI are ignored. Otherwise the previously shown adventurer's selection
    /// marker is hidden before this one's is shown, so only one marker is lit at a time.
    /// </summary>
    private void OnMouseDown()
    {
        if(Manager.instance.inEnding)
        {
            return;
        }

        if (EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }

        if(Manager.instance.partyManager.adventurerInfo.currentAdventurer != null)
        {
            Manager.instance.partyManager.adventurerInfo.currentAdventurer.selection.SetActive(false);
        }

        Manager.instance.partyManager.adventurerInfo.UpdateInfo(this, true);
        selection.SetActive(true);
    }
    
    /// <summary>
    /// In the ending, this only updates the lists and advances the last battle once nobody is left
    /// alive. Otherwise it settles a boss death, rewards every damager, pays currencies, updates
    /// the party and leadership, and removes its components.
    /// </summary>
    public void Dead()
    {
        Manager.instance.partyManager.adventurerInfo.UpdateHp(this);
        SetState(States.Dead);

        if(Manager.instance.inEnding)
        {
            party.adventurers.Remove(this);
            Manager.instance.partyManager.allAdventurersAlive.Remove(this);
            Manager.instance.partyManager.allAdventurersDead.Add(gameObject);
           
            // Destroying a component is deferred to the end of the frame, so the alive-count check
            // below still runs. The GameObject itself stays and is listed in allAdventurersDead.
            Destroy(this);

            if (Manager.instance.partyManager.allAdventurersAlive.Count == 0)
            {
                // Index 1 moves the battle to the city wall and index 2 leads to the good ending.
                // Any other index does nothing.
                switch (LastBattleManager.instance.index)
                {
                    case 1:
                        LastBattleManager.instance.AttackCityWall();
                        break;
                    case 2:
                        LastBattleManager.instance.GoToEnding("good");
                        break;
                    default:
                        break;
                }
            }

            return;
        }

        // An Archbishop revives once. Its first death calls Revive and returns before any reward
        // or removal, and only the second death sets bossDefeated. Any other Boss sets the flag at
        // once.
        if (this is Boss)
        {
            Archbishop archbishop = this as Archbishop;

            if(archbishop != null)
            {
                if(archbishop.revived)
                {
                    Manager.instance.partyManager.bossDefeated = true;
                }
                else
                {
                    archbishop.Revive();
                    return;
                }
            }
            else
            {
                Manager.instance.partyManager.bossDefeated = true;
            }
        }

        // Ensures only the first undead-type damager in the list gets a chance to raise this
        // adventurer.
        bool isUndeadLichGhoul = false;
        // Monsters get the rank's enum value plus one as experience (value 2 gives 3), unless they
        // were themselves raised as undead. The same amount always goes to their day total. Any
        // other entity gets 1, and null entries are skipped.
        for(int i = 0; i < damagedBy.Count; i++)
        {
            Entity entity = damagedBy[i];

            if(entity != null)
            {
                if(entity is Monster)
                {
                    Monster monster = entity as Monster;

                    if(!monster.revivedAsUndead)
                    {
                        entity.GainExperience((int)rank + 1);
                    }

                    monster.DayExperience((int)rank + 1);

                    // Bosses never rise as undead.
                    if (!isUndeadLichGhoul && !(this is Boss) && (entity is Undead || entity is Ghoul || entity is Lich))
                    {
                        isUndeadLichGhoul = true;
                        int monsterId = 0;
                        if (entity is Undead)
                            monsterId = 5;
                        else if (entity is Ghoul)
                            monsterId = 18;
                        else
                            monsterId = 19;

                        // A 1 in 10 chance. The rise happens one second later through a delayed
                        // tween.
                        if(Random.Range(0, 10) == 5)
                            undeadTween = DOVirtual.DelayedCall(1f, () => BecomeUndead(monsterId)); 
                    }
                }
                else
                {
                    entity.GainExperience(1);
                }
            }
        }

        Manager.instance.stats.GainEssence(Manager.instance.stats.essencePerKill);
        Manager.instance.stats.GainSouls(Manager.instance.stats.soulPerKill);

        // Gold per kill is paid only while a treasure chest exists and is active in the hierarchy.
        if(Manager.instance.treasureChestManager.treasureChest != null && Manager.instance.treasureChestManager.treasureChest.gameObject.activeInHierarchy)
        {
            Manager.instance.stats.GainGold(Manager.instance.stats.goldPerKill);
        }

        party.adventurers.Remove(this);
        Manager.instance.partyManager.allAdventurersAlive.Remove(this);
        Manager.instance.partyManager.allAdventurersDead.Add(gameObject);

        // Runs after the removal, so party.adventurers no longer contains this unit when a new
        // leader is chosen.
        if(isPartyLeader)
        {
            party.ChooseNewLeader(aStarScript);
        }

        // A Thief drops the gold it carried. Only in this branch is an emptied party reported as
        // defeated.
        if(this is Thief)
        {
            Thief thief = (Thief)this;
            Manager.instance.stats.GainGold(thief.currentGold);

            if(party.adventurers.Count == 0)
            {
                Manager.instance.partyManager.PartyDefeated(party);
            }
        }

        // When an undead rise is scheduled, the component is kept alive so the delayed callback can
        // still run; BecomeUndead destroys it afterwards.
        if(undeadTween == null)
            Destroy(this);

        // The pathfinding component is removed even when the adventurer component is kept for the
        // undead rise.
        Destroy(aStarScript);
    }


    /// <summary>
    /// Spawns a monster of the given id at this position and flags it as revived, so Dead gives it
    /// no kill experience. It hands over this adventurer's experience and puts the monster straight
    /// into combat with the party. The Unity null check returns early if the component was
    /// destroyed before the tween fired.
    /// </summary>
    private void BecomeUndead(int monsterId)
    {
        if (this == null)
            return;

        Monster undeadMonster = Manager.instance.monstersManager.CreateMonster(monsterId);
        undeadMonster.revivedAsUndead = true;

        undeadMonster.transform.position = transform.position;
        party.monstersInCombat.Add(undeadMonster);
        undeadMonster.agent.enabled = true;
        mainCollider.isTrigger = false;
        undeadMonster.GainExperience(experience);
        undeadMonster.state = States.Combat;
        Manager.instance.monstersManager.currentMonster = null;

        Manager.instance.partyManager.adventurersUndead.Add(undeadMonster);

        Manager.instance.statusEffectManager.AddStatusToEntity(undeadMonster, StatusEffectManager.StatusEffectValues.RiseUndead);

        Manager.instance.soundManager.PlayFxSound(55, 1);
        Destroy(this);
    }

    /// <summary>
    /// Kills the pending rise tween together with the component.
    /// </summary>
    private void OnDestroy()
    {
        undeadTween.Kill();
    }
}
