/*
 * Drives the strongest ranged monster, which fires a Fireball from just beside its sprite. Each
 * frame it chases its target until a sphere cast toward it meets an Adventurer, then shoots after
 * a delay. Gained experience raises its rank, adding 25 max HP and 10 damage per step, up to rank
 * S.
 */
using UnityEngine;
using DG.Tweening;

public class ElderDragon : Monster, IExperience
{
    public Fireball fireballPrefab;
    /// <summary>
    /// Holds the latest delayed shot so OnDestroy can cancel it.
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
        // At rank S, experience is still added, but no threshold check or info update follows.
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

        // Because experience is never subtracted, one gain can trigger several rank-ups in a row
        // until rank S.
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

        // Sphere radius 0.12 with range distanceToAttack; the first collider struck decides attack
        // versus chase.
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

        // The cooldown compares game time, but the spawn delay below runs in unscaled time.
        if (Time.time - lastAttack >= attackCooldown)
        {
            lastAttack = Time.time;

            if (animator) animator.SetTrigger("Attack");

            attackTween = DOVirtual.DelayedCall(0.2f, () =>
            {
                // The sign follows the sprite's facing so the shot leaves from the front.
                int offset = spriteRenderer.flipX ? -1 : 1;
                // Example: at x = 4 facing unflipped, the fireball spawns at x = 4.3, with y and z
                // unchanged.
                Fireball fireball = Instantiate(fireballPrefab, new Vector3(transform.position.x + offset * 0.3f, transform.position.y, transform.position.z), transform.rotation);
                fireball.Fire(this, currentTarget);
            }, true);
        }
    }

    void OnDestroy()
    {
        // Cancels a pending spawn so no fireball is created for a destroyed monster.
        attackTween.Kill();
    }
}
