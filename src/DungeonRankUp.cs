/*
 * Plays a rank-up animation when enabled, then shows the info panel for the new dungeon rank. A
 * DOTween sequence scales in a badge, fills it, pops it, refreshes path sprites and fades it out.
 * Its last callback swaps to the info holder and picks a panel by rank; for ranks without one it
 * closes at once. Closing hides every panel and this object, then restores the editor buttons and
 * resources.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class DungeonRankUp : MonoBehaviour
{
    public GameObject animationHolder;
    public RectTransform animationRect;
    public Image fillImage;
    public Image outlineImage;
    public Text rankText;
    public GameObject infoHolder;
    public List<DungeonRankUpInfos> infos;
    public Text dungeonRank;
    Sequence mySequence;
    void OnEnable()
    {
        dungeonRank.text = "RANK " + Manager.instance.stats.dungeonRank.ToString();
        StartAnimation();
    }

    void StartAnimation()
    {
        // Resets every animated value so each enable replays from the same starting state.
        animationRect.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        fillImage.fillAmount = 0;
        outlineImage.color = fillImage.color = Color.white;
        rankText.color = Color.clear;

        animationHolder.SetActive(true);
        infoHolder.SetActive(false);

        Manager.instance.soundManager.PlayFxSound(62, 1);

        // Timeline: the scale-in ends at 0.3 s, the fill runs from 0.5 to 1.5 s, and the pop to 11
        // then 10 runs from 1.7 to 1.85 s, with the text fade-in joined at 1.75 s. The 2 s
        // interval starts near 1.95 s. The three fades are joined to it, so they run from 1.95 to
        // 2.45 s, and the closing callback fires when the interval ends, near 3.95 s.
        mySequence = DOTween.Sequence()
        .Append(animationRect.DOScale(8, 0.3f).SetEase(Ease.OutQuad))
        .AppendInterval(0.2f)
        .Append(fillImage.DOFillAmount(1, 1).SetEase(Ease.InOutExpo))
        .AppendInterval(0.2f)
        .Append(animationRect.DOScale(11, 0.05f))
        .Append(animationRect.DOScale(10, 0.1f))
        .Join(rankText.DOColor(Color.white, 0.2f))
        .InsertCallback(1.7f, ()=>{Manager.instance.pathsManager.UpdatePathsSprites(); })
        .AppendInterval(2) //espera
        .Join(fillImage.DOColor(Color.clear, 0.5f))
        .Join(outlineImage.DOColor(Color.clear, 0.5f))
        .Join(rankText.DOColor(Color.clear, 0.5f))
        .AppendCallback(() =>{animationHolder.SetActive(false); infoHolder.SetActive(true); ShowInfo(); });

    }

    void ShowInfo()
    {
        // Ranks E to B map to infos 0 to 3, so the list needs at least four entries.
        switch (Manager.instance.stats.dungeonRank)
        {
            case Manager.Ranks.E:
            infos[0].gameObject.SetActive(true);
            break;

            case Manager.Ranks.D:
            infos[1].gameObject.SetActive(true);
            break;

            case Manager.Ranks.C:
            infos[2].gameObject.SetActive(true);
            break;

            case Manager.Ranks.B:
            infos[3].gameObject.SetActive(true);
            break;

            default:
            Close();
            break;
        }
    }

    public void Close()
    {
        for (int i = 0; i < infos.Count; i++)
        {
            infos[i].gameObject.SetActive(false);
        }
        gameObject.SetActive(false);

        Manager.instance.editor.buttons.gameObject.SetActive(true);

        Manager.instance.ShowResources(true);
    }

    void OnDisable()
    {
        // Killing the sequence stops its callbacks from switching holders after the panel is
        // hidden.
        mySequence.Kill();
    }
}
