/*
 * Runs a spider monster with the shared loop. Update runs the base update, returns home when
 * flagged, then casts a ray toward the chosen target to choose between chasing and striking. Each
 * rank adds 15 to BaseMaxHp and 6 to BaseDamage. A hit that lands can also immobilize the target
 * for 1, with a one-in-ten chance.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class GreaterSpider : Monster, IExperience
{
    void Start()
    {
        
        base.Start();

    }

    void SetAttributes()
    {
        BaseMaxHp += 15;
        BaseDamage += 6;
    }
    
    public void GainExperience(int amount)
    {

        experience += amount;

        if(rank == Manager.Ranks.S)
        {
            return;
        }

        // The threshold is recomputed for the current rank before the comparison, because it
        // depends on the rank.
        GetExperienceNeeded();

        if(experience >= experienceNeeded)
        {
            RankUp();
        }

        Manager.instance.monstersManager.monsterInfo.UpdateInfo(this, false, true);
    }

    void RankUp()
    {

        if(rank == Manager.Ranks.S)
        {
            return;
        }
        
        base.RankUp();

        rank += 1;

        SetAttributes();

        GetExperienceNeeded();

        // If leftover experience still meets the new threshold, RankUp calls itself. For example,
        // enough experience for two ranks at once makes two passes.
        if(experience >= experienceNeeded)
        {
            RankUp();
        }

    }
    void Update()
    {

        if (state == States.Dead)
        {
            return;
        }

        base.Update();

        if (goingToInitPos)
        {
            MoveToInitialPosition();
        }

        CheckDistanceToTarget();
    }

    void CheckDistanceToTarget()
    {
        ChooseTarget();

        if (currentTarget == null)
        {
            return;
        }
            

        int mask = (1 << 8) | (1 << 9) | (1 << 11) | (1 << 12) | (1 << 16);


        RaycastHit hit;

        if (Physics.Raycast(transform.position, currentTarget.transform.position - transform.position, out hit, distanceToAttack, mask))
        {
            if(hit.collider.tag == "Adventurer")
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

    void Attack()
    {
        base.Attack();

        if(Time.time - lastAttack >= attackCooldown)
        {
            lastAttack = Time.time;

            if(animator)
            {
                animator.SetTrigger("Attack");
            }
            // The hit and the immobilize roll run together 0.1 s after the trigger, and only while
            // a target is still set.
            DOVirtual.DelayedCall(0.1f, () =>
            {
                if(currentTarget != null)
                {
                    currentTarget.TakeDamage(this, 0);
                    Immobilize();
                }
            });

        }
    }

    void Immobilize()
    {

        // This names the UnityEngine.Random class explicitly because the file also imports System,
        // whose Random class would make a bare Random ambiguous. The match on 5 out of 0 to 9
        // gives a 1 in 10 chance.
        int chance = UnityEngine.Random.Range(0, 10);

        if(chance == 5 && currentTarget != null)
        {
            currentTarget.BecomeImmobilized(1);
        }
    }
}
