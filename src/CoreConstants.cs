/*
 * Holds shared settings: step and frame interval values, save and profile file names, the mutable
 * selected language, the translations folder and map category names.
 */
using welvalin;

public class CoreConstants {
	
	public const float CORE_STEP = 0.0160f;
	public const float FRAME_INTERVAL = 0.03f; 
	
	public static string SaveStateName = "SaveState.data";
	public static string ProfileNameData = "ProfilePreferences.data";
	
	public static LanguageType globalLanguageSelected = LanguageType.ENGLISH;
	public static string TranslationPath = "Translations/";
	
	public const string MAPCATEGORY_PRESSSTARTTOJOIN = "PressStartToJoin";
	public const string MAPCATEGORY_MENU = "Menus";
	public const string MAPCATEGORY_GAMEPLAY = "Gameplay";
	public const string MAPCATEGORY_DEFAULT = "Default";
	

}
