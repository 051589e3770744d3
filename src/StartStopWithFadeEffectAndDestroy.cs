/*
 * Plays a particle effect with an on sound and, when stopped, fades it by cutting the particle cap
 * a fixed amount every timer tick until it reaches zero, then stops the system. Awake caches the
 * prefab's cap, which PlayEffect, StopEffect and CleanStop restore. StopEffect sets isFading and
 * starts the timer chain, and each FadeParticleSystem tick schedules the next one. PlayEffect and
 * CleanStop clear isFading, so a tick still pending from an earlier stop returns without touching
 * the cap. Unlike the other effect, this object is not marked to survive scene loads.
 */
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using UnityEngine;

public class StartStopWithFadeEffectAndDestroy : BaseFX
{
    [Header("Particle effects")]
    [SerializeField] private ParticleSystem particles;
    [Header("Sound")]
    [SerializeField] private AudioFile soundOn = default;
    [SerializeField] private AudioFile soundOff = default;
    [SerializeField] private int fadeParticlesAmount = 2;

    private bool isActive = default;
    private GameObject go;
    private Transform parentTR;
    private int maxParticles;
    private int tmpNumberOfParticles;

    private uint timerId;
    /// <summary>
    /// Set by StopEffect and cleared only by PlayEffect or CleanStop; it stays true after a fade
    /// finishes.
    /// </summary>
    private bool isFading;

    public override bool GetIsActive => isActive;

    public override void Init()
    {
        EG_Core.GetInstance().SetId(soundOn);
        EG_Core.GetInstance().SetId(soundOff);
        // Reads go, so Awake must have run first.
        parentTR = go.transform.parent;
    }

    private void Awake()
    {
        go = gameObject;
        maxParticles = particles.main.maxParticles;
        tmpNumberOfParticles = maxParticles;
    }

    private void OnDestroy()
    {
        isActive = false;
        id = -1;
        parentTR = null;
        go = null;
        particles = null;
        soundOn = null;
        soundOff = null;
    }

    public override void CleanStop()
    {
        isActive = false;
        // Clearing the flag turns any queued fade tick into a no-op.
        isFading = false;
        go.transform.parent = parentTR;
        go.transform.position = Constants.Static_OutsideScreenPos;
        ParticleSystem.MainModule particlesMain = particles.main;
        particlesMain.maxParticles = maxParticles;
        particles.Stop();
        id = -1;
    }

    public override void PlayEffect(int newId, Transform newTransform)
    {
        ParticleSystem.MainModule particlesMain = particles.main;
        particlesMain.maxParticles = maxParticles;
        tmpNumberOfParticles = maxParticles;
        // Without this, a tick left from an earlier StopEffect would lower this play's cap and
        // stop it.
        isFading = false;

        id = newId;
        isActive = true;

        particles.Play();
        EG_Core.GetInstance().PlaySound(soundOn, soundOn.GetVolume());
    }

    public override void StopEffect()
    {
        ParticleSystem.MainModule particlesMain = particles.main;
        particlesMain.maxParticles = maxParticles;
        tmpNumberOfParticles = maxParticles;
        isFading = true;
        timerId = EG_Core.GetInstance().StartTimerId(0.1f, true, this, (cacheAction) =>
        {
            (cacheAction.Context as StartStopWithFadeEffectAndDestroy).FadeParticleSystem();
        });

        id = -1;

        EG_Core.GetInstance().PlaySound(soundOff, soundOff.GetVolume());
    }

    public override void Destroy() => OnDestroy();

    private void FadeParticleSystem()
    {
        // Takes the place of cancelling the timer: a stale tick ends here and schedules nothing,
        // so the chain dies out.
        if (!isFading) return;
        tmpNumberOfParticles -= fadeParticlesAmount;
        ParticleSystem.MainModule particlesMain = particles.main;
        particlesMain.maxParticles = tmpNumberOfParticles;

        // With a cap of 10 and a step of 2 the caps go 8, 6, 4, 2, 0, so the stop comes on the
        // fifth tick.
        if (tmpNumberOfParticles > 0)
        {
            timerId = EG_Core.GetInstance().StartTimerId(0.1f, true, this, (cacheAction) =>
            {
                (cacheAction.Context as StartStopWithFadeEffectAndDestroy).FadeParticleSystem();
            });
        }
        else
        {
            // isFading is left true here; only the active state drops.
            isActive = false;
            particles.Stop();
        }
    }
}
