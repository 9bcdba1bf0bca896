/*
 * Runs a vampire king, the strongest vampire variant. Its damage is applied 0.4 s after the attack
 * trigger, later than the other vampires, and then rolled for a 1 in 10 life steal. A successful
 * steal heals 20% of the damage, rounded up, and shows a LifeSteal status for one second. Each
 * rank-up adds 25 max HP and 10 damage, up to rank S.
 */
using DG.Tweening;
using System;
using UnityEngine;
using static Manager;
using static StatusEffectManager;

public class VampireKing : Monster, IExperience
{
    /// <summary>
    /// Only the latest life-steal removal tween is kept.
    /// </summary>
    private Tween tween;

    // Start is called before the first frame update
    void Start()
    {
        // Runs Monster's Start for the shared setup.
        base.Start();
    }

    private void SetAttributes()
    {
        BaseMaxHp += 25;
        BaseDamage += 10;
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

        // Re-checks the threshold for the next rank, since experience is not spent.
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
        int layerMask = 1 << 8 | 1 << 9 | 1 << 11 | 1 << 12 | 1 << 16;

        Vector3 direction = currentTarget.transform.position - this.transform.position;

        if (Physics.Raycast(transform.position, direction, out hit, distanceToAttack, layerMask))
        {
            // Any Adventurer-tagged collider first in line counts, not only currentTarget.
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

        if (Time.time - lastAttack >= attackCooldown)
        {
            lastAttack = Time.time;

            if (animator)
            {
                animator.SetTrigger("Attack");
            }

            // The longer 0.4 s delay widens the window in which currentTarget can change before
            // damage is applied.
            DOVirtual.DelayedCall(0.4f, () =>
            {
                if (currentTarget != null)
                {
                    var damage = currentTarget.TakeDamage(this);
                    LifeSteal(currentTarget, damage);
                }
            });
        }
    }

    private void LifeSteal(Entity target, int damage)
    {
        // Integer Range gives 0 to 9, so the value 5 is a 1 in 10 chance.
        var chance = UnityEngine.Random.Range(0, 10);

        if (chance == 5)
        {
            // Example: 30 damage gives 6.0, which heals 6. 31 damage gives 6.2, which heals 7.
            Heal(Mathf.CeilToInt(damage * 0.2f));

            Manager.instance.statusEffectManager.AddStatusToEntity(this, StatusEffectValues.LifeSteal);

            Manager.instance.soundManager.PlayFxSound(56, 1.0f);

            // Schedules removal of the status one second later. This replaces the stored reference
            // if a tween was already held.
            tween = DOVirtual.DelayedCall(1.0f, () =>
            {
                Manager.instance.statusEffectManager.RemoveStatusFromEntity(this, StatusEffectValues.LifeSteal, false);
            });
        }
    }

    private void OnDestroy()
    {
        // Only the most recent removal tween is completed here.
        tween.Complete();
    }
}
