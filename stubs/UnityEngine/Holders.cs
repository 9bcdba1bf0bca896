// Stand-in for the Unity engine (renderers, particles, animator, audio, canvas, assets): plain data holders written for this project.
using System.Collections.Generic;

namespace UnityEngine
{
    // Asset types: blank objects the scene builders (or the placeholder step) create.
    public class Sprite : Object
    {
        internal Sprite()
        {
        }
    }

    public class AudioClip : Object
    {
        internal AudioClip()
        {
        }
    }

    public class Material : Object
    {
        internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        internal Material()
        {
        }

        // A renderer's own copy of a shared material, values included.
        internal Material(Material source)
        {
            name = source.name + " (Instance)";
            foreach (var pair in source.floats)
            {
                floats[pair.Key] = pair.Value;
            }
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }
    }

    public class Renderer : Component
    {
        private Material assigned;
        [System.NonSerialized] private bool ownsMaterial;

        public bool enabled { get; set; } = true;

        public string sortingLayerName { get; set; } = "Default";

        public int sortingOrder { get; set; }

        // Reading gives this renderer its own copy of the assigned material, so values set on it
        // change this renderer only.
        public Material material
        {
            get
            {
                if (assigned == null)
                {
                    assigned = new Material { name = "Default Material" };
                    ownsMaterial = true;
                }
                else if (!ownsMaterial)
                {
                    assigned = new Material(assigned);
                    ownsMaterial = true;
                }
                return assigned;
            }
            set
            {
                assigned = value;
                ownsMaterial = false;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;

        public bool flipX { get; set; }

        public bool flipY { get; set; }

        public Vector2 size { get; set; } = new Vector2(1f, 1f);
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        internal readonly List<Particle> particles = new List<Particle>();
        internal int maxParticles = 1000;
        internal bool isPlaying;

        public struct Particle
        {
            public float remainingLifetime { get; set; }
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            // Writes through to the system; lowering the cap drops the particles above it.
            public int maxParticles
            {
                get { return system.maxParticles; }
                set
                {
                    system.maxParticles = value < 0 ? 0 : value;
                    if (system.particles.Count > system.maxParticles)
                    {
                        system.particles.RemoveRange(system.maxParticles, system.particles.Count - system.maxParticles);
                    }
                }
            }
        }

        /// <summary>
        /// Unity's EmissionModule carries settings such as enabled and rateOverTime; this one has
        /// no members at all.
        /// </summary>
        public struct EmissionModule
        {
        }

        public MainModule main => new MainModule(this);

        public EmissionModule emission => new EmissionModule();

        public int particleCount => particles.Count;

        public void Play()
        {
            isPlaying = true;
        }

        // Stops emitting; live particles stay until cleared.
        public void Stop()
        {
            isPlaying = false;
        }

        public void Clear()
        {
            particles.Clear();
        }

        // Adds particles up to the cap; nothing is simulated, so they live until removed.
        public void Emit(int count)
        {
            for (int i = 0; i < count && particles.Count < maxParticles; i++)
            {
                particles.Add(new Particle { remainingLifetime = float.PositiveInfinity });
            }
        }

        public int GetParticles(Particle[] particles)
        {
            int n = System.Math.Min(particles.Length, this.particles.Count);
            this.particles.CopyTo(0, particles, 0, n);
            return n;
        }

        // Replaces the live particles with the first size entries; expired ones (lifetime <= 0) go.
        public void SetParticles(Particle[] particles, int size)
        {
            this.particles.Clear();
            for (int i = 0; i < size && i < particles.Length && this.particles.Count < maxParticles; i++)
            {
                if (particles[i].remainingLifetime > 0f)
                {
                    this.particles.Add(particles[i]);
                }
            }
        }
    }

    public class Animator : Behaviour
    {
        // What the scripts asked for, in order, for tests and the host to read.
        internal readonly List<string> triggers = new List<string>();
        internal readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        internal string state;

        public float speed { get; set; } = 1f;

        internal string lastTrigger => triggers.Count > 0 ? triggers[triggers.Count - 1] : null;

        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, 0f);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            // The layer and normalizedTime arguments are ignored here; Unity starts the state on
            // that layer at the given normalized time.
            state = stateName;
        }
    }

    public class AudioSource : Behaviour
    {
        private float volumeValue = 1f;
        internal bool isPlaying;
        internal readonly List<AudioClip> oneShots = new List<AudioClip>();

        public AudioClip clip { get; set; }

        public float volume
        {
            get { return volumeValue; }
            set { volumeValue = Mathf.Clamp(value, 0f, 1f); }
        }

        public float pitch { get; set; } = 1f;

        // A disabled or inactive source does not play.
        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            // The delay is ignored here and playing counts as started at once, where Unity waits
            // the given number of seconds.
            if (!isActiveAndEnabled)
            {
                return;
            }
            // isPlaying stays true here until Stop is called, while Unity clears it by itself when
            // the clip finishes.
            isPlaying = true;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (isActiveAndEnabled)
            {
                oneShots.Add(clip);
            }
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        private float alphaValue = 1f;

        public float alpha
        {
            get { return alphaValue; }
            set { alphaValue = Mathf.Clamp(value, 0f, 1f); }
        }

        public bool interactable { get; set; } = true;
    }
}
