// The host's NGUI root "UI_Root" of the core scene, kept across scenes: UI camera, loading screens and the screens controller with its screens.
using System.Collections.Generic;
using UnityEngine;
using welvalin.welvalin.core;
using welvalin.welvalin.ui;

namespace Host
{
    public static class UIRoot
    {
        public const string Name = "UI_Root";

        public static GameObject Build()
        {
            GameObject root = Scenes.NewObject(Name, typeof(DontDestroy));
            Scenes.NewChild(root, "Camera", typeof(Camera));
            NewLoadingScreen<LoadInitialScreen>(root, "LoadInitialScreen", true);
            NewLoadingScreen<FirstLoadIntroLoadingScreen>(root, "FirstLoadIntroLoadingScreen", false);
            NewLoadingScreen<LoadingScreenNGUI>(root, "LoadingScreen", false);
            // The custom slot holds a working screen: an empty CustomLoadingScreen would never call
            // back when GameplayScene and MenuScreen open or close it.
            NewLoadingScreen<LoadingScreenNGUI>(root, "CustomLoadingScreen", false);

            GameObject controller = Scenes.NewChild(root, "ScreensController", typeof(EG_ScreensController));
            List<EG_ScreenBase> screens = new List<EG_ScreenBase>(30);
            AddScreens(controller, screens);
            Inspector.Set(controller.GetComponent<EG_ScreensController>(), "screensList", screens);
            return root;
        }

        public static LoadingScreen GetLoadingScreen(GameObject root, string name)
        {
            foreach (LoadingScreen screen in root.GetComponentsInChildren<LoadingScreen>(true))
            {
                if (screen.name == name)
                {
                    return screen;
                }
            }
            return null;
        }

        // The menu screens: build each one under the controller and add it to the list.
        static void AddScreens(GameObject controller, List<EG_ScreenBase> screens)
        {
            MenuScreens.Add(controller, screens);
            LevelScreens.Add(controller, screens);
        }

        // A loading screen: its panel fades with TweenAlpha through AlphaBlendNGUICanvasOpenCloseFX
        // and holds the message and progress labels; a hidden panel starts inactive and transparent.
        static T NewLoadingScreen<T>(GameObject root, string name, bool shown) where T : LoadingScreen
        {
            GameObject screen = Scenes.NewChild(root, name, typeof(T));
            GameObject panel = Scenes.NewChild(screen, "Panel", typeof(UIPanel), typeof(TweenAlpha), typeof(AlphaBlendNGUICanvasOpenCloseFX));
            UILabel text = Scenes.NewChild(panel, "LoadingText", typeof(UILabel)).GetComponent<UILabel>();
            UILabel progress = Scenes.NewChild(panel, "ProgressText", typeof(UILabel)).GetComponent<UILabel>();
            UIPanel uiPanel = panel.GetComponent<UIPanel>();
            uiPanel.alpha = shown ? 1f : 0f;
            panel.GetComponent<TweenAlpha>().enabled = false;
            Inspector.Set(panel.GetComponent<AlphaBlendNGUICanvasOpenCloseFX>(), "canvasGroup", uiPanel);
            panel.SetActive(shown);

            T loadingScreen = screen.GetComponent<T>();
            Inspector.Set(loadingScreen, "loadingGOPanel", panel);
            Inspector.Set(loadingScreen, "loadingText", text);
            Inspector.Set(loadingScreen, "loadingProgressText", progress);
            Inspector.Set(loadingScreen, "fadePanel", panel.GetComponent<AlphaBlendNGUICanvasOpenCloseFX>());
            return loadingScreen;
        }
    }
}
