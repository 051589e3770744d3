/*
 * Drives a character's visuals. It forwards health, shield, stamina and hit values to an optional
 * HUD view, plays sounds through the EG_Core singleton, and posts effect messages. Awake caches
 * the transform and registers every audio file with EG_Core, and Start hides the build-up effects,
 * records the pivot's starting rotation and turns off the trails. IOnReset later undoes play-time
 * changes: it restarts the HUD, zeroes each renderer's dissolve value, restores the shield parts
 * and puts the pivot back to its starting rotation. Two message objects are created once and
 * refilled for each healing, death or electric effect.
 */
using System;
using welvalin.welvalin.game;
using UnityEngine;
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using static GameEnums;

public class CharacterVisualsGameobject : MonoBehaviour, IUpdateTimedSystems {
	[SerializeField] private HUDViewUI hudViewUI;
	/// <summary>
	/// Added to the transform position in GetCenterTransformPosition: with an offset of (0,2,0), a
	/// character at (5,0,3) reports (5,2,3).
	/// </summary>
	[SerializeField] private Vector3 aboveHeadPosition = Vector3.zero;
	[SerializeField] private uint score;

	[SerializeField] private Transform rotationPivotTR = null;

	[Header("Death parameters")] 
	[Tooltip("The higher the value the faster the effect will be")]
	[SerializeField]
	private float dissolveSpeed = 0.5f;

	[SerializeField] private WeaponVisualEffect buildUpEffect;
	[SerializeField] private WeaponVisualEffect buildUp2Effect;

	[Tooltip("Check id in GameEnums"), SerializeField]

	private MessageTypes DeathEffectId = MessageTypes.Empty;

	[Tooltip("Check id in GameEnums, what specific effect is this, for example explosionGrenadeFX"),
	 SerializeField]
	private MessageTypes effectTypeId = MessageTypes.Empty;

	[Tooltip("Check id in GameEnums, what group belongs this, for example explosionFX"), SerializeField]
	private MessageTypes effectGroupTypeId = MessageTypes.Empty;

	[Tooltip("Check id in GameEnums"), SerializeField]
	private MessageTypes electricChargeEffectId = MessageTypes.Empty;

	[Header("Shield effect")] [SerializeField]
	private ShieldVisualsGameobject shieldVisualsGameobject = null;


	[Header("Trail objects")] [SerializeField]
	private TrailsFX.TrailEffect[] trailEffects = null;

	/// <summary>
	/// RestoreShaders walks these renderers, and GetRenderers exposes them to other code.
	/// </summary>
	[SerializeField] private Renderer[] renderers;

	[Header("Sound")] [SerializeField] private AudioFile hitSound = null;
	[SerializeField] private AudioFile deadSound = null;
	[SerializeField] private AudioFile soundAction = null;
	[SerializeField] private AudioFile soundSecondaryAction = null;

	[SerializeField] private AudioFile[] soundsTargetDetected;
	[SerializeField] private AudioFile[] soundsAlarmDetected;
	[SerializeField] private AudioFile[] soundsAlertDetected;
	[SerializeField] private AudioFile[] soundsIntro;

	/// <summary>
	/// Set in Awake; the center position and all effect-posting methods read it, so they need Awake
	/// to have run first.
	/// </summary>
	private Transform tr = null;

	/// <summary>
	/// These indices are advanced before each use, so the first play picks index 1. With three
	/// clips the order is 1, 2, 0, 1…; with one clip it is always 0.
	/// </summary>
	private int soundDetectedUsed = 0;
	private int soundAlarmUsed = 0;
	private int soundAlertUsed = 0;

	/// <summary>
	/// The same instances are refilled on every post; messageDeathFX is shared by the death and
	/// electric effects.
	/// </summary>
	private EG_MessageFX messageFX = new EG_MessageFX();
	private EG_MessageFX messageDeathFX = new EG_MessageFX();

	private Quaternion initialRotation = Quaternion.identity;

	public ShieldVisualsGameobject GetShieldVisuals => shieldVisualsGameobject;
	public uint GetScore => score;
	public Vector3 GetCenterTransformPosition => tr.position + aboveHeadPosition;
	public Transform GetRotationPivot => rotationPivotTR;
	public int GetEffectTypeId => (int) effectTypeId;
	public int GetEffectGroupTypeId => (int) effectGroupTypeId;
	public int GetDeathTypeId => (int) DeathEffectId;
	public TrailsFX.TrailEffect[] GetTrails => trailEffects;


	private void Awake() {
		tr = transform;

		// Each audio file is passed to SetId once here, before any Play method uses it; the loops
		// read Length directly, so the arrays must exist.
		EG_Singleton<EG_Core>.GetInstance().SetId(hitSound);
		EG_Singleton<EG_Core>.GetInstance().SetId(deadSound);
		EG_Singleton<EG_Core>.GetInstance().SetId(soundAction);
		EG_Singleton<EG_Core>.GetInstance().SetId(soundSecondaryAction);

		for (int i = 0; i < soundsTargetDetected.Length; i++)
			EG_Singleton<EG_Core>.GetInstance().SetId(soundsTargetDetected[i]);

		for (int i = 0; i < soundsAlarmDetected.Length; i++)
			EG_Singleton<EG_Core>.GetInstance().SetId(soundsAlarmDetected[i]);

		for (int i = 0; i < soundsAlertDetected.Length; i++)
			EG_Singleton<EG_Core>.GetInstance().SetId(soundsAlertDetected[i]);

		for (int i = 0; i < soundsIntro.Length; i++)
			EG_Singleton<EG_Core>.GetInstance().SetId(soundsIntro[i]);
	}

	/// <summary>
	/// Start runs after Awake, so tr is already cached when later methods use it.
	/// </summary>
	void Start() {
		if (buildUpEffect != null)
			buildUpEffect.Hide();

		if (buildUp2Effect != null)
			buildUp2Effect.Hide();

		// The local rotation is captured once here so IOnReset can undo any rotation applied to
		// the pivot later.
		if (rotationPivotTR != null)
			initialRotation = rotationPivotTR.localRotation;

		// Trails start disabled; nothing in this class turns them back on, and GetTrails hands
		// them out.
		for (int i = 0; i < trailEffects.Length; i++)
			trailEffects[i].enabled = false;
	}

	/// <summary>
	/// IDestroy also routes here; after it runs, the message objects are null, so the
	/// effect-posting methods must not be called.
	/// </summary>
	private void OnDestroy() {
		messageFX = null;
		messageDeathFX = null;
	}

	/// <summary>
	/// Hides only the build-up effects again, leaving the rotation, trails and HUD as they are.
	/// </summary>
	public void Init() {
		if (buildUpEffect != null)
			buildUpEffect.Hide();

		if (buildUp2Effect != null)
			buildUp2Effect.Hide();
	}

	public void IDestroy() {
		OnDestroy();
	}

	/// <summary>
	/// Restores the HUD, then the dissolve values, then the shield parts, then the pivot rotation;
	/// the shield and pivot are skipped when unassigned.
	/// </summary>
	public void IOnReset() {
		RestartHudViewUI();
		RestoreShaders();

		if (shieldVisualsGameobject != null)
			shieldVisualsGameobject.IOnReset();

		if (rotationPivotTR != null)
			rotationPivotTR.localRotation = initialRotation;
	}

	/// <summary>
	/// These interface members do nothing here.
	/// </summary>
	public void IOnUpdate(float time = 0f) {
	}

	public void IOnGamePaused(bool ispaused) {
	}

	/// <summary>
	/// This and the HUD methods below return silently when no HUD view is assigned.
	/// </summary>
	public void InitHudViewUI(Camera gamecamera) {
		if (hudViewUI == null)
			return;

		hudViewUI.Init(gamecamera);
	}

	public void RestartHudViewUI() {
		if (hudViewUI == null)
			return;

		hudViewUI.Restart();
	}

	public void ShowHudViewUI() {
		if (hudViewUI == null)
			return;

		hudViewUI.Show();
	}

	public void HideHudViewUI() {
		if (hudViewUI == null)
			return;

		hudViewUI.Hide();
	}

	public void UseStaminaHudViewUI(float timerDeplete, float timerRefill, Action onfinished) {
		if (hudViewUI == null)
			return;

		hudViewUI.UseStamina(timerDeplete, timerRefill, onfinished);
	}

	public void SetHealthValue(int value, int maxvalue, bool withAnimation = true, Action onfinished = null) {
		if (hudViewUI == null)
			return;

		hudViewUI.SetHealthValue(value, maxvalue, withAnimation, onfinished);
	}

	public void SetShieldValue(int value, int maxvalue) {
		if (hudViewUI == null)
			return;

		hudViewUI.SetShieldValue(value, maxvalue);
	}

	public void SetHit(int value) {
		if (hudViewUI == null)
			return;

		// The ShowDamage option is read on every call, so changing the option affects the next hit
		// at once.
		if (!EG_Singleton<DataDDBB>.GetInstance().GetDataOptions.ShowDamage)
			return;

		hudViewUI.SetHitValue(value);
	}

	public void ShowShield() {
		if (shieldVisualsGameobject != null)
			shieldVisualsGameobject.ShowShield();
	}

	public void HideShield() {
		if (shieldVisualsGameobject != null)
			shieldVisualsGameobject.HideAllShield();
	}

	public void ShowHealth() {
		// The healing effect is placed 1.5 units above the transform: a character at y=2 shows it
		// at y=3.5.
		messageFX.SetData((int) MessageTypes.HealingEffectFX,
		                  new Vector3(tr.position.x, tr.position.y + 1.5f, tr.position.z), tr);
		EG_MessagesController<EG_MessageFX>.Post((int) MessageTypes.HealingEffectFX, messageFX);
	}

	public void ShowDisabledEffect() {
	}

	public void HideDisabledEffect() {
	}

	/// <summary>
	/// buildUpEffect has no null check, so it must be assigned; only the second effect is optional.
	/// GetBuildUp2EffectDuration does not check it either.
	/// </summary>
	public void ShowBuildUpEffect() {
		buildUpEffect.Show();

		if (buildUp2Effect != null)
			buildUp2Effect.Show();
	}

	public float GetBuildUpEffectDuration => buildUpEffect.EffectDuration;

	public float GetBuildUp2EffectDuration => buildUp2Effect.EffectDuration;

	/// <summary>
	/// Each play method passes the file's own volume, so the matching AudioFile must be assigned.
	/// </summary>
	public void PlayGetHitSound() {
		EG_Singleton<EG_Core>.GetInstance().PlaySound(hitSound, hitSound.GetVolume());
	}

	public void PlayDeadSound() {
		EG_Singleton<EG_Core>.GetInstance().PlaySound(deadSound, deadSound.GetVolume());
	}

	public void PlaySoundAction() {
		EG_Singleton<EG_Core>.GetInstance().PlaySound(soundAction, soundAction.GetVolume());
	}

	public void PlaySoundSecondaryAction() {
		EG_Singleton<EG_Core>.GetInstance().PlaySound(soundSecondaryAction, soundSecondaryAction.GetVolume());
	}

	/// <summary>
	/// An out-of-range id is ignored: with two intro clips, id 2 or -1 plays nothing.
	/// </summary>
	public void PlaySoundIntro(int id) {
		if (soundsIntro.Length == 0)
			return;

		if (id < 0 || id >= soundsIntro.Length)
			return;

		EG_Singleton<EG_Core>.GetInstance().PlaySound(soundsIntro[id], soundsIntro[id].GetVolume());
	}

	public void PlayDetectedSound() {
		if (soundsTargetDetected.Length == 0)
			return;

		// Cycles through the clips: with Length 2 and the index at 1, (1+1)%2 gives 0.
		soundDetectedUsed = (soundDetectedUsed + 1) % (soundsTargetDetected.Length);

		EG_Singleton<EG_Core>.GetInstance().PlaySound(soundsTargetDetected[soundDetectedUsed],
		                                              soundsTargetDetected[soundDetectedUsed].GetVolume());
	}

	public void PlayAlertSound() {
		if (soundsAlertDetected.Length == 0)
			return;

		soundAlertUsed = (soundAlertUsed + 1) % (soundsAlertDetected.Length);

		EG_Singleton<EG_Core>.GetInstance().PlaySound(soundsAlertDetected[soundAlertUsed],
		                                              soundsAlertDetected[soundAlertUsed].GetVolume());
	}

	public void PlayAlarmSound() {
		if (soundsAlarmDetected.Length == 0)
			return;

		soundAlarmUsed = (soundAlarmUsed + 1) % (soundsAlarmDetected.Length);

		EG_Singleton<EG_Core>.GetInstance().PlaySound(soundsAlarmDetected[soundAlarmUsed],
		                                              soundsAlarmDetected[soundAlarmUsed].GetVolume());
	}

	
	public void PlayRandomWarningEnemySound() {
		// The integer Range excludes its upper bound, so this yields 0 to 3. Both 0 and 1 play the
		// detected sound (half the time), while alarm and alert each get a quarter.
		int rng = UnityEngine.Random.Range(0, 4);

		switch (rng) {
			case 1:
				PlayDetectedSound();
				break;

			case 2:
				PlayAlarmSound();
				break;

			case 3:
				PlayAlertSound();
				break;

			default:
				PlayDetectedSound();
				break;
		}
	}
	
	public void SetDeathFX() {
		// Placed 1.6 units along the forward direction: at the origin facing +z, the effect spawns
		// at (0,0,1.6).
		messageDeathFX.SetData((int) DeathEffectId, tr.position + (tr.forward * 1.6f), tr);
		EG_MessagesController<EG_MessageFX>.Post((int) DeathEffectId, messageDeathFX);
	}

	public void SetElectricFX() {
		// Reuses the death message object, so it overwrites any data the death effect put there.
		messageDeathFX.SetData((int) electricChargeEffectId, tr.position, tr);
		EG_MessagesController<EG_MessageFX>.Post((int) electricChargeEffectId, messageDeathFX);
	}

	#region IDissolveObject

	public void RestoreShaders() {
		// Renderer.material returns a per-renderer material instance, so zeroing _DissolveAmount
		// does not change the shared material asset.
		for (int i = 0; i < renderers.Length; i++)
			renderers[i].material.SetFloat("_DissolveAmount", 0f);
	}

	public Renderer[] GetRenderers => renderers;

	public float GetDissolveSpeed => dissolveSpeed;

	#endregion
}
