/*
 * Fades in each listed canvas group on enable, one second apart: group i starts after i seconds
 * and takes 0.5 s, so three groups finish at 2.5 s.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class DungeonRankUpInfos : MonoBehaviour
{
    public List<CanvasGroup> canvasGroup;
    void OnEnable()
    {
        for (int i = 0; i < canvasGroup.Count; i++)
        {
            CanvasGroup thisCanvas = canvasGroup[i];
            thisCanvas.gameObject.SetActive(true);
            DOVirtual.Float(0, 1, 0.5f, value => {thisCanvas.alpha = value; }).SetDelay(i);
        }
    }
}
