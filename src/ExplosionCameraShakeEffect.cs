/*
 * Plays a pooled explosion that also shakes the camera, blurs the background and plays a sound,
 * then hides itself after a fixed time. PlayEffect attaches the object to the given transform at
 * zero local offset, starts the particles and posts a reused shake message. It then requests the
 * blur and sound and starts a timer whose callback calls StopEffect. StopEffect returns the object
 * to the parent it had before playing, parks it off screen and deactivates it. Awake must run
 * before Init, since Init reads the parent through go.
 */
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using UnityEngine;

/// <summary>
/// Visual effect that triggers a camera shake and also trigger an effect.
/// </summary>
public class ExplosionCameraShakeEffect : BaseFX
{

    [Header("Camera shake effect")]
    [SerializeField]
    private float projectileShakeDuration = 0.35f;
    [SerializeField]
    private float projectileShakeAmount = 0.2f;
    [SerializeField]
    private float decreaseShakeAmount = 0.7f;

    [Header("Particle effects")]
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

    [Header("Sound")]
    [SerializeField]
    private AudioFile sound;

    /// <summary>
    /// One message instance is kept and refilled by SetData on each play rather than created per
    /// play.
    /// </summary>
    private EG_MessageCameraShakeForcedEffect messageCameraShakeForcedEffect = new EG_MessageCameraShakeForcedEffect();

    /// <summary>
    /// Id of the disable timer, kept so OnDestroy can cancel a pending StopEffect callback.
    /// </summary>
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
        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().SetId(sound);
        parentTR = go.transform.parent;
    }

    private void Awake()
    {
        go = this.gameObject;

        // Keeps the effect object alive across scene loads.
        DontDestroyOnLoad(this.gameObject);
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
        sound = null;

        // The core singleton is checked first because it may already be gone when this object is
        // destroyed.
        if (welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance() != null)
        {
            welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
        }
    }

    public override void PlayEffect(int newId, Transform newTransform)
    {
        go.SetActive(true);

        id = newId;

        isActive = true;

        // Captured before reparenting so StopEffect can put the object back under its previous
        // parent.
        parentTR = go.transform.parent;

        go.transform.parent = newTransform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;

        particles.Play(true);

        messageCameraShakeForcedEffect.SetData(projectileShakeDuration, projectileShakeAmount, decreaseShakeAmount, 0);
        EG_MessagesController<EG_MessageCameraShakeForcedEffect>.Post((int)GameEnums.MessageTypes.CameraShakeEffectForced, messageCameraShakeForcedEffect);

        welvalin.welvalin.util.EG_Singleton<InspectorStorage>.GetInstance().GetPostprocessingEffect.DoBlurEffect(blurValue, blurDuration, EG_DepthOfFieldV2Unity.BlurScreenTarget.Background);

        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().PlaySound(sound, sound.GetVolume());

        // After disableTime seconds, 2 by default, the callback recovers this instance from the
        // context and stops it, without capturing this.
        timerId = welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().StartTimerId(disableTime, this, (cacheAction) =>
        {
            (cacheAction.Context as ExplosionCameraShakeEffect).StopEffect();
        });
    }

    public override void StopEffect()
    {
        isActive = false;

        go.transform.parent = parentTR;
        // Parking off screen keeps the inactive object out of view once it is back under its old
        // parent.
        go.transform.position = Constants.Static_OutsideScreenPos;

        go.SetActive(false);

        // -1 marks the effect as holding no play id.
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
