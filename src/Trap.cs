using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A trap on a path tile. During the day each adventurer entering its trigger collider rolls
/// against chanceToActivate until one sets it off; it then stays spent until TrapsManager.ResetTraps
/// at the end of the day. The hit itself is the attackCollider, a child trigger tagged
/// "TrapAttack" that is enabled briefly; Adventurer.OnTriggerEnter answers it with the trap's
/// damage, so the trap is recorded as a damager and gains experience from kills.
/// </summary>
public class Trap : Entity, IExperience, ISellable
{
    public int essenceCost;
    // Percent chances: 25 means one adventurer in four sets the trap off.
    public int initChanceToActivate;
    public int chanceToActivate;
    public bool activated;
    public Collider attackCollider;

    void Start()
    {
        base.Start();
        attackCollider.enabled = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (activated || !Manager.instance.dayStarted)
        {
            return;
        }

        if (other.tag == "Adventurer")
        {
            // Random.Range(0, 100) gives 0 to 99, so a chance of 100 always fires and 0 never does.
            if (Random.Range(0, 100) < chanceToActivate)
            {
                Activate();
            }
        }
    }

    void Activate()
    {
        activated = true;

        if (animator != null)
        {
            animator.SetTrigger("Activate");
        }

        // The attack collider stays on for 0.2 s of game time, long enough for every adventurer
        // standing in it to receive one hit.
        attackCollider.enabled = true;
        DOVirtual.DelayedCall(0.2f, () =>
        {
            if (attackCollider != null)
            {
                attackCollider.enabled = false;
            }
        }, false);
    }

    public void GainExperience(int amount)
    {
        experience += amount;

        // At rank S experience is still added, but the rank check and info refresh are skipped.
        if (rank == Manager.Ranks.S)
        {
            return;
        }

        GetExperienceNeeded();

        if (experience >= experienceNeeded)
        {
            RankUp();
        }

        Manager.instance.trapsManager.trapInfo.UpdateInfo(this);
    }

    void RankUp()
    {
        if (rank == Manager.Ranks.S)
        {
            return;
        }

        rank += 1;
        BaseDamage += 2;

        GetExperienceNeeded();

        // Repeats while experience covers the next threshold, so one gain can skip several ranks.
        if (experience >= experienceNeeded)
        {
            RankUp();
        }
    }

    /// <summary>
    /// Refunds the full essence cost and frees the tile before the object is destroyed.
    /// </summary>
    public void Sell()
    {
        Manager.instance.trapsManager.trapsList.Remove(this);
        currentTile.entityInTile = null;
        Manager.instance.stats.GainEssence(essenceCost);
        Destroy(gameObject);
    }

    private void OnMouseDown()
    {
        // Clicks that land on UI, or that happen during the day, do not select the trap.
        if (EventSystem.current.IsPointerOverGameObject()) return;

        if (Manager.instance.dayStarted) return;

        if (!Manager.instance.inEditMode)
        {
            Manager.instance.trapsManager.trapInfo.UpdateInfo(this, true);
        }
    }
}
