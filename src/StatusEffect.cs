/*
 * Shows one status icon on an entity. On start the icon pops to 1.2 scale and back over 0.2
 * seconds, and the sequence is killed when the icon is destroyed.
 */
using UnityEngine;
using DG.Tweening;

public class StatusEffect : MonoBehaviour
{
    public RectTransform rectTransform;
    public SpriteRenderer spriteRenderer;

    public StatusEffectManager.StatusEffectValues status;

    private Sequence mySequence;

    private void Start()
    {
        mySequence = DOTween.Sequence();
        mySequence.Append(rectTransform.DOScale(1.2f, 0.1f)).Append(rectTransform.DOScale(1, 0.1f));
    }

    private void OnDestroy()
    {
        mySequence.Kill();
    }
}
