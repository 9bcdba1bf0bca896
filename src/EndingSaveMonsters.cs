/*
 * A singleton that survives scene loads and carries the monsters into the last battle.
 * SaveMonsters copies the monster manager's list, then deactivates each monster and makes it a
 * child of this object. LastBattleManager later reads monstersList from here.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class EndingSaveMonsters : MonoBehaviour
{
    public static EndingSaveMonsters instance;
    public List<Monster> monstersList;

    private void Awake()
    {
        if (instance == null)
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
        else if (instance != this)
        {
            // A later copy destroys itself, so the first instance and its saved monsters are kept.
            Destroy(gameObject);
        }
    }

    public void SaveMonsters()
    {
        monstersList = new List<Monster>(Manager.instance.monstersManager.monstersList);
        for (int i=0; i< monstersList.Count; i++)
        {
            var m = monstersList[i];
            m.gameObject.SetActive(false);
            // Only root objects marked DontDestroyOnLoad and their children survive a load, so
            // this parenting keeps the monsters.
            m.transform.SetParent(transform);
        }
    }
}
