/*
 * Floor tile visual whose sprite follows the dungeon rank, with a shader glow, switchable shadow
 * overlays and one random decoration. Awake sets the sprite and starts the glow, and Start picks
 * the decoration. Glow fades the material's _Glow value from 10 to 1, or sets it straight to 1
 * while a save loads. The tween handle is killed before each restart and when the object is
 * destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Path : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;

    public Tile tile;

    public List<GameObject> shadows, decorations;

    public List<Sprite> spritesList;
    public List<int> removedDecorationsFromSRank;

    private Tween tween;

    private void Awake()
    {
        UpdateSprite();
    }

    void Start()
    {
        ShowDecoration();
    }

    public void UpdateSprite()
    {
        // spritesList is indexed by the rank's numeric value, so it needs one sprite per rank.
        spriteRenderer.sprite = spritesList[(int)Manager.instance.stats.dungeonRank];

        Glow();
    }

    private void Glow()
    {
        if (Manager.instance.saveManager.isLoading)
        {
            spriteRenderer.material.SetFloat("_Glow", 1);
            return;
        }

        tween.Kill();
        tween = DOVirtual.Float(10, 1, 0.8f, (float value) => {
            spriteRenderer.material.SetFloat("_Glow", value);
        }).SetEase(Ease.OutExpo);
    }

    /// <summary>
    /// An index of -1 leaves every shadow hidden.
    /// </summary>
    public void ShowShadow(int index)
    {
        for (int i = 0; i < shadows.Count; i++)
        {
            shadows[i].SetActive(false);
        }

        if (index > -1)
        {
            shadows[index].SetActive(true);
        }
    }

    public void ShowDecoration()
    {
        // The range is -1 to Count-1, where -1 means no decoration, so three decorations give four
        // equally likely outcomes.
        var index = Random.Range(-1, decorations.Count);

        if (Manager.instance.stats.dungeonRank == Manager.Ranks.S)
        {
            // At rank S, indexes listed in removedDecorationsFromSRank are rerolled until one
            // outside the list comes up.
            while (removedDecorationsFromSRank.Contains(index))
            {
                index = Random.Range(-1, decorations.Count);
            }
        }

        if (index == -1)
        {
            for (int i = 0; i < decorations.Count; i++)
            {
                decorations[i].SetActive(false);
            }

            return;
        }

        for (int i = 0; i < decorations.Count; i++)
        {
            if (i == index)
            {
                decorations[i].SetActive(true);
            }
            else
            {
                decorations[i].SetActive(false);
            }
        }
    }

    private void OnDestroy()
    {
        tween.Kill();
    }
}
