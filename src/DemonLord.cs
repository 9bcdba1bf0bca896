/*
 * Drives a stronger ranged monster. Each frame it chases its target until a sphere cast meets an
 * Adventurer, then fires a delayed Fireball. Each rank-up adds 25 max HP and 10 damage, up to rank
 * S. On death it may explode.
 */
using UnityEngine;
using DG.Tweening;

public class DemonLord : Monster, IKillable, IExperience
{
    public Fireball fireballPrefab;
    /// <summary>
    /// Only the latest delayed fireball spawn is kept, so OnDestroy can kill it.
    /// </summary>
    Tween attackTween;

    void Start()
    {
        base.Start();
    }

    void SetAttributes()
    {
        BaseMaxHp += 25;
        BaseDamage += 10;
    }

    public void GainExperience(int amount)
    {
        experience += amount;
        // Experience keeps growing at rank S, but the function returns before the info-panel
        // update.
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

        // A single gain can pass several thresholds because experience is not deducted; recursion
        // ends at rank S or below the threshold.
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

        // The 0.12-radius sphere makes the line-of-reach test wider than a plain ray.
        if (Physics.SphereCast(transform.position, 0.12f, currentTarget.transform.position - transform.position, out hit, distanceToAttack, layerMask))
        {
            if (hit.collider.tag == "Adventurer") Attack();
            else ChaseTarget(currentTarget);
        }
        else ChaseTarget(currentTarget);
    }

    void Attack()
    {
        // base.Attack is called even while the cooldown blocks a new shot.
        base.Attack();

        if (Time.time - lastAttack >= attackCooldown)
        {
            lastAttack = Time.time;

            if (animator) animator.SetTrigger("Attack");

            // The 0.2 s delay ignores time scale; currentTarget is read when it ends, not when the
            // attack starts.
            attackTween = DOVirtual.DelayedCall(0.2f, () => { Fireball fireball = Instantiate(fireballPrefab, transform.position, transform.rotation); fireball.Fire(this, currentTarget); }, true);
        }
    }

    public void Dead()
    {
        base.Dead();
        // Roughly one death in ten triggers Explode, and only when ExplodeOnDeath is false.
        if (Random.Range(0, 10) == 5 && !ExplodeOnDeath) Explode();
    }

    void OnDestroy()
    {
        attackTween.Kill();
    }
}
