/*
 * Groups the adventurers that enter together, with a leader, an optional thief and the generation
 * data that PartyManager fills in before spawning. Making a leader gives it the Leader layer and,
 * unless it is a boss, its own AStarScript. When no adventurers remain and no living thief exists,
 * ChooseNewLeader reports the party defeated. SetPartyState keeps PartyManager.partiesInCombat in
 * step and pushes the state to each adventurer.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Party : MonoBehaviour
{
    /// <summary>
    /// SetPartyState casts these by numeric value to Entity.States, so Idle, Combat and Dead map to
    /// the Entity.States members with values 0, 1 and 2.
    /// </summary>
    public enum States
    {
        Idle,
        Combat,
        Dead,
    }

    public List<Adventurer> adventurers = new List<Adventurer>();
    /// <summary>
    /// Entry i of membersIndexes picks a prefab and entry i of membersMagic holds that member's
    /// magic element.
    /// </summary>
    public List<int> membersIndexes = new List<int>();
    public List<int> membersMagic = new List<int>();
    public List<Monster> monstersInCombat = new List<Monster>();
    public Adventurer leader;
    public Thief thief;
    public Entrance entrance;

    public int memberLimit, membersCount, membersRange;
    public bool spawnThief;

    public States state;
    public Tile currentTile, destination;

    public void AddAdventurer(Adventurer adventurer, bool isLeader = false, bool isBoss = false)
    {
        if (isLeader)
        {
            NewLeader(adventurer, null, isBoss);
        }
        
        adventurers.Add(adventurer);

        SetPartyState(States.Idle);
    }

    public void ChooseNewLeader(AStarScript aStarScript)
    {
        if (adventurers.Count > 0)
        {
            Adventurer newLeader = adventurers[Random.Range(0, adventurers.Count)];

            // Passing the old AStarScript carries its foundLookingFor over to the new leader.
            NewLeader(newLeader, aStarScript, false);
        }
        else 
        {
            if (thief == null || thief.state == Entity.States.Dead)
            {
                Manager.instance.partyManager.PartyDefeated(this);
            }
        }
    }

    private void NewLeader(Adventurer adventurer, AStarScript aStarScript = null, bool isBoss = false)
    {
        adventurer.isPartyLeader = true;
        leader = adventurer;
        leader.gameObject.layer = LayerMask.NameToLayer("Leader");

        // A boss keeps the flag and layer but gets no AStarScript.
        if (isBoss) return;

        var newAStarScript = adventurer.gameObject.AddComponent<AStarScript>();

        newAStarScript.partyLeader = leader;
        leader.aStarScript = newAStarScript;

        if (aStarScript != null)
        {
            newAStarScript.foundLookingFor = aStarScript.foundLookingFor;
        }

        // The collider stays off for 0.1 seconds, and the null check covers an adventurer
        // destroyed in that time.
        adventurer.mainCollider.enabled = false;
        DOVirtual.DelayedCall(.1f, () =>
        {
            if (adventurer != null)
                adventurer.mainCollider.enabled = true;
        });
    }

    public void SetPartyState(States state)
    {
        // Returning early avoids adding the party to partiesInCombat twice.
        if (this.state == state) return;

        this.state = state;

        if (state == States.Combat)
        {
            Manager.instance.partyManager.partiesInCombat.Add(this);
        }
        else
        {
            Manager.instance.partyManager.partiesInCombat.Remove(this);
        }

        for (int j = 0; j < adventurers.Count; j++)
        {
            adventurers[j].SetState((Entity.States)state);
        }
    }
}
