// Stand-in for the Unity engine (SceneManager, AsyncOperation): scene switches that run the host's
// scene builders, written for this project.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation(sceneName);
            Engine.pendingLoad = op;
            return op;
        }
    }
}

namespace UnityEngine
{
    // Progress rises to 0.9 over a few frames; the scene switches once activation is allowed.
    public class AsyncOperation
    {
        private readonly string sceneName;

        internal AsyncOperation(string sceneName)
        {
            this.sceneName = sceneName;
        }

        public float progress { get; private set; }

        public bool isDone { get; private set; }

        public bool allowSceneActivation { get; set; } = true;

        internal void Tick()
        {
            progress = System.Math.Min(0.9f, progress + 0.15f);
            if (progress >= 0.9f && allowSceneActivation)
            {
                progress = 1;
                isDone = true;
                Engine.pendingLoad = null;
                Engine.LoadScene(sceneName);
            }
        }
    }
}
