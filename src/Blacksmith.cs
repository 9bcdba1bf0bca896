/*
 * Plays the Smith animation trigger every 30 to 60 seconds, with each call rescheduling itself. It
 * unlocks an achievement on Start and kills the pending call on destroy.
 */
using UnityEngine;
using DG.Tweening;
using Tween = DG.Tweening.Tween;

public class Blacksmith : Building
{
    private Tween tween;

    private void Start()
    {
        tween = DOVirtual.DelayedCall(Random.Range(30f, 60f), Smith);

        Manager.instance.UnlockAchievement("achievement_11");
    }

    private void Smith()
    {
        animator.SetTrigger("Smith");
        tween = DOVirtual.DelayedCall(Random.Range(30f, 60f), Smith);
    }

    private void OnDestroy()
    {
        tween.Kill();
    }
}
