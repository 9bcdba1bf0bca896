/*
 * Crow nest building tied to a CrowNestInfo panel, which it refreshes on Start and on clicks
 * outside the day.
 */
using DG.Tweening;
using UnityEngine;

public class CrowNest : Building
{
    public CrowNestInfo info;
    private Tween tween;

    private void Start()
    {
        info.UpdateInfo();
    }

    public void Warning()
    {
        animator.SetTrigger("Warning");
        Manager.instance.soundManager.PlayFxSound(23);
    }

    private void OnMouseDown()
    {
        if (!Manager.instance.dayStarted) info.UpdateInfo();
    }

    private void OnDestroy()
    {
        // Hides the panel when one is linked and drops this nest from the manager's list.
        if(info != null) info.HideInfo();
        Manager.instance.buildingsManager.crowNestsList.Remove(this);
    }
}
