using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for bosses that choose the closest living monster in combat.
/// </summary>
public class Boss: Adventurer {
    public Sprite icon;

    public void ChooseTarget(AStarScriptBoss aStarScriptBoss) {
        if (party.monstersInCombat.Count == 0) {
            currentTarget = null;

            // With nothing to fight, the leader goes Idle once and picks its next tile.
            if (isPartyLeader && party.state != Party.States.Idle) {
                party.SetPartyState(Party.States.Idle);
                aStarScriptBoss.ChooseNextDestination();
            }
        } else {
            // 999 is a starting distance meant to be larger than any real distance.
            float distToClosestMonster = 999;

            for(int i = 0; i < party.monstersInCombat.Count; i++) {
                Monster monster = party.monstersInCombat[i];

                if (monster.state == States.Dead) {
                    // Dead monsters are dropped from the combat list as the loop walks it; the index
                    // steps back so the monster moved into this slot is checked too.
                    party.monstersInCombat.Remove(monster);
                    i--;
                } else {
                    float dist = Vector3.Distance(transform.position, monster.transform.position);

                    if (dist < distToClosestMonster) {
                        distToClosestMonster = dist;
                        currentTarget = monster;
                    }
                }
            }
        }
    }
}
