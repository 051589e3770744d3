/*
 * Plays an explosion where the effect object already stands: particles, a camera shake message, an
 * optional background blur and a sound, then deactivates itself after disableTime seconds through
 * a timer. Unlike the parented explosion effects it never changes the object's parent or position,
 * so it plays at whatever position the object already has. StopEffect only deactivates the object
 * and clears id.
 */
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using UnityEngine;

/// <summary>
/// Visual effect for explosions.
/// </summary>
public class ExplosionEffect : BaseFX
{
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
    /// Reused for every play; SetData overwrites its fields each time.
    /// </summary>
    private EG_MessageCameraShakeForcedEffect messageCameraShakeForcedEffect = new EG_MessageCameraShakeForcedEffect();
    private uint timerId;

    private bool isActive = false;
    private GameObject go;

    public override bool GetIsActive
    {
        get { return isActive; }
    }

    public override void Init()
    {
        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().SetId(explosionSounds);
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

        // Guards the timer cancel in case the core singleton no longer exists during teardown.
        if (welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance() != null)
        {
            welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
        }
    }

    public override void PlayEffect(int newId, Transform newTransform)
    {
        go.SetActive(true);

        isActive = true;

        particles.Play(true);
        messageCameraShakeForcedEffect.SetData(ProjectileShakeDuration, ProjectileShakeAmount, decreaseShakeAmount, 0);
        EG_MessagesController<EG_MessageCameraShakeForcedEffect>.Post((int)GameEnums.MessageTypes.CameraShakeEffectForced, messageCameraShakeForcedEffect);

        // A blurValue of zero or less skips the blur request entirely.
        if (blurValue > 0) { welvalin.welvalin.util.EG_Singleton<InspectorStorage>.GetInstance().GetPostprocessingEffect.DoBlurEffect(blurValue, blurDuration, EG_DepthOfFieldV2Unity.BlurScreenTarget.Background); }

        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().PlaySound(explosionSounds, explosionSounds.GetVolume());

        // timerId is kept so OnDestroy can cancel the pending StopEffect if the object is
        // destroyed first; the callback gets the instance back from the context passed as this.
        timerId = welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().StartTimerId(disableTime, this, (cacheAction) =>
        {
            (cacheAction.Context as ExplosionEffect).StopEffect();
        });
    }

    public override void StopEffect()
    {
        go.SetActive(false);

        isActive = false;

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
