/*
 * Animates the game-over screen as one DOTween sequence after a one-second delay. It fades in the
 * background, widens the banner, fades in the text and slides the banner up, then fades in the two
 * button groups.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class GameOver : MonoBehaviour
{
    public Image bgImage;
    public RectTransform gameOverBgRectTransform;
    public CanvasGroup gameOverBgCanvasGroup;
    public Text gameOverText;

    public CanvasGroup loadLastDayCanvasGroup;
    public CanvasGroup mainMenuCanvasGroup;

    Sequence mySequence;

    public void ShowGameOver()
    {
        this.gameObject.SetActive(true);
        mySequence = DOTween.Sequence().SetDelay(1f)
        .Append(gameOverBgCanvasGroup.DOFade(1, 0.1f)).Join(bgImage.DOFade(0.2f, 0.1f)).Append(gameOverBgRectTransform.DOSizeDelta(new Vector2(159, 35), 0.5f).SetEase(Ease.InOutQuad))
        .Append(gameOverText.DOFade(1, 0.3f))
        .AppendInterval(0.5f).Append(gameOverBgRectTransform.DOAnchorPos(new Vector2(0, 200), 0.5f).SetEase(Ease.InOutQuad))
        .AppendCallback(()=>
        {
            // Each button group becomes interactable at the start of its own fade, not after it
            // ends.
            loadLastDayCanvasGroup.interactable = true;
        })
        .Join(loadLastDayCanvasGroup.DOFade(1, 0.5f)).AppendCallback(() => 
        {
            mainMenuCanvasGroup.interactable = true;
        }).Join(mainMenuCanvasGroup.DOFade(1, 0.5f));
    }

    void OnDestroy()
    {
        // Killing the sequence stops its tweens from acting on this destroyed UI.
        mySequence.Kill();
    }
}
