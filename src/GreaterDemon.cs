/*
 * Runs a demon that strikes directly. Its target test is a thin sphere cast, and each rank adds 15
 * to BaseMaxHp and 6 to BaseDamage. The pending delayed hit is kept in attackTween, so OnDestroy
 * can kill it. On death, a 1 in 10 roll can call Explode when ExplodeOnDeath is false.
 */
using DG.Tweening;
using UnityEngine;

public class GreaterDemon : Monster, IKillable, IExperience
{
    public Fireball fireballPrefab;
    /// <summary>
    /// Holds only the most recent delayed hit. Each new attack overwrites it.
    /// </summary>
    Tween attackTween;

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

        if (rank == Manager.Ranks.S)
        {
            return;
        }

        GetExperienceNeeded();

        if (experience >= experienceNeeded)
        {
            RankUp();
        }

        Manager.instance.monstersManager.monsterInfo.UpdateInfo(this, false, true);
    }

    void RankUp()
    {
        if (rank == Manager.Ranks.S)
        {
            return;
        }
        base.RankUp();

        rank += 1;

        SetAttributes();

        GetExperienceNeeded();

        if (experience >= experienceNeeded)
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

        // The 0.12 radius sweeps a sphere instead of a line, so colliders just off the straight
        // path to the target can still block the attack or count as the hit.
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

            // The hit is stored as a tween so that it can be cancelled if the demon is destroyed
            // within the 0.1 s delay.
            attackTween = DOVirtual.DelayedCall(0.1f, () =>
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
        // Random.Range(0, 10) returns 0 to 9, so the explosion roll succeeds 1 time in 10.
        int chance = Random.Range(0, 10);

        if(chance == 5 && !ExplodeOnDeath)
        {
            Explode();
        }

    }

    /// <summary>
    /// Killing the tween stops the delayed callback from touching this object after it is
    /// destroyed.
    /// </summary>
    void OnDestroy()
    {
           attackTween.Kill();
    }
}
