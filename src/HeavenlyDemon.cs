/*
 * Runs a stronger demon. It uses the same sphere-cast targeting and cancellable delayed hit as the
 * other demons, with a longer 0.2 s delay before damage. Each rank adds 20 to BaseMaxHp and 8 to
 * BaseDamage. On death, a 1 in 10 roll can call Explode when ExplodeOnDeath is false.
 */
using DG.Tweening;
using UnityEngine;

public class HeavenlyDemon : Monster, IKillable, IExperience
{
    public Fireball fireballPrefab;

    Tween attackTween;
    
    void Start()
    {
        base.Start();
    }

    void SetAttributes()
    {
        // Called once per rank gained. Starting from E and climbing to S would apply these
        // increments once for every step in between.
        BaseMaxHp += 20;
        BaseDamage += 8;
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


        int mask = (1 << 8) | (1 << 9) | (1 << 11) | (1 << 12) | (1 << 16);

        RaycastHit hit;

        if (Physics.SphereCast(transform.position, 0.12f, currentTarget.transform.position - transform.position, out hit, distanceToAttack, mask))
        {
            if (hit.collider.tag == "Adventurer")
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

        if (Time.time - lastAttack >= attackCooldown)
        {
            lastAttack = Time.time;

            if (animator)
            {
                animator.SetTrigger("Attack");
            }

            // Damage comes 0.2 s after the animation trigger. The tween is kept so OnDestroy can
            // cancel it.
            attackTween = DOVirtual.DelayedCall(0.2f, () =>
            {
                if (currentTarget != null)
                {
                    currentTarget.TakeDamage(this, 0);
                }
            });
        }
    }

    public void Dead()
    {
        base.Dead();
        // A match on 5 among 0 to 9 happens 1 time in 10, and only after base.Dead has run.
        int chance = Random.Range(0, 10);

        if(chance == 5 && !ExplodeOnDeath)
        {
            Explode();
        }
    }

    /// <summary>
    /// This stops a queued hit from running on a destroyed monster.
    /// </summary>
    void OnDestroy()
    {
           attackTween.Kill();
    }
}
