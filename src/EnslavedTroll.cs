/*
 * Chained troll boss with a one-line intro. BossDialog calls Powerup after that line, and Powerup
 * plays a timed chain-break and spit sequence before sending the boss party into the dungeon. Each
 * frame the troll fights the nearest monster while in combat, and otherwise follows the leader
 * unless it is the leader itself.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;

public class EnslavedTroll : Boss, IBoss, IKillable {
    public AStarScriptBoss aStarScriptBoss;
    public ParticleSystem spitParticle;
    List<string> textsList = new List<string>(){
        "ME... DESTROY... DUNGEON... FOR... KING!",
    };

    public void ShowDialog() {
        Manager.instance.partyManager.bossDialog.NewBossTexts(icon, typeName, textsList, aStarScriptBoss);
    }

    public void Powerup(){
        animator.SetTrigger("Break");

        // Timeline: the chain sound plays at 0.5 s. Spit, chromatic aberration and spit sound
        // start at 1.2 s, together with a 2.5 s camera shake joined to that step. At 3.7 s, when
        // the shake ends, the effects are cleared and Free is triggered. EnterDungeon runs at 4.2
        // s.
        DOTween.Sequence()
        .AppendInterval(0.5f)
        .AppendCallback(() => {
            Manager.instance.soundManager.PlayFxSound(Sound.TROLL_CHAINS_BREAK);
        })
        .AppendInterval(0.7f)
        .AppendCallback(() => {
                spitParticle.gameObject.SetActive(true);
                spitParticle.Play();
                Manager.instance.mainCamera.ChromaticAberration(true);
                Manager.instance.soundManager.PlayFxSound(Sound.TROLL_SPIT);
            }).Join(
            Manager.instance.mainCamera.thisCamera.DOShakePosition(2.5f, 0.05f, 30, 90f, false)
        )
        .AppendCallback(() => {
            Manager.instance.mainCamera.ChromaticAberration(false);
            spitParticle.Stop();
            animator.SetTrigger("Free");
        })
        .AppendInterval(0.5f)
        .AppendCallback(() => {
            aStarScriptBoss.EnterDungeon();
        });
    }

    void Update() {
        base.Update();
        // While immobilized, the troll neither fights nor follows.
        if (Immobilized) {
            return;
        }

		if (state == States.Combat) {
            CheckDistanceToTarget();
        } else {
            // Outside combat the target is dropped, so a stale one is never chased.
            currentTarget = null;

            if (isPartyLeader) {
                return;
            }

            FollowLeader();
        }
    }

    void CheckDistanceToTarget() {
        // ChooseTarget also drops dead monsters from the party's combat list, and when that list
        // is empty it can switch the leader back to exploring.
        ChooseTarget(aStarScriptBoss);

        if (currentTarget == null) {
            return;
        }
        
        RaycastHit hit;
        // The ray tests the same four layer bits used by the other bosses.
        int layerMask = 1 << 8 | 1 << 9 | 1 << 10 | 1 << 17;

        // The ray reaches distanceToAttackCore when the target is the Core and distanceToAttack
        // otherwise. A hit tagged Monster attacks; anything else keeps the troll moving in.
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

        // The cooldown is measured from lastAttack in seconds of Time.time.
        if (Time.time - lastAttack >= attackCooldown) {
            lastAttack = Time.time;

            if (animator) {
                animator.SetTrigger("Attack");
            }

            // The hit lands 0.1 s after the animation trigger, deals 0 damage and is skipped if no
            // target is left.
            DOVirtual.DelayedCall(0.1f, () => {
                if (currentTarget != null) {
                    currentTarget.TakeDamage(this, 0, false);
                }
            });
        }
    }

    /// <summary>
    /// The achievement is unlocked on every call, right after the base death handling.
    /// </summary>
    public void Dead() {
        base.Dead();
        Manager.instance.UnlockAchievement("achievement_02");
    }
}
