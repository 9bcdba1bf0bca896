/*
 * Drives the dungeon core, a monster that fires CoreAttack projectiles at the nearest visible
 * adventurer it can reach and see. It also heals more for each day in a row it finishes without
 * damage, swaps among four damage sprites, and raises a liquid gauge to match the player's
 * essence. Every frame Update runs CheckDistanceToTarget, which calls ChooseTarget and then
 * confirms line of sight by raycast before Attack. HP changes go through CoreInfo.UpdateHp, which
 * calls back into UpdateCoreSprite. Death reports to Manager.GameOver.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Core : Monster, ISellable, IKillable
{
    public CoreAttack coreAttack;
    public Animator liquid;
    public bool tookDamage;
    public int daysWithoutTakingDamage;
    public ParticleSystem breakParticles;
    int spriteIndex;
    public List<Sprite> coreSprites;

    void OnEnable()
    {
        MoveLiquid();
    }

    void Update()
    {
        if (state == States.Dead)
            return;

        // Objects further along z draw behind. For example, z = 2.3 gives sorting order -23.
        spriteRenderer.sortingOrder = -Mathf.RoundToInt(transform.position.z * 10f);

        //ATTACK
        CheckDistanceToTarget();
    }

    void CheckDistanceToTarget()
    {
        ChooseTarget();

        if (currentTarget == null)
            return;

        RaycastHit hit;
        // The ray stops at the first collider on layers 8, 9, 11, 12 or 16. If that collider is
        // not tagged Adventurer, something is in the way, so the target is dropped and
        // ChooseTarget searches again next frame.
        int layerMask = (1 << 8) | (1 << 9) | (1 << 11) | (1 << 12) | (1 << 16);

        if (Physics.Raycast(transform.position, currentTarget.transform.position - transform.position, out hit, distanceToAttack, layerMask))
        {
            if (hit.collider.tag == "Adventurer")
                Attack();
            else
                currentTarget = null;
        }
        else
        {
            currentTarget = null;
        }
    }

    /// <summary>
    /// A target is kept until it turns invisible. Otherwise the nearest visible living adventurer
    /// is picked, but it becomes the target only if it is within distanceToAttack and
    /// CheckAdjacentTile accepts its party's tile. Combat starts only from Idle, and the core
    /// registers once with that party.
    /// </summary>
    void ChooseTarget()
    {
        if (currentTarget != null)
        {
            if (currentTarget.invisible)
                currentTarget = null;
            else
                return;
        }

        float closestDistance = Mathf.Infinity;
        Adventurer target = null;

        //COMPARE WITH ALL ADVENTURERS TO CHECK THE CLOSEST ONE
        foreach (Adventurer adventurer in Manager.instance.partyManager.allAdventurersAlive)
        {
            if (adventurer.invisible)
                continue;

            float distance = Vector3.Distance(transform.position, adventurer.transform.position);

            if (distance < closestDistance)
            {
                closestDistance = distance;
                target = adventurer;
            }
        }

        // With no visible adventurer the state is left as it is. With one that has no party, the
        // state is also left unchanged.
        if (target == null)
            return;

        if (target.party == null)
            return;

        //CHECK IF ADVENTURER IS IN RANGE OR NOT
        if (closestDistance <= distanceToAttack && CheckAdjacentTile(target.party.currentTile))
        {
            currentTarget = target;

            if (state == States.Idle)
            {
                state = States.Combat;
                if (!target.party.monstersInCombat.Contains(this))
                    target.party.monstersInCombat.Add(this);
            }
        }
        else if (state == States.Combat)
        {
            state = States.Idle;

            foreach (Party party in Manager.instance.partyManager.parties)
            {
                party.monstersInCombat.Remove(this);
            }

            damagedBy.Clear();
        }
    }

    void Attack()
    {
        // For example, with attackCooldown 1.5 and lastAttack 10, the next shot can fire at
        // Time.time 11.5 or later.
        if (Time.time - lastAttack >= attackCooldown)
        {
            lastAttack = Time.time;

            //Look at target
            Vector2 toTarget = currentTarget.transform.position - transform.position;
            float angleRad = Mathf.Atan2(toTarget.y, toTarget.x);
            Quaternion rotation = Quaternion.AngleAxis(angleRad * Mathf.Rad2Deg, Vector3.forward);

            //Instantiate projectile
            CoreAttack newProjectile = Instantiate(coreAttack, transform.position, rotation);
            newProjectile.Fire(this, currentTarget);
        }
    }

    /// <summary>
    /// Refreshes the HP display after healing. It passes false, so a sprite change caused by
    /// healing plays no break effects.
    /// </summary>
    void Heal(int amount)
    {
        base.Heal(amount);
        Manager.instance.coreManager.coreInfo.UpdateHp(false);
    }

    /// <summary>
    /// Consecutive undamaged days heal 50, 100, 150 and so on. A damaged day heals nothing, resets
    /// the streak and clears the flag for the next day.
    /// </summary>
    public void DayFinished()
    {
        if (tookDamage == false)
        {
            daysWithoutTakingDamage++;
            Heal(50 * daysWithoutTakingDamage);
        }
        else
        {
            daysWithoutTakingDamage = 0;
            tookDamage = false;
        }
    }

    /// <summary>
    /// Clicks over UI are ignored. Outside edit mode a click toggles the info panel.
    /// </summary>
    void OnMouseDown()
    {
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            return;

        if (!Manager.instance.inEditMode)
        {
            if (!Manager.instance.coreManager.coreInfo.gameObject.activeInHierarchy)
                Manager.instance.coreManager.coreInfo.UpdateInfo();
            else
                Manager.instance.coreManager.coreInfo.HideInfo();
        }
    }

    /// <summary>
    /// Damage is attributed to the projectile's owner.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "AdventurerAttackProjectile")
        {
            Projectile projectile = other.GetComponent<Projectile>();
            TakeDamage(projectile.owner, 0, false);
        }
    }

    void IncreaseDamageByResearch(ResearchInfo info)
    {
        BaseDamage += info.quantity;
        Manager.instance.coreManager.core.BaseDamage += info.quantity;
    }

    void IncreaseHpByResearch(ResearchInfo info)
    {
        BaseMaxHp += info.quantity;
        Manager.instance.coreManager.core.BaseMaxHp += info.quantity;
    }

    /// <summary>
    /// Each rank-up adds half the current value, rounded up. For example, damage 15 becomes 23 and
    /// HP 101 becomes 152.
    /// </summary>
    public void IncreaseStatsByRankUp()
    {
        BaseDamage += Mathf.CeilToInt(BaseDamage * 0.5f);
        BaseMaxHp += Mathf.CeilToInt(BaseMaxHp * 0.5f);
    }

    void GainExperience(int amount)
    {

    }

    /// <summary>
    /// Frees the tile, but currentTile keeps pointing at it, which lets a cancelled pick-up return
    /// the core there. CoreRemoved deactivates the object.
    /// </summary>
    public void Sell()
    {
        currentTile.entityInTile = null;
        Manager.instance.coreManager.CoreRemoved();

        if(healthBar != null)
            healthBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// The gauge maps essence linearly to local y: empty is -1.34, full is -0.10, and 30 of 100
    /// gives -0.968. The float cast avoids integer division. The animator plays only while the 0.3
    /// s move runs, then freezes at speed 0. After game over the position set by Dead is kept.
    /// </summary>
    public void MoveLiquid()
    {
        if (Manager.instance.gameOver)
            return;
        
        float essenceRatio = (float)Manager.instance.stats.currentEssence / Manager.instance.stats.maxEssence;

        //Extract essence animation
        liquid.speed = 1f;
        liquid.transform.DOLocalMoveY(-1.34f + 1.24f*essenceRatio, 0.3f).SetEase(Ease.OutQuad).OnComplete(() => liquid.speed = 0);
    }

    /// <summary>
    /// There are four HP bands: above 66%, above 33%, above 0, and 0 or less. With max HP 300, HP
    /// of 250, 150, 50 and 0 give sprites 0, 1, 2 and 3. The sprite changes only when the band
    /// changes. Break particles and sounds 6, 7 and 8 play only for bands 1 to 3, and only when
    /// damage caused the change.
    /// </summary>
    public void UpdateCoreSprite(bool tookDamage)
    {
        if(currentHp > currentMaxHp*0.66f)
        {
            if (spriteIndex != 0)
            {
                spriteIndex = 0;
                spriteRenderer.sprite = coreSprites[0];
                return;
            }
        }
        else if(currentHp > currentMaxHp*0.33f)
        {
            if (spriteIndex != 1)
            {
                spriteIndex = 1;
                spriteRenderer.sprite = coreSprites[1];

                if (tookDamage)
                {
                    //Particles of break
                    breakParticles.Play();
                    Manager.instance.soundManager.PlayFxSound(6, 1f);
                }
                return;
            }
        }
        else if(currentHp > 0)
        {
            if (spriteIndex != 2)
            {
                spriteIndex = 2;
                spriteRenderer.sprite = coreSprites[2];

                if (tookDamage)
                {
                    //Particles of break
                    breakParticles.Play();
                    Manager.instance.soundManager.PlayFxSound(7, 1f);
                }
                    
                return;
            }
        }
        else
        {
            if (spriteIndex != 3)
            {
                spriteIndex = 3;
                spriteRenderer.sprite = coreSprites[3];

                if (tookDamage)
                {
                    //Particles of break
                    breakParticles.Play();
                    Manager.instance.soundManager.PlayFxSound(8, 1f);
                }
                    
                return;

            }
        }
    }

    /// <summary>
    /// The UI update with true switches to the broken sprite with effects and hides the info panel.
    /// The liquid is then pinned at a fixed height before the game-over call.
    /// </summary>
    public void Dead()
    {
        Manager.instance.coreManager.coreInfo.UpdateHp(true);
        liquid.transform.localPosition = new Vector3(liquid.transform.localPosition.x, -0.7f, liquid.transform.localPosition.z);

        Manager.instance.GameOver();
    }
}
