// Stand-in for the Unity engine (UnityEngine.Rect): plain math written for this project.
namespace UnityEngine
{
    public struct Rect
    {
        public float height { get; set; }
    }
}
