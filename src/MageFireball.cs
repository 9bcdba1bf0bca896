/*
 * Mage projectile type that uses the base Projectile behaviour unchanged.
 */
using UnityEngine;

public class MageFireball : Projectile
{
    
}   
