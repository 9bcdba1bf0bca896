/*
 * Runs a melee monster. Each frame, Update runs the base update, returns home when flagged, then
 * picks a target and chases or strikes it. Experience raises the rank to S, and each rank adds 10
 * to BaseMaxHp and 4 to BaseDamage. A hit that lands can also call ReduceDamage(3) on the target,
 * with a one-in-ten chance.
 */
using DG.Tweening;
using UnityEngine;

public class Hobgoblin : Monster, IExperience
{
    void Start()
    {        
        base.Start();
    }

    void SetAttributes()
    {
        BaseMaxHp += 10;
        BaseDamage += 4;
    }
    
    public void GainExperience(int amount)
    {

        experience += amount;

        // Once at rank S, the experience is still added, but the method skips the rank check and
        // the info refresh.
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

        // The rank is raised after base.RankUp and before SetAttributes, so the stat bonus and the
        // new threshold both follow the new rank.
        rank += 1;

        SetAttributes();

        GetExperienceNeeded();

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
            

        // This mask keeps the raycast to layers 8, 9, 11, 12 and 16. Colliders on other layers
        // neither block the ray nor get hit.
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
        // Gives a 1 in 10 chance, because 5 is one of the ten values 0 to 9.
        int chance = UnityEngine.Random.Range(0, 10);


        if(chance == 5 && currentTarget != null)
        {            
            currentTarget.ReduceDamage(3);            
        }
    }
}
