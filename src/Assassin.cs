/*
 * Melee adventurer with the same rank, experience and movement flow as the other classes. It
 * checks reach with a plain raycast and deals damage directly after a short delay instead of
 * spawning a projectile.
 */
using UnityEngine;
using DG.Tweening;
using Random = UnityEngine.Random;

public class Assassin : Adventurer, IExperience
{
    private void Start()
    {
        base.Start();

        for (int i = 0; i < (int)rank + 1; i++)
        {
            SetAttributes(i);
        }
    }

    /// <summary>
    /// Per-step growth: steps below 3 add initialHp×step hp and half of initialDamage×step damage,
    /// rounded up, and later steps double both.
    /// </summary>
    private void SetAttributes(int rank)
    {
        if (rank < 3)
        {
            BaseMaxHp += Mathf.CeilToInt(initialHp * rank);
            BaseDamage += Mathf.CeilToInt(initialDamage * rank * 0.5f);
        }
        else
        {
            BaseMaxHp += Mathf.CeilToInt(initialHp * rank * 2f);
            BaseDamage += Mathf.CeilToInt(initialDamage * rank);
        }
    }

    /// <summary>
    /// Experience keeps growing at rank S without ranking up. Below S, one rank is gained per call
    /// at most.
    /// </summary>
    public void GainExperience(int amount)
    {
        experience += amount;

        if (rank == Manager.Ranks.S)
            return;

        GetExperienceNeeded();

        if (experience >= experienceNeeded)
        {
            RankUp();
        }

        Manager.instance.partyManager.adventurerInfo.UpdateInfo(this, false);
    }
    private void RankUp()
    {
        rank = rank + 1;
        SetAttributes((int)rank);
        GetExperienceNeeded();
    }

    private void Update()
    {
        base.Update();

        if (Immobilized)
        {
            return;
        }

        if (state == States.Combat)
        {
            CheckDistanceToTarget();
            return;
        }

        // Out of combat the target is dropped, and non-leaders follow the leader.
        currentTarget = null;

        if (isPartyLeader)
            return;

        FollowLeader();
    }

    private void CheckDistanceToTarget()
    {
        ChooseTarget();

        if (currentTarget == null)
            return;

        RaycastHit hit;
        float maxDistance = currentTarget.typeName == "Core" ? distanceToAttackCore : distanceToAttack;
        int layerMask = (1 << 8) | (1 << 9) | (1 << 10) | (1 << 17);

        // A plain raycast needs a clear straight line to a Monster-tagged collider within range,
        // or the assassin chases instead.
        if (Physics.Raycast(transform.position, currentTarget.transform.position - transform.position, out hit, maxDistance, layerMask))
        {
            if (hit.collider.tag == "Monster")
            {
                Attack();
            }
            else
            {
                ChaseTarget(currentTarget);
            }
        }
        else
        {
            ChaseTarget(currentTarget);
        }
    }


    private void Attack()
    {
        base.Attack();
        if (Time.time - lastAttack >= attackCooldown)
        {
            lastAttack = Time.time;

            if (animator)
            {
                animator.SetTrigger("Attack");
            }

            // Damage lands 0.1 s after the trigger on whatever currentTarget is then. If the
            // target has been cleared, no damage is dealt.
            DOVirtual.DelayedCall(0.1f, () =>
            {
                if (currentTarget != null)
                    currentTarget.TakeDamage(this, 0);
            });
        }
    }
}
