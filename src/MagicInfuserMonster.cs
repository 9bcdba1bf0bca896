/*
 * One scroll entry for a monster type. On each enable it resets its staged element to the prefab's
 * committed one and refreshes the panel if selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class MagicInfuserMonster : MonoBehaviour
{
    public Monster monsterPrefab;
    public Manager.MagicElements element;

    private void OnEnable()
    {
        element = monsterPrefab.MagicElement;

        if (Manager.instance.magicInfuserInfo.currentMonsterSelected == this)
        {
            Manager.instance.magicInfuserInfo.ChangeBackElement();
        }
    }
}
