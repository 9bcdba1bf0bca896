using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// One node of the research tree. It opens at dungeon rank `rank`, costs `cost` magic stones, and
/// on unlock invokes onUnlock, whose listeners are the effect methods that take this node as their
/// argument (Stats.IncreaseMaxEssence, Entity.IncreaseDamageByResearch and so on) and read its
/// quantity. Cost-lowering effects add the quantity, so those nodes carry a negative one.
/// Evolution nodes set entityPrefab to the evolved monster prefab and need no listener.
/// </summary>
public class ResearchInfo : MonoBehaviour
{
    public int quantity;
    public int cost;
    public Manager.Ranks rank;
    public Entity entityPrefab;
    public UnityEvent onUnlock = new UnityEvent();

    // lockedOverlay is shown while the dungeon rank is below the node's rank, unlockedMark once
    // the node is unlocked.
    public GameObject lockedOverlay;
    public GameObject unlockedMark;
}
