/*
 * Loads the scene named in SceneManagerStatic.sceneToLoad in the background while a fill image
 * tweens toward the load progress. When loading reaches 0.9, it fills the bar, waits half a second
 * and lets the new scene activate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class LoadingManager : MonoBehaviour
{
    public Image loadingFill;

    void Start()
    {
        StartCoroutine(LoadYourAsyncScene());
    }

    private IEnumerator LoadYourAsyncScene()
    {
        yield return new WaitForSeconds(0.2f);
        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(SceneManagerStatic.sceneToLoad);
        // While activation is held back, Unity stops progress at 0.9 and isDone stays false, so
        // the 0.9 check is what ends the loop.
        asyncOperation.allowSceneActivation = false;
        while (!asyncOperation.isDone)
        {
            loadingFill.DOFillAmount(asyncOperation.progress, 0.2f).SetEase(Ease.OutQuad);

            if (asyncOperation.progress >= 0.9f)
            {
                loadingFill.DOFillAmount(1, 0.2f).SetEase(Ease.OutQuad);
                yield return new WaitForSeconds(0.5f);
                asyncOperation.allowSceneActivation = true;
            }
            yield return null;
        }
    }
}
