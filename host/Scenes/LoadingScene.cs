// The Loading scene: LoadingManager with its fill bar, which starts empty.
using UnityEngine;
using UnityEngine.UI;

public static class LoadingScene
{
    public static void Build()
    {
        Make.Add<Camera>("Main Camera");
        GameObject canvas = Make.Object("Canvas");
        canvas.AddComponent<Canvas>();
        LoadingManager loading = Make.Add<LoadingManager>("LoadingManager", canvas.transform);
        loading.loadingFill = Make.Add<Image>("LoadingFill", loading.transform);
        loading.loadingFill.fillAmount = 0;
    }
}
