/*
 * Entity is the shared combat unit base: it holds stats, takes damage, runs timed status effects
 * and handles death and revival for the monster, adventurer, core and skeleton types it casts
 * itself to. Each stat is a base and buff pair, and their setters call an Update method that
 * recomputes the current value. Buff and condition setters also add or remove an icon through the
 * status effect manager. Timed effects are DOTween delayed calls kept in tween fields, which
 * RemoveStatusEffects kills on death or destroy. TakeDamage gates the hit, rolls and modifies
 * damage, clamps HP, then either calls Dead or runs hit reactions, while Update drives walking,
 * facing and draw order from the NavMeshAgent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;

public class Entity : MonoBehaviour, IKillable
{
    #region References & Values

    public int id;
    public Rigidbody rgbd;
    public Collider mainCollider;
    public SpriteRenderer spriteRenderer;
    public Animator animator;
    public SpriteRenderer magicElementSpriteRenderer;
    public Animator magicElementAnimator;
    public ParticleSystem magicElementParticle;
    public ParticleSystemRenderer magicElementParticleRenderer;
    public GameObject selection;
    public BoxCollider clickArea;
    public StatusEffectsEntity statusEffects;
    public GameObject immobilizeWeb;
    public HealthBar healthBar;

    [HideInInspector]
    public enum States {Idle, Combat, Dead}

    public string typeName;
    public int initialHp;
    [SerializeField] int baseMaxHp;
    public int BaseMaxHp
    {
        get
        {
            return baseMaxHp;
        }
        set
        {
            baseMaxHp = value;
            UpdateHp();
        }
    }
    /// <summary>
    /// currentHp and currentMaxHp are derived values written by UpdateHp, which sets both to the
    /// buffed maximum, so changing either HP input restores full health.
    /// </summary>
    public int currentHp;
    public int currentMaxHp;
    /// <summary>
    /// Buffs are whole percentages: 25 means +25% in UpdateHp, UpdateDamage and UpdateAttackSpeed.
    /// </summary>
    int buffHp = 0;
    public int BuffHp
    {
        get
        {
            return buffHp;
        }
        set
        {
            // The icon is added only when the buff goes from zero to positive and removed only
            // when it is set back to exactly zero. Raising an existing buff or setting a negative
            // value changes neither the icon nor anything other than the stored number.
            if(buffHp == 0 && value > 0)
            {
                Manager.instance.statusEffectManager.AddStatusToEntity(this, StatusEffectManager.StatusEffectValues.HpUp);
            }
            else if(value == 0)
            {
                Manager.instance.statusEffectManager.RemoveStatusFromEntity(this, StatusEffectManager.StatusEffectValues.HpUp);
            }
            buffHp = value;
            UpdateHp();
        }
    }
    public int initialDamage;
    [SerializeField] int baseDamage;
    public int BaseDamage
    {
        get
        {
            return baseDamage;
        }
        set
        {
            baseDamage = value;
            UpdateDamage();
        }
    }
    public int currentDamage;
    int buffDamage = 0;
    public int BuffDamage
    {
        get
        {
            return buffDamage;
        }
        set
        {
            if (buffDamage == 0 && value > 0)
            {
                Manager.instance.statusEffectManager.AddStatusToEntity(this, StatusEffectManager.StatusEffectValues.DamageUp);
            }
            else if (value == 0)
            {
                Manager.instance.statusEffectManager.RemoveStatusFromEntity(this, StatusEffectManager.StatusEffectValues.DamageUp);
            }
            buffDamage = value;
            UpdateDamage();
        }
    }  
    /// <summary>
    /// The initial values are what the timed debuffs restore to when they end. They are not the
    /// base value from before the debuff was applied.
    /// </summary>
    public float initialAttackCooldown;
    [SerializeField] float baseAttackCooldown;
    public float BaseAttackCooldown
    {
        get
        {
            return baseAttackCooldown;
        }
        set
        {
            baseAttackCooldown = value;
            UpdateAttackSpeed();
        }
    }
    public float attackCooldown;
    float buffAttackSpeed = 0;
    public float BuffAttackSpeed
    {
        get
        {
            return buffAttackSpeed;
        }
        set
        {
            if (buffAttackSpeed == 0 && value > 0)
            {
                Manager.instance.statusEffectManager.AddStatusToEntity(this, StatusEffectManager.StatusEffectValues.AttackSpeedUp);
            }
            else if (value == 0)
            {
                Manager.instance.statusEffectManager.RemoveStatusFromEntity(this, StatusEffectManager.StatusEffectValues.AttackSpeedUp);
            }
            buffAttackSpeed = value;
            UpdateAttackSpeed();
        }
    }  
    public Manager.Ranks rank;
    public int experience;
    public int experienceNeeded;
    public Manager.MagicElements magicElement;
    public Manager.MagicElements MagicElement
    {
        get
        {
            return magicElement;
        }
        set
        {
            magicElement = value;
            UpdateMagicElement();
        }
    }
    public bool invisible;

    public States state;
    public Entity currentTarget;
    /// <summary>
    /// Time.time of the most recent attack, seeded at Start so any cooldown measured from it starts
    /// at spawn.
    /// </summary>
    public float lastAttack = 0;
    public float distanceToChase;
    public float distanceToAttack;
    public float distanceToAttackCore;

    DamageNumber damageNumber;
    /// <summary>
    /// Every entity that has hit this one, with no duplicates. Monsters revived as undead are left
    /// out.
    /// </summary>
    public List<Entity> damagedBy;

    public Tile currentTile;
    bool immobilized;
    public bool Immobilized
    {
        get
        {
            return immobilized;
        }
        set
        {
            immobilized = value;
            if (immobilized)
            {
                Manager.instance.statusEffectManager.AddStatusToEntity(this, StatusEffectManager.StatusEffectValues.Immobile);
                // The sound is skipped while the skill selection is clicked, so only the status
                // icon changes then. The same check guards the berserk, damage-down and explode
                // sounds, but not the damage-over-time sound.
                if(!Manager.instance.skillsManager.skillSelection.clicked)
                {
                    Manager.instance.soundManager.PlayFxSound(53);
                }
                if(immobilizeWeb != null)
                {
                    immobilizeWeb.SetActive(true);
                }
            }
            else
            {
                Manager.instance.statusEffectManager.RemoveStatusFromEntity(this, StatusEffectManager.StatusEffectValues.Immobile);
                if (immobilizeWeb != null)
                {
                    immobilizeWeb.SetActive(false);
                }
            }
        }
    }
    bool damageReduced;
    public bool DamageReduced
    {
        get
        {
            return damageReduced;
        }
        set
        {
            damageReduced = value;
            if (damageReduced)
            {
                Manager.instance.statusEffectManager.AddStatusToEntity(this, StatusEffectManager.StatusEffectValues.DamageDown);
                if (!Manager.instance.skillsManager.skillSelection.clicked)
                {
                    Manager.instance.soundManager.PlayFxSound(50);
                }
            }
            else
            {
                Manager.instance.statusEffectManager.RemoveStatusFromEntity(this, StatusEffectManager.StatusEffectValues.DamageDown);
            }
        }
    }
    bool berserk;
    public bool Berserk
    { 
        get
        {
            return berserk;
        }
        set
        {
            berserk = value;
            if (berserk)
            {
                Manager.instance.statusEffectManager.AddStatusToEntity(this, StatusEffectManager.StatusEffectValues.Enraged);
                if (!Manager.instance.skillsManager.skillSelection.clicked)
                {
                    Manager.instance.soundManager.PlayFxSound(51);
                }
            }
            else
            {
                Manager.instance.statusEffectManager.RemoveStatusFromEntity(this, StatusEffectManager.StatusEffectValues.Enraged);
            }
        }
    }
    bool overtimeDamage;
    public bool OvertimeDamage
    {
        get
        {
            return overtimeDamage;
        }
        set
        {
            overtimeDamage = value;
            if (overtimeDamage)
            {
                Manager.instance.statusEffectManager.AddStatusToEntity(this, StatusEffectManager.StatusEffectValues.DamageOvertime);
                Manager.instance.soundManager.PlayFxSound(54);
            }
            else
            {
                Manager.instance.statusEffectManager.RemoveStatusFromEntity(this, StatusEffectManager.StatusEffectValues.DamageOvertime);
            }
        }
    }
    bool explodeOnDeath;
    public bool ExplodeOnDeath
    {
        get
        {
            return explodeOnDeath;
        }
        set
        {
            explodeOnDeath = value;
            if (explodeOnDeath)
            {
                Manager.instance.statusEffectManager.AddStatusToEntity(this, StatusEffectManager.StatusEffectValues.Explode);
                if (!Manager.instance.skillsManager.skillSelection.clicked)
                {
                    Manager.instance.soundManager.PlayFxSound(52);
                }
            }
            else
            {
                Manager.instance.statusEffectManager.RemoveStatusFromEntity(this, StatusEffectManager.StatusEffectValues.Explode);
            }
        }
    }
    /// <summary>
    /// Counts damage-over-time steps. SetOvertimeDamage resets it to zero when the effect starts or
    /// ends.
    /// </summary>
    int overtimeCount;
    public bool overtimeOnHit;
    Tween overtimeTween;

    public string description;
    #endregion

    #region Unity Methods
    // Start is called before the first frame update
    public void Start()
    {
        // Records spawn time as the last attack so attack timing counts from here.
        lastAttack = Time.time;
        GetExperienceNeeded();
    }

    public void GetExperienceNeeded()
    {
        // Looks up the experience threshold of the rank after the current one and stores it. If
        // the entity has an element, it also applies that element's particle material and starts
        // the particles.
        Manager.Ranks nextRank = Manager.instance.GetNextRank(rank);
        experienceNeeded = Manager.instance.ranksExperience[nextRank];

        //Magic element
        if (MagicElement != Manager.MagicElements.None)
        {
            // The materials list is indexed one below the element's enum value.
            magicElementParticleRenderer.material = Manager.instance.magicElementsMaterials[((int)MagicElement) - 1];
            magicElementParticle.Play();
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Returns the damage applied, or 0 when the day has not started (and no ending is running) or
    /// the entity is already dead. A positive overriddenDamage is used as is and skips the random
    /// spread, the critical roll and the element modifiers. Otherwise enemy must be non-null,
    /// because its currentDamage is read.
    /// </summary>
    public int TakeDamage(Entity enemy, int overriddenDamage = 0, bool noKnockback = false)
    {
        if(!Manager.instance.dayStarted && !Manager.instance.inEnding)
        {
            return 0;
        }
        if(state == States.Dead)
        {
            return 0;
        }
        // Records a new attacker. When a monster hits an adventurer with a party for the first
        // time, the whole party switches to Combat and the monster is added to monstersInCombat,
        // so this happens once per monster.
        if (enemy != null && !damagedBy.Contains(enemy))
        {
            Monster monsterEnemy = enemy as Monster;
            if (monsterEnemy != null)
            {
                if(!monsterEnemy.revivedAsUndead)
                {
                    damagedBy.Add(enemy);
                }
                Adventurer adventurer = this as Adventurer;
                if (adventurer != null && adventurer.party != null && !adventurer.party.monstersInCombat.Contains(monsterEnemy))
                {
                    adventurer.party.SetPartyState(Party.States.Combat);
                    adventurer.party.monstersInCombat.Add(monsterEnemy);
                }
            }
            else
            {
                damagedBy.Add(enemy);
            }
        }
        //Damage number
        damageNumber = Instantiate(Manager.instance.damageNumberPrefab, new Vector3(transform.position.x, transform.position.y, transform.position.z + 0.6f), Quaternion.Euler(new Vector3(90, 0, 0)), Manager.instance.canvasCamera.transform);
        int damage = 0;
        if (overriddenDamage > 0)
        {
            damage = overriddenDamage;
        }
        else
        {
            // Integer Random.Range excludes its maximum. With currentDamage 10, the bounds are
            // ceil(8)=8 and ceil(12)=12, so the roll is 8 to 11.
            damage = Random.Range(Mathf.CeilToInt(enemy.currentDamage * 0.8f), Mathf.CeilToInt(enemy.currentDamage * 1.2f));
        }
        bool criticalDamage = false;
        if (overriddenDamage == 0)
        {
            // A 15% critical hit multiplies damage by 1.5, rounding up, and enlarges and reddens
            // the number. For example, 11 becomes ceil(16.5)=17.
            if (Random.value < 0.15f)
            {
                criticalDamage = true;
                damage = Mathf.CeilToInt(damage * 1.5f);
                damageNumber.damageText.fontSize = 30;
                damageNumber.damageText.color = Color.red;
            }
            // A target without an element takes +25% from any elemental attacker. An elemental
            // target takes +25% from the element it is weak against and −25% from the one it is
            // strong against. For example, 17 becomes ceil(21.25)=22, or ceil(12.75)=13.
            if (MagicElement == Manager.MagicElements.None)
            {
                if(enemy.MagicElement != Manager.MagicElements.None)
                {
                    damage = Mathf.CeilToInt(damage * 1.25f);
                }
            }
            else
            {
                if (Manager.instance.GetMagicElementWeakAgainst(MagicElement) == enemy.MagicElement)
                {
                    damage = Mathf.CeilToInt(damage * 1.25f);
                }
                else if (Manager.instance.GetMagicElementStrongAgainst(MagicElement) == enemy.MagicElement)
                {
                    damage = Mathf.CeilToInt(damage * 0.75f);
                }
            }          
        }

        damageNumber.damageText.text = damage.ToString();

        // HP is clamped to the range 0 to currentMaxHp, so a negative damage value can heal but
        // never overfill.
        currentHp = Mathf.Clamp(currentHp - damage, 0, currentMaxHp);       

        // Reaching zero goes straight to Dead, so knockback, health bar updates and berserk or
        // damage-over-time reactions apply only to survivors.
        if (currentHp <= 0)
        {
            Dead();
        }
        else
        {
            // Knockback happens only on a critical hit, and callers can turn it off with
            // noKnockback.
            if(criticalDamage && !noKnockback)
            {
                Knockback();
            }
            if (healthBar == null)
            {
                ShowHealthBar();
            }
            else
            {
                healthBar.UpdateHealthBar();
            }
            UpdateInfo();
            // At half health or less, a skeleton type that is not already berserk gets its berserk
            // roll. With a max of 100, HP 50 qualifies and 51 does not. The roll repeats on every
            // later hit until berserk starts.
            if(currentHp <= currentMaxHp * 0.5f)
            {
                if(!Berserk)
                {
                    Skeleton skeleton = this as Skeleton;
                    if(skeleton != null)
                    {
                        skeleton.ChanceToBerserk();
                    }
                    else
                    {
                        SkeletonKnight skeletonKnight = this as SkeletonKnight;
                        if(skeletonKnight != null)
                        {
                            skeletonKnight.ChanceToBerserk();
                        }
                        else
                        {
                            SkeletonKing skeletonKing = this as SkeletonKing;
                            if (skeletonKing != null)
                            {
                                skeletonKing.ChanceToBerserk();
                            }
                        }
                    }
                }
            }
            Monster monsterAttacker = enemy as Monster;
            // An attacking monster with overtimeOnHit starts damage over time. The call is not
            // looping, so hits during an active effect neither restart nor stack it.
            if (monsterAttacker != null && monsterAttacker.overtimeOnHit)
            {
                SetOvertimeDamage(monsterAttacker);
            }
        }
        return damage;
    }

    /// <summary>
    /// Refreshes whichever HP display matches the concrete type: core, monster or adventurer. A
    /// core is also flagged as having taken damage. Other types update no panel.
    /// </summary>
    void UpdateInfo()
    {
        Core core = this as Core;
        if (core != null)
        {
            Manager.instance.coreManager.core.tookDamage = true;
            Manager.instance.coreManager.coreInfo.UpdateHp(true);
        }
        else
        {
            Monster monster = this as Monster;
            if (monster != null)
            {
                Manager.instance.monstersManager.monsterInfo.UpdateHp(monster);
            }
            else
            {
                Adventurer adventurer = this as Adventurer;
                if (adventurer != null)
                {
                    Manager.instance.partyManager.adventurerInfo.UpdateHp(adventurer);
                }
            }
        }
    }

    /// <summary>
    /// Caps healing at currentMaxHp. Reaching full health hides an existing health bar instead of
    /// refreshing it.
    /// </summary>
    public virtual void Heal(int amount)
    {
        currentHp = Mathf.Min(currentHp + amount, currentMaxHp);

        if (healthBar != null)
        {
            if(currentHp == currentMaxHp)
            {
                healthBar.gameObject.SetActive(false);
            }
            else
            {
                healthBar.UpdateHealthBar();
            }
        }
    }

    public void Attack()
    {
        // Attacking stops movement by sending the agent to its own position.
        agent.SetDestination(transform.position);
    }

    public void ChaseTarget(Entity currentTarget)
    {
        agent.SetDestination(currentTarget.transform.position);
    }

    void Knockback()
    {
        if(rgbd != null && currentTarget != null)
        {
            // Pushes away from the current target, not necessarily from the attacker, with an
            // impulse of magnitude 10. Nothing happens without a Rigidbody or a target.
            Vector3 knockbackDirection = (transform.position - currentTarget.transform.position);
            rgbd.AddForce(knockbackDirection.normalized * 10, ForceMode.Impulse);
        }
    }

    /// <summary>
    /// time is in seconds. Calls made while already immobilized are ignored and do not extend the
    /// effect.
    /// </summary>
    public void BecomeImmobilized(int time = 1)
    {
        if(Immobilized)
        {
            return;
        }
        
        Immobilized = true;
        // The release timer is scheduled only when the agent is enabled. Without one, the flag
        // stays set until RemoveStatusEffects clears it. The callback re-checks the agent, because
        // Dead may have disabled it in the meantime.
        if (agent.enabled)
        {
            agent.isStopped = true;
            agent.velocity = Vector3.zero;
            DOVirtual.DelayedCall(time, () =>
            {
                if(agent.enabled)
                {
                    agent.isStopped = false;
                }
                Immobilized = false;
            });
        }
    }

    /// <summary>
    /// Each step reschedules itself with looping set to true. Steps 1 to 4 each queue a tick one
    /// second later, and the call made after the fourth tick reaches count 5 and ends the effect,
    /// so the target takes four ticks. Each tick is 10% of the owner's current damage, rounded up:
    /// owner damage 15 gives ceil(1.5)=2 per tick. Ticks use overriddenDamage, so they never crit
    /// or use elements. A destroyed owner stops the chain without clearing the flag.
    /// </summary>
    public void SetOvertimeDamage(Entity owner, bool looping = false)
    {
        if(OvertimeDamage && !looping)
        {
            return;
        }
        if(!OvertimeDamage)
        {
            overtimeCount = 0;
            OvertimeDamage = true;
        }
        overtimeCount += 1;
        if (overtimeCount < 5)
        {
            overtimeTween = DOVirtual.DelayedCall(1f, () => {
                if (owner != null)
                {
                    TakeDamage(owner, Mathf.CeilToInt(owner.currentDamage * 0.1f));
                    SetOvertimeDamage(owner, true);
                }
            });
        }
        else
        {
            overtimeCount = 0;
            OvertimeDamage = false;
        }
    }

    public void Explode()
    {
        // After one second, this spawns an explosion owned by this entity at its position, hides
        // the sprite, clears the explode flag and plays the sound. The tween is kept so
        // RemoveStatusEffects can cancel it.
        explodeTween = DOVirtual.DelayedCall(1f, () =>
        {
            Explosion explosion = Instantiate(Manager.instance.monstersManager.explosionPrefab, transform.position, Quaternion.Euler(90f, 0f, 0f));
            explosion.owner = this;
            spriteRenderer.enabled = false;
            ExplodeOnDeath = false;
            Manager.instance.soundManager.PlayFxSound(35);
        });       
    }

    public void StartBerserk(int time = 0)
    {
        if (Berserk)
        {
            return;
        }
        Berserk = true;
        // Halves the attack cooldown through the property so attackCooldown is recomputed: 2.0
        // becomes 1.0. With time 0, berserk never expires on its own.
        BaseAttackCooldown -= BaseAttackCooldown * 0.5f;
        if (time > 0)
        {
            berserkTween = DOVirtual.DelayedCall(time, () =>
            {
                if (Berserk)
                {
                    Berserk = false;
                    // Expiry restores initialAttackCooldown rather than the halved value doubled.
                    // The Berserk check skips this if the effect was already cleared.
                    BaseAttackCooldown = initialAttackCooldown;
                }
            });
        }
    }

    public void ReduceDamage(int time = 3)
    {
        if(DamageReduced)
        {
            return;
        }

        DamageReduced = true;

        // Cuts base damage by 20%, rounding up: 25 becomes ceil(20)=20. Expiry after time seconds
        // resets it to initialDamage.
        BaseDamage = Mathf.CeilToInt(BaseDamage * 0.8f);

        damageReducedTween = DOVirtual.DelayedCall(time, () =>
        {
            if (DamageReduced)
            {
                DamageReduced = false;
                BaseDamage = initialDamage;
            }
        });
    }

    /// <summary>
    /// Only refreshes an existing bar and never creates one.
    /// </summary>
    public void ShowHealthBar()
    {
        if (healthBar != null)
        {
            healthBar.UpdateHealthBar();
        }
    }

    public void GainExperience(int amount)
    {
        // Experience goes to the concrete type only if it implements IExperience. Otherwise the
        // amount is dropped.
        IExperience character = this as IExperience;
        if(character != null)
        {
            character.GainExperience(amount);
        }
    }

    public void UpdateDamage()
    {
        if (buffDamage == 0)
        {
            currentDamage = baseDamage;
        }
        else
        {
            float buffFraction = buffDamage / 100f;
            // Buffed damage is rounded down: base 20 with buff 25 gives floor(20 + 5)=25.
            currentDamage = Mathf.FloorToInt(baseDamage + (baseDamage * buffFraction));
        }
    }

    public void UpdateHp()
    {
        if (buffHp == 0)
        {
            // Sets both current and max HP, so any change to base or buff HP also heals to full.
            // Base 100 with buff 10 gives 110/110.
            currentHp = currentMaxHp = baseMaxHp;
        }
        else
        {
            float buffFraction = buffHp / 100f;
            currentHp = currentMaxHp = Mathf.FloorToInt(baseMaxHp + (baseMaxHp * buffFraction));
        }

        if (healthBar != null)
        {
            healthBar.UpdateHealthBar();
        }

        // While a save is loading, the info panels are not refreshed.
        if (!Manager.instance.saveManager.isLoading)
        {
            UpdateInfo();
        }
    }

    public void UpdateAttackSpeed()
    {
        if (buffAttackSpeed == 0)
        {
            // The cooldown never drops below 0.1 seconds. Buff 30 on base 1.0 gives 0.7, and buff
            // 95 on base 1.0 gives 0.1 rather than 0.05.
            attackCooldown = Mathf.Max(0.1f, baseAttackCooldown);
        }
        else
        {
            float buffFraction = buffAttackSpeed / 100f;
            attackCooldown = Mathf.Max(0.1f, baseAttackCooldown - (baseAttackCooldown * buffFraction));
        }
    }

    public void UpdateMagicElement()
    {
        // Inactive objects are skipped, so an element set while inactive shows no visuals until
        // something calls this again.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if (MagicElement == Manager.MagicElements.None)
        {
            if(magicElementSpriteRenderer != null)
            {
                magicElementSpriteRenderer.sprite = null;
            }
            if(magicElementParticle != null)
            {
                magicElementParticle.Stop();
                magicElementParticle.Clear();
            }
        }
        else
        {
            if(magicElementAnimator != null)
            {
                magicElementAnimator.Play("Activate");
            }
            if(magicElementSpriteRenderer != null)
            {
                // The element sprite is sized to 1.7 by 1 and tinted with the element's color. Its
                // sprite is not assigned here, and the Activate animation runs first.
                magicElementSpriteRenderer.size = new Vector2(1.7f, 1f);
                magicElementSpriteRenderer.color = Manager.instance.magicElementsColors[MagicElement];
            }
            magicElementParticleRenderer.material = Manager.instance.magicElementsMaterials[((int)MagicElement) - 1];
            magicElementParticle.Play();
        }
    }

    /// <summary>
    /// Applies the research gain to this entity and to every listed monster with the same typeName.
    /// If this entity is in that list, the loop reaches it too.
    /// </summary>
    public virtual void IncreaseDamageByResearch(ResearchInfo info)
    {
        BaseDamage += info.quantity;
        for (int i = 0; i < Manager.instance.monstersManager.monstersList.Count; i++)
        {
            if (Manager.instance.monstersManager.monstersList[i].typeName == this.typeName)
            {
                Manager.instance.monstersManager.monstersList[i].BaseDamage += info.quantity;
            }
        }
    }

    public void IncreaseHpByResearch(ResearchInfo info)
    {
        BaseMaxHp += info.quantity;
        for (int i = 0; i < Manager.instance.monstersManager.monstersList.Count; i++)
        {
            if (Manager.instance.monstersManager.monstersList[i].typeName == this.typeName)
            {
                Manager.instance.monstersManager.monstersList[i].BaseMaxHp += info.quantity;
            }
        }
    }

    public void IncreaseAttackSpeedByResearch(ResearchInfo info)
    {
        // quantity is treated as hundredths of a second: 5 cuts the cooldown by 0.05. The 0.1
        // floor in UpdateAttackSpeed still applies.
        BaseAttackCooldown -= info.quantity * 0.01f;
        for (int i = 0; i < Manager.instance.monstersManager.monstersList.Count; i++)
        {
            if (Manager.instance.monstersManager.monstersList[i].typeName == this.typeName)
            {
                Manager.instance.monstersManager.monstersList[i].BaseAttackCooldown -= info.quantity * 0.01f;
            }
        }
    }
    #endregion

    #region In Game
    /// <summary>
    /// Entity does not check this for null in Attack, ChaseTarget or BecomeImmobilized, but Update,
    /// Dead and Revive do.
    /// </summary>
    public NavMeshAgent agent;

    // Update is called once per frame
    public void Update()
    {
        // Dead entities stop animating and re-sorting here.
        if (state == States.Dead)
        {
            return;
        }
        if (agent != null)
        {
            if(animator != null)
            {
                // Walking is shown at speeds of 0.1 or more.
                animator.SetBool("Walk", Mathf.Abs(agent.velocity.magnitude) >= 0.1f);
            }
            if (spriteRenderer != null)
            {
                if(currentTarget == null)
                {
                    // With no target, facing follows horizontal velocity, with a dead zone of ±0.1
                    // that keeps the previous facing when nearly still. With a target, the sprite
                    // always faces it.
                    spriteRenderer.flipX = (agent.velocity.x <= -0.1f) ? true : ((agent.velocity.x >= 0.1f) ? false : spriteRenderer.flipX);
                }
                else
                {
                    spriteRenderer.flipX = (currentTarget.transform.position.x < transform.position.x) ? true : false;
                }              
            }
        }
        if (spriteRenderer != null)
        {
            // Entities further along z draw behind nearer ones: z 1.23 gives sorting order −12.
            spriteRenderer.sortingOrder = -Mathf.RoundToInt(transform.position.z * 10f);
        }      
    }

    public void Dead()
    {
        // State is set first, so TakeDamage returns 0 and Update stops for this entity from now
        // on.
        state = States.Dead;

        if (agent != null)
        {
            agent.enabled = false;
        }
        if (animator != null)
        {
            animator.SetTrigger("Death");
        }
        if (mainCollider != null)
        {
            mainCollider.enabled = false;
        }
        if(magicElementSpriteRenderer != null)
        {
            magicElementSpriteRenderer.gameObject.SetActive(false);
        }
        // The damage-over-time chain is killed here and again in RemoveStatusEffects, so no
        // further ticks hit the corpse.
        overtimeTween.Kill();
        if (spriteRenderer != null)
        {
            spriteRenderer.color = Color.white;
        }
        if (healthBar != null)
        {
            healthBar.gameObject.SetActive(false);
        }

        RemoveStatusEffects();

        IKillable killableEntity = this as IKillable;
        if(killableEntity != null)
        {
            killableEntity.Dead();
        }
    }

    public void Revive()
    {
        // The target is cleared, so the entity faces by movement again until it picks a new one.
        state = States.Idle;
        currentTarget = null;

        if (agent != null)
        {
            agent.enabled = true;
        }
        if (animator != null)
        {
            animator.SetTrigger("Revive");
        }
        if (mainCollider != null)
        {
            mainCollider.enabled = true;
        }
        if (magicElementSpriteRenderer != null)
        {
            magicElementSpriteRenderer.gameObject.SetActive(true);
            if (MagicElement != Manager.MagicElements.None)
            {
                magicElementParticle.Play();
            }
        }
        if (spriteRenderer != null)
        {
            spriteRenderer.color = Color.white;
        }
        // Healing by the full maximum restores HP to currentMaxHp and hides the health bar.
        Heal(currentMaxHp);
    }

    public void SellEntity()
    {
        // Selling is done by the concrete type through ISellable, and entities without it ignore
        // the request.
        ISellable sellable = this as ISellable;
        if (sellable != null)
        {
            sellable.Sell();
        }
    }

    public void RemoveStatusEffects()
    {
        //Stop tweens
        overtimeTween.Kill();
        explodeTween.Kill();
        berserkTween.Kill();
        damageReducedTween.Kill();
        // The killed expiry callback would have restored BaseDamage, so it is restored here.
        if (DamageReduced)
        {
            DamageReduced = false;
            BaseDamage = initialDamage;
        }
        if (Berserk)
        {
            Berserk = false;
            BaseAttackCooldown = initialAttackCooldown;
        }
        // Immobilized and OvertimeDamage are cleared unconditionally, which also removes their
        // icons and hides the web.
        Immobilized = false;
        OvertimeDamage = false;
    }

    Tween explodeTween;
    Tween berserkTween;
    Tween damageReducedTween;

    /// <summary>
    /// Also runs on destroy, so pending delayed calls do not act on a destroyed entity.
    /// </summary>
    private void OnDestroy()
    {
        RemoveStatusEffects();
    }
    #endregion
}
