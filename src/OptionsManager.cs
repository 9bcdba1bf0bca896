/*
 * Binds the music and effects sliders to the volumes stored in SceneManagerStatic, and reloads
 * them on each enable. Music changes also go to whichever of the Manager or MenuManager singletons
 * exists, while effects changes are only stored.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsManager : MonoBehaviour
{
    public CanvasGroup pause;
    public Slider musicSlider, soundSlider;

    private void OnEnable()
    {
        musicSlider.value = SceneManagerStatic.musicVolume;
        soundSlider.value = SceneManagerStatic.fxVolume;
    }

    public void OnMusicSliderChange(float value)
    {
        SceneManagerStatic.musicVolume = value;

        if (Manager.instance != null)
        {
            Manager.instance.soundManager.musicSource.volume = value;
        }

        if (MenuManager.instance != null)
        {
            MenuManager.instance.soundManager.musicSource.volume = value;
        }
    }
    public void OnSoundSliderChange(float value)
    {
        SceneManagerStatic.fxVolume = value;
    }
}
