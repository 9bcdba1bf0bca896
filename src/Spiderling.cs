/*
 * Runs a spiderling, a weaker spider with the same behaviour. It ray-checks its target each frame
 * and attacks on a cooldown or chases. Damage lands 0.1 s after the attack trigger, followed by a
 * 1 in 10 chance to immobilize. Experience gains rank it up toward S with 5 max HP and 2 damage
 * per step.
 */
using DG.Tweening;
using System;
using UnityEngine;
using static Manager;
using static StatusEffectManager;

public class Spiderling : Monster, IExperience
{
    // Start is called before the first frame update
    void Start()
    {
        // Forwards to Monster's Start so the shared setup runs first.
        base.Start();
    }

    private void SetAttributes()
    {
        BaseMaxHp += 5;
        BaseDamage += 2;
    }

    public void GainExperience(int amount)
    {
        experience += amount;

        if (rank == Ranks.S)
        {
            return;
        }

        GetExperienceNeeded();

        if (experience >= experienceNeeded)
        {
            RankUp();
        }

        // Updates the info panel for any gain below rank S, whether or not a rank was gained.
        Manager.instance.monstersManager.monsterInfo.UpdateInfo(this, false, true);
    }

    private void RankUp()
    {
        if (rank == Ranks.S)
        {
            return;
        }

        base.RankUp();

        rank = rank + 1;

        SetAttributes();

        GetExperienceNeeded();

        if (experience >= experienceNeeded)
        {
            RankUp();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (state == States.Dead) return;

        base.Update();

        if (goingToInitPos)
        {
            MoveToInitialPosition();
        }

        CheckDistanceToTarget();
    }

    private void CheckDistanceToTarget()
    {
        ChooseTarget();

        if (currentTarget == null) return;

        #region RAYCAST VERSION
        RaycastHit hit;
        // Layers 8, 9, 11, 12 and 16 are the only ones the ray can hit.
        int layerMask = 1 << 8 | 1 << 9 | 1 << 11 | 1 << 12 | 1 << 16;

        Vector3 direction = currentTarget.transform.position - this.transform.position;

        if (Physics.Raycast(transform.position, direction, out hit, distanceToAttack, layerMask))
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
        #endregion
    }

    private void Attack()
    {
        base.Attack();

        // Prevents a hit more often than attackCooldown seconds, measured with Time.time.
        if (Time.time - lastAttack >= attackCooldown)
        {
            lastAttack = Time.time;

            if (animator)
            {
                animator.SetTrigger("Attack");
            }

            DOVirtual.DelayedCall(0.1f, () =>
            {
                if (currentTarget != null)
                {
                    // Damage is applied before the immobilize roll.
                    currentTarget.TakeDamage(this);

                    Immobilize();

                }
            });
        }
    }

    private void Immobilize()
    {
        // Integer Range excludes 10, so this is a 1 in 10 chance per landed hit.
        var chance = UnityEngine.Random.Range(0, 10);
        if (chance == 5)
        {
            if (currentTarget != null)
            {
                //stun adv
                currentTarget.BecomeImmobilized(1);
            }
        }
    }
}
