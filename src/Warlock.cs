/*
 * Boss that shows a two-line dialog and enters the dungeon as soon as Powerup runs. In combat it
 * picks a target and either attacks or chases it. Outside combat it follows the party leader
 * unless it is the leader. Each attack, limited by attackCooldown, spawns three fireballs 0.35
 * seconds after the animation trigger.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Tween = DG.Tweening.Tween;
using static Entity;

public class Warlock : Boss, IBoss, IKillable
{
    public MageFireball fireballPrefab;
    private Tween attackTween;
    public AStarScriptBoss aStarScriptBoss;

    private List<string> textsList = new()
    {
        "By Merlin's beard! This dungeon is already this huge?",
        "It's time to obliterate you from existence!"
    };

    public void ShowDialog()
    {
        Manager.instance.partyManager.bossDialog.NewBossTexts(icon, typeName, textsList, aStarScriptBoss);
    }

    public void Powerup()
    {
        aStarScriptBoss.EnterDungeon();
    }

    private void Update()
    {
        base.Update();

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

            // currentTarget is read when the delay ends, not when the attack began, and the same
            // target goes to all three fireballs.
            attackTween = DOVirtual.DelayedCall(0.35f, () =>
            {
                // Fireballs spawn 0.3 to the side the sprite faces and 0.2 further along z. At x
                // 5, an unflipped sprite spawns them at 5.3 and a flipped one at 4.7.
                int positionSign = spriteRenderer.flipX ? -1 : 1;
                
                // The three shots share position and target and differ only in the last Fire
                // argument: 0, 30 and -30.
                Instantiate(fireballPrefab, new Vector3(transform.position.x + (positionSign * 0.3f), transform.position.y, transform.position.z + 0.2f),
                            transform.rotation).Fire(this, currentTarget, true, 0);

                Instantiate(fireballPrefab, new Vector3(transform.position.x + (positionSign * 0.3f), transform.position.y, transform.position.z + 0.2f),
                            transform.rotation).Fire(this, currentTarget, true, 30);

                Instantiate(fireballPrefab, new Vector3(transform.position.x + (positionSign * 0.3f), transform.position.y, transform.position.z + 0.2f),
                            transform.rotation).Fire(this, currentTarget, true, -30);
            });
        }
    }

    public void Dead()
    {
        base.Dead();
        Manager.instance.UnlockAchievement("achievement_04");
    }
}
