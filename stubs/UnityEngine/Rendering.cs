// Stand-in for the Unity post-processing package (UnityEngine.Rendering.PostProcessing): plain data holders written for this project.
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessVolume : MonoBehaviour
    {
        private PostProcessProfile profileValue;

        public PostProcessProfile profile
        {
            get
            {
                if (profileValue == null)
                {
                    profileValue = new PostProcessProfile { name = "Profile" };
                }
                return profileValue;
            }
            set { profileValue = value; }
        }
    }

    public class PostProcessProfile : Object
    {
        internal readonly List<Object> settings = new List<Object>();

        internal PostProcessProfile()
        {
        }

        // Gives the held effect of that type, adding a default one the first time.
        public bool TryGetSettings<T>(out T outSetting) where T : Object
        {
            foreach (Object s in settings)
            {
                if (s is T found)
                {
                    outSetting = found;
                    return true;
                }
            }
            // Unlike the package, which returns false with null when the profile lacks the effect,
            // this always returns true.
            outSetting = (T)System.Activator.CreateInstance(typeof(T), true);
            settings.Add(outSetting);
            return true;
        }
    }

    public class ChromaticAberration : Object
    {
        public FloatParameter intensity = new FloatParameter();

        internal ChromaticAberration()
        {
        }
    }

    public class FloatParameter
    {
        public float value;

        internal FloatParameter()
        {
        }
    }
}
