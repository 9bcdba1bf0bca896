// Stand-in for the Unity engine (UnityEngine.Rect): plain math written for this project.
namespace UnityEngine
{
    public struct Rect
    {
        internal float x;
        internal float y;
        internal float width;

        internal Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float height { get; set; }
    }
}
