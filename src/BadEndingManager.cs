/*
 * Plays the bad-ending cutscene: it starts the first music clip, then runs three DOTween sequences
 * that reveal six localized story lines in pairs, and the last one chains into the "The End"
 * title. After the title fades out, the music fades and the Menu scene loads. Every step is timed
 * by sequence delays and intervals, so nothing needs input once Start has run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class BadEndingManager : MonoBehaviour
{
    public List<Text> storyTexts;
    /// <summary>
    /// The six lines are looked up from the localization when the component instance is created.
    /// Index i fills storyTexts[i], so storyTexts needs at least six entries.
    /// </summary>
    List<string> storyTextsList = new List<string> { Lean.Localization.LeanLocalization.GetTranslationText("Bold Kingdom"), Lean.Localization.LeanLocalization.GetTranslationText("Minions defeat"), Lean.Localization.LeanLocalization.GetTranslationText("Vengeance"), Lean.Localization.LeanLocalization.GetTranslationText("In vain"), Lean.Localization.LeanLocalization.GetTranslationText("King Won"), Lean.Localization.LeanLocalization.GetTranslationText("DM Died") };
    public Text theEnd;
    public Image bg;
    Sequence mySequence;
    public AudioSource musicSource;
    public List<AudioClip> musicList;
    public AudioSource fxSource;
    public List<AudioClip> fxList;

    /// <summary>
    /// Forces the background to black before the first frame, whatever colour it was given in the
    /// scene.
    /// </summary>
    void Awake()
    {
        bg.color = Color.black;
    }

    void Start()
    {
        StartStory();
    }

    void StartStory()
    {
        PlayMusic(0);

        // Each pair gets its own sequence, timed by its start delay: 1, 7 and 13 seconds. Inside a
        // sequence the first text slides to x = 0 over 5 seconds and fades in over 1 second.
        // Insert(3, ...) starts the second text 3 seconds later with the same slide and fades. The
        // text is assigned by the leading callback, so it appears only when its sequence actually
        // starts.
        mySequence = DOTween.Sequence();
        mySequence.SetDelay(1f);
        mySequence.AppendCallback(() => { storyTexts[0].text = storyTextsList[0]; storyTexts[1].text = storyTextsList[1]; });
        mySequence.Join(storyTexts[0].rectTransform.DOAnchorPosX(0, 5)).Join(storyTexts[0].DOFade(1, 1)).Join(storyTexts[0].DOFade(0, 1).SetDelay(3)).Insert(3, storyTexts[1].rectTransform.DOAnchorPosX(0, 5)).Join(storyTexts[1].DOFade(1, 1)).Join(storyTexts[1].DOFade(0, 1).SetDelay(3));

        mySequence = DOTween.Sequence();
        mySequence.SetDelay(7);
        mySequence.AppendCallback(() => { storyTexts[2].text = storyTextsList[2]; storyTexts[3].text = storyTextsList[3]; });
        mySequence.Join(storyTexts[2].rectTransform.DOAnchorPosX(0, 5)).Join(storyTexts[2].DOFade(1, 1)).Join(storyTexts[2].DOFade(0, 1).SetDelay(3)).Insert(3, storyTexts[3].rectTransform.DOAnchorPosX(0, 5)).Join(storyTexts[3].DOFade(1, 1)).Join(storyTexts[3].DOFade(0, 1).SetDelay(3));

        mySequence = DOTween.Sequence();
        mySequence.SetDelay(13);
        mySequence.AppendCallback(() => { storyTexts[4].text = storyTextsList[4]; storyTexts[5].text = storyTextsList[5]; });
        // The closing callback of the third pair hands over to ShowTheEnd, so the title only
        // appears after the last story text has played.
        mySequence.Join(storyTexts[4].rectTransform.DOAnchorPosX(0, 5)).Join(storyTexts[4].DOFade(1, 1)).Join(storyTexts[4].DOFade(0, 1).SetDelay(3)).Insert(3, storyTexts[5].rectTransform.DOAnchorPosX(0, 5)).Join(storyTexts[5].DOFade(1, 1)).Join(storyTexts[5].DOFade(0, 1).SetDelay(3)).AppendCallback(() => ShowTheEnd());
        
    }

    void ShowTheEnd()
    {
        mySequence = DOTween.Sequence();
        mySequence.SetDelay(1);
        // Timeline after the 1-second delay: 3 s fade in, 5 s hold, 3 s fade out, 1 s pause. Then
        // a 1-second music fade starts, and 1 s later the menu loads, so the fade has just
        // finished.
        mySequence.Append(theEnd.DOFade(1, 3)).AppendInterval(5).Append(theEnd.DOFade(0, 3)).AppendInterval(1).AppendCallback(() => StopMusic(true)).AppendInterval(1).AppendCallback(() => Finish());
    }

    public void Finish()
    {
        SceneManager.LoadScene("Menu");
    }

    /// <summary>
    /// Kills the sequence currently held in mySequence, so its callbacks cannot fire after this
    /// object is gone.
    /// </summary>
    void OnDestroy()
    {
        mySequence.Kill();
    }

    /// <summary>
    /// Volume comes from the shared music setting on every call. A delay of exactly 0 plays at
    /// once, and any other value uses PlayDelayed.
    /// </summary>
    void PlayMusic(int clipIndex, float pitch = 1f, float delay = 0)
    {
        musicSource.volume = SceneManagerStatic.musicVolume;
        musicSource.pitch = pitch;
        musicSource.clip = musicList[clipIndex];

        if (delay == 0f)
            musicSource.Play();
        else
            musicSource.PlayDelayed(delay);
    }

    /// <summary>
    /// With fade, the volume tweens to 0 over 1 second and Stop runs on completion. The volume is
    /// left at 0 until PlayMusic sets it again.
    /// </summary>
    void StopMusic(bool fade = false)
    {
       if (fade)
       {
           musicSource.DOFade(0, 1f).OnComplete(() => musicSource.Stop());
       }
       else
           musicSource.Stop();
    }

    void PlayFxSound(int clipIndex, float pitch = 1)
    {

    }
}
