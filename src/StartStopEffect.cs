/*
 * Plays a particle effect with a start sound on a target transform and a stop sound when
 * StopEffect ends it. There is no timer, so it stays active until StopEffect or CleanStop is
 * called; CleanStop performs the same teardown without the stop sound.
 */
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using UnityEngine;

/// <summary>
/// Visual effect that has an starting soud and an stopping sound.
/// </summary>
public class StartStopEffect : BaseFX
{
    [Header("Particle effects")]
    [SerializeField]
    private ParticleSystem particles;
    
    [Header("Sound")]
    [SerializeField]
    private AudioFile soundOn;
    [SerializeField]
    private AudioFile soundOff;

    private bool isActive = false;
    private GameObject go;

    private Transform parentTR;

    public override bool GetIsActive
    {
        get { return isActive; }
    }

    public override void Init()
    {
        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().SetId(soundOn);
        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().SetId(soundOff);
    }

    private void Awake()
    {
        go = this.gameObject;

        // Initial parent, captured in Awake and refreshed by each PlayEffect.
        parentTR = go.transform.parent;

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

        go.transform.parent = parentTR;
        go.transform.position = Constants.Static_OutsideScreenPos;

        go.SetActive(false);

        id = -1;
    }

    public override void PlayEffect(int newId, Transform newTransform)
    {
        go.SetActive(true);

        id = newId;

        isActive = true;

        particles.Play(true);

        // Saved before reparenting so StopEffect and CleanStop can restore it.
        parentTR = go.transform.parent;

        // Assigning parent keeps the current world position; no local offset is reset.
        go.transform.parent = newTransform;

        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().PlaySound(soundOn, soundOn.GetVolume());
    }

    public override void StopEffect()
    {
        isActive = false;

        go.transform.parent = parentTR;
        go.transform.position = Constants.Static_OutsideScreenPos;

        go.SetActive(false);

        id = -1;

        // The stop sound is requested last, after the object is already parked and hidden.
        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().PlaySound(soundOff, soundOff.GetVolume());
    }

    public override void Destroy()
    {
        OnDestroy();
    }
}
