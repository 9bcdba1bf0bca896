// Stand-in for the Unity engine (Camera): an orthographic camera that maps screen points to the
// world, written for this project. Nothing is rendered.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unit = 2 * orthographicSize / Screen.height;
            return transform.position
                + transform.right * ((position.x - Screen.width / 2f) * unit)
                + transform.up * ((position.y - Screen.height / 2f) * unit)
                + transform.forward * position.z;
        }

        internal Vector3 WorldToScreenPoint(Vector3 world)
        {
            float unit = 2 * orthographicSize / Screen.height;
            Vector3 d = world - transform.position;
            return new Vector3(Screen.width / 2f + Vector3.Dot(d, transform.right) / unit, Screen.height / 2f + Vector3.Dot(d, transform.up) / unit, Vector3.Dot(d, transform.forward));
        }

        // The first enabled camera in an active object.
        internal static Camera Main
        {
            get
            {
                foreach (Camera c in Engine.cameras)
                {
                    if (!c.destroyed && c.isActiveAndEnabled) return c;
                }
                return null;
            }
        }
    }
}
