/*
 * A Projectile with one extra flag, inflictOvertimeDamage.
 */
using UnityEngine;
using DG.Tweening;

public class Fireball : Projectile
{
    public bool inflictOvertimeDamage;
}
