namespace welvalin.welvalin.parsedata
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Representation for each config object weapon.
	/// Note: The names of each variables must be equals to the names inside Json file,
	/// This Class holds the structure based on the Json file.
	/// </summary>
	[Serializable]
	public class WeaponParsedJsonData
	{
		public string ClassName = string.Empty;
		public string WeaponName = string.Empty;
		/// <summary>
		/// Starts at 1, not 0.
		/// </summary>
		public int    TotalAttackToDo = 1;
		public float  NextAttack;
		public float  AttackPower;
		public float  AttackRate;
		public int    MaxUpdates;
		public int    MaxBullets;
		public bool   AttackAllAtOnce ;
		public float  AngleArcBullet ;
		public float  SpreadFactor ;
		/// <summary>
		/// Starts at 1.
		/// </summary>
		public float  KnockBackForce = 1;
		public bool   IsThrowable;
		public int    Cost;
		public int    UpdateCost;
		public float  ShakeAmount;
		public float  ShakeDuration;
		public float  DecreaseShakeFactor;
		public string PrefabName = string.Empty;
		public string AmmoPackName = string.Empty;

		public List<LevelsAttributeJsonData> UpdateLevels = new List<LevelsAttributeJsonData>();
	}

	/// <summary>
	/// Representation for each config object ammo.
	/// </summary>
	[Serializable]
	public class AmmoParsedJsonData
	{
		// Variables setting by code and not parsed to use later if needed
		[NonSerialized]
		public GameEnums.TypeMovementBullet TypeMovementBullet = GameEnums.TypeMovementBullet.Max;
		[NonSerialized]
		public float EffectSpeed = 0;
		[NonSerialized]
		public float DirectionEffectSpeed = 0;

		/// <summary>
		/// Never loaded; it stays Atlas unless code changes it.
		/// </summary>
		[NonSerialized]
		public GameEnums.BulletNameType NameTypeId = GameEnums.BulletNameType.Atlas;
		public string    AmmoTypeName = string.Empty;
		public string    TypeBullet = string.Empty;
		public float     Speed;
		public int       Damage;
		public float     ImpactForce = 1;
		public float     LifeTime;
		public float     RadiusCollision;
		/// <summary>
		/// Starts at 0.1 rather than 0.
		/// </summary>
		public float     Thickness = 0.1f;
		public float     Gravity;
		public string LayersCollision = string.Empty;
		/// <summary>
		/// Both nested objects are created up front, so they are never null on a fresh instance.
		/// </summary>
		public AtlasData    Atlas         = new AtlasData();
		public PhysicalData Physical      = new PhysicalData();

		[NonSerialized]
		public UnityEngine.LayerMask LayerMaskValue     = -1;

		// Modifiers
		public ModifierJsonData ModifierData     = new ModifierJsonData();
	}
	[Serializable]
	public class AtlasData
	{
		public int IdBullet;
		public float Size;
		/// <summary>
		/// Color32 holds one byte per channel, each 0–255.
		/// </summary>
		public UnityEngine.Color32 Color;
	}

	[Serializable]
	public class PhysicalData
	{
		public string PrefabName = string.Empty;
	}

	/// <summary>
	/// AmmoPack structure representation
	/// </summary>
	[Serializable]
	public class AmmoPackParsedJsonData
	{
		/// <summary>
		/// Every pack value starts at zero or false.
		/// </summary>
		public bool   InfiniteAmmo = false;
		public int    NumStartingBullets = 0;
		public int    Cost = 0;
		public int    TotalMaxAmmo = 0;
		public string ClassName = string.Empty;
		public string NameId    = string.Empty;
		/// <summary>
		/// Each pack embeds its own full ammo definition.
		/// </summary>
		public AmmoParsedJsonData AmmoData = new AmmoParsedJsonData();
	}
	
	[Serializable]
	public class PARSERootJsonWeaponsData
	{
		public List<WeaponParsedJsonData> Weapons = new List<WeaponParsedJsonData>();
	}

	[Serializable]
	public class PARSERootJsonAmmoPack
	{
		public List<AmmoPackParsedJsonData> AmmoPacks = new List<AmmoPackParsedJsonData>();
	}
}
