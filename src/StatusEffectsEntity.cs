/*
 * Holds the status icons currently shown on an entity.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatusEffectsEntity : MonoBehaviour
{
    public List<StatusEffect> statusEffectsList;
}
