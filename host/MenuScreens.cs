// The host's menu screens on UI_Root: each screen with its open/close effect and the widgets and navigation items its code looks up or has serialized.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using welvalin.welvalin.audio;
using welvalin.welvalin.ui;

namespace Host
{
    public static class MenuScreens
    {
        const float FadeTime = 0.25f;

        public static void Add(GameObject controller, List<EG_ScreenBase> screens)
        {
            screens.Add(NewMenu(controller));
            screens.Add(NewOptions(controller, "OptionsScreen", 1));
            screens.Add(NewOptions(controller, "OptionsInGameScreen", 3));
            screens.Add(NewControls(controller));
            screens.Add(NewAbout(controller));
            screens.Add(NewPopup(controller, "PopupScreen"));
            screens.Add(NewPopup(controller, "PopupScreenControllersDisconnected"));
            screens.Add(NewCharacterSelection<CharacterSelectionScreen>(controller));
            screens.Add(NewBossRushSelection(controller));
            screens.Add(NewCharacterSelection<CharacterSelectionBossRushScreen>(controller));
        }

        // The menu stays in the stack under the screens it opens (it cannot be closed by them), so
        // closing one of them opens it again. Its buttons and bottom decoration slide in and out
        // as sub-panels; the button chosen runs once they have closed.
        static MenuScreen NewMenu(GameObject controller)
        {
            MenuScreen menu = NewScreen<MenuScreen>(controller, "MenuScreen");
            Inspector.Set(menu, "cantBeClosed", true);
            GameObject buttons = SubPanel(menu, "ButtonsPanel", new Vector3(-600f, 0f, 0f));
            UIGrid grid = Scenes.NewChild(buttons, "LayoutButtons", typeof(UIGrid)).GetComponent<UIGrid>();
            grid.arrangement = UIGrid.Arrangement.Vertical;
            grid.cellHeight = 85f;
            UINavItemButtonNGUI continueButton = Item<UINavItemButtonNGUI>(menu, grid.gameObject, "ButtonContinue", "Continue");
            Item<UINavItemButtonNGUI>(menu, grid.gameObject, "ButtonPlay", "Play");
            Item<UINavItemButtonNGUI>(menu, grid.gameObject, "ButtonOptions", "Options");
            UINavItemButtonNGUI bossRush = Item<UINavItemButtonNGUI>(menu, grid.gameObject, "ButtonBossRush", "BossRush");
            Item<UINavItemButtonNGUI>(menu, grid.gameObject, "ButtonExit", "Exit");
            GameObject decoration = SubPanel(menu, "DecorationBottom", new Vector3(590f, -600f, 0f));
            GameObject username = Scenes.NewChild(menu.gameObject, "Username", typeof(UsernameUI));
            UsernameUI usernameUI = username.GetComponent<UsernameUI>();
            Inspector.Set(usernameUI, "swithUserGO", Label(username, "SwitchUser", "SwitchUser").gameObject);
            Inspector.Set(usernameUI, "buttonImgGO", Scenes.NewChild(username, "ButtonImage", typeof(UISprite)));
            Inspector.Set(usernameUI, "usernameLbl", Text(username, "UsernameLabel"));

            Inspector.Set(menu, "mainBackgroundForMenus", Scenes.NewChild(menu.gameObject, "MainBackgroundForMenus", typeof(UITexture)));
            Inspector.Set(menu, "layoutButtons", grid);
            Inspector.Set(menu, "lockBossButtonImg", Scenes.NewChild(bossRush.gameObject, "Lock", typeof(UISprite)).GetComponent<UISprite>());
            Inspector.Set(menu, "buttonContinue", continueButton);
            Inspector.Set(menu, "decorationBottomElement", decoration.transform);
            Inspector.Set(menu, "decorationBottomAnimation", decoration.GetComponent<TweenedNGUIPositionOpenCloseFX>());
            Inspector.Set(menu, "usernameUI", usernameUI);
            Sounds(menu, "buttonActionTrue", "buttonActionFalse", "onScreenOpenSound", "music");
            return menu;
        }

        // Left and right on the language and difficulty rows and the volume sliders change them;
        // the on/off rows are toggles. Each yes/no pair is a toggle group of its own.
        static OptionsScreen NewOptions(GameObject controller, string name, int group)
        {
            OptionsScreen options = NewScreen<OptionsScreen>(controller, name);
            GameObject go = options.gameObject;
            Item<UINavItemButtonNGUI>(options, go, "LanguageButton", "Language");
            Inspector.Set(options, "languageSelectedLabel", Text(go, "LanguageSelected"));
            Item<UINavItemButtonNGUI>(options, go, "DifficultyButton", "Difficulty");
            Inspector.Set(options, "difficultyLabel", Text(go, "DifficultySelected"));
            Item<UINavItemSliderNGUI>(options, go, "VolumeSlider", "SoundVolume").GetComponent<UISlider>().numberOfSteps = 11;
            Item<UINavItemSliderNGUI>(options, go, "VolumeMusic", "MusicVolume").GetComponent<UISlider>().numberOfSteps = 11;
            GameObject sound = Item<UINavItemToggleNGUI>(options, go, "EnableSound", "Sound").gameObject;
            Inspector.Set(options, "enableSoundYes", Toggle(sound, "Yes", group));
            Inspector.Set(options, "enableSoundNo", Toggle(sound, "No", group));
            GameObject music = Item<UINavItemToggleNGUI>(options, go, "EnableMusic", "Music").gameObject;
            Inspector.Set(options, "enableMusicYes", Toggle(music, "Yes", group + 1));
            Inspector.Set(options, "enableMusicNo", Toggle(music, "No", group + 1));
            Inspector.Set(options, "enableTutorial", Item<UINavItemToggleNGUI>(options, go, "DisableTutorial", "DisableTutorial").GetComponent<UIToggle>());
            Inspector.Set(options, "showDamage", Item<UINavItemToggleNGUI>(options, go, "ShowDamage", "ShowDamage").GetComponent<UIToggle>());
            Item<UINavItemButtonNGUI>(options, go, "Controls", "ControlsTutorial");
            Item<UINavItemButtonNGUI>(options, go, "AboutButton", "About");
            Inspector.Set(options, "infoPanelUI", InfoPanel(go));
            Sounds(options, "buttonActionTrue", "buttonActionFalse", "onScreenOpenSound");
            return options;
        }

        static ControlsScreen NewControls(GameObject controller)
        {
            ControlsScreen controls = NewScreen<ControlsScreen>(controller, "ControlsScreen");
            Label(controls.gameObject, "Title", "ControlsTutorial");
            Inspector.Set(controls, "infoPanelUI", InfoPanel(controls.gameObject));
            Sounds(controls, "onScreenOpenSound");
            return controls;
        }

        // The credits text sits on a background that EnvelopContent fits around it.
        static AboutGameScreen NewAbout(GameObject controller)
        {
            AboutGameScreen about = NewScreen<AboutGameScreen>(controller, "AboutGameScreen");
            EnvelopContent background = Scenes.NewChild(about.gameObject, "Background", typeof(UIWidget), typeof(EnvelopContent)).GetComponent<EnvelopContent>();
            UILabel description = Text(background.gameObject, "Description");
            background.targetRoot = description.transform;
            Inspector.Set(about, "descriptionLabel", description);
            Inspector.Set(about, "resizePanel", background);
            Inspector.Set(about, "infoPanelUI", InfoPanel(about.gameObject));
            Sounds(about, "onScreenOpenSound");
            return about;
        }

        // A popup opens over the screen that asked for it, so opening another screen does not
        // close it; its buttons are made from a prefab, one per answer.
        static PopupScreen NewPopup(GameObject controller, string name)
        {
            PopupScreen popup = NewScreen<PopupScreen>(controller, name);
            Inspector.Set(popup, "cantBeClosed", true);
            EnvelopContent background = Scenes.NewChild(popup.gameObject, "Background", typeof(UIWidget), typeof(EnvelopContent)).GetComponent<EnvelopContent>();
            Inspector.Set(popup, "title", Text(background.gameObject, "Title"));
            Inspector.Set(popup, "description", Text(background.gameObject, "Description"));
            Inspector.Set(popup, "iconImg", Scenes.NewChild(background.gameObject, "Icon", typeof(UISprite)).GetComponent<UISprite>());
            Inspector.Set(popup, "resizeWidget", background);
            Inspector.Set(popup, "pivotForButtons", Scenes.NewChild(background.gameObject, "Buttons", typeof(UIGrid)).transform);
            Inspector.Set(popup, "buttonPrefab", PopupButtonPrefab());
            Sounds(popup, "onScreenOpenSound");
            return popup;
        }

        // A prefab is kept as an asset outside the scene; nothing loads this one by path.
        static GameObject PopupButtonPrefab()
        {
            GameObject button = Scenes.NewObject("PopupButton", typeof(UIButton), typeof(UINavItemButtonNGUI));
            Label(button, "Label", null);
            StandInEngine.RegisterPrefab("Host/UI/PopupButton", button);
            return button;
        }

        // Two hero panels side by side; OK and back are buttons outside the left/right navigation.
        // The panels slide in as a sub-panel, after which the controls are on.
        static T NewCharacterSelection<T>(GameObject controller) where T : EG_ScreenBase
        {
            T screen = NewScreen<T>(controller, typeof(T).Name);
            GameObject panels = SubPanel(screen, "CharactersPanel", new Vector3(0f, -800f, 0f));
            UINavItemButtonNGUI first = Item<UINavItemButtonNGUI>(screen, panels, "CharacterPanel1Button", null);
            UINavItemButtonNGUI second = Item<UINavItemButtonNGUI>(screen, panels, "CharacterPanel2Button", null);
            Inspector.Set(first, "itemRight", second);
            Inspector.Set(second, "itemLeft", first);
            Inspector.Set(Item<UINavItemButtonNGUI>(screen, panels, "ButtonOkCharacter", "Select"), "notForNavigation", true);
            Inspector.Set(Item<UINavItemButtonNGUI>(screen, panels, "ButtonBackToClose", "Back"), "notForNavigation", true);
            Inspector.Set(screen, "charactersUI", new[] { CharacterPanel(first.gameObject), CharacterPanel(second.gameObject) });
            Inspector.Set(screen, "infoPanelUI", InfoPanel(screen.gameObject));
            Sounds(screen, "buttonActionTrue", "buttonActionFalse", "onScreenOpenSound");
            return screen;
        }

        static CharacterUIPanelElement CharacterPanel(GameObject button)
        {
            CharacterUIPanelElement panel = button.AddComponent<CharacterUIPanelElement>();
            Inspector.Set(panel, "nameLbl", Text(button, "Name"));
            Inspector.Set(panel, "descriptionLbl", Text(button, "Description"));
            return panel;
        }

        // One button per boss, each with the lock shown until that boss is beaten.
        static BossRushSelectionScreen NewBossRushSelection(GameObject controller)
        {
            BossRushSelectionScreen screen = NewScreen<BossRushSelectionScreen>(controller, "BossRushSelectionScreen");
            ProfileBossRushUI[] bosses = new ProfileBossRushUI[4];
            for (int i = 0; i < bosses.Length; i++)
            {
                GameObject button = Item<UINavItemButtonNGUI>(screen, screen.gameObject, "ButtonBoss" + (i + 1), "BossName" + (i + 1)).gameObject;
                bosses[i] = button.AddComponent<ProfileBossRushUI>();
                Inspector.Set(bosses[i], "lockedGO", Scenes.NewChild(button, "Locked", typeof(UISprite)));
            }
            Inspector.Set(screen, "profileBossUis", bosses);
            Inspector.Set(screen, "infoPanelUI", InfoPanel(screen.gameObject));
            Sounds(screen, "buttonActionTrue", "buttonActionFalse", "onScreenOpenSound");
            return screen;
        }

        // A screen: its panel fades in and out through AlphaBlendNGUICanvasOpenCloseFX. It starts
        // transparent; the screens controller's Init closes it.
        static T NewScreen<T>(GameObject controller, string name) where T : EG_ScreenBase
        {
            GameObject go = Scenes.NewChild(controller, name, typeof(T), typeof(UIPanel), typeof(AlphaBlendNGUICanvasOpenCloseFX));
            Fade(go.GetComponent<UIPanel>(), go.GetComponent<AlphaBlendNGUICanvasOpenCloseFX>(), "canvasGroup", FadeTime);
            T screen = go.GetComponent<T>();
            Inspector.Set(screen, "subAnimationPanelsTR", new Transform[0]);
            return screen;
        }

        // A widget or panel that its effect fades in and out; it starts transparent.
        internal static void Fade(UIRect faded, Component effect, string fadedField, float time)
        {
            faded.alpha = 0f;
            faded.GetComponent<TweenAlpha>().enabled = false;
            Inspector.Set(effect, fadedField, faded);
            Inspector.Set(effect, "fadeInTime", time);
            Inspector.Set(effect, "fadeOutTime", time);
        }

        // A part of a screen that slides between its closed and open positions after the screen
        // has opened, and before it closes.
        internal static GameObject SubPanel(EG_ScreenBase screen, string name, Vector3 closedPosition)
        {
            GameObject panel = Scenes.NewChild(screen.gameObject, name, typeof(TweenedNGUIPositionOpenCloseFX));
            panel.GetComponent<TweenPosition>().enabled = false;
            TweenedNGUIPositionOpenCloseFX fx = panel.GetComponent<TweenedNGUIPositionOpenCloseFX>();
            Inspector.Set(fx, "openTime", FadeTime);
            Inspector.Set(fx, "closeTime", FadeTime);
            Inspector.Set(fx, "onCloseMoveToVec", closedPosition);
            Transform[] panels = (Transform[])Inspector.Get(screen, "subAnimationPanelsTR") ?? new Transform[0];
            Inspector.Set(screen, "subAnimationPanelsTR", panels.Append(panel.transform).ToArray());
            return panel;
        }

        // A navigation item: its object's name selects the screen's method that runs, its widget
        // (button, toggle or slider) is the one the item wraps.
        internal static T Item<T>(EG_ScreenBase screen, GameObject parent, string name, string labelKey) where T : EG_NavigationItem
        {
            Type widget = typeof(T) == typeof(UINavItemToggleNGUI) ? typeof(UIToggle) : typeof(T) == typeof(UINavItemSliderNGUI) ? typeof(UISlider) : typeof(UIButton);
            GameObject go = Scenes.NewChild(parent, name, widget, typeof(T));
            if (labelKey != null)
            {
                Label(go, "Label", labelKey);
            }
            Navigate(screen, go.GetComponent<T>());
            return go.GetComponent<T>();
        }

        // The screen's navigation moves through the items in this order.
        internal static void Navigate(EG_ScreenBase screen, params Component[] parts)
        {
            List<EG_NavigationItem> items = (List<EG_NavigationItem>)Inspector.Get(Inspector.Get(screen, "navigation"), "items");
            foreach (Component part in parts)
            {
                items.Add(part.GetComponent<EG_NavigationItem>());
            }
        }

        // A label translated by key, again when the language changes.
        static UILabel Label(GameObject parent, string name, string key)
        {
            GameObject go = Scenes.NewChild(parent, name, typeof(UILabel), typeof(EG_TranslateNGUILabel));
            go.GetComponent<EG_TranslateNGUILabel>().key = key;
            return go.GetComponent<UILabel>();
        }

        // A label whose text the screen's code sets.
        internal static UILabel Text(GameObject parent, string name)
        {
            return Scenes.NewChild(parent, name, typeof(UILabel)).GetComponent<UILabel>();
        }

        static UIToggle Toggle(GameObject parent, string name, int group)
        {
            UIToggle toggle = Scenes.NewChild(parent, name, typeof(UIToggle)).GetComponent<UIToggle>();
            toggle.group = group;
            return toggle;
        }

        // The strip of button hints at the bottom of a screen.
        static InfoButtonsPanelUI InfoPanel(GameObject screen)
        {
            GameObject go = Scenes.NewChild(screen, "InfoButtonsPanel", typeof(InfoButtonsPanelUI));
            GameObject table = Scenes.NewChild(go, "Table", typeof(UITable));
            Label(table, "BackHint", "Back");
            InfoButtonsPanelUI info = go.GetComponent<InfoButtonsPanelUI>();
            Inspector.Set(info, "layoutTable", table.GetComponent<UITable>());
            Inspector.Set(info, "objectsToHide", new GameObject[0]);
            return info;
        }

        // Missing sounds are blank clips: the code registers and plays them, nothing is heard.
        static void Sounds(object screen, params string[] fields)
        {
            foreach (string field in fields)
            {
                Inspector.Set(screen, field, new AudioFile());
            }
        }
    }
}
