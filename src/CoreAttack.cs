/*
 * Projectile type that Core instantiates and fires, adding nothing to Projectile.
 */
using UnityEngine;

public class CoreAttack : Projectile
{
    
}
