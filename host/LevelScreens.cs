// The host's in-level screens on UI_Root: the HUD and the screens that a level's flow opens, with blank parts where the art would be.
using System.Collections.Generic;
using UnityEngine;
using welvalin.welvalin.ui;

namespace Host
{
    public static class LevelScreens
    {
        public static void Add(GameObject controller, List<EG_ScreenBase> screens)
        {
            // The HUD stays open under the screens pushed over it (pause, store).
            GameHudScreen hud = NewScreen<GameHudScreen>(controller, screens);
            Inspector.Set(hud, "cantBeClosed", true);
            Inspector.Set(hud, "PlayerUIPrefab", NewPlayerUIPrefab());
            Inspector.Set(hud, "playerUIPivots", new[] { Scenes.NewChild(hud.gameObject, "PlayerUIPivot", typeof(UITable)).transform });
            MissionsUI missions = Placeholders.NewUIPart<MissionsUI>(hud.gameObject, "MissionsUI", 0, typeof(BasicOpenCloseNGUIFX));
            Inspector.Set(missions, "missionItemPrefab", NewPrefab<MissionItemUI>("MissionItemUI"));
            Inspector.Set(hud, "missionsUI", Placeholders.FillUI(missions));
            // One boss panel (health and shield bars) per boss of the boss rush.
            BossGameUI bosses = Placeholders.NewUIPart<BossGameUI>(hud.gameObject, "BossGameUI", 0);
            BossMultipleGameUI[] bossPanels = Placeholders.NewUIParts<BossMultipleGameUI>(bosses.gameObject, "Boss", 4);
            for (int i = 0; i < bossPanels.Length; i++)
            {
                Inspector.Set(bossPanels[i], "bossNumber", i + 1);
            }
            Inspector.Set(bosses, "bossMultipleGameUis", bossPanels);
            Inspector.Set(hud, "bossGameUi", bosses);
            Placeholders.FillUI(hud);

            // The dialog panel loses its anchors when the screen is set up.
            IntroCharactersScreen intro = NewScreen<IntroCharactersScreen>(controller, screens);
            DisableAnchorFX anchor = Placeholders.NewUIPart<DisableAnchorFX>(intro.gameObject, "DialogPanel", 0);
            Inspector.Set(anchor, "pivotTransform", anchor.transform);
            Inspector.Set(intro, "disableAnchorFx", anchor);
            Placeholders.FillUI(intro);
            // The boss presentation: the boss's portrait, then its dialog; its panels lose their anchors.
            DialogsScreen dialogs = NewScreen<DialogsScreen>(controller, screens);
            Inspector.Set(dialogs, "portraitImgs", new[] { Placeholders.NewUIPart<UISprite>(dialogs.gameObject, "Portrait", 0) });
            foreach (string field in new[] { "disableAnchorFx", "disableTextAnchorFx" })
            {
                DisableAnchorFX dialogAnchor = Placeholders.NewUIPart<DisableAnchorFX>(dialogs.gameObject, field, 0);
                Inspector.Set(dialogAnchor, "pivotTransform", dialogAnchor.transform);
                Inspector.Set(dialogs, field, dialogAnchor);
            }
            Placeholders.FillUI(dialogs);
            PauseGameScreen pause = NewScreen<PauseGameScreen>(controller, screens);
            Items(pause, "ButtonContinue", "ButtonOptions", "ButtonExit");
            Placeholders.FillUI(pause);
            Placeholders.FillUI(NewScreen<FinishLevelScreen>(controller, screens));
            // The tip panel that every tutorial tip opens (number 1): its title and its one message.
            TutorialScreen tutorial = NewScreen<TutorialScreen>(controller, screens);
            TutorialItemsUI tip = Placeholders.NewUIPart<TutorialItemsUI>(tutorial.gameObject, "Panel1", 0);
            tip.panelNumber = 1;
            tip.panelGO = tip.gameObject;
            tip.titleLbl = MenuScreens.Text(tip.gameObject, "Title");
            tip.messagesLbl = new[] { MenuScreens.Text(tip.gameObject, "Message") };
            Inspector.Set(tutorial, "panelsTutorial", new[] { tip });
            Placeholders.FillUI(tutorial);
            // The store's hub stays open under its two tabs: weapons and ammo.
            HubWeaponsScreen hub = NewScreen<HubWeaponsScreen>(controller, screens);
            Inspector.Set(hub, "cantBeClosed", true);
            Items(hub, "TabWeaponButton", "TabAmmoButton");
            Placeholders.FillUI(hub);
            AddStoreScreens(controller, screens);
            EndGame.Add(controller, screens);
        }

        // The store: the weapons (main weapon and the three to buy, two stats to upgrade, the main
        // and secondary slots) and the four ammo packs, moved through by the pad, for the three
        // ammo slots. A weapon's or stat's button names the screen's method that buys it.
        static void AddStoreScreens(GameObject controller, List<EG_ScreenBase> screens)
        {
            UpdateAndPurchaseWeaponScreen weapons = NewScreen<UpdateAndPurchaseWeaponScreen>(controller, screens);
            GameObject go = weapons.gameObject;
            Inspector.Set(weapons, "panelWeaponsGO", MenuScreens.SubPanel(weapons, "PanelWeapons", new Vector3(0f, -800f, 0f)));
            Inspector.Set(weapons, "weaponsUI", Placeholders.NewUIParts<WeaponItemUI>(go, "Weapon", 4));
            Inspector.Set(weapons, "weaponsNavigation", NavigationItems(go, "ButtonWeapon1", "ButtonWeapon2", "ButtonWeapon3", "ButtonWeapon4"));
            StatUIElement[] stats = Placeholders.NewUIParts<StatUIElement>(go, "Stat", 2);
            foreach (StatUIElement stat in stats)
            {
                StatBar(stat, 5);
            }
            Inspector.Set(stats[0], "statName", GameEnums.AttributeType.AttackRateAttr);
            Inspector.Set(stats[1], "statName", GameEnums.AttributeType.AttackPowerAttr);
            Inspector.Set(weapons, "statsUI", stats);
            Inspector.Set(weapons, "statsNavigation", NavigationItems(go, "StatAttackRateButton", "StatPowerButton"));
            Inspector.Set(weapons, "weaponSlotUis", Placeholders.NewUIParts<WeaponSlotUI>(go, "WeaponSlot", 2));
            Placeholders.FillUI(weapons);

            PurchaseAmmoScreen ammo = NewScreen<PurchaseAmmoScreen>(controller, screens);
            go = ammo.gameObject;
            AmmoItemUI[] packs = new AmmoItemUI[4];
            for (int i = 0; i < packs.Length; i++)
            {
                packs[i] = Placeholders.NewUIPart<AmmoItemUI>(go, "Ammo" + i, 3, typeof(UINavItemButtonNGUI), typeof(UIButton), typeof(ZoomAndBackFX));
            }
            Inspector.Set(ammo, "ammoItems", packs);
            MenuScreens.Navigate(ammo, packs);
            SlotItemUI[] slots = new SlotItemUI[Constants.MaxAmmoSlots];
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i] = Placeholders.NewUIPart<SlotItemUI>(go, "Slot" + i, 3, typeof(UINavItemButtonNGUI), typeof(UIButton), typeof(ZoomAndBackFX));
            }
            Inspector.Set(ammo, "slotItemsUI", slots);
            Inspector.Set(ammo, "pivotsAmmoAnimations", LevelScene.Pivots(go, "AmmoAnimationPivot", 4));
            Placeholders.FillUI(ammo);
        }

        // A screen's buttons, in its navigation: the selected one's name names the screen's method that runs.
        static void Items(EG_ScreenBase screen, params string[] names)
        {
            foreach (string name in names)
            {
                MenuScreens.Item<UINavItemButtonNGUI>(screen, screen.gameObject, name, null);
            }
        }

        // A stat's bar: one segment per upgrade, each with the effect that plays as it fills.
        static void StatBar(StatUIElement stat, int segments)
        {
            GameObject[] bar = new GameObject[segments];
            GameObject[] effects = new GameObject[segments];
            for (int i = 0; i < segments; i++)
            {
                bar[i] = Scenes.NewChild(stat.gameObject, "Segment" + i, typeof(UISprite));
                effects[i] = Scenes.NewChild(stat.gameObject, "SegmentEffect" + i, typeof(UISprite), typeof(ZoomAndBackFX));
            }
            Inspector.Set(stat, "statsGO", bar);
            Inspector.Set(stat, "animationStatsGO", effects);
        }

        // Buttons that the gamepad moves through: each pulses when selected.
        static EG_NavigationItem[] NavigationItems(GameObject parent, params string[] names)
        {
            EG_NavigationItem[] items = new EG_NavigationItem[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                items[i] = Placeholders.NewUIPart<UINavItemButtonNGUI>(parent, names[i], 0, typeof(UIButton), typeof(ZoomAndBackFX));
            }
            return items;
        }

        // A screen is found by type (or by its object's name): it sits under the screens controller.
        static T NewScreen<T>(GameObject controller, List<EG_ScreenBase> screens) where T : EG_ScreenBase
        {
            T screen = Scenes.NewChild(controller, typeof(T).Name, typeof(T)).GetComponent<T>();
            screens.Add(screen);
            return screen;
        }

        // A prefab that a screen instantiates: kept as an asset, outside the scene (registered under a
        // host path that the game never loads).
        static GameObject NewPrefab<T>(string name) where T : Component
        {
            GameObject go = Scenes.NewObject(name, typeof(T));
            Placeholders.FillUI(go.GetComponent<T>());
            StandInEngine.RegisterPrefab("Host/UI/" + name, go);
            return go;
        }

        // The HUD's panel for one player, kept as an asset outside the scene: its weapon arrows
        // pulse when the weapon changes; its keys panel lays out a slot per key held.
        static GameObject NewPlayerUIPrefab()
        {
            GameObject go = Scenes.NewObject("PlayerUI", typeof(PlayerUI));
            PlayerUI panel = go.GetComponent<PlayerUI>();
            Inspector.Set(panel, "leftArrowSpr", Placeholders.NewUIPart<UISprite>(go, "LeftArrow", 0, typeof(ZoomAndBackFX)));
            Inspector.Set(panel, "rightArrowSpr", Placeholders.NewUIPart<UISprite>(go, "RightArrow", 0, typeof(ZoomAndBackFX)));
            UITable keys = Scenes.NewChild(go, "KeysLayout", typeof(UITable)).GetComponent<UITable>();
            Inspector.Set(panel, "keysLayout", keys);
            Inspector.Set(panel, "keysPlayerUis", Placeholders.NewUIParts<KeysPlayerUI>(keys.gameObject, "Key", 4));
            Placeholders.FillUI(panel);
            StandInEngine.RegisterPrefab("Host/UI/PlayerUI", go);
            return go;
        }
    }
}
