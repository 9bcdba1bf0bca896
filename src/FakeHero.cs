/*
 * Boss with a five-line intro and no power-up effect: Powerup sends the party into the dungeon as
 * soon as the dialog ends. Each frame in combat it targets the nearest monster in the party's
 * combat list, attacks when a ray toward it first hits a Monster within reach, and chases
 * otherwise. Outside combat it clears its target, and a member that is not the leader follows the
 * leader.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class FakeHero : Boss, IBoss, IKillable {
    public AStarScriptBoss aStarScriptBoss;
    List<string> textsList = new List<string>(){
        "Here it is! I have finally found this dungeon. It should be pretty weak because it was formed recently.",
        "Now I just have to clear it and those that laugh at me will have to acknowledge my strength!",
        "Because I have the same face as the previous Hero, everyone expects me to be great at swordsmanship and magic.",
        "But even if I have little to no talent, I trained harder than anyone and I'll show them I'm not useless and a good for nothing!",
        "I'll prove to them my worth!",
    };

    public void ShowDialog() {
        Manager.instance.partyManager.bossDialog.NewBossTexts(icon, typeName, textsList, aStarScriptBoss);
    }

    public void Powerup() {
        // No delay here, so the party starts moving on the same click that closes the dialog.
        aStarScriptBoss.EnterDungeon();
    }

	void Update() {
        base.Update();
        // Nothing below runs while immobilized, including following the leader.
        if (Immobilized) {
            return;
        }

		if (state == States.Combat) {
            CheckDistanceToTarget();
        } else {
            currentTarget = null;

            if (isPartyLeader) {
                return;
            }

            FollowLeader();
        }
    }

    void CheckDistanceToTarget() {
        // Sets currentTarget to the closest living monster, or null when none remain.
        ChooseTarget(aStarScriptBoss);

        if (currentTarget == null) {
            return;
        }

        RaycastHit hit;
        // The mask combines layer bits 8, 9, 10 and 17.
        int layerMask = 1 << 8 | 1 << 9 | 1 << 10 | 1 << 17;

        // For example, when the target is the Core, the ray reaches distanceToAttackCore; a closer
        // collider in those layers that is not tagged Monster makes the hero chase instead.
        if (Physics.Raycast(transform.position, currentTarget.transform.position - transform.position, out hit, currentTarget.typeName == "Core" ? distanceToAttackCore : distanceToAttack, layerMask)) {
            if (hit.collider.tag == "Monster") {
                Attack();
            } else {
                ChaseTarget(currentTarget);
            }
        } else {
            ChaseTarget(currentTarget);
        }
    }

    void Attack() {
        base.Attack();

        // Without the cooldown check, a swing would trigger every frame.
        if (Time.time - lastAttack >= attackCooldown) {
            lastAttack = Time.time;

            if (animator) {
                animator.SetTrigger("Attack");
            }

            // The target is checked again when the delayed hit lands.
            DOVirtual.DelayedCall(0.1f, () => {
                if (currentTarget != null) {
                    currentTarget.TakeDamage(this, 0, false);
                }
            });
        }
    }

    /// <summary>
    /// The achievement is unlocked after base.Dead runs.
    /// </summary>
    public void Dead() {
        base.Dead();
        Manager.instance.UnlockAchievement("achievement_01");
    }
}
