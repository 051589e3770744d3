/*
 * Plays an explosion attached to a target transform: the effect object is moved under the given
 * transform at zero local position and rotation, then particles, a camera shake message, an
 * optional background blur and a sound start together. A timer started with disableTime calls
 * StopEffect, which reattaches the object to the parent it had before playing, moves it off screen
 * and deactivates it. Init reads go, so Awake must have run first.
 */
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using UnityEngine;

/// <summary>
/// Visual effect for explosions with parent transform.
/// </summary>
public class ExplosionWithParentEffect : BaseFX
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
    /// Single message instance refilled on each play.
    /// </summary>
    private EG_MessageCameraShakeForcedEffect messageCameraShakeForcedEffect = new EG_MessageCameraShakeForcedEffect();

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

        // Initial parent, later overwritten by each PlayEffect before it reparents.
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
        // Cancels any pending disable timer, guarded because the core singleton may already be
        // gone.
        if (welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance() != null)
        {
            welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
        }
    }

    public override void PlayEffect(int newId, Transform newTransform)
    {
        isActive = true;

        go.SetActive(true);

        // Saved before the reparent below; StopEffect needs it to undo the move.
        parentTR = go.transform.parent;

        go.transform.parent = newTransform;
        // Zero local position and identity rotation make the effect sit exactly at the target's
        // origin and follow it while attached.
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;

        particles.Play(true);
        messageCameraShakeForcedEffect.SetData(ProjectileShakeDuration, ProjectileShakeAmount, decreaseShakeAmount, 0);
        EG_MessagesController<EG_MessageCameraShakeForcedEffect>.Post((int)GameEnums.MessageTypes.CameraShakeEffectForced, messageCameraShakeForcedEffect);

        // Skipped when blurValue is zero or negative.
        if (blurValue > 0) { welvalin.welvalin.util.EG_Singleton<InspectorStorage>.GetInstance().GetPostprocessingEffect.DoBlurEffect(blurValue, blurDuration, EG_DepthOfFieldV2Unity.BlurScreenTarget.Background); }

        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().PlaySound(explosionSounds, explosionSounds.GetVolume());

        // After disableTime seconds, 2 by default, the callback stops this instance, taken from
        // the context rather than captured.
        timerId = welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().StartTimerId(disableTime, this, (cacheAction) =>
        {
            (cacheAction.Context as ExplosionWithParentEffect).StopEffect();
        });
    }

    public override void StopEffect()
    {
        isActive = false;

        go.transform.parent = parentTR;
        go.transform.position = Constants.Static_OutsideScreenPos;

        go.SetActive(false);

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
