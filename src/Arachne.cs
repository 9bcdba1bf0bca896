/*
 * Drives a melee monster. Each frame it picks a target and casts a ray toward it, attacking when
 * an Adventurer is within reach and chasing otherwise. Attacks deal damage after a short delay and
 * sometimes immobilize the target. Gained experience raises its rank and stats, up to rank S.
 */
using UnityEngine;
using DG.Tweening;

public class Arachne : Monster, IExperience
{
    void Start()
    {
        base.Start();
    }

    void SetAttributes()
    {
        BaseMaxHp += 20;
        BaseDamage += 8;
    }

    public void GainExperience(int amount)
    {
        experience += amount;
        // Experience is still added at rank S, but the rank check and the info-panel refresh are
        // skipped.
        if (rank == Manager.Ranks.S) return;

        GetExperienceNeeded();

        if (experience >= experienceNeeded) RankUp();

        Manager.instance.monstersManager.monsterInfo.UpdateInfo(this, false, true);
    }

    void RankUp()
    {
        if (rank == Manager.Ranks.S) return;

        base.RankUp();
        rank++;
        SetAttributes();
        GetExperienceNeeded();

        // Experience is never reduced on a rank-up, so one large gain can climb several ranks.
        // Recursion stops at rank S or once experience is below the new threshold.
        if (experience >= experienceNeeded) RankUp();
    }
    
    void Update()
    {
        if (state == States.Dead) return;
        base.Update();

        if (goingToInitPos) MoveToInitialPosition();

        CheckDistanceToTarget();
    }

    void CheckDistanceToTarget()
    {
        ChooseTarget();

        if (currentTarget == null) return;

        RaycastHit hit;
        int layerMask = 72448;

        // A miss also means chase, so the target is approached until an Adventurer collider is
        // within distanceToAttack.
        if (Physics.Raycast(transform.position, currentTarget.transform.position - transform.position, out hit, distanceToAttack, layerMask))
        {
            if (hit.collider.tag == "Adventurer") Attack();
            else ChaseTarget(currentTarget);
        }
        else ChaseTarget(currentTarget);
    }

    void Attack()
    {
        // base.Attack runs on every call, including calls that fall inside the cooldown.
        base.Attack();

        if (Time.time - lastAttack >= attackCooldown)
        {
            lastAttack = Time.time;

            if (animator) animator.SetTrigger("Attack");

            // Damage lands 0.1 s later in unscaled time; the target is rechecked because it may be
            // cleared meanwhile.
            DOVirtual.DelayedCall(0.1f, () => { if (currentTarget != null) { currentTarget.TakeDamage(this); Immobilize(); } }, true);
        }
    }

    void Immobilize()
    {
       // Random.Range(0, 10) yields 0 to 9, so a one-second immobilize happens about one hit in
       // ten.
       if (Random.Range(0, 10) == 5 && currentTarget != null) currentTarget.BecomeImmobilized(1);
    }
}
