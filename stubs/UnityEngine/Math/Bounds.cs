// Stand-in for the Unity engine (UnityEngine.Bounds): plain math written for this project.
namespace UnityEngine
{
    public struct Bounds
    {
        internal Vector3 center;

        /// <summary>
        /// The constructor is internal here, while Unity's Bounds(center, size) is public.
        /// </summary>
        internal Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 size { get; set; }

        internal Vector3 extents => size * 0.5f;
        internal Vector3 min => center - extents;
        internal Vector3 max => center + extents;

        // Points on the faces count as inside.
        public bool Contains(Vector3 point)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y
                && point.z >= lo.z && point.z <= hi.z;
        }

        internal bool Intersects(Bounds other)
        {
            Vector3 lo = min, hi = max, olo = other.min, ohi = other.max;
            return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
        }
    }
}
