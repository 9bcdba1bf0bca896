/*
 * Runs a ranged lizard monster. After the shared Monster update and any move home, it sphere-casts
 * toward its target and, when an adventurer is first in line, fires a fireball on a cooldown. The
 * fireball is spawned 0.2 s after the attack trigger, beside the sprite on the side it faces.
 * Rank-ups add 5 max HP and 2 damage up to rank S.
 */
using DG.Tweening;
using UnityEngine;
using static Manager;
using static StatusEffectManager;

public class SmallLizard : Monster, IExperience
{
    //Customize it to add the fire ball prefab for the different monsters
    public Fireball fireballPrefab;
    /// <summary>
    /// Holds only the latest delayed fireball spawn, so that it can be killed on destroy.
    /// </summary>
    private Tween attackTween;

    // Start is called before the first frame update
    void Start()
    {
        // Forwards to Monster's Start so the shared setup still runs.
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

        // Experience is kept, so this can chain several rank-ups from one gain.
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

        // A sphere of radius 0.12 sweeps a thicker path than a ray. A projectile attack therefore
        // needs a wider clear lane to an adventurer.
        if (Physics.SphereCast(transform.position, 0.12f, direction, out hit, distanceToAttack, layerMask))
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

        if (Time.time - lastAttack >= attackCooldown)
        {
            lastAttack = Time.time;

            if (animator)
            {
                animator.SetTrigger("Attack");
            }

            attackTween = DOVirtual.DelayedCall(0.2f, () =>
            {
                // flipX mirrors the spawn offset. Facing right spawns at x + 0.3, and a flipped
                // sprite spawns at x - 0.3.
                var adjust = spriteRenderer.flipX ? -1 : 1;
                var fireball = Instantiate(this.fireballPrefab,
                    new Vector3(this.transform.position.x + (0.3f * adjust), this.transform.position.y, this.transform.position.z), this.transform.rotation);
                fireball.Fire(this, currentTarget, true, 0);
            });
        }
    }

    private void OnDestroy()
    {
        // Killing the tween stops a pending callback from spawning a fireball after this object is
        // gone.
        attackTween.Kill();
    }
}
