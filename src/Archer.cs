/*
 * Ranged adventurer that fires arrows. After base.Start sets the rank, Start applies the stat gain
 * of every rank step from 0 up to the current rank. In combat it picks a target each frame and
 * sphere-casts toward it, then either shoots or chases. Out of combat it follows the leader unless
 * it is the leader. Experience gains can raise its rank and refresh the info panel.
 */
using UnityEngine;
using DG.Tweening;

public class Archer : Adventurer, IExperience
{
    public ArcherArrow arrowPrefab;
    private Tween attackTween = null;

    public Transform target;

    private void Start()
    {
        base.Start();

        for(int i = 0; i < (int)rank + 1; i++)
        {
            SetAttributes(i);
        }
    }

    /// <summary>
    /// Adds one rank step's gain. Below step 3, hp grows by initialHp×step and damage by half of
    /// initialDamage×step, rounded up; from step 3 both factors double. For example, initialHp 10
    /// and initialDamage 4 at step 2 add 20 hp and 4 damage, and step 0 adds nothing.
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
    /// Experience still accumulates at rank S, but no rank-up follows. Below S, at most one rank is
    /// gained per call once the refreshed threshold is met.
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
    /// <summary>
    /// Advances the rank enum by one, applies that step's gain, then recomputes the threshold for
    /// the next rank.
    /// </summary>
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

        // Out of combat the target is dropped. Immobilized units skip everything after the base
        // update.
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
        // Core targets use their own attack range.
        float maxDistance = currentTarget.typeName == "Core" ? distanceToAttackCore : distanceToAttack;
        int layerMask = (1 << 8) | (1 << 9) | (1 << 10) | (1 << 17);

        // Attacks only when the first collider hit within range is tagged Monster. Anything else
        // in between, or nothing in range, makes it chase.
        if (Physics.SphereCast(transform.position, 0.12f, currentTarget.transform.position - transform.position, out hit, maxDistance, layerMask))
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

        // Fires at most once per attackCooldown seconds.
        if (Time.time - lastAttack >= attackCooldown)
        {
            lastAttack = Time.time;

            if (animator)
            {
                animator.SetTrigger("Attack");
            }


            // The arrow spawns 0.5 s after the trigger, offset toward the side the sprite faces.
            // It aims at currentTarget as it is when the callback runs.
            attackTween = DOVirtual.DelayedCall(0.5f, () => 
            {
                int position = spriteRenderer.flipX ? -1 : 1;
                ArcherArrow attack = Instantiate(arrowPrefab, new Vector3(transform.position.x + (position * 0.3f), transform.position.y, transform.position.z + 0.05f), transform.rotation);
                attack.Fire(this, currentTarget);
            });
        }
    }

    /// <summary>
    /// Kills a pending arrow spawn together with the component.
    /// </summary>
    private void OnDestroy()
    {
        attackTween.Kill();
    }
}
