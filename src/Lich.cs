/*
 * Runs a ranged caster. When the cast toward its target reaches an Adventurer, the Lich plays the
 * attack animation and then, after 0.7 s, spawns a Fireball offset to its facing side and fires
 * it. Each rank adds 25 to BaseMaxHp and 10 to BaseDamage. The pending launch is held in
 * attackTween so that it can be cancelled on destroy.
 */
using DG.Tweening;
using UnityEngine;

public class Lich : Monster, IExperience
{
    public Fireball fireballPrefab;

    Tween attackTween;
    
    void Start()
    {

        
        base.Start();

    }
    void SetAttributes()
    {
        // These are the largest per-rank increments among these monsters, and they are applied
        // once for each rank gained.
        BaseMaxHp += 25;
        BaseDamage += 10;
    }
    
    public void GainExperience(int amount)
    {

        experience += amount;

        if(rank == Manager.Ranks.S)
        {
            return;
        }

        GetExperienceNeeded();

        if(experience >= experienceNeeded)
        {
            RankUp();
        }

        Manager.instance.monstersManager.monsterInfo.UpdateInfo(this, false, true);
    }

    void RankUp()
    {
        if(rank == Manager.Ranks.S)
        {
            return;
        }
        
        base.RankUp();

        rank += 1;

        SetAttributes();

        GetExperienceNeeded();

        if(experience >= experienceNeeded)
        {
            RankUp();
        }
    }
    void Update()
    {

        if (state == States.Dead)
        {
            return;
        }

        base.Update();

        if (goingToInitPos)
        {
            MoveToInitialPosition();
        }

        CheckDistanceToTarget();
    }

    void CheckDistanceToTarget()
    {
        ChooseTarget();

        if (currentTarget == null)
        {
            return;
        }
            

        int mask = (1 << 8) | (1 << 9) | (1 << 11) | (1 << 12) | (1 << 16);

        RaycastHit hit;

        if (Physics.SphereCast(transform.position, 0.12f, currentTarget.transform.position - transform.position, out hit, distanceToAttack, mask))
        {
            if(hit.collider.tag == "Adventurer")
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

    void Attack()
    {
        base.Attack();

        if(Time.time - lastAttack >= attackCooldown)
        {
            lastAttack = Time.time;

            if(animator)
            {
                animator.SetTrigger("Attack");
            }

            // The 0.7 s delay puts the launch well after the trigger. During that gap the target
            // may change, because Update keeps calling ChooseTarget.
            attackTween = DOVirtual.DelayedCall(0.7f, () =>
            {
                int dir = spriteRenderer.flipX ? -1 : 1;

                // The facing sign comes from flipX: a flipped sprite gives -1. At x = 2 flipped,
                // the fireball spawns at x = 1.77, and at z plus 0.23.
                Vector3 firePos = new Vector3(transform.position.x + (dir * 0.23f), transform.position.y, transform.position.z + 0.23f);

                Fireball instance = Instantiate(fireballPrefab, firePos, transform.rotation);
                instance.Fire(this, currentTarget, true);
                
            });
        }
    }

    /// <summary>
    /// This cancels a launch that is still queued when the Lich is destroyed.
    /// </summary>
    void OnDestroy()
    {
           attackTween.Kill();
    }
}
