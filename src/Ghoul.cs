/*
 * Runs a melee monster. Each frame, unless the monster is dead, Update runs the base update, walks
 * back to its start position when goingToInitPos is set, then picks a target and either chases or
 * strikes it. GainExperience raises the rank one step at a time up to S, and each step adds 15 to
 * BaseMaxHp and 6 to BaseDamage.
 */
using UnityEngine;
using DG.Tweening;

public class Ghoul : Monster, IExperience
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
            

        // Sets the bits for layers 8, 9, 11, 12 and 16, so the ray reports colliders on those
        // layers only.
        int mask = (1 << 8) | (1 << 9) | (1 << 11) | (1 << 12) | (1 << 16);


        RaycastHit hit;

        // Attacks only when the first masked collider within distanceToAttack is tagged
        // Adventurer. A different collider in the way, or no hit at all, means the monster keeps
        // chasing.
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

        // Cooldown gate: with lastAttack at 3.0 and attackCooldown at 1.5, the next strike is
        // allowed once Time.time reaches 4.5.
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
                }
            });

        }
    }
}
