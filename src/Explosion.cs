/*
 * Plays the explosion animation and enables its hit collider at start, then destroys the object
 * 0.5 seconds later.
 */
using UnityEngine;
using DG.Tweening;

public class Explosion : MonoBehaviour
{
    public Animator explosionAnimator;
    public BoxCollider explosionCollider;
    public Entity owner;

    void Start()
    {
        explosionAnimator.Play("Activate");
        explosionCollider.enabled = true;
        DOVirtual.DelayedCall(0.5f, () =>
        {
            Destroy(this.gameObject);
        });
    }
}
