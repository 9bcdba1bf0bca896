/*
 * Steers a party leader's NavMeshAgent through the dungeon one tile at a time. Start sends it to
 * the party's stored destination, or to the entrance tile when none is set. Each time its trigger
 * enters a Tile, OnTriggerEnter records the tile in the party manager's shared pathWalked list,
 * then either starts combat through CheckTileEntities or plans the next step with
 * ChooseNextDestination. Unvisited neighbours come first, extra ones are queued in directionsToGo
 * as fallbacks, and the core tile is the last resort. Reaching the core sets foundLookingFor,
 * after which this script ignores every tile it enters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class AStarScript: MonoBehaviour {
    public Adventurer partyLeader;
    public NavMeshAgent agent;
    /// <summary>
    /// Set only by CheckTileEntities when the current tile holds the Core; once true,
    /// OnTriggerEnter returns at once.
    /// </summary>
    public bool foundLookingFor = false;

    void Start() {
        agent = GetComponent<NavMeshAgent>();

        // A destination that is already set is kept; only a null one falls back to the entrance
        // tile.
        if (partyLeader.party.destination == null) {
            partyLeader.party.destination = partyLeader.party.entrance.entranceTile;
        }

        SetDestination(partyLeader.party.destination);
    }

	void OnTriggerEnter(Collider other){
        if (foundLookingFor) {
            return;
        }

        if (other.tag == "Tile") {
            partyLeader.party.currentTile = other.GetComponent<Tile>();
            // ChooseNextDestination reads fallbacks from the end of directionsToGo without
            // removing them, so the tile leaves the queue here, on arrival; otherwise a reached
            // fallback could be chosen again.
            Manager.instance.partyManager.directionsToGo.Remove(partyLeader.party.currentTile);

            if (!Manager.instance.partyManager.pathWalked.Contains(partyLeader.party.currentTile)) {
                Manager.instance.partyManager.pathWalked.Add(partyLeader.party.currentTile);

                if (!CheckTileEntities()) {
                    ChooseNextDestination();
                }
            } else {
                // On an already walked tile, entities are checked again only when it is the chosen
                // destination.
                if (partyLeader.party.currentTile == partyLeader.party.destination) {
                    if (!CheckTileEntities()) {
                        ChooseNextDestination();
                    }
                } else {
                    // Passing over a walked tile on the way somewhere re-plans from here, which
                    // may swap the target for a fresh unvisited neighbour.
                    ChooseNextDestination();
                }
            }
        }
    }

    /// <summary>
    /// Each non-null neighbour without a Building is sorted into one of two cases. The first
    /// unvisited one in shuffled order becomes the destination, and any unvisited ones after it are
    /// queued once. For example, with neighbours [A walked, B, C], B or C is picked at random and
    /// the other is queued. The shuffle works on a clone, so the tile's own directions array keeps
    /// its order.
    /// </summary>
    public void ChooseNextDestination(){
        Tile[] rndDirection = (Tile[]) partyLeader.party.currentTile.directions.Clone();

        //shuffle rndDirection array
        for(int t = 0; t < rndDirection.Length; t++ ) {
            // The int overload of Random.Range excludes its upper bound, so rndIndex is always a
            // valid index.
            int rndIndex = Random.Range(0, rndDirection.Length);
            Tile tmp = rndDirection[rndIndex];
            rndDirection[rndIndex] = rndDirection[t];
            rndDirection[t] = tmp;
        }

        bool foundDirection = false;

        for(int i = 0; i < rndDirection.Length; i++) {
            Tile direction = rndDirection[i];

            if (direction != null) {
                if (direction.entityInTile == null || !(direction.entityInTile is Building)) {
                    //walk on all tiles without monsters you never walked before first (try not to do deadends)
                    if (!foundDirection) {
                        if (!Manager.instance.partyManager.pathWalked.Contains(direction)) {
                            foundDirection = true;
                            SetDestination(direction);
                        }
                    } else {
                        //save all tiles without monsters you never walked before for a back up plan later in case you fail at first
                        if (!Manager.instance.partyManager.pathWalked.Contains(direction) && !Manager.instance.partyManager.directionsToGo.Contains(direction)) {
                            Manager.instance.partyManager.directionsToGo.Add(direction);
                        }
                    }
                }
            }
        }

        //follow this plan if previous one fails (deadend occurs)
        if (!foundDirection) {
            // The most recently queued tile is taken first, so the newest side branch is tried
            // before older ones.
            if (Manager.instance.partyManager.directionsToGo.Count > 0) {
                SetDestination(Manager.instance.partyManager.directionsToGo[Manager.instance.partyManager.directionsToGo.Count - 1]);
            } else {
                //else, go back to the core and destroy it
                SetDestination(Manager.instance.pathsManager.coreTile);
            }
        }
    }

    /// <summary>
    /// When agent is null, neither party.destination nor the agent's target changes.
    /// </summary>
    public void SetDestination(Tile destination){
        if (agent != null) {
            partyLeader.party.destination = destination;
            agent.SetDestination(destination.transform.position);
        }
    }

    /// <summary>
    /// Returns true when the party has to stop here. A Core on the tile always returns true, and
    /// the core joins monstersInCombat only if it is alive and not yet listed. Otherwise the result
    /// is true only if a monster on the tile is alive. Combat starts whenever monstersInCombat is
    /// non-empty, even if this tile's monsters are all dead.
    /// </summary>
    bool CheckTileEntities(){
        if (partyLeader.party.currentTile.entityInTile != null && partyLeader.party.currentTile.entityInTile.typeName == "Core") {
            // Raised before combat begins, so later trigger entries no longer re-plan the route.
            foundLookingFor = true;

            if (Manager.instance.coreManager.core.state != Entity.States.Dead && !partyLeader.party.monstersInCombat.Contains(Manager.instance.coreManager.core)) {
                partyLeader.party.monstersInCombat.Add(Manager.instance.coreManager.core);
            }

            partyLeader.party.SetPartyState(Party.States.Combat);
            return true;
        } else {
            if (partyLeader.party.currentTile.monsters.Count > 0) {
                bool monstersAlive = false;

                for(int i = 0; i < partyLeader.party.currentTile.monsters.Count; i++) {
                    Monster monster = partyLeader.party.currentTile.monsters[i];

                    if (monster.state != Entity.States.Dead) {
                        monstersAlive = true;

                        if (!partyLeader.party.monstersInCombat.Contains(monster)) {
                            partyLeader.party.monstersInCombat.Add(monster);
                        }
                    }
                }

                if (partyLeader.party.monstersInCombat.Count > 0) {
                    partyLeader.party.SetPartyState(Party.States.Combat);
                }

                return monstersAlive;
            }
        }

        return false;
    }
}
