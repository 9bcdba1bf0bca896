/*
 * Boss that gives a scripted dialog, plays a transform animation and enters the dungeon 1.5
 * seconds later. Each frame in combat it picks a target and either attacks or chases it. Outside
 * combat it drops its target and, unless it leads the party, follows the leader. Attacks are
 * limited by attackCooldown and land 0.1 seconds after the animation trigger.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using static Entity;

public class RoyalGuard : Boss, IBoss, IKillable
{
    public AStarScriptBoss aStarScriptBoss;

    private List<string> textsList = new()
    {
        "By royal decree, this dungeon is to be purged of all evil!",
        "The Dungeon Master should give himself in to be publicly executed at the Kingdom.",
        "...",
        "No response as expected. I was granted permission to use force if necessary.",
        "They said to inject this serum, that it would give me unimaginable strength. Let's test it out.",
        "I... CAN... FEEL... POWER... RUSHING... THROUGH... MY... BODY!"
    };

    public void ShowDialog()
    {
        Manager.instance.partyManager.bossDialog.NewBossTexts(icon, typeName, textsList, aStarScriptBoss);
    }

    public void Powerup()
    {
        animator.SetTrigger("Transform");
        DOVirtual.DelayedCall(1.5f, aStarScriptBoss.EnterDungeon);
    }

    private void Update()
    {
        base.Update();

        // An immobilized boss skips targeting and movement, though base.Update still runs first.
        if (Immobilized) return;
               
        if (state == States.Combat)
        {
            CheckDistanceToTarget();
            return;
        }
        else
        {
            currentTarget = null;

            if (isPartyLeader) return;

            FollowLeader();
        }
    }

    private void CheckDistanceToTarget()
    {
        ChooseTarget(aStarScriptBoss);

        if (currentTarget == null) return;

        // Get the distance between this and the target depending on the distance of core
        if (Physics.Raycast(transform.position, 
                            currentTarget.transform.position - transform.position, 
                            out RaycastHit hit, 
                            currentTarget.typeName == "Core" ? distanceToAttackCore : distanceToAttack, 
                            132864))
        {
            if (hit.collider.tag == "Monster")
            {
                Attack();
                return;
            }
            else ChaseTarget(currentTarget);
        }
        else ChaseTarget(currentTarget);
    }

    private void Attack()
    {
        base.Attack();

        if (Time.time - lastAttack >= attackCooldown)
        {
            lastAttack = Time.time;

            if (animator) animator.SetTrigger("Attack");

            // The target is checked again when the delayed hit lands, since it may be gone after
            // 0.1 seconds.
            DOVirtual.DelayedCall(0.1f, () =>
            {
                if(currentTarget != null) currentTarget.TakeDamage(this, 0, false); //Damage
            });
        }
    }

    public void Dead()
    {
        base.Dead();
        Manager.instance.UnlockAchievement("achievement_05");
    }
}
