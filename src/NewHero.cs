/*
 * Boss with a three-line intro. Powerup plays a sword-pulling scene with a white screen flash
 * before the party enters the dungeon. In combat it targets the nearest living monster and attacks
 * when a ray toward it first hits a Monster within reach, chasing otherwise. Outside combat a
 * member that is not the leader follows the leader.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class NewHero : Boss, IBoss, IKillable {
    public AStarScriptBoss aStarScriptBoss;
    public GameObject sword;
    public Sprite swordStuckSprite;
    List<string> textsList = new List<string>(){
        "It's unbelievable how this dungeon was not subjugated yet.",
        "But today your days of glory will come to an end.",
        "I, the Hero, will destroy you once and for all!",
    };

    public void ShowDialog() {
        Manager.instance.partyManager.bossDialog.NewBossTexts(icon, typeName, textsList, aStarScriptBoss);
    }

    public void Powerup() {
        // Timeline: the pull sound plays at 0 s and the white flash appears at 4 s. At 5 s the
        // sword shows while the flash fades over 2 s, joined to that step. The flash is hidden at
        // 7 s, the sword is hidden and PickUp triggered at 8 s, and EnterDungeon runs at 8.5 s.
        DOTween.Sequence()
        .AppendCallback(() => {
            Manager.instance.soundManager.PlayFxSound(Sound.SWORD_PULL);
        })
        .AppendInterval(4f)
        .AppendCallback(() => {
            Manager.instance.partyManager.newHeroWhiteFlash.gameObject.SetActive(true);
        })
        .AppendInterval(1f)
        .AppendCallback(() => {
            sword.SetActive(true);
        }).Join(
            Manager.instance.partyManager.newHeroWhiteFlash.DOFade(0f, 2f)
        )
        .AppendCallback(() => {
            Manager.instance.partyManager.newHeroWhiteFlash.gameObject.SetActive(false);
        })
        .AppendInterval(1f)
        .AppendCallback(() => {
            sword.gameObject.SetActive(false);
            animator.SetTrigger("PickUp");
        })
        .AppendInterval(0.5f)
        .AppendCallback(() => {
            aStarScriptBoss.EnterDungeon();
        });
    }

	void Update() {
        base.Update();
        // Immobilized skips all targeting and movement for the frame.
        if (Immobilized) {
            return;
        }

		if (state == States.Combat) {
            CheckDistanceToTarget();
        } else {
            // A cleared target keeps ChaseTarget from acting on an old one outside combat.
            currentTarget = null;

            if (isPartyLeader) {
                return;
            }

            FollowLeader();
        }
    }

    void CheckDistanceToTarget() {
        // Dead monsters are removed from the party list here before the distance check runs.
        ChooseTarget(aStarScriptBoss);

        if (currentTarget == null) {
            return;
        }

        RaycastHit hit;
        // Bits 8, 9, 10 and 17 form the ray's layer mask.
        int layerMask = 1 << 8 | 1 << 9 | 1 << 10 | 1 << 17;

        // The reach is distanceToAttackCore for the Core and distanceToAttack for any other
        // target.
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

        // The attack trigger and the hit are both gated by attackCooldown, counted from
        // lastAttack.
        if (Time.time - lastAttack >= attackCooldown) {
            lastAttack = Time.time;

            if (animator) {
                animator.SetTrigger("Attack");
            }

            // The hit lands 0.1 s later, deals 0 damage and is skipped if the target was cleared
            // meanwhile.
            DOVirtual.DelayedCall(0.1f, () => {
                if (currentTarget != null) {
                    currentTarget.TakeDamage(this, 0, false);
                }
            });
        }
    }

    /// <summary>
    /// Unlocks its achievement after base.Dead.
    /// </summary>
    public void Dead() {
        base.Dead();
        Manager.instance.UnlockAchievement("achievement_06");
    }
}
