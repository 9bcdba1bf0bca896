/*
 * Shows the magic stone count as particles around a hovering sprite, with at most 50 particles,
 * and opens the research tree when used. Start caches the particle modules, syncs the particles to
 * the current stones and starts the hover loop. After that, UpdateMaxParticles is what brings the
 * particles back in line with the stones.
 */
using UnityEngine;
using DG.Tweening;
using Tween = DG.Tweening.Tween;

public class Arcanist : Building, IUsable
{
    public ParticleSystem particle;
    private ParticleSystem.MainModule mainModule;
    private ParticleSystem.EmissionModule emissionModule;
    private Tween tween;

    // Start is called before the first frame update
    private void Start()
    {
        mainModule = particle.main;
        emissionModule = particle.emission;

        UpdateMaxParticles();
        Hover();

        Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Arcanist, 1);
    }

    /// <summary>
    /// When stones exceed the cap, it raises the cap to at most 50 and emits the gap: a cap of 10
    /// with 25 stones gives a cap of 25 and 15 new particles. Otherwise it trims live particles
    /// down to the stone count and lowers the cap: 30 live with 20 stones keeps the first 20 and
    /// sets the cap to 20.
    /// </summary>
    public void UpdateMaxParticles()
    {
        int previousMaxParticles;

        if (Manager.instance.stats.currentMagicStones > mainModule.maxParticles)
        {
            previousMaxParticles = mainModule.maxParticles;

            mainModule.maxParticles = Mathf.Min(50, Manager.instance.stats.currentMagicStones);
            particle.Emit(Mathf.Abs(previousMaxParticles - Manager.instance.stats.currentMagicStones));
        }
        else
        {
            ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particle.particleCount];
            int size = particle.GetParticles(particles);

            // The surplus is counted among the live particles, so a cap far above them trims none.
            int diff = Mathf.Max(0, size - Manager.instance.stats.currentMagicStones);
            for (int i = 0; i < diff; i++)
            {
                particles[size - (i + 1)].remainingLifetime = -1;
            }

            particle.SetParticles(particles, size - diff);
            mainModule.maxParticles = Mathf.Min(50, Manager.instance.stats.currentMagicStones);
        }
    }

    private void Hover()
    {
        // Killing the old tween first lets Hover restart without two loops driving the same
        // position.
        tween.Kill();
        spriteRenderer.transform.localPosition = new Vector3(0, 0.05f, 0);
        tween = spriteRenderer.transform.DOLocalMoveY(-0.05f, 3f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
    }

    public void Use()
    {
        Manager.instance.HideInfos();
        Manager.instance.OpenResearchTree();
    }

    private void OnDestroy()
    {
        tween.Kill();
        // Clearing this slot lets BuildingsManager.Validate accept a new Arcanist.
        Manager.instance.buildingsManager.currentArcanist = null;
    }
}
