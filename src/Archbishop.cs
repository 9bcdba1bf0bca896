/*
 * Boss adventurer with a halo and a three-line intro. ShowDialog passes its lines to the party
 * manager's BossDialog, which calls Powerup after the last one; the halo scales up and then the
 * party enters the dungeon. Revive slides the halo away before restoring the boss straight into
 * combat. Each frame, combat means picking the nearest monster and attacking or chasing it, while
 * outside combat a member that is not the leader follows the leader.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Archbishop : Boss, IBoss, IKillable {
    public AStarScriptBoss aStarScriptBoss;
    public GameObject halo;
    List<string> textsList = new List<string>(){
        "What a vile and dark existence is this dungeon.",
        "I shall purify the evils that lurk in thy shadows once and for all.",
        "Oh Lord, give me Thy blessing, for I needed Thy power to complete my objective in the name of Thee!",
    };
    public bool revived = false;

    public void ShowDialog() {
        Manager.instance.partyManager.bossDialog.NewBossTexts(icon, typeName, textsList, aStarScriptBoss);
    }

    public void Powerup() {
        halo.SetActive(true);
        halo.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack).OnComplete(()=> {
            aStarScriptBoss.EnterDungeon();
        });
    }

    public void Revive() {
        // Set at once, so revived already reads true during the three-second halo tween.
        revived = true;

        halo.transform.DOLocalMoveZ(0f, 3f).SetEase(Ease.InBack).OnComplete(() => {
            halo.SetActive(false);
            // The boss is restored only after the halo has finished moving and is hidden.
            base.Revive();
            SetState(States.Combat);
        });
    }

	void Update() {
        base.Update();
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
        ChooseTarget(aStarScriptBoss);

        if (currentTarget == null) {
            return;
        }

        RaycastHit hit;
        // Only four physics layers take part in the ray, bits 8, 9, 10 and 17 combined into one
        // mask.
        int layerMask = 1 << 8 | 1 << 9 | 1 << 10 | 1 << 17;

        // The reach is distanceToAttackCore against the Core and distanceToAttack otherwise. An
        // attack happens only when the first collider hit within that reach is tagged Monster; any
        // other hit, or no hit, keeps the boss chasing.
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

    void Attack(){
        base.Attack();

        // base.Attack runs on every call, but the swing itself waits until attackCooldown seconds
        // have passed since lastAttack.
        if (Time.time - lastAttack >= attackCooldown) {
            lastAttack = Time.time;

            if (animator) {
                animator.SetTrigger("Attack");
            }

            // Damage lands 0.1 s after the trigger and reads currentTarget at that moment, so it
            // skips a target that was cleared meanwhile.
            DOVirtual.DelayedCall(0.1f, () => {
                if (currentTarget != null) {
                    currentTarget.TakeDamage(this, 0, false);
                }
            });
        }
    }

    public void Dead() {
        base.Dead();
        // Its first death only revives it; the achievement comes with the defeat.
        if (Manager.instance.partyManager.bossDefeated)
            Manager.instance.UnlockAchievement("achievement_03");
    }
}
