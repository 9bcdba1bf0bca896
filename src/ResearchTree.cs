using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The research screen opened by Manager.OpenResearchTree. Saves store nodes by their index in
/// allNodes, so that list must keep its order. Nodes open with the dungeon rank: NewThreat runs on
/// each rank-up and LoadUnlockedNodes after a save's rank is restored.
/// </summary>
public class ResearchTree : MonoBehaviour
{
    public Canvas canvas;
    public GameObject overlay;

    public List<ResearchInfo> allNodes;
    public List<ResearchInfo> unlockedNodes = new List<ResearchInfo>();

    /// <summary>
    /// While a save loads the magic stone check passes and nothing is spent, so restored nodes are
    /// not paid for twice.
    /// </summary>
    public void UnlockNode(int nodeID)
    {
        ResearchInfo node = allNodes[nodeID];

        if (unlockedNodes.Contains(node))
        {
            Manager.instance.console.NewInformation("This research is already unlocked");
            return;
        }

        if (node.rank > Manager.instance.stats.dungeonRank)
        {
            Manager.instance.console.NewInformation("This research needs Dungeon Rank " + node.rank);
            return;
        }

        // SpendMagicStones posts "Not enough Magic Stones" itself when short.
        if (!Manager.instance.stats.SpendMagicStones(node.cost))
        {
            return;
        }

        unlockedNodes.Add(node);
        node.unlockedMark.SetActive(true);

        node.onUnlock.Invoke();

        Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.ResearchTree, 0);
    }

    public void NewThreat()
    {
        UpdateLockedNodes();
    }

    public void LoadUnlockedNodes()
    {
        UpdateLockedNodes();
    }

    void UpdateLockedNodes()
    {
        for (int i = 0; i < allNodes.Count; i++)
        {
            ResearchInfo node = allNodes[i];
            node.lockedOverlay.SetActive(node.rank > Manager.instance.stats.dungeonRank);
        }
    }

    /// <summary>
    /// HideInfos calls this on every panel change, so it only acts while the tree is open, and
    /// then gives back what OpenResearchTree hid.
    /// </summary>
    public void Close()
    {
        if (canvas.gameObject.activeSelf)
        {
            canvas.gameObject.SetActive(false);
            overlay.SetActive(false);
            Manager.instance.canvasCamera.gameObject.SetActive(true);
            Manager.instance.ShowResources(true);
            Manager.instance.editor.ShowButtons(true);
        }
    }
}
