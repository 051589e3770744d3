/*
 * Groups the game's shared enums as nested types of one class: message identifiers in explicit
 * numeric bands, plus difficulty, flow, AI, bullet, attribute and controller button kinds. Members
 * without an explicit value take the previous value plus one, so each band counts up from its
 * anchor. Most enums end with Max, whose value equals the number of members before it.
 */
using System;

public class GameEnums
{
	public enum MessageTypes {
		/// <summary>
		/// Empty is 0 and Shoot 1; value 2 has no member.
		/// </summary>
		Empty,
		Shoot = 1,
		/// <summary>
		/// From this anchor EnableDisableObjects is 4 and SoundChanged 7; a member added after
		/// SoundChanged would get 8 and equal PartBossDestroyed, since C# allows duplicate enum
		/// values.
		/// </summary>
		EnableDisableControls = 3,
		EnableDisableObjects,
		SetRollingBoostSpeed,
		SkipTutorialStep,
		SoundChanged,

		PartBossDestroyed = 8,
		PartBossDestroyedStunned,
		PartBossRestored,
		BossActivate,
		BossReady,
		BossSecondaryAttack,
		ShootDone,
		SecondaryShootDone,
		BossSecondaryAttackDone,
		ChangeAiState,
		TriggerGameAction,
		/// <summary>
		/// LevelComplete works out to 19, directly below the explicit 20 that follows.
		/// </summary>
		LevelComplete,

		HitCharacterWithModifierReceived = 20,
		HitCharacterReceived,
		ExplosiveModifier = 23,

		SpawnEnemy = 41,
		RemoveEnemy,
		PlayerDead,
		/// <summary>
		/// GameOver is pinned to 46 and Interaction to 48, so 44, 45 and 47 have no member;
		/// BossDead ends up at 55.
		/// </summary>
		GameOver = 46,
		Interaction = 48,
		Pickup,
		TotalEnemies,
		OpenDoorContents,
		PlayerShoot,
		Objectives,
		RemoveEnemyFromScene,
		BossDead,

		Fx = 107,
		SpawnFXSilent = 108,
		StopFx,
		SlowDownFX,
		BloodFX,
		MetallicFX,
		BossChargeExplosion,
		SpawnFX,
		StunFX,
		AcidFX,
		StunFXHit,
		BossInPhaseFX,
		BossInvulnerableFX,
		ExplosionsGroupFX,
		ExplosionBigFX,
		ExplosionNormalFX,
		ExplosionSmallFX,
		ExplosiveHitFX,
		ExplosionNotGrounded,
		ExplosionMultiple, 
		SmashGroundFX,
		HitFX = 150,
		EmptyHitFX,
		WallHitFX,
		PoisonEffectFX,
		PoisonHitFX,
		HealingEffectFX,
		SmokeDestroyedObject,
		CharacterGotHitFX = 160,
		MetallicGotHitFX,
		PlayersGotHitFX,
		ElectricChargeFX,
		DestroyedPartFX,
		BuildUpCharge,
		CharacterTeleportFX,

		DeathFX = 180,
		DeathRobotsFX,
		DeathCharactersFX,
		DeathSpawnersFX,
		DeathPartFX, 
		DeathBossFX,
		CameraShakeEffect,
		CameraShakeEffectForced,

		// UI
		ReloadAmmoUI = 300,
		UpdatePlayerUI,
		UpdateCoinsUI,
		UpdateAmmoUI,
		UpdateSecondaryAmmoUI,
		UpdateAmmoTypeUI,
		/// <summary>
		/// Skipping 306 leaves UpdateAmmoTypeUI at 305 and UpdateObjectiveUI at 307; the explicit
		/// 318, 322 and 323 below match the values the run reaches anyway.
		/// </summary>
		UpdateObjectiveUI = 307,
		PickedUpKeyUI,
		PickedUpObjectUI,
		MissionCompletedUI,
		MissionSecondaryCompletedUI,
		ChangeWeaponUI,
		UsedKeyUI,
		HackedComputerUI,
		OpenPanelDoorUI,
		HackedGeneratorUI,
		DisableControlsUI,

		ItemActivatedUI = 318, 
		MissionUpdateUI,
		OpenArmoryUI,
		CloseArmoryUI,
		PickedUpHealth = 322,
		PickedUpAmmoPackage = 323,
		UpdateBossHealthUI,
		UpdateBossShieldUI,
		OpenCloseBossUI,
		SetBossUI,
		ArrivedAtLocation,
		MissionObjectiveAdded,
		MissionObjectiveCompleted,
		UsedExplosive,
		LowerBridge,
		ClearGas,
		GenericObjectUsed,
		UpdateHealthPack,

		ShieldAttackDone = 380,
		Stunned,

		CloseDoorsSpawner = 400,
		ControllerStateChanged = 4995,

		// ACHIEVEMENTS 
		AchievementUnlock = 5000,

		// USER
		UserReset = 5500,
		UserLoggedIn = 5501,
		UserLoggedOut = 5502
	}

	/// <summary>
	/// Unity stores enum fields by integer value, so reordering or inserting members in these
	/// serialized enums changes what existing saved fields mean.
	/// </summary>
	[Serializable]
	public enum Difficulty
	{
		Easy,
		Normal,
		Hard,
		/// <summary>
		/// Max is 3 here, the count of real difficulties.
		/// </summary>
		Max
	}

	[Serializable]
	public enum GameFlow {
		None,
		Intro,
		Start,
		Restart,
		Tutorial,
		PrimaryObjectives,
		SecondaryObjectives,
		GameLoop,
		EndLevel,
		Finish,
		Gameover,
		Max
	};

	[Serializable]
	public enum BackgroundChangeType {
		None,
		Day,
		Night,
		Max
	}

	[Serializable]
	public enum GroupTypes {
		Players,
		Enemies,
		Npc,
		MixedPlEne,
		Boss,
		Max
	}

	[Serializable]
	public enum AttributeType {
		AttackPowerAttr,
		HealthAttr,
		MovementSpeedAttr,
		OffsetAttr,
		ShieldAttr,
		RangeAttr,
		AttackDistanceAttr,
		VeryCloseDistanceAttr,
		RotationAttr,
		UpdatePathRateAttr,
		RollingSpeedAttr,
		StunAttr,
		SpreadFactorAttr,
		AttackRateAttr,
		SensorDistanceAttr,
		InmuneAttr,
		FarAttackDistanceAttr,
		Max
	}

	[Serializable]
	public enum AttributeFormulas {
		None,
		Addition,
		Percentage,
		Max
	}

	[Serializable]
	public enum BehaviourAITypes {
		PatrolCloseDistance,
		PatrolSearchSensor,
		SearchAndExplode,
		SearchCloseCombat,
		SearchInCorridors,
		Wait,
		MeleeBoss,
		SpiderTankBoss,
		Boss3,
		Boss3_2,
		HeavyBot,
		FinalBoss,
		SearchMineAndExplode,
		Critters,
		PatrolSearchSensorWithoutCharge,
		/// <summary>
		/// Max is 15 here, and AttributeType.Max is 17, each equal to the member count before it.
		/// </summary>
		Max,
	}

	[Serializable]
	public enum WaypointsPathType {
		Loop,
		PingPong,
		Straight,
		Max
	}

	[Serializable]
	public enum PathPositionsType {
		Close,
		Far,
		Max
	}

	[Serializable]
	public enum TypeMovementBullet {
		Straight,
		S,
		InvertS,
		X,
		InvertX,
		Circle,
		InvertCircle,
		Follower,
		Aimed,
		Grenade,
		Missile,
		Mine,
		Max
	}

	[Serializable]
	public enum BulletNameType {
		Empty,
		Atlas,
		GrenadeAmmo,
		GrenadeLauncherAmmo,
		MissileAmmo,
		MineAmmo,
		RocketLauncherAmmo,
		HomingMissileAmmo,
		MortarAmmo,
		SmashGroundAmmo,
		BarrelExplosion,
		Max
	};

	/// <summary>
	/// No Max sentinel; each of the 19 names has a matching branch in
	/// InspectorStorage.GetImageName, so renaming one changes which string matches.
	/// </summary>
	[Serializable]
	public enum ButtonNames {
		Button_A,
		Button_B,
		Button_X, 
		Button_Y,
		Button_STICK_LEFT,
		Button_STICK_RIGHT,
		Button_LEFT,
		Button_RIGHT,
		Button_UP,
		Button_DOWN,
		Button_RT,
		Button_LT,
		Button_RB,
		Button_LB,
		Button_START,
		Button_SELECT,
		Button_DPAD,
		Button_L3,
		Button_R3
	}
}
