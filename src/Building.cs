/*
 * Base class for placed buildings, covering selection, use, buffs and selling. A click outside the
 * UI and outside the day opens the info panel, and a second click within half a second calls Use
 * on buildings without a buff. SetBuffToAdjacentTiles records the building in each neighbour's
 * buffedBy list and in adjacentTiles. This lets RemoveBuffs and IncreaseBuffAmount later reach the
 * same tiles and change the monsters standing there.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;

public class Building : Entity, ISellable
{
    public enum BuffType
    {
        None,
        Damage,
        Hp,
        AttackSpeed
    }

    public BuffType buffType;
    public int initBuffAmount, buffAmount;
    public List<Tile> adjacentTiles;
    public NavMeshObstacle obstacle;
    public int essenceCost, goldCost;
    private bool oneClick;

    private float clickTime;

    private void Start()
    {
        
    }

    private void Update()
    {
        
    }

    private void OnMouseDown()
    {
        // Clicks over a UI element or during a running day are ignored. In edit mode a click
        // neither opens the panel nor counts toward a double click.
        if (EventSystem.current.IsPointerOverGameObject()) return;

        if (Manager.instance.dayStarted) return;

        if (!Manager.instance.inEditMode)
        {
            Manager.instance.buildingsManager.buildingInfo.UpdateInfo(this, true);
            BuildingSelected();
        }
    }

    /// <summary>
    /// A click more than 0.5 seconds after the stored one starts over. For example, a click at 10.0
    /// only arms it, a click at 10.3 completes it and disarms it, and a click at 10.7 just arms it
    /// again.
    /// </summary>
    private void BuildingSelected()
    {
        if (Time.time - clickTime > 0.5f) oneClick = false;

        if (!oneClick)
        {
            oneClick = true;
            clickTime = Time.time;
            return;
        }
        else
        {
            if (buffType == BuffType.None)
            {
                (this as IUsable)?.Use();
            }
        }

        oneClick = false;
    }

    /// <summary>
    /// Neighbours come from the given tile's directions array. Null entries and tiles already
    /// buffed by this building are skipped, so a second call does not stack the buff.
    /// </summary>
    public void SetBuffToAdjacentTiles(Tile tile)
    {
        if (buffType == BuffType.None) return;

        bool played = false;

        for (int i = 0; i < tile.directions.Length; i++)
        {
            Tile adjacentTile = tile.directions[i];

            if (adjacentTile != null && !adjacentTile.buffedBy.Contains(this))
            {
                adjacentTile.buffedBy.Add(this);
                adjacentTiles.Add(adjacentTile);

                for (int j = 0; j < adjacentTile.monsters.Count; j++)
                {
                    Monster monster = adjacentTile.monsters[j];

                    // This is set only when at least one monster gets the buff, so the sound plays
                    // once per call and never for empty neighbours.
                    played = true;

                    switch (buffType)
                    {
                        case BuffType.Damage:
                            monster.BuffDamage += buffAmount;
                            break;
                        case BuffType.Hp:
                            monster.BuffHp += buffAmount;
                            break;
                        case BuffType.AttackSpeed:
                            monster.BuffAttackSpeed += buffAmount;
                            break;
                    }
                }
            }
        }

        if (played) PlayBuffSound();
    }

    public void PlayBuffSound()
    {
        switch (buffType)
        {
            case BuffType.Damage:
                Manager.instance.soundManager.PlayFxSound(57);
                break;
            case BuffType.Hp:
                Manager.instance.soundManager.PlayFxSound(58);
                break;
            case BuffType.AttackSpeed:
                Manager.instance.soundManager.PlayFxSound(59);
                break;
        }
    }

    /// <summary>
    /// Subtracts the current buffAmount from the monsters now on each recorded tile and unregisters
    /// this building from those tiles.
    /// </summary>
    public void RemoveBuffs()
    {
        for (int i = 0; i < adjacentTiles.Count; i++)
        {
            Tile tile = adjacentTiles[i];
            tile.buffedBy.Remove(this);

            for (int j = 0; j < tile.monsters.Count; j++)
            {
                Monster monster = tile.monsters[j];

                switch (buffType)
                {
                    case BuffType.Damage:
                        monster.BuffDamage -= buffAmount;
                        break;
                    case BuffType.Hp:
                        monster.BuffHp -= buffAmount;
                        break;
                    case BuffType.AttackSpeed:
                        monster.BuffAttackSpeed -= buffAmount;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Buffs come off before the object is destroyed. The refund equals the full essence and gold
    /// cost charged at placement.
    /// </summary>
    public void Sell()
    {
        RemoveBuffs();

        Manager.instance.stats.GainEssence(essenceCost);
        Manager.instance.stats.GainGold(goldCost);

        currentTile.entityInTile = null;
        Manager.instance.buildingsManager.buildingsList.Remove(this);
        Destroy(gameObject);
        Manager.instance.pathsManager.ValidatePath(true);
    }

    /// <summary>
    /// Raises buffAmount on this building and on every listed building with the same typeName, and
    /// adds the increase straight to monsters on their tiles. For example, a damage buff of 10
    /// raised by 5 becomes 15, each nearby monster gains 5 more BuffDamage, and a later RemoveBuffs
    /// takes back 15.
    /// </summary>
    public void IncreaseBuffAmount(ResearchInfo info)
    {
        buffAmount += info.quantity;

        for (int i = 0; i < Manager.instance.buildingsManager.buildingsList.Count; i++)
        {
            Building building = Manager.instance.buildingsManager.buildingsList[i];

            if (building.typeName == typeName)
            {
                building.buffAmount += info.quantity;

                for (int j = 0; j < building.adjacentTiles.Count; j++)
                {
                    Tile tile = building.adjacentTiles[j];

                    for (int k = 0; k < tile.monsters.Count; k++)
                    {
                        Monster monster = tile.monsters[k];

                        switch (buffType)
                        {
                            case BuffType.Damage:
                                monster.BuffDamage += info.quantity;
                                break;
                            case BuffType.Hp:
                                monster.BuffHp += info.quantity;
                                break;
                            case BuffType.AttackSpeed:
                                monster.BuffAttackSpeed += info.quantity;
                                break;
                        }
                    }
                }
            }
        }
    }
}
