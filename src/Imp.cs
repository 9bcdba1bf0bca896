/*
 * Runs a ranged monster. Instead of dealing damage directly, it spawns a Fireball at its own
 * position and fires it at the current target 0.2 s after the attack trigger. It uses the same
 * sphere-cast targeting and rank path, with 5 added to BaseMaxHp and 2 to BaseDamage per rank. On
 * death, a 1 in 10 roll can call Explode when ExplodeOnDeath is false.
 */
using DG.Tweening;
using UnityEngine;

public class Imp : Monster, IKillable, IExperience
{
    public Fireball fireballPrefab;

    Tween attackTween;
    
    void Start()
    {
        
        base.Start();

    }

    void SetAttributes()
    {
        BaseMaxHp += 5;
        BaseDamage += 2;
    }
    
    public void GainExperience(int amount)
    {

        experience += amount;

        if(rank == Manager.Ranks.S)
        {
            return;
        }

        // The threshold is refreshed before the comparison, so the check uses the requirement for
        // the current rank.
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

        // The sphere cast with radius 0.12 needs a clear, slightly widened path to an Adventurer
        // before firing. Otherwise the Imp keeps closing in.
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

        // Cooldown: with attackCooldown at 2 and the last shot at 10.0, the next shot is allowed
        // once Time.time reaches 12.0.
        if(Time.time - lastAttack >= attackCooldown)
        {
            lastAttack = Time.time;

            if(animator)
            {
                animator.SetTrigger("Attack");
            }

            // The fireball is created only when the delayed call runs. Killing attackTween in
            // OnDestroy prevents a spawn after destruction.
            attackTween = DOVirtual.DelayedCall(0.2f, () =>
            {
                Fireball instance = Instantiate(fireballPrefab, transform.position, transform.rotation);
                instance.Fire(this, currentTarget, true);
                
            });
        }
    }


    public void Dead()
    {
        base.Dead();
        // Random.Range(0, 10) gives 0 to 9, so the match on 5 happens 1 time in 10.
        int chance = Random.Range(0, 10);

        if(chance == 5 && !ExplodeOnDeath)
        {
            Explode();
        }
    }

    void OnDestroy()
    {
        attackTween.Kill();
    }
}
