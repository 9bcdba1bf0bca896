/*
 * Alternates the animator's Crazy flag: normal for a random 30 to 60 seconds, then crazy for 2.1
 * seconds, with each state scheduling the next through a DOTween delayed call.
 */
using UnityEngine;
using DG.Tweening;
using Tween = DG.Tweening.Tween;

public class Alchemist : Building
{
    public AudioSource audioSource;
    private Tween tween;

    private void Start()
    {
        GoNormal();
    }

    private void GoCrazy()
    {
        animator.SetBool("Crazy", true);

        tween = DOVirtual.DelayedCall(2.1f, GoNormal);

        // While a save is loading, the crazy animation still runs but the sound is skipped.
        if (Manager.instance.saveManager.isLoading) return;
        audioSource.volume = 0.2f;
        audioSource.pitch = 1.3f;
        audioSource.Play();
    }

    private void GoNormal()
    {
        animator.SetBool("Crazy", false);
        tween = DOVirtual.DelayedCall(Random.Range(30f, 60f), GoCrazy);
    }

    private void OnDestroy()
    {
        // Killing the pending call stops the loop from reaching this animator once the building is
        // gone.
        tween.Kill();
    }
}
