/*
 * Runs a charging effect on a target transform that grows two particle systems over time and ends
 * with an explosion sound and a completion message. PlayEffect attaches the object, starts the
 * particles and the charging sound, and schedules OnFinishEffect 0.2 seconds before durationTime
 * ends. While active, Update raises both core systems' start size and scale toward their end
 * values over the charging wave's start delay. OnFinishEffect swaps the sounds, stops the effect
 * and posts the finished play id.
 */
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Visual effect for boss shield charging effect.
/// </summary>
public class SequenceChildrenEffect : BaseFX
{
    [Header("Particle effects")]
    [SerializeField]
    private ParticleSystem particles;
    [SerializeField]
    private ParticleSystem coreBall;
    [SerializeField]
    private ParticleSystem coreElecticSparks;
    [SerializeField]
    private ParticleSystem chargingWave;
    [SerializeField]
    private float growingValueStart1 = 3;
    [SerializeField]
    private float growingValueEnd1 = 17;
    [SerializeField]
    private float growingValueStart2 = 3;
    [SerializeField]
    private float growingValueEnd2 = 15;
    /// <summary>
    /// Read once in Awake into loopTime, which bounds both the growth window in Update and the
    /// finish timer.
    /// </summary>
    [SerializeField]
    private float durationTime = 4f;

    [Header("Sound")]
    [SerializeField]
    private AudioFile soundOn;
    [SerializeField]
    private AudioFile soundExplosion;

    private bool isActive = false;
    private GameObject go;

    private Transform parentTR;

    /// <summary>
    /// Seconds since the current play started; reset to 0 by StopEffect.
    /// </summary>
    private float localtime;
    private float loopTime;
    private float chargingTime;

    private Transform coreBallTransform;
    private Transform coreElecticSparksTransform;

    public override bool GetIsActive
    {
        get { return isActive; }
    }

    public override void Init()
    {
        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().SetId(soundOn);
        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().SetId(soundExplosion);
    }

    private void Awake()
    {
        go = this.gameObject;

        // Growth lasts as long as the charging wave's start delay, so the cores reach full size
        // when the wave's delay runs out.
        chargingTime = chargingWave.main.startDelayMultiplier;
        loopTime = durationTime;

        coreBallTransform = coreBall.transform;
        coreElecticSparksTransform = coreElecticSparks.transform;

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
        soundExplosion = null;
    }

    /// <summary>
    /// Same teardown as StopEffect except that core scales and localtime are left as they are.
    /// </summary>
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

        parentTR = go.transform.parent;

        go.transform.parent = newTransform;

        particles.Play(true);

        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().PlaySound(soundOn, soundOn.GetVolume());
        // With the default durationTime of 4 the finish fires after 3.8 seconds; this timer's id
        // is not stored.
        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().StartTimer(loopTime - 0.2f, this, (cacheAction) => (cacheAction.Context as SequenceChildrenEffect).OnFinishEffect());
    }

    public override void StopEffect()
    {
        isActive = false;

        go.transform.parent = parentTR;
        go.transform.position = Constants.Static_OutsideScreenPos;

        go.SetActive(false);

        coreBallTransform.localScale = Vector3.one;
        coreElecticSparksTransform.localScale = Vector3.one;

        localtime = 0;

        id = -1;
    }

    public override void Destroy()
    {
        OnDestroy();
    }

    private void Update()
    {
        if (!isActive)
        {
            return;
        }

        localtime += Time.deltaTime;

        // Growth updates stop after loopTime, leaving the last sizes in place until StopEffect.
        if (localtime <= loopTime)
        {
            // InverseLerp clamps to 0..1: with chargingTime 2 and localtime 1, value is 0.5,
            // giving a coreBall start size of 10, a sparks start size of 9 and a scale of 2; past
            // 2 seconds everything stays at the end values.
            float value = Mathf.InverseLerp(0, chargingTime, localtime);

            // MainModule is a struct view onto the system, so assigning through the local copy
            // still changes coreBall.
            ParticleSystem.MainModule main1 = coreBall.main;
            main1.startSize = Mathf.Lerp(growingValueStart1, growingValueEnd1, value);
            coreBallTransform.localScale = Vector3.one * Mathf.Lerp(1f, 3f, value);

            ParticleSystem.MainModule main2 = coreElecticSparks.main;
            main2.startSize = Mathf.Lerp(growingValueStart2, growingValueEnd2, value);
            coreElecticSparksTransform.localScale = Vector3.one * Mathf.Lerp(1f, 3f, value);
        }
    }

    private void OnFinishEffect()
    {
        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().StopSound(soundOn);
        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().PlaySound(soundExplosion, soundExplosion.GetVolume());

        // Read before StopEffect, which resets id to -1.
        uint finishedId = (uint)id;

        StopEffect();

        // A new message is created on each finish, unlike the reused shake messages of the
        // explosion effects.
        EG_MessageBossShieldAttackDone messageBossShieldAttackDone = new EG_MessageBossShieldAttackDone();
        messageBossShieldAttackDone.SetData(finishedId);
        EG_MessagesController<EG_MessageBossShieldAttackDone>.Post((int)GameEnums.MessageTypes.ShieldAttackDone, messageBossShieldAttackDone);
    }
}
