/*
 * Shows a poison particle effect and sound attached to a target transform until something calls
 * StopEffect or CleanStop; no timer ends it.
 */
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using UnityEngine;

/// <summary>
/// Visual effect for being poisoned by hitting some toxic component.
/// </summary>
public class PoisonEffect : BaseFX
{
    [Header("Particle effects")]
    [SerializeField]
    private ParticleSystem particles;
    [Header("Sound")]
    [SerializeField]
    private AudioFile sound;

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

        // Keeps the object across scene loads.
        DontDestroyOnLoad(this.gameObject);
    }

    private void OnDestroy()
    {
        isActive = false;
        if (go != null)
        {
            go.SetActive(false);
        }
        parentTR = null;
    }

    public override void PlayEffect(int newId, Transform newTransform)
    {
        go.SetActive(true);

        id = newId;

        isActive = true;

        particles.Play(true);

        // Saved before reparenting so StopEffect can restore it.
        parentTR = go.transform.parent;

        // Assigning parent keeps the current world position; no local position or rotation is
        // reset.
        go.transform.parent = newTransform;

        // The sound is requested once at start; StopEffect does not touch it.
        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().PlaySound(sound, sound.GetVolume());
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
