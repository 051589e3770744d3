// The host's "ValriRixLogoScene": the porting layer's start (input, save data, logo, fade), and the prefabs it loads from Resources.
using UnityEngine;
using ValriRix;
using ValriRix.Intro;

namespace Host
{
    public static class LogoScene
    {
        public const string Name = "ValriRixLogoScene";

        /// <summary>
        /// Each prefab is given as a Resources path, an object name and the one component it
        /// carries.
        /// </summary>
        public static void RegisterPrefabs()
        {
            Scenes.NewPrefab("Plugins/Rewired", "Rewired Input Manager", typeof(Rewired.InputManager));
            Scenes.NewPrefab("SaveDataDefinition", "SaveDataDefinition", typeof(ValriRixSaveData));
        }

        public static void Build()
        {
            GameObject initialization = Scenes.NewObject("Initialization", typeof(Initialization));
            GameObject fadeManager = Scenes.NewObject("FadeManager", typeof(Fading));
            GameObject intro = Scenes.NewObject("ThirdPartyLogoIntroController", typeof(ThirdPartyLogoIntroController));
            Inspector.Set(intro.GetComponent<ThirdPartyLogoIntroController>(), "timeToChangeScene", 5f);
            // The three objects are activated only after all of them exist and the intro's
            // timeToChangeScene is set, so none of them becomes active before that value is in
            // place.
            initialization.SetActive(true);
            fadeManager.SetActive(true);
            intro.SetActive(true);
        }
    }
}
