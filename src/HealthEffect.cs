/*
 * Plays a short particle and sound effect attached to a target transform and removes it after a
 * timer. PlayEffect reparents the object, starts particles and sound, and schedules StopEffect
 * after disableTime seconds. CleanStop cancels that timer before stopping, so the scheduled
 * callback does not run StopEffect a second time later.
 */
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using UnityEngine;

/// <summary>
/// Visual effect for health pick up.
/// </summary>
public class HealthEffect : BaseFX
{
    [Header("Particle effects")]
    [SerializeField]
    private ParticleSystem particles;

    [Header("Disable effect")]
    [SerializeField]
    private float disableTime = 2.0f;

    [Header("Sound")]
    [SerializeField]
    private AudioFile sound;
    private uint timerId;

    private bool isActive = false;
    private GameObject go;

    /// <summary>
    /// Parent to restore in StopEffect; set in Init and refreshed on every play.
    /// </summary>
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
    }

    private void OnDestroy()
    {
        if (go != null)
        {
            go.SetActive(false);
        }
        parentTR = null;

        if (welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance() != null)
        {
            welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
        }

        isActive = false;
    }

    public override void PlayEffect(int newId, Transform newTransform)
    {
        isActive = true;

        id = newId;

        go.SetActive(true);

        parentTR = go.transform.parent;

        // Assigning parent keeps the world position, so unlike the explosion effects no local
        // position or rotation is reset here.
        go.transform.parent = newTransform;

        particles.Play(true);
        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().PlaySound(sound, sound.GetVolume());

        // This call passes an extra true argument that the explosion effects' StartTimerId calls
        // do not; timerId is kept for OnDestroy and CleanStop.
        timerId = welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().StartTimerId(disableTime, true, this, (cacheAction) =>
        {
            (cacheAction.Context as HealthEffect).StopEffect();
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
        // Guarded because the core singleton may be missing during teardown.
        if (welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance() != null)
        {
            welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
        }
        StopEffect();
    }
}
