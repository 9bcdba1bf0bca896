/*
 * Plays the Drink animation trigger at random gaps of 30 to 60 seconds, each call scheduling the
 * next, until the pending call is killed on destroy.
 */
using UnityEngine;
using DG.Tweening;
using Tween = DG.Tweening.Tween;

public class Armory : Building
{
    private Tween tween;

    private void Start()
    {
        tween = DOVirtual.DelayedCall(Random.Range(30f, 60f), Drink);
    }

    private void Drink()
    {
        animator.SetTrigger("Drink");
        tween = DOVirtual.DelayedCall(Random.Range(30f, 60f), Drink);
    }

    private void OnDestroy()
    {
        tween.Kill();
    }
}
