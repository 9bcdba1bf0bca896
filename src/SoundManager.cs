/*
 * Plays music and sound effects through two AudioSources whose volumes come from
 * SceneManagerStatic. Music calls pick a clip, set its pitch and start it now or after a delay.
 * FinishBattleMusic fades out and then starts build music. The other music calls kill that pending
 * fade first, so its completion cannot replace their clip. Effect calls play one-shots and are
 * skipped while a save is loading.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;


public class SoundManager : MonoBehaviour
{
    public AudioSource musicSource;
    public AudioSource fxSource;

    public AudioClip clickButtonFx;
    public AudioClip gameSpeedFx;

    public List<AudioClip> buildMusicList = new List<AudioClip>();
    public List<AudioClip> battleMusicList = new List<AudioClip>();
    public AudioClip preBossMusic;
    public AudioClip bossMusic;

    public List<AudioClip> musicList = new List<AudioClip>();
    public List<AudioClip> fxList = new List<AudioClip>();

    private bool isPlayingGameSpeedFxSound;

    /// <summary>
    /// The fade-out from FinishBattleMusic, kept so later music calls can cancel it before its
    /// callback starts build music.
    /// </summary>
    private Tween musicFadeTween;

    private void Start()
    {
        UpdateVolumes();
    }

    public void UpdateVolumes()
    {
        musicSource.volume = SceneManagerStatic.musicVolume;
        fxSource.volume = SceneManagerStatic.fxVolume;
    }

    /// <summary>
    /// Fades in from silence over 0.5 seconds with a random build clip. It leaves musicFadeTween
    /// alone because FinishBattleMusic calls it from that tween's completion.
    /// </summary>
    public void PlayBuildMusic(float pitch = 1, float delay = 0)
    {
        musicSource.volume = 0;
        musicSource.DOFade(SceneManagerStatic.musicVolume, 0.5f);
        musicSource.pitch = pitch;
        // Random.Range with int bounds excludes the upper bound, so any index from 0 to Count - 1
        // can be drawn.
        int index = Random.Range(0, buildMusicList.Count);
        musicSource.clip = buildMusicList[index];
        // A delay of exactly 0 plays immediately; any other value schedules the clip that many
        // seconds later.
        if (delay == 0)
        {
            musicSource.Play();
        }
        else
        {
            musicSource.PlayDelayed(delay);
        }
    }

    public void PlayBattleMusic(float pitch = 1, float delay = 0)
    {
        musicFadeTween.Kill();

        musicSource.volume = SceneManagerStatic.musicVolume;
        musicSource.pitch = pitch;
        int index = Random.Range(0, battleMusicList.Count);
        musicSource.clip = battleMusicList[index];
        if (delay == 0)
        {
            musicSource.Play();
        }
        else
        {
            musicSource.PlayDelayed(delay);
        }
    }

    public void FinishBattleMusic()
    {
        musicFadeTween = musicSource.DOFade(0, 0.5f).OnComplete(() =>
        {
            PlayBuildMusic();
        });
    }

    public void PlayBossMusic(bool preBoss = false, float pitch = 1, float delay = 0)
    {
        musicFadeTween.Kill();

        musicSource.volume = SceneManagerStatic.musicVolume;
        musicSource.pitch = pitch;

        if (preBoss)
        {
            musicSource.clip = preBossMusic;
        }
        else
        {
            musicSource.clip = bossMusic;
        }
        
        if (delay == 0)
        {
            musicSource.Play();
        }
        else
        {
            musicSource.PlayDelayed(delay);
        }
    }

    public void PlayMusic(int clipIndex, float pitch = 1, float delay = 0)
    {
        musicFadeTween.Kill();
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

    public void StopMusic()
    {
        musicFadeTween.Kill();
        musicSource.Stop();
    }

    public void PlayFxSound(int clipIndex, float pitch = 1)
    {
        // When no Manager instance exists, the loading check is skipped and the sound plays.
        if (Manager.instance != null)
        {
            if (Manager.instance.saveManager.isLoading)
            {
                return;
            }
        }

        // Volume and pitch are set on each call because the source is shared and
        // PlayGameSpeedFxSound tweens its pitch.
        fxSource.volume = SceneManagerStatic.fxVolume;
        fxSource.pitch = pitch;
        fxSource.PlayOneShot(fxList[clipIndex]);
    }

    public void PlayButtonClickFxSound()
    {
        if (Manager.instance != null)
        {
            if (Manager.instance.saveManager.isLoading)
            {
                return;
            }
        }

        fxSource.volume = SceneManagerStatic.fxVolume;
        fxSource.pitch = 1;
        fxSource.PlayOneShot(clickButtonFx);
    }

    public void PlayGameSpeedFxSound(bool upPitch = false)
    {
        if (Manager.instance.saveManager.isLoading)
        {
            return;
        }

        // Ignores calls while the previous speed sound is still marked as playing, so repeated
        // speed changes do not stack.
        if (isPlayingGameSpeedFxSound)
        {
            return;
        }

        isPlayingGameSpeedFxSound = true;

        fxSource.volume = SceneManagerStatic.fxVolume;
        fxSource.pitch = 1;

        // A rising pitch goes to 1.5 over 0.5 seconds and blocks new calls for 0.7 seconds. A
        // falling pitch goes to 0.75 over 1 second and blocks them for 1.5 seconds.
        float duration = 0;
        if (upPitch)
        {
            fxSource.DOPitch(1.5f, 0.5f);
            duration = 0.7f;
        }
        else
        {
            fxSource.DOPitch(0.75f, 1);
            duration = 1.5f;
        }        
        fxSource.PlayOneShot(gameSpeedFx);

        DOVirtual.DelayedCall(duration, () =>
        {
            isPlayingGameSpeedFxSound = false;
        });
    }
}
