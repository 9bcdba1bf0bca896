/*
 * Runs a melee monster with the same per-frame chase-or-strike loop and rank-up path as the other
 * monsters. Each rank adds 5 to BaseMaxHp and 2 to BaseDamage. A hit that lands can also call
 * ReduceDamage(3) on the target, with a one-in-ten chance.
 */
using UnityEngine;
using DG.Tweening;

public class Goblin : Monster, IExperience
{
    void Start()
    {        
        base.Start();
    }

    void SetAttributes()
    {
        BaseMaxHp += 5;
        BaseDamage += 2;
    }
    
    public void GainExperience(int amount)
    {

        experience += amount;

        // At rank S the method returns before refreshing the monster info panel, although the
        // experience has already been added.
        if(rank == Manager.Ranks.S)
        {
            return;
        }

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

        // The recursion lets one large gain climb several ranks. Each pass adds a single rank,
        // recomputes the threshold and stops at S.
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
            // The damage lands 0.1 s after the animation trigger. The null check covers a target
            // lost during that gap.
            DOVirtual.DelayedCall(0.1f, () =>
            {
                if(currentTarget != null)
                {
                    currentTarget.TakeDamage(this, 0);
                    ReduceDamage();
                }
            });

        }
    }

    void ReduceDamage()
    {
        // The int overload of Random.Range excludes the upper bound and returns 0 to 9, so a match
        // on 5 gives a 1 in 10 chance.
        int chance = Random.Range(0, 10);

        if(chance == 5 && currentTarget != null)
        {            
            currentTarget.ReduceDamage(3);
        }
    }
}
