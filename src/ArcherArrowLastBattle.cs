/*
 * Launches an arrow from its owner toward a target with a physics impulse, then makes it drop
 * partway. After a delay that grows with the distance, the arrow plays a fall animation, moves to
 * a lower sorting layer and loses its collider and rigidbody, and it is destroyed two seconds
 * later. The public Fire checks both entities, then calls the private Fire, which aims the arrow
 * and pushes it.
 */
using UnityEngine;
using DG.Tweening;

public class ArcherArrowLastBattle : Projectile
{    
    public void Fire(Entity owner, Entity target, bool rotate = true, float offset = 0f)
    {
        if (owner != null && target != null)
        {
            Fire(owner, target);
            var distance = Vector3.Distance(owner.transform.position, target.transform.position);
            // Flight time grows with distance: a target 10 units away makes the arrow fall after 5
            // seconds.
            tween = DOVirtual.DelayedCall(distance * 0.5f, Fall);
        }
        else
        {
            Destroy();
        }
    }

    private void Fall()
    {
        if (animator != null)
        {
            animator.SetTrigger("Fall");
        }
        if (spriteRenderer != null)
        {
            spriteRenderer.sortingLayerName = "Trap";
            spriteRenderer.sortingOrder = 10;
        }
        Manager.instance.soundManager.PlayFxSound(2);
        // Removing the collider and rigidbody keeps the fallen arrow from hitting or moving while
        // it stays visible.
        Destroy(mainCollider);
        Destroy(rgbd);
        tween = DOVirtual.DelayedCall(2f, Destroy);
    }

    private void Fire(Entity owner, Entity target)
    {
        if (target == null)
        {
            Destroy(gameObject);
            return;
        }
        this.owner = owner;
        this.target = target;
        var direction = target.transform.position - transform.position;
        float angle = Mathf.Atan2(direction.z, direction.x) * Mathf.Rad2Deg;
        Quaternion quat = Quaternion.AngleAxis(angle, Vector3.forward);
        // The angle uses only X and Z, so the aim lies on the ground plane, and the 90-degree X
        // rotation lays the sprite flat.
        transform.rotation = Quaternion.Euler(new Vector3(90, quat.eulerAngles.y, quat.eulerAngles.z));
        rgbd.AddForce(direction.normalized * speed, ForceMode.Impulse);
        Manager.instance.projectiles.Add(gameObject);
    }
}
