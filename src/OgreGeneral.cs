/*
 * Ogre general monster that gains 20 max HP and 8 damage per rank until rank S. Every frame it
 * picks a target and attacks when an adventurer is the first raycast hit within range, otherwise
 * it chases. Hits land 0.1 s after the attack trigger, and each has a one-in-ten chance to reduce
 * the target's damage by 3.
 */
using DG.Tweening;
using UnityEngine;

public class OgreGeneral : Monster, IExperience
{
    private void Start()
    {
        base.Start();
    }

    private void SetAttributes()
    {
        BaseMaxHp += 20;
        BaseDamage += 8;
    }

    public void GainExperience(int amount)
    {
        this.experience += amount;

        if (this.rank == Manager.Ranks.S)
            return;

        GetExperienceNeeded();

        if (this.experience >= this.experienceNeeded)
            RankUp();

        Manager.instance.monstersManager.monsterInfo.UpdateInfo(this, false, true);
    }

    /// <summary>
    /// Recurses, so one large experience gain can pass several ranks; it stops at S.
    /// </summary>
    private void RankUp()
    {
        if (this.rank == Manager.Ranks.S)
            return;

        base.RankUp();

        this.rank += 1;
        SetAttributes();

        GetExperienceNeeded();

        if (this.experience >= this.experienceNeeded)
            RankUp();
    }

    private void Update()
    {
        if (state == States.Dead)
            return;

        base.Update();

        if (goingToInitPos)
            MoveToInitialPosition();

        CheckDistanceToTarget();
    }

    private void CheckDistanceToTarget()
    {
        ChooseTarget();

        if (currentTarget == null)
            return;

        RaycastHit hit;
        // Raycast against layers 8, 9, 11, 12 and 16. Only a first hit tagged Adventurer leads to
        // an attack.
        int layerMask = (1 << 16) | (1 << 12) | (1 << 11) | (1 << 9) | (1 << 8);

        if (Physics.Raycast(transform.position, currentTarget.transform.position - transform.position, out hit, distanceToAttack, layerMask))
        {
            if (hit.collider.tag == "Adventurer")
                Attack();
            else
                ChaseTarget(currentTarget);
        }
        else
            ChaseTarget(currentTarget);
    }

    private void Attack()
    {
        base.Attack();

        // base.Attack runs on every call, but the hit waits until attackCooldown has passed since
        // lastAttack.
        if (Time.time - lastAttack >= attackCooldown)
        {
            lastAttack = Time.time;

            if (animator)
                animator.SetTrigger("Attack");

            DOVirtual.DelayedCall(0.1f, () =>
            {
                if (currentTarget != null)
                {
                    currentTarget.TakeDamage(this);
                    ReduceDamage();
                }
            });
        }
    }

    private void ReduceDamage()
    {
        // Values 0 to 9 are possible, so matching 5 triggers on one roll in ten.
        int chance = Random.Range(0, 10);

        if (chance == 5 && currentTarget != null)
            currentTarget.ReduceDamage(3);
    }
}
