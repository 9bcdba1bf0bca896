/*
 * Plays the good ending as a cutscene: a scripted walk-in, a click-driven dialog, a fight, the
 * king's death, then six lines of closing text and a return to the menu scene. Timing comes from
 * DOTween sequences held in mySequence, and each phase replaces the previous one. Update advances
 * a numbered dialog step only while waitingForClick is set. HeroArriving, Attack and KillKing each
 * end by re-arming the click or calling the next phase, so the order is arrival, steps 1 to 5,
 * Attack, steps 6 and 7, KillKing, StartStory, ShowTheEnd and Finish. Music and effect clips are
 * chosen by list index, with volumes read from SceneManagerStatic.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GoodEndingManager : MonoBehaviour
{
    /// <summary>
    /// Slots are filled from storyTextsList by the same index, and StartStory reads slots 0 to 5,
    /// so this list needs at least six entries.
    /// </summary>
    public List<Text> storyTexts;
    public Text theEnd;
    /// <summary>
    /// Closing lines are shown two at a time: 0 and 1, then 2 and 3, then 4 and 5.
    /// </summary>
    private List<string> storyTextsList = new List<string> { "With the perish of the King", "The Human Kingdom crumbled to ashes",
        "With his vengeance achieved", "The Dungeon Master mission was completed", "With no more obstacles in the way", "The new era of evil begins"};


    /// <summary>
    /// Update and Attack call ShowDungeonMasterTalk or ShowKingTalk on this and switch its
    /// GameObject on and off around the fight phases.
    /// </summary>
    public EndingDialog dialog;
    /// <summary>
    /// Full-screen cover that is opaque black at the start and again after the king dies, and is
    /// faded out and disabled in between.
    /// </summary>
    public Image bg;
    public Animator dungeonMaster;
    public SpriteRenderer dungeonMasterSpriteRenderer;
    public Animator king;
    public Animator warlock_1;
    public Animator warlock_2;
    public Animator royalKnight_1;
    public Animator royalKnight_2;
    public Animator royalKnight_3;
    public Animator royalKnight_4;
    public Animator royalKnight_5;
    public SpriteRenderer bubble;
    /// <summary>
    /// Activated when the warlocks cast, moved to x 1.1, then mirrored and sent on to x 2.14.
    /// </summary>
    public Animator fireball_1;
    public Animator fireball_2;

    /// <summary>
    /// Holds the timeline of the current phase; each phase overwrites it, and StartStory and
    /// OnDestroy kill whatever it holds.
    /// </summary>
    Sequence mySequence;
    Tween glowTween;
    /// <summary>
    /// Started by Attack outside mySequence, so StartStory kills it separately.
    /// </summary>
    Tween walkTween;
    /// <summary>
    /// Dialog step read by Update: 0 until the arrival ends, 1 to 7 while clicks drive the scene,
    /// and 8 after KillKing; 0 and 8 fall to the default case.
    /// </summary>
    int index = 0;
    /// <summary>
    /// Cleared on each accepted click and set again only when the next step expects input, so extra
    /// clicks in between are ignored.
    /// </summary>
    bool waitingForClick = false;

    public AudioSource musicSource;
    public List<AudioClip> musicList;
    public AudioSource fxSource;
    public List<AudioClip> fxList;

    private void Awake()
    {
        // Color.black has alpha 1, so the scene starts fully covered until HeroArriving fades bg
        // out.
        bg.color = Color.black;
    }

    // Start is called before the first frame update
    void Start()
    {
        HeroArriving();
    }

    void HeroArriving()
    {
        PlayMusic(0, 1f, 0f);
        mySequence = DOTween.Sequence();
        // The 1 s fade runs first, then the 3 s walk to local x -2.2; only after that do the
        // dialog and step 1 open, so clicks during the intro do nothing.
        mySequence.Append(bg.DOFade(0f, 1f))
            .AppendCallback(() =>
            {
                // StartStory and KillKing re-enable bg and reset it to black.
                bg.gameObject.SetActive(false);
                dungeonMaster.SetBool("Walk", true);
            })
        .Append(dungeonMaster.transform.DOLocalMoveX(-2.2f, 3f))
        .AppendCallback(() =>
        {
            dungeonMaster.SetBool("Walk", false);
        })
        .AppendCallback(() =>
        {
            dialog.ShowDungeonMasterTalk();
            dialog.gameObject.SetActive(true);
            index = 1;
            waitingForClick = true;
        });
    }

    // Update is called once per frame
    void Update()
    {
        // Each accepted click plays fx clip 7 and clears the gate before the switch; cases that
        // leave it false hand control to a tween callback.
        if (Input.GetMouseButtonDown(0) && waitingForClick)
        {
            PlayFxSound(7);
            waitingForClick = false;
            switch (index)
            {
                // Steps 1 to 4 only change the speaker and re-arm the click.
                case 1:
                    dialog.ShowKingTalk();
                    index = 2;
                    waitingForClick = true;
                    break;
                case 2:
                    dialog.ShowDungeonMasterTalk();
                    index = 3;
                    waitingForClick = true;
                    break;
                case 3:
                    dialog.ShowKingTalk();
                    index = 4;
                    waitingForClick = true;
                    break;
                case 4:
                    dialog.ShowKingTalk();
                    index = 5;
                    waitingForClick = true;
                    break;
                // Step 5 leaves waitingForClick false; the walk's OnComplete in Attack sets it
                // again after 12 s and shows the king's line for step 6.
                case 5:
                    Attack();
                    dialog.gameObject.SetActive(false);
                    index = 6;
                    break;
                case 6:
                    dialog.ShowDungeonMasterTalk();
                    dungeonMaster.Play("Last_Attack_Start");
                    index = 7;
                    waitingForClick = true;
                    break;
                // After this step index is 8, which hits the default case, and KillKing moves on
                // to StartStory by itself.
                case 7:
                    KillKing();
                    dialog.gameObject.SetActive(false);
                    index = 8;
                    break;
                default:
                    break;
            }
        }
    }

    void Attack()
    {
        // The first callback launches the 12 s walk to x 2.4 as its own tween, so the knight and
        // warlock fight below plays while the dungeon master is still walking.
        mySequence = DOTween.Sequence();
        mySequence.AppendCallback(() =>
        {
             walkTween = dungeonMaster.transform.DOLocalMoveX(2.4f, 12f)
                    .OnComplete(() =>
                    {
                        dungeonMaster.SetBool("Walk", false);
                        dialog.ShowKingTalk();
                        dialog.gameObject.SetActive(true);
                        waitingForClick = true;
                    });
            dungeonMaster.SetBool("Walk", true);
            royalKnight_4.SetBool("Walk", true);
            royalKnight_5.SetBool("Walk", true);

        })
                .Append(royalKnight_4.transform.DOLocalMove(new Vector3(-1.3f, 0.4f, 0f), 1f)
                .OnComplete(() =>
                {
                    royalKnight_4.SetBool("Walk", false);
                    dungeonMaster.Play("Release");
                    PlayFxSound(0, 1f);
                    royalKnight_4.transform.DOLocalMove(new Vector3(-0.32f, 1.5f, 0f), 0.1f)
                        .OnComplete(() =>
                        {
                            royalKnight_4.SetTrigger("Death");
                            PlayFxSound(1, 1f);
                        });
                }))
                .Join(royalKnight_5.transform.DOLocalMove(new Vector3(-1.3f, 0f, 0f), 1f)
                .OnComplete(() =>
                {
                    royalKnight_5.SetBool("Walk", false);
                    royalKnight_5.transform.DOLocalMove(new Vector3(-0.32f, -1.05f, 0f), 0.1f)
                        .OnComplete(() =>
                        {
                            royalKnight_5.SetTrigger("Death");
                        });
                })).AppendInterval(0.2f)
                .AppendCallback(() =>
                {
                    dungeonMaster.Play("Walk");
                })
                .AppendInterval(0.3f)
                .AppendCallback(() =>
                {
                    royalKnight_3.SetBool("Walk", true);
                })
                .Append(royalKnight_3.transform.DOLocalMove(new Vector3(-0.4f, 0.2f, 0f), 1.5f).OnComplete(() =>
                 {
                     royalKnight_3.SetBool("Walk", false);
                     royalKnight_3.SetTrigger("Attack");
                 }))
                .AppendInterval(0.1f)
                .Join(bubble.DOFade(1f, 0.1f).OnStart(() =>
                {
                    PlayFxSound(2, 1f);
                }).OnComplete(() =>
                {
                    bubble.DOFade(0f, 1f);
                }))
                .Join(royalKnight_3.transform.DOLocalMove(new Vector3(0f, 0.2f, 0f), 0.2f).SetEase(Ease.OutQuad))
                .AppendInterval(1f)
                .AppendCallback(() =>
                {
                    PlayFxSound(3, 1f);
                    dungeonMaster.SetTrigger("Attack");
                    royalKnight_3.SetTrigger("Death");
                })
                .AppendCallback(() =>
                {
                    royalKnight_1.SetBool("Walk", true);
                    royalKnight_2.SetBool("Walk", true);
                })
                .Append(royalKnight_1.transform.DOLocalMove(new Vector3(0.5f, 0.4f, 0f), 1.5f).OnComplete(() =>
                {
                    royalKnight_1.SetBool("Walk", false);
                    royalKnight_1.transform.DOLocalMove(new Vector3(1.0f, 1.5f, 0f), 0.1f)
                        .OnComplete(() =>
                        {
                            royalKnight_1.SetTrigger("Death");
                        });
                }))
                .Join(royalKnight_2.transform.DOLocalMove(new Vector3(0.5f, 0f, 0f), 1.5f).OnComplete(() =>
                {
                    royalKnight_2.SetBool("Walk", false);
                    dungeonMaster.Play("Release");
                    PlayFxSound(0, 1f);
                    royalKnight_2.transform.DOLocalMove(new Vector3(1.0f, -1.0f, 0f), 0.1f)
                        .OnComplete(() =>
                        {
                            royalKnight_2.SetTrigger("Death");
                            PlayFxSound(1, 1f);
                        });
                })).AppendInterval(0.2f)
                .AppendCallback(() =>
                {
                    dungeonMaster.Play("Walk");
                })
                .AppendInterval(0.3f)
                .AppendCallback(() =>
                {
                    warlock_1.SetTrigger("Attack");
                    warlock_2.SetTrigger("Attack");
                })
                .AppendInterval(0.5f)
                .AppendCallback(() =>
                {
                    fireball_1.gameObject.SetActive(true);
                    fireball_2.gameObject.SetActive(true);
                    PlayFxSound(5, 1f);
                    warlock_1.Play("Idle");
                    warlock_2.Play("Idle");
                })
                .Append(fireball_1.transform.DOLocalMove(new Vector3(1.1f, 0.44f, 0f), 1f))
                .Join(fireball_2.transform.DOLocalMove(new Vector3(1.1f, -0.14f, 0f), 1f))
                .AppendCallback(() =>
                {
                    dungeonMaster.SetTrigger("Attack");
                    PlayFxSound(3, 1f);
                })
                .AppendInterval(0.1f)
                .AppendCallback(() =>
                {
                    // A negative x scale mirrors both fireballs before their second move, from x
                    // 1.1 out to x 2.14, after which the hits and the warlocks' deaths fire.
                    fireball_1.transform.localScale = new Vector3(-1, 1, 1);
                    fireball_2.transform.localScale = new Vector3(-1, 1, 1);
                })
                .Append(fireball_1.transform.DOLocalMove(new Vector3(2.14f, 0.85f, 0f), 0.5f))
                .Join(fireball_2.transform.DOLocalMove(new Vector3(2.14f, -0.48f, 0f), 0.5f))
                .AppendCallback(() =>
                {
                    fireball_1.SetTrigger("Hit");
                    fireball_2.SetTrigger("Hit");
                    warlock_1.SetTrigger("Death");
                    warlock_2.SetTrigger("Death");
                    PlayFxSound(6, 1f);
                })
                ;
    }

    void KillKing()
    {
        mySequence = DOTween.Sequence();
        // After Last_Attack_End, a 0.1 s wait and a 0.1 s dash to x 2.7, the screen goes black,
        // music stops at once, achievement_12 is unlocked through Manager.instance, and StartStory
        // follows 1 s later.
        mySequence.AppendCallback(() =>
            {
                dungeonMaster.Play("Last_Attack_End");
            })
            .AppendInterval(0.1f)
            .Append(dungeonMaster.transform.DOLocalMoveX(2.7f, 0.1f))
            .AppendCallback(() =>
            {
                PlayFxSound(4, 1f);
                bg.gameObject.SetActive(true);
                bg.color = Color.black;
                StopMusic();
                Manager.instance.UnlockAchievement("achievement_12");
            })
            .AppendInterval(1f)
            .AppendCallback(() =>
            {
                StartStory();
            });
    }

    public void StartStory()
    {
        // Killing the sequence held now (arrival, fight or KillKing) and the 12s walk, and taking no
        // more dialog clicks, stops any steps still queued, so StartStory can be called directly to
        // skip to the closing text without the old timeline firing later.
        mySequence.Kill();
        walkTween.Kill();
        waitingForClick = false;
        dialog.gameObject.SetActive(false);
        // bg is re-enabled and made opaque here too, so the text also plays over black when
        // StartStory is entered before KillKing has covered the screen.
        bg.gameObject.SetActive(true);
        bg.color = Color.black;
        PlayMusic(1, 1f, 0f);
        mySequence = DOTween.Sequence();
        // The three text blocks are separate sequences created together with delays of 1, 7 and 13
        // s, so each pair of lines starts 6 s after the previous pair.
        mySequence.SetDelay(1f);
        mySequence.AppendCallback(() =>
        {
            storyTexts[0].text = storyTextsList[0];
            storyTexts[1].text = storyTextsList[1];
        })
        .Join(storyTexts[0].rectTransform.DOAnchorPosX(0, 5f))
        .Join(storyTexts[0].DOFade(1, 1f))
        .Join(storyTexts[0].DOFade(0, 1f).SetDelay(3f))
        .Insert(3f, storyTexts[1].rectTransform.DOAnchorPosX(0, 5f))
        .Join(storyTexts[1].DOFade(1, 1f))
        .Join(storyTexts[1].DOFade(0, 1f).SetDelay(3f));

        // Reassigning leaves the previous block running without a reference; after StartStory
        // returns, mySequence holds only the third block, the one that calls ShowTheEnd.
        mySequence = DOTween.Sequence();
        mySequence.SetDelay(7f);
        mySequence.AppendCallback(() =>
        {
            storyTexts[2].text = storyTextsList[2];
            storyTexts[3].text = storyTextsList[3];
        })
        .Join(storyTexts[2].rectTransform.DOAnchorPosX(0, 5f))
        .Join(storyTexts[2].DOFade(1, 1f))
        .Join(storyTexts[2].DOFade(0, 1f).SetDelay(3f))
        .Insert(3f, storyTexts[3].rectTransform.DOAnchorPosX(0, 5f))
        .Join(storyTexts[3].DOFade(1, 1f))
        .Join(storyTexts[3].DOFade(0, 1f).SetDelay(3f));

        mySequence = DOTween.Sequence();
        mySequence.SetDelay(13f);
        mySequence.AppendCallback(() =>
        {
            storyTexts[4].text = storyTextsList[4];
            storyTexts[5].text = storyTextsList[5];
        })
        .Join(storyTexts[4].rectTransform.DOAnchorPosX(0, 5f))
        .Join(storyTexts[4].DOFade(1, 1f))
        .Join(storyTexts[4].DOFade(0, 1f).SetDelay(3f))
        .Insert(3f, storyTexts[5].rectTransform.DOAnchorPosX(0, 5f))
        .Join(storyTexts[5].DOFade(1, 1f))
        .Join(storyTexts[5].DOFade(0, 1f).SetDelay(3f))
        .AppendCallback(() =>
        {
            ShowTheEnd();
        });
    }

    void ShowTheEnd()
    {
        // The timeline totals 12 s: a 1 s delay, a 2 s fade-in, a 5 s hold, a 2 s fade-out, 1 s,
        // then a 1 s music fade before Finish.
        mySequence = DOTween.Sequence();
        mySequence.SetDelay(1f);
        mySequence.Append(theEnd.DOFade(1, 2f))
        .AppendInterval(5f)
        .Append(theEnd.DOFade(0, 2f))
        .AppendInterval(1f)
        .AppendCallback(() =>
        {
            StopMusic(true);
        })
        .AppendInterval(1f)
        .AppendCallback(() =>
        {
            Finish();
        });
    }

    public void Finish()
    {
        // Loads by name, so a scene named Menu must be in the build's scene list.
        SceneManager.LoadScene("Menu");
    }

    void OnDestroy()
    {
        // Only the referenced sequence is killed; the walk, tweens started inside callbacks and
        // earlier story blocks are not part of it.
        mySequence.Kill();
    }


    /////////// Audio Voids ////////////////
    void PlayMusic(int clipIndex, float pitch = 1f, float delay = 0f)
    {
        // Volume is re-read on each call, which also restores it after StopMusic(true) has faded
        // it to 0.
        musicSource.volume = SceneManagerStatic.musicVolume;
        musicSource.pitch = pitch;
        musicSource.clip = musicList[clipIndex];
        // Both calls here pass 0, so music starts at once; a non-zero delay is taken in seconds by
        // PlayDelayed.
        if (delay != 0f)
        {
            musicSource.PlayDelayed(delay);
        }
        else
        {
            musicSource.Play();
        }
    }

    void StopMusic(bool fade = false)
    {
        if (fade)
        {
            // DOFade tweens the source volume to 0 over 1 s and only then stops playback; the
            // volume stays at 0 until PlayMusic sets it again.
            musicSource.DOFade(0, 1f).OnComplete(() =>
            {
                musicSource.Stop();
            });
        }
        else
        {
            musicSource.Stop();
        }
    }

    void PlayFxSound(int clipIndex, float pitch = 1f)
    {
        // PlayOneShot lets several effects overlap on this one source, each started with the
        // current fxVolume and the given pitch.
        fxSource.volume = SceneManagerStatic.fxVolume;
        fxSource.pitch = pitch;
        fxSource.PlayOneShot(fxList[clipIndex]);
    }
}
