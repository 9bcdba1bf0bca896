/*
 * Drives a ranged monster that chases its target until a sphere cast toward it meets an
 * Adventurer, then launches a Fireball after a short delay. Gained experience raises its rank and
 * stats, up to rank S, and on death it sometimes explodes.
 */
using UnityEngine;
using DG.Tweening;

public class Demon : Monster, IKillable, IExperience
{
    public Fireball fireballPrefab;
    /// <summary>
    /// Holds only the most recent pending fireball spawn, so OnDestroy can cancel it.
    /// </summary>
    Tween attackTween;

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
        // At rank S, experience accumulates but the info panel is not refreshed.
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

        // Experience is not spent on a rank-up, so this repeats until rank S or until experience
        // falls below the new experienceNeeded.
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

        // A 0.12-radius sphere cast counts near-grazing hits that a thin ray would miss, within
        // distanceToAttack.
        if (Physics.SphereCast(transform.position, 0.12f, currentTarget.transform.position - transform.position, out hit, distanceToAttack, layerMask))
        {
            if (hit.collider.tag == "Adventurer") Attack();
            else ChaseTarget(currentTarget);
        }
        else ChaseTarget(currentTarget);
    }

    void Attack()
    {
        base.Attack();

        if (Time.time - lastAttack >= attackCooldown)
        {
            lastAttack = Time.time;

            if (animator) animator.SetTrigger("Attack");

            // After 0.2 s of unscaled time, the fireball spawns at the monster and aims at
            // whatever currentTarget is at that moment.
            attackTween = DOVirtual.DelayedCall(0.2f, () => { Fireball fireball = Instantiate(fireballPrefab, transform.position, transform.rotation); fireball.Fire(this, currentTarget); }, true);
        }
    }

    public void Dead()
    {
        base.Dead();
        // One chance in ten, since Random.Range(0, 10) yields 0 to 9, and only when ExplodeOnDeath
        // is false.
        if (Random.Range(0, 10) == 5 && !ExplodeOnDeath) Explode();
    }

    void OnDestroy()
    {
        // Cancels a fireball spawn still waiting on its delay, so the callback does not run after
        // this object is gone.
        attackTween.Kill();
    }
}
