/*
 * Runs a ranged monster. When the sphere cast reaches an Adventurer, the Lizard triggers its
 * attack animation and, 0.2 s later, spawns a Fireball beside itself and fires it at the current
 * target. Each rank adds 10 to BaseMaxHp and 4 to BaseDamage, up to rank S. The delayed launch is
 * kept in attackTween so that OnDestroy can cancel it.
 */
using DG.Tweening;
using UnityEngine;

public class Lizard : Monster, IExperience
{
    public Fireball fireballPrefab;

    Tween attackTween;
    
    void Start()
    {

        
        base.Start();

    }
    void SetAttributes()
    {
        BaseMaxHp += 10;
        // Applied once in each RankUp pass, so a jump of two ranks adds 20 and 8.
        BaseDamage += 4;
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

        // The 0.12 radius means a collider near the line to the target can block the shot and send
        // the Lizard back to chasing.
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

            // The spawn position is worked out inside the callback, so it uses the position and
            // facing at launch time, not at the trigger.
            attackTween = DOVirtual.DelayedCall(0.2f, () =>
            {
                
                int dir = spriteRenderer.flipX ? -1 : 1;

                // The offset is 0.3 along x toward the facing side, with no change in z. At x = 5
                // unflipped, the fireball spawns at x = 5.3.
                Vector3 firePos = new Vector3(transform.position.x + (dir * 0.3f), transform.position.y, transform.position.z);

                Fireball instance = Instantiate(fireballPrefab, firePos, transform.rotation);
                instance.Fire(this, currentTarget, true);
                
            });
        }
    }

    /// <summary>
    /// Killing the stored tween stops a pending launch from running after destruction.
    /// </summary>
    void OnDestroy()
    {
           attackTween.Kill();
    }
}
