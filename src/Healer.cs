/*
 * Support adventurer that heals wounded party members before it fights. In combat, a non-leader
 * healer finds the first other member below max hp and heals it when in range, or moves toward it.
 * With nobody to heal, it targets monsters and throws potions like a ranged unit. Healing and
 * attacking share one cooldown through lastAttack, and each rank step raises hp, damage and heal
 * amount.
 */
using UnityEngine;
using DG.Tweening;

public class Healer : Adventurer, IExperience
{
    public HealerPotion potionPrefab;
    /// <summary>
    /// Member chosen by CheckPartyHp. It is only meaningful right after that call returns true.
    /// </summary>
    private Adventurer currentHealing;
    private Tween attackTween = null;
    /// <summary>
    /// Base heal. Each applied rank step adds step×10, so rank value 2 ends at 4+0+10+20 = 34.
    /// </summary>
    public int healAmount = 4;

    private void Start()
    {
        base.Start();

        for (int i = 0; i < (int)rank + 1; i++)
        {
            SetAttributes(i);
        }
    }

    private void SetAttributes(int rank)
    {
        if (rank < 3)
        {
            BaseMaxHp += Mathf.CeilToInt(initialHp * rank);
            BaseDamage += Mathf.CeilToInt(initialDamage * rank * 0.5f);
           
        }
        else
        {
            BaseMaxHp += Mathf.CeilToInt(initialHp * rank * 2f);
            BaseDamage += Mathf.CeilToInt(initialDamage * rank);
        }

        // Step 0 adds nothing to the heal amount.
        healAmount += rank * 10;
    }

    public void GainExperience(int amount)
    {
        experience += amount;

        if (rank == Manager.Ranks.S)
            return;

        GetExperienceNeeded();

        if (experience >= experienceNeeded)
        {
            RankUp();
        }

        Manager.instance.partyManager.adventurerInfo.UpdateInfo(this, false);
    }
    private void RankUp()
    {
        rank = rank + 1;
        SetAttributes((int)rank);
        GetExperienceNeeded();
    }

    private void Update()
    {
        base.Update();

        if (Immobilized)
        {
            return;
        }

        if (state == States.Combat)
        {
            CheckDistanceToTarget();
            return;
        }

        currentTarget = null;

        if (isPartyLeader)
            return;

        FollowLeader();
    }
    
    private void CheckDistanceToTarget()
    {
        // Healing takes priority over attacking on every combat frame.
        if(CheckPartyHp())
        {
            // Healing range is a plain distance check with no line-of-sight cast.
            if (Vector3.Distance(transform.position, currentHealing.transform.position) <= distanceToAttack)
            {
                Heal();
            }
            else
            {
                ChaseTarget(currentHealing);
            }

            return;
        }

        ChooseTarget();

        if (currentTarget == null)
            return;

        RaycastHit hit;
        float maxDistance = currentTarget.typeName == "Core" ? distanceToAttackCore : distanceToAttack;
        int layerMask = (1 << 8) | (1 << 9) | (1 << 10) | (1 << 17);

        if (Physics.SphereCast(transform.position, 0.12f, currentTarget.transform.position - transform.position, out hit, maxDistance, layerMask))
        {
            if (hit.collider.tag == "Monster")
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

    /// <summary>
    /// Returns the first other member, in list order, that is missing any hp. The leader never
    /// heals, and the healer never picks itself.
    /// </summary>
    private bool CheckPartyHp()
    {
        if (this.isPartyLeader)
        {
            return false;
        }

        for (int i = 0; i < party.adventurers.Count; i++)
        {
            Adventurer adventurer = party.adventurers[i];

            if (adventurer == this)
                continue;

            if(adventurer.currentHp < adventurer.currentMaxHp)
            {
                currentHealing = adventurer;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Applied instantly, with no animation or delay. Because it sets lastAttack, a heal also
    /// delays the next potion throw.
    /// </summary>
    private void Heal()
    {
        if (Time.time - lastAttack >= attackCooldown)
        {
            lastAttack = Time.time;

            currentHealing.Heal(healAmount);
            Manager.instance.soundManager.PlayFxSound(33, 1f);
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

            // The potion spawns 0.17 s after the trigger, offset toward the facing side, and aims
            // at currentTarget as it is when the callback runs.
            attackTween = DOVirtual.DelayedCall(0.17f, () =>
            {
                int position = spriteRenderer.flipX ? -1 : 1;
                HealerPotion attack = Instantiate(potionPrefab, new Vector3(transform.position.x + (position * 0.39f), transform.position.y, transform.position.z + 0.15f), transform.rotation);
                attack.Fire(this, currentTarget);
            });
        }
    }

    /// <summary>
    /// Kills a pending potion spawn together with the component.
    /// </summary>
    private void OnDestroy()
    {
        attackTween.Kill();
    }
}
