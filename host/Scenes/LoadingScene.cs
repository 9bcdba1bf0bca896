// The Loading scene: LoadingManager with its fill bar, which starts empty.
using UnityEngine;
using UnityEngine.UI;

public static class LoadingScene
{
    public static void Build()
    {
        global::Build.Add<Camera>("Main Camera");
        GameObject canvas = global::Build.Object("Canvas");
        canvas.AddComponent<Canvas>();
        LoadingManager loading = global::Build.Add<LoadingManager>("LoadingManager", canvas.transform);
        loading.loadingFill = global::Build.Add<Image>("LoadingFill", loading.transform);
        loading.loadingFill.fillAmount = 0;
    }
}
