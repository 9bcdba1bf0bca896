/*
 * Reskins dungeon walls, wall corners and entrance doors to match the current dungeon rank, using
 * the rank's enum value as the index into each sprite list. Each list therefore needs an entry for
 * every rank up to the current one. Opened entrances get an opened door and floor sprite, while
 * closed ones only get a closed door sprite. Every listed renderer then gets the glow pulse.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class MapManager : MonoBehaviour
{
    public List<SpriteRenderer> wallsSpriteRenderers;
    public List<SpriteRenderer> wallsCornersSpriteRenderers;
    public List<Sprite> wallSprites;
    public List<Sprite> wallCornerSprites;
    public List<Sprite> floorSprites;
    public List<Sprite> closedEntranceSprites;
    public List<Sprite> openedEntranceSprites;

    public void UpdateSprites()
    {
        int index = (int)Manager.instance.stats.dungeonRank;

        for (int i = 0; i < wallsSpriteRenderers.Count; i++)
        {
            SpriteRenderer spriteRenderer = wallsSpriteRenderers[i];
            spriteRenderer.sprite = wallSprites[index];
            Glow(spriteRenderer);
        }

        for (int i = 0; i < wallsCornersSpriteRenderers.Count; i++)
        {
            SpriteRenderer spriteRenderer = wallsCornersSpriteRenderers[i];
            spriteRenderer.sprite = wallCornerSprites[index];
            Glow(spriteRenderer);
        }

        for (int i = 0; i < Manager.instance.pathsManager.dungeonEntrances.Count; i++)
        {
            Entrance entrance = Manager.instance.pathsManager.dungeonEntrances[i];

            if (Manager.instance.pathsManager.dungeonEntrancesOpened.Contains(entrance))
            {
                entrance.dungeonDoor.sprite = openedEntranceSprites[index];
                entrance.dungeonDoorFloor.sprite = floorSprites[index];
            }
            else
            {
                // The floor sprite of a closed entrance is left as it is, but it still glows
                // below.
                entrance.dungeonDoor.sprite = closedEntranceSprites[index];
            }

            Glow(entrance.dungeonDoor);
            Glow(entrance.dungeonDoorFloor);
        }
    }

    /// <summary>
    /// Animates the material's _Glow value from 10 down to 1 over 0.8 seconds. During loading it is
    /// set straight to 1. Accessing .material gives the renderer its own material copy, so each
    /// renderer glows independently.
    /// </summary>
    private void Glow(SpriteRenderer spriteRenderer)
    {
        if (Manager.instance.saveManager.isLoading)
        {
            spriteRenderer.material.SetFloat("_Glow", 1);
            return;
        }

        DOVirtual.Float(10, 1, 0.8f, (float value) => { spriteRenderer.material.SetFloat("_Glow", value); }).SetEase(Ease.OutExpo);
    }
}
