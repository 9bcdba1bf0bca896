/*
 * Arrow projectile that, two seconds after being fired, plays its fall animation and drops to the
 * trap sorting layer. It also loses its collider and rigidbody, so it stays as a visual on the
 * ground.
 */
using UnityEngine;
using DG.Tweening;


public class ArcherArrow : Projectile
{
    /// <summary>
    /// The new keyword hides the base Fire, so this runs only when called through an ArcherArrow
    /// reference, as Archer does.
    /// </summary>
    public new void Fire(Entity owner, Entity target, bool rotate = true, float offset = 0)
    {
        base.Fire(owner, target, rotate, offset);

        tween = DOVirtual.DelayedCall(2f, () => Fall());
    }

    private void Fall()
    {
        if (animator != null)
            animator.SetTrigger("Fall");

        if(spriteRenderer != null)
        {
            spriteRenderer.sortingLayerName = "Trap";
            spriteRenderer.sortingOrder = 10;
        }
        Manager.instance.soundManager.PlayFxSound(2, 1f);
        Destroy(mainCollider);
        Destroy(rgbd);
    }
}
