/*
 * A boss monster that, while alive, runs the base frame logic and returns to its start position
 * while goingToInitPos is set. Each frame it either attacks or chases its target, depending on
 * whether a raycast first hits something tagged "Adventurer". Attacks are limited by
 * attackCooldown, and the damage call comes 0.1 s after the animation trigger. Dead sends the
 * battle to the bad ending.
 */
using UnityEngine;
using DG.Tweening;

public class DungeonMaster : Monster, IExperience, IKillable
{
    private void Start()
    {
        base.Start();
    }

    private void SetAttributes()
    {
    }

    public void GainExperience(int amount) { }

    private void RankUp() { }

    private void Update()
    {
        if (state == States.Dead) return;

        base.Update();
        if (goingToInitPos)
            MoveToInitialPosition();
        CheckDistanceToTarget();
    }

    private void CheckDistanceToTarget()
    {
        ChooseTarget();        
        if (currentTarget == null) return;
        int layerMask = 1 << 8 | 1 << 9 | 1 << 11 | 1 << 12 | 1 << 16;
        // It chases both when the ray hits something else first and when nothing on the masked
        // layers lies within distanceToAttack.
        if (Physics.Raycast(transform.position, currentTarget.transform.position - transform.position, out RaycastHit hit, distanceToAttack, layerMask))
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
            DOVirtual.DelayedCall(0.1f, () =>
            {
                // The target is checked again because it may be destroyed during the 0.1-second
                // delay.
                if (currentTarget != null)
                {
                    currentTarget.TakeDamage(this, 0);
                }
            });
        }
    }

    public void Dead()
    {
        LastBattleManager.instance.GoToEnding("bad");
    }
}
