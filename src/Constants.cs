/*
 * Central table of fixed names and values that the rest of the game looks up: state names,
 * controller image paths and labels, text keys, layer, music, animation and achievement names,
 * save settings, namespace prefixes and parameter keys. It holds no logic, and the nested classes
 * only group related values. Static string fields can be reassigned at runtime, whereas const
 * members are fixed at build time, so only the const members are sure to keep the values shown.
 */
using UnityEngine;

public class Constants
{
	/// <summary>
	/// Code compares these string values, so a field's name need not match its text: for example,
	/// LogicAfterShooting holds LogicAfterShootGun and LogicAfterSmashttack holds
	/// LogicAfterSmashAttack.
	/// </summary>
	public class AiStates
	{
		public const string LogicAfterShooting = "LogicAfterShootGun";
		public const string LogicAfterSpecialAttack = "LogicAfterSpecialAttack";
		public const string LogicAfterSecondaryAttack = "LogicAfterSecondaryAttack";
		public const string LogicAfterAttackAtDistance = "LogicAfterAttackAtDistance";
		public const string LogicAfterChargePushAttack = "LogicAfterChargePushAttack";
		public const string LogicAfterStunAttack = "LogicAfterStunAttack";
		public const string LogicAfterSmashttack = "LogicAfterSmashAttack";
		public const string LogicAfterSpawnEnemies = "LogicAfterSpawnEnemies";
		public const string SpecialAttack = "SpecialAttack";
		public const string TakeAction = "TakeAction";
		public const string Rotate = "Rotate";
		public const string Dead = "Dead";
	}

	public class Finalboss
	{
		/// <summary>
		/// The members take the default values 0 for H1Left and 1 for H1Right, so reordering them
		/// changes any integer that is stored or compared.
		/// </summary>
		public enum SecondaryType { H1Left, H1Right }
	}

	/// <summary>
	/// Every value shares the same folder prefix before the slash, so moving these images means
	/// editing every entry.
	/// </summary>
	public class ControllerImages
	{
		public static string Button_A = "XboxOne/XB1_A";
		public static string Button_B = "XboxOne/XB1_B"; 
		public static string Button_X = "XboxOne/XB1_X";
		public static string Button_Y = "XboxOne/XB1_Y"; 
		public static string Button_STICK_LEFT = "XboxOne/XB1_LeftStick";
		public static string Button_STICK_RIGHT = "XboxOne/XB1_RightStick";
		public static string Button_LEFT = "XboxOne/XB1_DPad_Left";
		public static string Button_RIGHT = "XboxOne/XB1_DPad_Right";
		public static string Button_RT = "XboxOne/XB1_RT";
		public static string Button_LT = "XboxOne/XB1_LT";
		public static string Button_RB = "XboxOne/XB1_RB";
		public static string Button_LB = "XboxOne/XB1_LB";
		public static string Button_UP = "XboxOne/XB1_DPad_Up";
		public static string Button_DOWN = "XboxOne/XB1_DPad_Down";
		public static string Button_START = "XboxOne/XB1_Menu";
		public static string Button_SELECT = "XboxOne/XB1_View";
		public static string Button_DPAD = "XboxOne/XB1_DPad";
		/// <summary>
		/// L3 and R3 reuse the left and right stick paths exactly, so each stick and its press
		/// resolve to the same image.
		/// </summary>
		public static string Button_L3 = "XboxOne/XB1_LeftStick";
		public static string Button_R3 = "XboxOne/XB1_RightStick";
	}

	/// <summary>
	/// Pairs field by field with ControllerImages. Every value starts with a colon, and here too L3
	/// and R3 repeat the stick values.
	/// </summary>
	public class ControllerLabelImages
	{
		public static string Button_A = ":ButtonXbox_A";
		public static string Button_B = ":ButtonXbox_B";
		public static string Button_X = ":ButtonXbox_X";
		public static string Button_Y = ":ButtonXbox_Y";
		public static string Button_STICK_LEFT = ":ButtonXbox_LS";
		public static string Button_STICK_RIGHT = ":ButtonXbox_RS";
		public static string Button_LEFT = ":ButtonXbox_DPad_Left";
		public static string Button_RIGHT = ":ButtonXbox_DPad_Right";
		public static string Button_RT = ":ButtonXbox_RT";
		public static string Button_LT = ":ButtonXbox_LT";
		public static string Button_RB = ":ButtonXbox_RB";
		public static string Button_LB = ":ButtonXbox_LB";
		public static string Button_UP = ":ButtonXbox_DPad_Up";
		public static string Button_DOWN = ":ButtonXbox_DPad_Down";
		public static string Button_START = ":ButtonXbox_Menu";
		public static string Button_SELECT = ":ButtonXbox_View";
		public static string Button_DPAD = ":ButtonXbox_DPad";
		public static string Button_L3 = ":ButtonXbox_LS";
		public static string Button_R3 = ":ButtonXbox_RS";
	}

	/// <summary>
	/// Most values here equal their field names, but not all: OverwriteAmmoPack holds
	/// OverwriteAmmoPackDescription, and the three layer fields drop their Layer suffix.
	/// </summary>
	public class NakedStrings
	{
		public static string LoadingText = "LoadingText";
		public static string ControllerDisconnectedTitle = "ControllerDisconnectedTitle";
		public static string ControllerDisconnectedDescription = "ControllerDisconnectedDescription";
		public static string ControllerPressButtonToChangeGamepad = "ControllerPressButtonToChangeGamepad";
		public static string PickedUpKey = "PickedUpKey";
		public static string PickedUpObject = "PickedUpObject";
		public static string OpenDoorWithKey = "OpenDoorWithKey";
		public static string HackingTerminal = "HackingTerminal";
		public static string OpenPanelDoor = "OpenPanelDoor";
		public static string Description = "Description";
		public static string Stage = "Stage";
		public static string ObjectivesCompleted = "ObjectivesCompleted";
		public static string SecondaryObjectivesCompleted = "SecondaryObjectivesCompleted";
		public static string Purchase = "Purchase";
		public static string Equip = "Equip";
		public static string OverwriteAmmoPack = "OverwriteAmmoPackDescription";
		public static string OverwriteGameDescription = "OverwriteGameDescription";
		public static string Warning = "Warning";
		public static string PlayAgain = "PlayAgain";
		public static string PressToInteract = "PressToInteract";
		public static string NewObjective = "NewObjective";
		public static string UseExplosive = "UseExplosive";
		public static string LowerBridge = "LowerBridge";
		public static string ClearGas = "ClearGas";
		public static string BossDialog = "BossDialog";
		public static string BossPresentation = "BossPresentation";
		public static string BossName = "BossName";
		public static string LevelPhrase = "LevelPhrase";
		public static string Acid = "Acid";
		public static string Explosive = "Explosive";
		public static string Poison = "Poison";
		public static string Stun = "Stun";
		public static string SlowDown = "SlowDown";
		public static string RadiusExplosion = "RadiusExplosion";
		public static string Meters = "Meters";
		public static string Damage = "Damage";
		public static string BaseDamage = "BaseDamage";
		public static string Duration = "Duration";
		public static string Seconds = "Seconds";
		public static string AmmoPerPack = "AmmoPerPack";
		public static string Movement = "Movement";
		public static string Shield = "Shield";
		public static string Effects = "Effects";

		/// <summary>
		/// These three values name layers. A name-based lookup only finds a layer when the string
		/// matches its name exactly, including case.
		/// </summary>
		public static string EnemyLayer = "Enemy";
		public static string PlayerLayer = "Player";
		public static string CollidablesLayer = "Collidables";

		/// <summary>
		/// Music entries are full asset names with no file extension, so each must match an audio
		/// asset's name exactly.
		/// </summary>
		public static string MenuMusic = "bgm01_spacerevenge_main_theme_master_24bit_lp";
		public static string Boss1Music = "bgm07_spacerevenge_boss01_master_24bit_lp";
		public static string Boss2Music = "bgm09_spacerevenge_boss02_master_24bit_lp";
		public static string Boss3Music = "bgm11_spacerevenge_boss03_master_24bit_lp";
		public static string Boss4Music = "bgm14_spacerevenge_boss04_master_24bit_lp";

		/// <summary>
		/// Several animation values differ from their field names: AnimationInitToIdle holds Init,
		/// AnimationDead1 holds Dead and AnimationDead2 holds DeadByExplosion. AnimationRestart and
		/// AnimationRestart1 are distinct strings.
		/// </summary>
		public static string AnimationInitToIdle = "Init";
		public static string AnimationRestart = "Restart";
		public static string AnimationGothit = "GotHit";
		public static string AnimationDead1 = "Dead";
		public static string AnimationDead2 = "DeadByExplosion";
		public static string AnimationRoll = "Roll";
		public static string AnimationReload = "Reload";
		public static string AnimationStun = "Stun";
		public static string AnimationInteraction = "Interact";
		public static string AnimationEndInteraction = "EndInteract";
		public static string AnimationNoMovement = "NoMovement";
		public static string AnimationShoot1 = "Shoot";
		public static string AnimationEndShoot = "EndShoot";
		public static string AnimationShoot2 = "Shoot2";
		public static string AnimationEndShoot2 = "EndShoot2";
		public static string AnimationShoot3 = "Shoot3";
		public static string AnimationShootLeft = "ShootLeft";
		public static string AnimationShootRight = "ShootRight";
		public static string AnimationSecondaryShoot = "SecondaryShoot";
		public static string AnimationActivate = "Activation";
		public static string AnimationIntro1 = "Intro1";
		public static string AnimationIntro2 = "Intro2";
		public static string AnimationIntro3 = "Intro3";
		public static string AnimationRestart1 = "Restart1";
		public static string AnimationRestart2 = "Restart2";
		/// <summary>
		/// Some values repeat across groups: Stun and AnimationStun both hold Stun, and Movement
		/// and AnimationMovement both hold Movement. A value on its own therefore does not show
		/// which group it came from.
		/// </summary>
		public static string AnimationMovement = "Movement";
		public static string AnimationMovementMultiplier = "MovementMultiplier";
		public static string AnimationRotation = "Rotation";

		/// <summary>
		/// Empty and None are ordinary non-empty strings, not null or string.Empty.
		/// </summary>
		public static string Empty = "Empty";
		public static string LandingOnPlanet = "LandingOnPlanet";
		public static string None = "None";

		/// <summary>
		/// Achievement values drop the Achievement suffix of their field names, while
		/// GetAllAchievements uses its own name as its value.
		/// </summary>
		public static string Kill10Achievement = "Kill10";
		public static string FindHiddenCanAchievement = "FindHiddenCan";
		public static string LevelCompletedAchievement = "LevelCompleted";
		public static string UseHealthPackAchievement = "UseHealthPack";
		public static string EnableAllGeneratorsAchievement = "EnableAllGenerators";
		public static string KillWithGrenadeAchievement = "KillWithGrenade";
		public static string CompleteSecondaryMissionsAchievement = "CompleteSecondaryMissions";
		public static string DestroySpawnersAchievement = "DestroySpawners";
		public static string UnlockDoorsByComputerAchievement = "UnlockDoorsByComputer";
		public static string DieFromBarrelAchievement = "DieFromBarrel";
		public static string PurchaseItemAchievement = "PurchaseItem";
		public static string GetAllAchievements = "GetAllAchievements";
	}

	/// <summary>
	/// DataVersionId, MaxWeapons and the other statics below are mutable. MaxWeapons sizes the
	/// weapon arrays that EntityData creates in its field initializers, so changing it affects only
	/// instances built after the change.
	/// </summary>
	public static int DataVersionId = 1;
	public static int MaxWeapons = 3;
	public static string PreferencesNameData = "UserData";
	public static string SaveGameNameData = "SaveGame";
	/// <summary>
	/// The extension includes its leading dot, so SaveGameNameData followed by SaveExtension gives
	/// SaveGame.data with no separator needed.
	/// </summary>
	public static string SaveExtension = ".data";
	/// <summary>
	/// A runtime flag that starts false on each launch; nothing here persists it.
	/// </summary>
	public static bool IntroGameWasPlayed = false;
	public static string GreenColor = "[c][00ff00ff]";
	/// <summary>
	/// A parking spot at -5000 on every axis. The effects' StopEffect moves hidden effect objects
	/// here. As a static Vector3 struct, each read gets a copy, but assigning the field itself
	/// changes it for every later read.
	/// </summary>
	public static Vector3 Static_OutsideScreenPos = new Vector3(-5000f, -5000f, -5000f);

	/// <summary>
	/// MaxAmmoSlots is const and separate from MaxWeapons, so the two limits can diverge even
	/// though both hold 3.
	/// </summary>
	public const int MaxAmmoSlots = 3;
	public const int EmptyKey = 999;
	public const string MENU_SCENE = "Menu";
	public const string PUBLISHER_SCENE = "Publisher";
	/// <summary>
	/// Each WithAppend variant is its base value plus a trailing dot, so appending a type name X to
	/// NamespaceGameWithAppend gives welvalin.game.X. NamespaceFXWithAppend has no dot-less partner
	/// and uses upper-case FX.
	/// </summary>
	public const string NamespaceBase = "welvalin.";
	public const string NamespaceGame = "welvalin.game";
	public const string NamespaceGameWithAppend = "welvalin.game.";
	public const string NamespaceDataNameWithAppend = "welvalin.data.";
	public const string NamespaceData = "welvalin.data";
	public const string NamespaceFXWithAppend = "welvalin.FX.";
	/// <summary>
	/// Typed uint so it compares directly, without a cast, with uint ids such as EntityData's
	/// classId and uniqueId.
	/// </summary>
	public const uint EmptyId = 0u;
	/// <summary>
	/// The weapons and items prefixes hold the same string, and the weapon-base prefix is the start
	/// of both. Any name that begins with the longer prefix therefore also begins with the shorter
	/// one.
	/// </summary>
	public const string PathWeaponBaseTypeIcons = "Panel_";
	public const string PathWeaponsTypeIcons = "Panel_StoreInGame_";
	public const string PathItemsTypeIcons = "Panel_StoreInGame_";

	/// <summary>
	/// Parameter key names as const strings; each value equals its field name.
	/// </summary>
	public class ParametersToParse
	{
		public const string PoolToExecute = "PoolToExecute";
		public const string Number = "Number";
		public const string Id = "Id";
		public const string KeyId = "KeyId";
		public const string ObjId = "ObjId";
		public const string Credits = "Credits";
		public const string BossNumber = "BossNumber";
		public const string TotalItems = "TotalItems";
		public const string TotalBosses = "TotalBosses";
		public const string TotalAttacksGun = "TotalAttacksGun";
		public const string TotalAttacksCharge = "TotalAttacksCharge";
		public const string TotalAttacksSmash = "TotalAttacksSmash";
		public const string ChanceForStun = "ChanceForStun";
		public const string ChanceForHeavyBot = "ChanceForHeavyBot";
		public const string ChanceForCritter = "ChanceForCritter";
		public const string ChanceForMine = "ChanceForMine";
		public const string RadiusToCheck = "RadiusToCheck";
		public const string MaxTime = "MaxTime";
		public const string MinTime = "MinTime";
		public const string PointName = "PointName";
		public const string AttackDuration = "AttackDuration";
		public const string DashForce = "DashForce";
		public const string DelayToAttack = "DelayToAttack";
		public const string TimeoutAfterAttack = "TimeoutAfterAttack";
		public const string TotalLayers = "TotalLayers";
		public const string TotalDecisions = "TotalDecisions";
		public const string LayerToCheck = "LayerToCheck";
		public const string TargetLayer = "TargetLayer";
		public const string OffsetDistance = "OffsetDistance";
		public const string SpawnRadius = "SpawnRadius";
		public const string EnemyType = "EnemyType";
		public const string TotalEnemies = "TotalEnemies";
		public const string AiType = "AiType";
		public const string DelayBetween = "DelayBetween";
		public const string TimeForNextWave = "TimeForNextWave";
		public const string TimeToWait = "TimeToWait";
		public const string ChangeToState = "ChangeToState";
		public const string Mission = "Mission";
		public const string InitialNumberMissions = "InitialNumberMissions";
		public const string InitialNumberSecondaryMissions = "InitialNumberSecondaryMissions";
		public const string TimeToShow = "TimeToShow";
		public const string TotalMessages = "TotalMessages";
		public const string TotalButtons = "TotalButtons";
		public const string Button = "Button";
		public const string Message = "Message";
	}
}
