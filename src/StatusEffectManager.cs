/*
 * Adds and removes status icons on an entity's holder, keeping the holder's list in step with the
 * spawned objects. The holder is shown only while it has icons, and entities without a holder are
 * ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatusEffectManager : MonoBehaviour
{
    public enum StatusEffectValues { DamageUp, HpUp, AttackSpeedUp, DamageDown, Enraged, Immobile, DamageOvertime, LifeSteal, RiseUndead, Explode}

    public StatusEffect statusEffectPrefab;
    /// <summary>
    /// Indexed by the enum value, so the sprites must follow StatusEffectValues order.
    /// </summary>
    public List<Sprite> statusEffectSprites = new List<Sprite>();
   
    public void AddStatusToEntity(Entity entity, StatusEffectValues status)
    {
        if (entity.statusEffects == null)
        {
            return;
        }

        StatusEffect statusEffect = Instantiate(statusEffectPrefab, entity.statusEffects.transform);
        statusEffect.spriteRenderer.sprite = statusEffectSprites[(int)status];
        statusEffect.status = status;
        entity.statusEffects.statusEffectsList.Add(statusEffect);
        entity.statusEffects.gameObject.SetActive(true);
    }

    public void RemoveStatusFromEntity(Entity entity, StatusEffectValues status, bool removeDuplicates = false)
    {
        if (entity.statusEffects == null)
        {
            return;
        }

        for (int i = 0; i < entity.statusEffects.statusEffectsList.Count; i++)
        {
            StatusEffect statusEffect = entity.statusEffects.statusEffectsList[i];
            if (statusEffect.status == status)
            {
                entity.statusEffects.statusEffectsList.Remove(statusEffect);
                Destroy(statusEffect.gameObject);

                if (!removeDuplicates)
                {
                    break;
                }

                // Remove shifts later items down one place, so the index steps back to check the
                // item that moved into this slot.
                i--;
            }
        }

        entity.statusEffects.gameObject.SetActive(entity.statusEffects.statusEffectsList.Count != 0);
    }
}
