/*
 * Plays a scripted intro cutscene and then loads the game through a loading scene. Start runs
 * three timed caption sequences, then HeroArriving walks the dungeon master in and opens the
 * dialog. After that, Update advances a click-driven step counter (index): each click either shows
 * another dialog line or starts a DOTween sequence, and that sequence sets waitingForClick again
 * when it finishes. The castle part ends with Escape, which fades to black, swaps to the dungeon
 * map and hands off to ArrivingAtDungeon. The dungeon part ends with WalkIn, which calls Finish.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class IntroManager : MonoBehaviour
{
    public CameraScriptIntro introCamera;
    /// <summary>
    /// Needs at least six entries, because StartStory writes captions 0 to 5 into slots 0 to 5 in
    /// pairs.
    /// </summary>
    public List<Text> storyTexts;
    /// <summary>
    /// Captions are consumed two per sequence in StartStory, in list order.
    /// </summary>
    List<string> storyTextsList = new List<string>()
    {
        "In these lands where evil dwells",
        "Humanity's hope was already lost",
        "Filled with despair, waiting for their end",
        "A miracle transpired and a Hero was born",
        "Fighting the dark for the sake of the weak",
        "Victorious returned and the evil was no more"
    };
    /// <summary>
    /// Every dialog step toggles this object's active state and calls ShowKingTalk or
    /// ShowDungeonMasterTalk on it.
    /// </summary>
    public Dialog dialog;
    /// <summary>
    /// Full-screen fade overlay: opaque black hides the scene during captions and map changes, and
    /// it is deactivated while faded out.
    /// </summary>
    public Image bg;

    public GameObject castleMap;
    public GameObject dungeonMap;

    public Animator dungeonMaster;
    public SpriteRenderer dungeonMasterSpriteRenderer;
    public Animator king;
    public Animator wizard_1;
    public SpriteRenderer wizard_1_SpriteRenderer;
    public Animator wizard_2;
    public SpriteRenderer wizard_2_SpriteRenderer;
    public Animator wizard_3;
    public Animator wizard_4;
    public Animator royalKnight_1;
    public Animator royalKnight_2;
    public Animator royalKnight_3;
    public Animator royalKnight_4;
    public SpriteRenderer bubble;
    public ParticleSystem trapParticles;
    public Animator magicExplosion;
    public SpriteRenderer dungeonDoor;
    public Sprite dungeonDoorSprite;
    public GameObject dungeonDoorFloor;

    /// <summary>
    /// Holds only the most recently created sequence; earlier sequences keep running on their own
    /// after this field is reassigned.
    /// </summary>
    Sequence mySequence;
    /// <summary>
    /// Kept outside mySequence so Explode can kill the ten-second glow ramp started by ChargeMagic
    /// before it finishes.
    /// </summary>
    Tween glowTween;

    /// <summary>
    /// Current click step. HeroArriving sets it to 1, Update advances it, and WizardsAnGuardsMoving
    /// can also set it when its walk finishes.
    /// </summary>
    int index;
    /// <summary>
    /// Gate for Update: a click is only handled while this is true, so clicks during animations are
    /// ignored.
    /// </summary>
    bool waitingForClick;

    public AudioSource musicSource;
    public List<AudioClip> musicList;
    public AudioSource fxSource;
    /// <summary>
    /// Indices used here: 0 click, 1 explosion, 2 and 3 wall break, 4 bubble, 5 charge.
    /// </summary>
    public List<AudioClip> fxList;
    /// <summary>
    /// Separate from fxSource so the looping drain sound can be stopped in Explode without
    /// affecting one-shot effects.
    /// </summary>
    public AudioSource fxDrainSource;

    void Awake()
    {
        // Starts opaque so nothing behind the captions shows until HeroArriving fades the overlay
        // out.
        bg.color = Color.black;
    }

    void Start()
    {
        StartStory();
    }

    void StartStory()
    {
        // Music clip 0 plays during the captions; later steps switch to clips 1 and 2.
        PlayMusic(0);
        
        // All three caption sequences are created at the same moment and staggered only by their
        // start delays of 1, 7 and 13 seconds.
        mySequence = DOTween.Sequence();
        mySequence.SetDelay(1);
        mySequence
            .AppendCallback(() => 
            {
                storyTexts[0].text = storyTextsList[0];
                storyTexts[1].text = storyTextsList[1];
            })
            .Join(storyTexts[0].rectTransform.DOAnchorPosX(0, 5))
            .Join(storyTexts[0].DOFade(1, 1))
            .Join(storyTexts[0].DOFade(0, 1).SetDelay(3))
            .Insert(3, storyTexts[1].rectTransform.DOAnchorPosX(0, 5))
            .Join(storyTexts[1].DOFade(1, 1))
            .Join(storyTexts[1].DOFade(0, 1).SetDelay(3));

        mySequence = DOTween.Sequence();
        mySequence.SetDelay(7);
        mySequence
            .AppendCallback(() =>
            {
                storyTexts[2].text = storyTextsList[2];
                storyTexts[3].text = storyTextsList[3];
            })
            .Join(storyTexts[2].rectTransform.DOAnchorPosX(0, 5))
            .Join(storyTexts[2].DOFade(1, 1))
            .Join(storyTexts[2].DOFade(0, 1).SetDelay(3))
            .Insert(3, storyTexts[3].rectTransform.DOAnchorPosX(0, 5))
            .Join(storyTexts[3].DOFade(1, 1))
            .Join(storyTexts[3].DOFade(0, 1).SetDelay(3));

        // Its longest tween is the slide inserted at 3 seconds lasting 5 seconds, so the appended
        // HeroArriving callback fires 8 seconds after the 13-second delay, about 21 seconds after
        // Start.
        mySequence = DOTween.Sequence();
        mySequence.SetDelay(13);
        mySequence
            .AppendCallback(() =>
            {
                storyTexts[4].text = storyTextsList[4];
                storyTexts[5].text = storyTextsList[5];
            })
            .Join(storyTexts[4].rectTransform.DOAnchorPosX(0, 5))
            .Join(storyTexts[4].DOFade(1, 1))
            .Join(storyTexts[4].DOFade(0, 1).SetDelay(3))
            .Insert(3, storyTexts[5].rectTransform.DOAnchorPosX(0, 5))
            .Join(storyTexts[5].DOFade(1, 1))
            .Join(storyTexts[5].DOFade(0, 1).SetDelay(3))
            .AppendCallback(() =>
            {
                HeroArriving();
            });
    }

    void Update()
    {
        // Each handled click plays fx 0 and clears the gate. Cases that do not set the gate again
        // (3, 5, 8, 9, 12, 15, 17) leave it to the started animation to reopen input when it
        // finishes.
        if (Input.GetMouseButtonDown(0))
        {
            if (waitingForClick)
            {
                PlayFxSound(0);

                waitingForClick = false;

                switch (index)
                {
                    case 1:
                        dialog.ShowKingTalk();
                        index++;
                        waitingForClick = true;
                        break;

                    // Shows the line and starts the entourage walk at once. The gate is reopened
                    // immediately, so the player can click to step 3 before the walk finishes.
                    case 2:
                        dialog.ShowKingTalk();
                        WizardsAnGuardsMoving();
                        index++;
                        waitingForClick = true;
                        break;

                    // Hides the dialog only. If this click comes before the walk ends,
                    // WizardsAnGuardsMoving sees index 4 and shows the dungeon master's line
                    // itself.
                    case 3:
                        dialog.gameObject.SetActive(false);
                        index++;
                        break;

                    case 4:
                        dialog.ShowDungeonMasterTalk();
                        index++;
                        waitingForClick = true;
                        break;

                    // ActivateBubble shows the next king line and reopens input after its 2-second
                    // sequence, while index is already 6.
                    case 5:
                        ActivateBubble();
                        dialog.gameObject.SetActive(false);
                        index++;
                        break;

                    case 6:
                        dialog.ShowKingTalk();
                        index++;
                        waitingForClick = true;
                        break;

                    case 7:
                        dialog.ShowDungeonMasterTalk();
                        index++;
                        waitingForClick = true;
                        break;

                    case 8:
                        ChargeMagic();
                        dialog.gameObject.SetActive(false);
                        index++;
                        break;

                    case 9:
                        Explode();
                        dialog.gameObject.SetActive(false);
                        index++;
                        break;

                    case 10:
                        dialog.ShowDungeonMasterTalk();
                        index++;
                        waitingForClick = true;
                        break;

                    case 11:
                        dialog.ShowKingTalk();
                        index++;
                        waitingForClick = true;
                        break;

                    // Escape does not reopen input; ArrivingAtDungeon does after the map change
                    // and the walk-in.
                    case 12:
                        Escape();
                        dialog.gameObject.SetActive(false);
                        index++;
                        break;

                    case 13:
                        dialog.ShowDungeonMasterTalk();
                        index++;
                        waitingForClick = true;
                        break;

                    case 14:
                        dialog.ShowDungeonMasterTalk();
                        index++;
                        waitingForClick = true;
                        break;

                    case 15:
                        BreakWall();
                        dialog.gameObject.SetActive(false);
                        index++;
                        break;

                    case 16:
                        dialog.ShowDungeonMasterTalk();
                        index++;
                        waitingForClick = true;
                        break;

                    // Last step: WalkIn ends in Finish, and the gate stays closed, so later clicks
                    // do nothing.
                    case 17:
                        WalkIn();
                        dialog.gameObject.SetActive(false);
                        index++;
                        break;
                }
            }
        }    
    }

    void HeroArriving()
    {
        // Fades the black overlay out over 1 second, walks the dungeon master to local x 0.36 over
        // 5 seconds, then opens the first king line.
        mySequence = DOTween.Sequence();
        mySequence
            .Append(bg.DOFade(0, 1))
            .AppendCallback(() =>
            {
                bg.gameObject.SetActive(false);
                dungeonMaster.SetBool("Walk", true);
            })
            .Append(dungeonMaster.transform.DOLocalMoveX(0.36f, 5))
            .AppendCallback(() => 
            {
                dungeonMaster.SetBool("Walk", false);
            })
            .AppendCallback(() =>
            {
                dialog.ShowKingTalk();
                dialog.gameObject.SetActive(true);

                // Arms the click flow: the first click runs case 1.
                index = 1;
                waitingForClick = true;
            });
    }

    /// <summary>
    /// Walks four wizards and two knights to fixed local positions over 3 seconds, all joined so
    /// they arrive together, with music clip 1.
    /// </summary>
    void WizardsAnGuardsMoving()
    {
        PlayMusic(1);

        mySequence = DOTween.Sequence();
        mySequence
            .AppendCallback(() => 
            {
                wizard_1.gameObject.SetActive(true);
                wizard_2.gameObject.SetActive(true);
                wizard_3.gameObject.SetActive(true);
                wizard_4.gameObject.SetActive(true);
                royalKnight_3.gameObject.SetActive(true);
                royalKnight_4.gameObject.SetActive(true);

                wizard_1.SetBool("Walk", true);
                wizard_2.SetBool("Walk", true);
                wizard_3.SetBool("Walk", true);
                wizard_4.SetBool("Walk", true);
                royalKnight_3.SetBool("Walk", true);
                royalKnight_4.SetBool("Walk", true);
            })
            .Append(wizard_1.transform.DOLocalMove(new Vector3(-0.45f, 1, 0), 3))
            .Join(wizard_2.transform.DOLocalMove(new Vector3(1.175f, 1, 0), 3))
            .Join(wizard_3.transform.DOLocalMove(new Vector3(1.175f, -0.6f, 0), 3))
            .Join(wizard_4.transform.DOLocalMove(new Vector3(-0.45f, -0.6f, 0), 3))
            .Join(royalKnight_3.transform.DOLocalMove(new Vector3(-3f, 1, 0), 3))
            .Join(royalKnight_4.transform.DOLocalMove(new Vector3(-3f, -0.6f, 0), 3))
            .InsertCallback(1.5f, () => 
            {
                wizard_1_SpriteRenderer.sortingLayerName = "Tile";
                wizard_1_SpriteRenderer.sortingOrder = 1;

                wizard_2_SpriteRenderer.sortingLayerName = "Tile";
                wizard_2_SpriteRenderer.sortingOrder = 1;
            })
            .AppendCallback(() => 
            {
                wizard_1.SetBool("Walk", false);
                wizard_2.SetBool("Walk", false);
                wizard_3.SetBool("Walk", false);
                wizard_4.SetBool("Walk", false);
                royalKnight_3.SetBool("Walk", false);
                royalKnight_4.SetBool("Walk", false);

                // Reconciles with Update. Example: if the player already clicked step 3 (index 4,
                // dialog hidden), this shows the dungeon master line and moves to 5. Otherwise the
                // king line is still visible at index 3, and jumping to 4 lets the next click run
                // case 4. Both paths leave the dungeon master line showing with the next click
                // reaching case 5.
                if (index == 4)
                {
                    dialog.ShowDungeonMasterTalk();
                    dialog.gameObject.SetActive(true);
                    index++;
                }
                else
                {
                    index = 4;
                }

                waitingForClick = true;
            });
    }

    void ActivateBubble()
    {
        mySequence = DOTween.Sequence();
        mySequence.SetDelay(0.5f);
        mySequence
           .AppendCallback(() =>
           {
               wizard_1.SetTrigger("Attack");
               wizard_2.SetTrigger("Attack");
               wizard_3.SetTrigger("Attack");
               wizard_4.SetTrigger("Attack");
               PlayFxSound(4);
           })
           .Join(bubble.DOFade(1, 0.1f))
           .Join(bubble.transform.DOPunchScale(Vector3.one * 0.5f * 0.2f, 0.2f, 10))
           .AppendInterval(0.5f)
           .AppendCallback(() =>
            {
               fxDrainSource.Play();
               trapParticles.Play();
            })
            .AppendInterval(1)
           .AppendCallback(() =>
           {
               dialog.ShowKingTalk();
               dialog.gameObject.SetActive(true);

               waitingForClick = true;
           });
    }
    void ChargeMagic()
    {
        mySequence = DOTween.Sequence();
        mySequence
                .AppendCallback(() =>
                {
                    dungeonMaster.Play("Charge");
                    PlayFxSound(5);

                    // Independent tween ramping the shader's _Glow from 1 to 10 over 10 seconds.
                    // Renderer.material gives this renderer its own material instance, so other
                    // sprites are not affected.
                    glowTween = DOVirtual.Float(1, 10, 10, value =>
                    {
                        dungeonMasterSpriteRenderer.material.SetFloat("_Glow", value);
                    })
                    .SetEase(Ease.InOutQuad);
                })
                .AppendInterval(2)
                .AppendCallback(() =>
                {
                    dialog.ShowKingTalk();
                    dialog.gameObject.SetActive(true);

                    waitingForClick = true;
                });
    }

    void Explode()
    {
        // The knight moves run in parallel; the explosion callback waits for the longest of them,
        // 2 seconds.
        mySequence = DOTween.Sequence()
                .AppendCallback(() =>
                {
                    royalKnight_3.gameObject.SetActive(true);
                    royalKnight_4.gameObject.SetActive(true);

                    royalKnight_1.SetBool("Walk", true);
                    royalKnight_2.SetBool("Walk", true);
                    royalKnight_3.SetBool("Walk", true);
                    royalKnight_4.SetBool("Walk", true);
                })
                .Join(royalKnight_1.transform.DOLocalMoveY(0.45f, 1)
                    .OnComplete(() =>
                    {
                        royalKnight_1.SetBool("Walk", false);
                    }))
                .Join(royalKnight_2.transform.DOLocalMoveY(0, 1)
                    .OnComplete(() =>
                    {
                        royalKnight_2.SetBool("Walk", false);
                    }))
                .Join(royalKnight_3.transform.DOLocalMove(new Vector3(-1, 0.5f, 0), 2))
                .Join(royalKnight_4.transform.DOLocalMove(new Vector3(-1, -0.1f, 0), 2))
                //Evil explodes
                .AppendCallback(() =>
                {
                    PlayFxSound(1);

                    // Stops the ramp wherever it is and resets _Glow to 1, because the tween would
                    // otherwise keep writing values after the release.
                    glowTween.Kill();

                    dungeonMasterSpriteRenderer.material.SetFloat("_Glow", 1);

                    dungeonMaster.Play("Release");
                    magicExplosion.Play("Activate");

                    wizard_1.SetTrigger("Death");
                    wizard_2.SetTrigger("Death");
                    wizard_3.SetTrigger("Death");
                    wizard_4.SetTrigger("Death");
                    royalKnight_3.SetTrigger("Death");
                    royalKnight_4.SetTrigger("Death");

                    bubble.gameObject.SetActive(false);
                    trapParticles.Stop();
                    trapParticles.Clear();
                    fxDrainSource.Stop();
                })
                .Join(introCamera.thisCamera.DOShakePosition(0.5f, 0.1f, 30, 90, true))
                .Join(wizard_1.transform.DOLocalMove(new Vector3(-0.95f, 1.5f, 0), 0.2f).SetEase(Ease.OutQuad))
                .Join(wizard_2.transform.DOLocalMove(new Vector3(1.675f, 1.5f, 0), 0.2f).SetEase(Ease.OutQuad))
                .Join(wizard_3.transform.DOLocalMove(new Vector3(1.675f, -1.1f, 0), 0.2f).SetEase(Ease.OutQuad))
                .Join(wizard_4.transform.DOLocalMove(new Vector3(-0.95f, -1.1f, 0), 0.2f).SetEase(Ease.OutQuad))
                .Join(royalKnight_3.transform.DOLocalMove(new Vector3(-2, 1.2f, 0), 0.2f).SetEase(Ease.OutQuad))
                .Join(royalKnight_4.transform.DOLocalMove(new Vector3(-2, -0.8f, 0), 0.2f).SetEase(Ease.OutQuad))
                .AppendCallback(() =>
                {
                    dungeonMaster.Play("Idle");
                })
                .AppendInterval(1)
                //Evil Talks
                .AppendCallback(() =>
                {
                    dialog.ShowDungeonMasterTalk();
                    dialog.gameObject.SetActive(true);

                    waitingForClick = true;
                });
    }

    void Escape()
    {
        // Walks the dungeon master and the two remaining knights left over 4 seconds. The fade is
        // a separate tween outside the sequence.
        mySequence = DOTween.Sequence()
               .AppendCallback(() =>
               {
                   dungeonMaster.SetBool("Walk", true);
                   royalKnight_1.SetBool("Walk", true);
                   royalKnight_2.SetBool("Walk", true);
                   // Negative x scale mirrors the sprite so the dungeon master faces the direction
                   // of travel.
                   dungeonMaster.transform.localScale = new Vector3(-1, 1, 1);

                   bg.gameObject.SetActive(true);
                   // Overlay was left at alpha 0 by HeroArriving; here it returns to black between
                   // 2 and 3 seconds, before the 4-second walk ends, and only then are the maps
                   // swapped.
                   bg.DOFade(1, 1).SetDelay(2).OnComplete(() =>
                   {
                       castleMap.SetActive(false);
                       dungeonMap.SetActive(true);
                       ArrivingAtDungeon();
                   });
               })
               .Join(dungeonMaster.transform.DOLocalMoveX(-4.5f, 4))
               .Join(royalKnight_1.transform.DOLocalMoveX(-2.36f, 4))
               .Join(royalKnight_2.transform.DOLocalMoveX(-2.36f, 4));
    }

    void ArrivingAtDungeon()
    {
        PlayMusic(2);

        // Kills the still-running Escape walk so its tweens don't keep moving the dungeon master
        // after the reparenting and new position below.
        mySequence.Kill();

        introCamera.DungeonCamera();

        // From here on, positions are in the dungeon map's local space: he starts at x 17.5 and
        // walks 3.5 units to x 14.
        dungeonMaster.transform.SetParent(dungeonMap.transform);
        dungeonMaster.transform.localPosition = new Vector3(17.5f, 0.2f, 0);

        mySequence = DOTween.Sequence();
        mySequence
                .SetDelay(1)
                .Append(bg.DOFade(0, 1))
                .AppendCallback(() =>
                {
                    bg.gameObject.SetActive(false);
                    dungeonMaster.SetBool("Walk", true);
                })
                .Append(dungeonMaster.transform.DOLocalMoveX(14, 3))
                .AppendCallback(() =>
                {
                    dungeonMaster.SetBool("Walk", false);

                    dialog.ShowDungeonMasterTalk();
                    dialog.gameObject.SetActive(true);

                    waitingForClick = true;
                });
    }

    /// <summary>
    /// After a 1-second delay, plays the release pose with a 2-second camera shake, then swaps in
    /// the broken door.
    /// </summary>
    void BreakWall()
    {
        mySequence = DOTween.Sequence();
        mySequence.SetDelay(1);
        mySequence
                .AppendCallback(() =>
                {
                    dungeonMaster.Play("Release");
                    PlayFxSound(2);
                })
                .Join(introCamera.thisCamera.DOShakePosition(2, 0.1f, 30, 90, false))
                .AppendCallback(() =>
                {
                    dungeonMaster.Play("Idle");
                    PlayFxSound(3);

                    dungeonDoor.sprite = dungeonDoorSprite;
                    dungeonDoorFloor.SetActive(true);

                    // Flashes the door glow to 10, then decays it to 1 over 0.8 seconds with a
                    // fast-start OutExpo ease.
                    dungeonDoor.material.SetFloat("_Glow", 10);

                    DOVirtual.Float(10, 1, 0.8f, value =>
                    {
                        dungeonDoor.material.SetFloat("_Glow", value);
                    })
                    .SetEase(Ease.OutExpo);
                })
                .AppendInterval(1)
                .AppendCallback(() =>
                {
                    dialog.ShowDungeonMasterTalk();
                    dialog.gameObject.SetActive(true);

                    waitingForClick = true;
                });
    }

    /// <summary>
    /// Walks the dungeon master to x 12.6 while the overlay fades to black over the same 1 second,
    /// then waits 0.5 seconds and loads the game.
    /// </summary>
    void WalkIn()
    {
        mySequence = DOTween.Sequence();
        mySequence.SetDelay(0.5f);
        mySequence
                .AppendCallback(() =>
                {
                    dungeonMaster.SetBool("Walk", true);
                    bg.gameObject.SetActive(true);

                })
                .Append(dungeonMaster.transform.DOLocalMoveX(12.6f, 1))
                .Join(bg.DOFade(1, 1))
                .AppendInterval(0.5f)
                .AppendCallback(() =>
                {
                    Finish();
                });
    }

    public void Finish ()
    {
        // Static field survives the scene change, so the loading scene can read which scene to
        // open next.
        SceneManagerStatic.sceneToLoad = "Game";
        SceneManager.LoadScene("Loading");
    }

    private void OnDestroy()
    {
        // Kills only the sequence held at destruction time, so its remaining callbacks don't touch
        // destroyed scene objects.
        mySequence.Kill();
    }

    /// <summary>
    /// Replaces whatever clip is playing. A delay of exactly 0 plays at once; any other value
    /// schedules the start.
    /// </summary>
    private void PlayMusic(int clipIndex, float pitch = 1f, float delay = 0f)
    {
        musicSource.volume = SceneManagerStatic.musicVolume;
        musicSource.pitch = pitch;
        musicSource.clip = musicList[clipIndex];
        if (delay == 0)
        {
            musicSource.Play();
        }
        else
        {
            musicSource.PlayDelayed(delay);
        }
    }

    private void StopMusic()
    {
        musicSource.Stop();
    }

    private void PlayFxSound(int clipIndex, float pitch = 1f)
    {
        fxSource.volume = SceneManagerStatic.fxVolume;
        fxSource.pitch = pitch;
        // PlayOneShot lets overlapping effects play together instead of cutting each other off.
        fxSource.PlayOneShot(fxList[clipIndex]);
    }
}
