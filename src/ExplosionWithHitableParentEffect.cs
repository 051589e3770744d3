/*
 * Plays an explosion attached to a target transform and, unlike the other explosion effects, also
 * drives an ExplosiveObject with a radius, damage and layer mask. PlayEffect attaches the object
 * at the target's origin and runs particles, camera shake, optional blur and sound. It then starts
 * the disable timer and finally passes the target, the play id, radius, damage and layer mask to
 * the ExplosiveObject and executes it. Init must run after Awake and before the first PlayEffect,
 * because it reads go and creates the ExplosiveObject that PlayEffect uses. StopEffect restores
 * the former parent, parks the object off screen and deactivates it.
 */
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using welvalin.game;
using UnityEngine;

/// <summary>
/// Visual effect for an exploding hitable parent transform. It will affect or hit all entities that are close to the explosion layer.
/// </summary>
public class ExplosionWithHitableParentEffect : BaseFX
{
    [Header("Layer collision")]
    [SerializeField]
    private LayerMask layerExplosion;

    [Header("Camera shake effect")]
    [SerializeField]
    private float ProjectileShakeDuration = 0.35f;
    [SerializeField]
    private float ProjectileShakeAmount = 0.2f;
    [SerializeField]
    private float decreaseShakeAmount = 0.7f;

    [Header("Sound")]
    [SerializeField]
    private AudioFile explosionSounds;
    [Header("Particles")]
    [SerializeField]
    private ParticleSystem particles;

    [Header("Disable effect")]
    [SerializeField]
    private float disableTime = 2.0f;
    [Header("Camera dizziness")]
    [SerializeField]
    private float blurValue = 1.0f;
    [SerializeField]
    private float blurDuration = 0.5f;

    /// <summary>
    /// Radius and damage are passed unchanged to ExplosiveObject.Init; damage defaults to -200 and
    /// keeps its sign as stored.
    /// </summary>
    [SerializeField]
    private float radius = 5;
    [SerializeField]
    private int damage = -200;

    private EG_MessageCameraShakeForcedEffect messageCameraShakeForcedEffect = new EG_MessageCameraShakeForcedEffect();

    /// <summary>
    /// Created once in Init and reused for every play, so it stays null until Init has run.
    /// </summary>
    private ExplosiveObject explosiveObject;
    private uint timerId;

    private bool isActive = false;
    private GameObject go;

    private Transform parentTR;


    public override bool GetIsActive
    {
        get { return isActive; }
    }

    public override void Init()
    {
        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().SetId(explosionSounds);
        explosiveObject = new ExplosiveObject();

        parentTR = go.transform.parent;
    }

    private void Awake()
    {
        go = this.gameObject;
    }

    private void OnDestroy()
    {
        messageCameraShakeForcedEffect = null;

        isActive = false;
        if (go != null)
        {
            go.SetActive(false);
        }

        parentTR = null;
        go = null;
        particles = null;
        explosiveObject = null;

        if (welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance() != null)
        {
            welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
        }
    }

    public override void PlayEffect(int newId, Transform newTransform)
    {
        isActive = true;

        go.SetActive(true);

        // Remembered before reparenting so StopEffect can restore it.
        parentTR = go.transform.parent;

        go.transform.parent = newTransform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;

        particles.Play(true);
        messageCameraShakeForcedEffect.SetData(ProjectileShakeDuration, ProjectileShakeAmount, decreaseShakeAmount, 0);
        EG_MessagesController<EG_MessageCameraShakeForcedEffect>.Post((int)GameEnums.MessageTypes.CameraShakeEffectForced, messageCameraShakeForcedEffect);

        // Blur is only requested when blurValue is above zero.
        if (blurValue > 0) { welvalin.welvalin.util.EG_Singleton<InspectorStorage>.GetInstance().GetPostprocessingEffect.DoBlurEffect(blurValue, blurDuration, EG_DepthOfFieldV2Unity.BlurScreenTarget.Background); }

        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().PlaySound(explosionSounds, explosionSounds.GetVolume());

        timerId = welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().StartTimerId(disableTime, this, (cacheAction) =>
        {
            (cacheAction.Context as ExplosionWithHitableParentEffect).StopEffect();
        });

        // id is set from newId here, so the value cast here is the id of this play.
        id = newId;
        // The explosive receives newTransform, the same transform the effect was just attached to,
        // along with the id cast to uint.
        explosiveObject.Init(newTransform, (uint)id, radius, damage, layerExplosion);
        // Execute is called immediately in PlayEffect, not from the timer callback, so it happens
        // at play time.
        explosiveObject.Execute();
    }

    public override void StopEffect()
    {
        isActive = false;

        go.transform.parent = parentTR;
        go.transform.position = Constants.Static_OutsideScreenPos;

        go.SetActive(false);

        // -1 marks that no play id is held.
        id = -1;
    }

    public override void Destroy()
    {
        OnDestroy();
    }

    public override void CleanStop()
    {
        StopEffect();
    }
}
