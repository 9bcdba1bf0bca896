/*
 * Plays the menu intro, then runs mouse parallax. Awake resets time scales, and Start runs a timed
 * sequence that fades from white, slides the hero in and finally makes the menu interactable.
 * Update checks that interactable flag before it moves the layers.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MenuAnimation : MonoBehaviour
{
    public Camera mainCamera;
    public Image white;
    public Image blur;
    public RectTransform bg;
    public RectTransform sky;
    public Image hero;
    public Image fog;
    public CanvasGroup canvasGroup;
    public CanvasScaler canvasScaler;

    public RectTransform canvas;
    float halfScreenWidth;
    float offsetX = 50;

    public Image gradient;
    public Image fill;

    public Animator torch;

    void Awake()
    {
        // Restores normal game and tween speed, and fills the white overlay so the intro can fade
        // from it.
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;
        DOTween.timeScale = 1;
        white.color = Color.white;
        torch.Play("Torch_Idle", -1, 0.3f);
    }

    void Start()
    {
        // Half the canvas width minus half the hero's scaled width. Example: a canvas 1920 wide
        // with a 400-wide hero at scale 1 gives 760, and the hero targets 810 with offsetX.
        halfScreenWidth = canvas.sizeDelta.x * 0.5f - hero.rectTransform.sizeDelta.x * hero.rectTransform.transform.localScale.x * 0.5f;
        DOVirtual.Float(14, 1080, 3, value => { canvasScaler.referenceResolution = new Vector2(canvasScaler.referenceResolution.x, value); }).SetEase(Ease.OutCubic);

        // Each Join attaches to the preceding callback's start, so the first group of tweens all
        // begin at time 0. The second callback plays at 3 s, the canvas then fades in, interaction
        // is enabled at about 3.5 s, and the fill runs last.
        DOTween.Sequence()
        .AppendCallback(() => { DOVirtual.Float(1, 2.5f, 3, value => blur.material.SetFloat("_Radius", value)); })
        .Join(white.DOFade(0, 2))
        .Join(fog.DOFade(0.2f, 3))
        .Join(hero.rectTransform.DOAnchorPosX(halfScreenWidth + offsetX, 3).SetEase(Ease.OutQuad))
        .Join(gradient.DOColor(Color.black, 3).SetEase(Ease.InQuad))
        .AppendCallback(() => { MenuManager.instance.soundManager.PlayFxSound(0); })
        .Join(canvasGroup.DOFade(1, 0.5f))
        .AppendCallback(() => { canvasGroup.interactable = true; })
        .AppendInterval(0.5f)
        .Append(fill.DOFillAmount(1, 1).SetEase(Ease.OutQuad));
    }

    void Update()
    {
        if (canvasGroup.interactable)
        {
            // The cursor's distance from screen centre, scaled by 0.01 and clamped to ±20.
            // Example: a mouse at x = 1920 on a 1920-wide screen gives 9.6.
            var mouseOffset = Mathf.Clamp((Input.mousePosition.x - Screen.width * 0.5f) * 0.01f, -20, 20);
            // A new 0.2 s tween starts every frame. The hero moves by the full offset, the sky by
            // 0.6 of it and the background by 0.2, giving depth.
            hero.rectTransform.DOAnchorPosX(halfScreenWidth - mouseOffset + offsetX, 0.2f).SetEase(Ease.OutQuad);
            sky.DOAnchorPosX(-mouseOffset * 0.6f, 0.2f).SetEase(Ease.OutQuad);
            bg.DOAnchorPosX(-mouseOffset * 0.2f, 0.2f).SetEase(Ease.OutQuad);
        }
    }
}
