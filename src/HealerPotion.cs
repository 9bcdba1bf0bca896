/*
 * Potion projectile that, on spawn, rotates over half a second to lie at 90 degrees on x, turned
 * 180 degrees on z.
 */
using UnityEngine;
using DG.Tweening;


public class HealerPotion : Projectile
{
    private void Start()
    {
        transform.DOLocalRotateQuaternion(Quaternion.Euler(new Vector3(90, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z + 180)), 0.5f);
    }
}
