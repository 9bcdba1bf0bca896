/*
 * A wall that monsters attack like an adventurer. It passes the battle party to its archers. When
 * it dies, it destroys those archers, hides its gates, swaps its sprites for the destroyed one,
 * plays a sound and shakes the camera. After the shake, it moves the battle to the next area
 * according to its location.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Wall : Adventurer, IKillable
{
    public enum Location { Outside, City };

    public List<Adventurer> archers;
    public List<GameObject> gates;
    public List<SpriteRenderer> walls;
    public Location location;

    private void Start()
    {
    }

    public void SetParty()
    {
        // This must run after LastBattleManager.party is assigned, since it copies that reference.
        for (int i = 0; i < archers.Count; i++)
        {
            archers[i].party = LastBattleManager.instance.party;
        }
    }

    public void Dead()
    {
        for (int i = 0; i < archers.Count; i++)
        {
            Destroy(archers[i].gameObject);
        }
        SetState(States.Dead);
        for (int i = 0; i < gates.Count; i++)
        {
            gates[i].SetActive(false);
        }
        for (int i = 0; i < walls.Count; i++)
        {
            walls[i].sprite = LastBattleManager.instance.wallDestroyedSprite;
        }
        LastBattleManager.instance.soundManager.PlayFxSound(47);
        // The area change waits for the 0.5-second shake to finish: an Outside wall leads to the
        // city, a City wall to the castle yard.
        LastBattleManager.instance.mainCamera.thisCamera.DOShakePosition(0.5f, 0.1f, 30).OnComplete(() =>
        {
            if (location == Location.Outside)
            {
                LastBattleManager.instance.GoToCity();
                return;
            }
            if (location == Location.City)
            {
                LastBattleManager.instance.GoToCastleYard();
                return;
            }
        });
    }
}
