using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Thief-only pathing with its own visited list and backlog, so thieves do not mark tiles for the
/// parties.
/// </summary>
public class AStarScriptThief: MonoBehaviour {
    public Thief thief;
    public NavMeshAgent agent;
    public bool foundLookingFor = false;

    Tile destination;
    List<Tile> directionsToGo = new List<Tile>();
    List<Tile> pathWalked = new List<Tile>();

    void Start() {
        agent = GetComponent<NavMeshAgent>();

        // Destination is still null at Start, so the thief always starts at its entrance tile.
        if (destination == null) {
            destination = thief.party.entrance.entranceTile;
        }
        
        SetDestination(destination);
    }

	void OnTriggerEnter(Collider other){
        if (foundLookingFor) {
            return;
        }

        if (other.tag == "Tile") {
            thief.currentTile = other.GetComponent<Tile>();
            directionsToGo.Remove(thief.currentTile);

            if (!pathWalked.Contains(thief.currentTile)) {
                pathWalked.Add(thief.currentTile);

                if (!CheckTileEntities()) {
                    ChooseNextDestination();
                }
            } else {
                // On a visited tile that is not the target, currentTile is set to the target, so
                // the next step is picked from the target's neighbours.
                if (thief.currentTile == destination) {
                    ChooseNextDestination();
                } else {
                    thief.currentTile = destination;
                    ChooseNextDestination();
                }
            }
        }
    }

    public void ChooseNextDestination(){
        Tile[] rndDirection = (Tile[]) thief.currentTile.directions.Clone();

        //shuffle rndDirection array
        for(int t = 0; t < rndDirection.Length; t++ ){
            int rndIndex = UnityEngine.Random.Range(0, rndDirection.Length);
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
                        if (!pathWalked.Contains(direction)) {
                            foundDirection = true;
                            SetDestination(direction);
                        }
                    } else {
                        //save all tiles without monsters you never walked before for a back up plan later in case you fail at first
                        if (!pathWalked.Contains(direction) && !directionsToGo.Contains(direction)) {
                            directionsToGo.Add(direction);
                        }
                    }
                }
            }
        }

        //follow this plan if previous one fails (deadend occurs)
        if (!foundDirection) {
            if (directionsToGo.Count > 0) {
                // At a dead end the most recently saved tile is taken first.
                SetDestination(directionsToGo[directionsToGo.Count - 1]);
            } else {
                //else, go back to the treasure chests and get out of the dungeon
                SetDestination(Manager.instance.pathsManager.treasureChestsTile);
            }
        }
    }

    void SetDestination(Tile destination) {
        this.destination = destination;
        agent.SetDestination(destination.transform.position);
    }

    bool CheckTileEntities(){
        // Finding the treasure stops further tile handling and starts the delayed escape.
        if (thief.currentTile.entityInTile != null && thief.currentTile.entityInTile.typeName == "Treasure") {
            foundLookingFor = true;
            // Stops half a unit short on z of the treasure's tile while the teleport timer runs.
            agent.SetDestination(new Vector3(thief.currentTile.transform.position.x, thief.currentTile.transform.position.y, thief.currentTile.transform.position.z - 0.5f));
            thief.TeleportOutside();
            return true;
        }

        return false;
    }
}
