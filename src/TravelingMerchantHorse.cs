/*
 * Plays the horse's eat animation at random intervals: first after 30–60 s, then every 40–70 s.
 * The pending call is killed on disable and a new one is scheduled on enable.
 */
using DG.Tweening;
using UnityEngine;

public class TravelingMerchantHorse : MonoBehaviour
{
    public Animator animator;

    Tween tween;

    void OnEnable()
    {
        tween = DOVirtual.DelayedCall(Random.Range(30f, 60f), Eat);
    }

    void Eat()
    {
        animator.SetTrigger("Eat");
        // Each call schedules the next one and stores it, so OnDisable can always kill the current
        // call.
        tween = DOVirtual.DelayedCall(Random.Range(40f, 70f), Eat);
    }

    void OnDisable()
    {
        tween.Kill();
    }
}
