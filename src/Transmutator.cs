/*
 * Building that opens the transmutator panel on Use, plays its Activate trigger on request and
 * clears the manager's reference when destroyed.
 */
using UnityEngine;

public class Transmutator : Building, IUsable
{
    public void Activate()
    {
        animator.SetTrigger("Activate");
    }

    public void Use()
    {
        Manager.instance.HideInfos();
        Manager.instance.ShowPopupAnimation(Manager.instance.transmutatorInfo.canvasGroup);
    }

    private void OnDestroy()
    {
        Manager.instance.buildingsManager.currentTransmutator = null;
    }
}
