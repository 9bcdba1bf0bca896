/*
 * Drives a ranged monster that breathes a Fireball from beside its sprite. Each frame it chases
 * its target until a sphere cast meets an Adventurer, then fires after a short delay. Gained
 * experience raises its rank, adding 20 max HP and 8 damage per step, up to rank S.
 */
using UnityEngine;
using DG.Tweening;

public class Dragon : Monster, IExperience
{
    public Fireball fireballPrefab;
    /// <summary>
    /// Keeps the newest pending spawn tween so destruction can cancel it.
    /// </summary>
    Tween attackTween;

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
        // At rank S, the added experience is kept but no rank check or panel refresh happens.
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

        // Experience is left intact after ranking up, so the loop continues through further
        // thresholds until rank S.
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

        // A miss, or a first hit not tagged Adventurer, sends the dragon chasing instead.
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

            attackTween = DOVirtual.DelayedCall(0.2f, () =>
            {
                // A flipped sprite faces the other way, so the spawn point moves to the opposite
                // side.
                int offset = spriteRenderer.flipX ? -1 : 1;
                // Example: at x = 2 with flipX set, the offset is -1 and the fireball appears at x
                // = 1.5, also shifted 0.3 forward in z.
                Fireball fireball = Instantiate(fireballPrefab, new Vector3(transform.position.x + offset * 0.5f, transform.position.y, transform.position.z + 0.3f), transform.rotation);
                fireball.Fire(this, currentTarget);
            }, true);
        }
    }

    void OnDestroy()
    {
        // Killing the tween stops a queued fireball from spawning once the dragon is destroyed.
        attackTween.Kill();
    }
}
