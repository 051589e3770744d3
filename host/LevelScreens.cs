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
            GameHudScreen hud = NewScreen<GameHudScreen>(controller, screens);
            Inspector.Set(hud, "PlayerUIPrefab", NewPlayerUIPrefab());
            Inspector.Set(hud, "playerUIPivots", new[] { Scenes.NewChild(hud.gameObject, "PlayerUIPivot", typeof(UITable)).transform });
            MissionsUI missions = Placeholders.NewPart<MissionsUI>(hud.gameObject, "MissionsUI", 0, typeof(BasicOpenCloseNGUIFX));
            Inspector.Set(missions, "missionItemPrefab", NewPrefab<MissionItemUI>("MissionItemUI"));
            Inspector.Set(hud, "missionsUI", Placeholders.FillUI(missions));
            Placeholders.FillUI(hud);
            IntroCharactersScreen intro = NewScreen<IntroCharactersScreen>(controller, screens);
            DisableAnchorFX anchor = Placeholders.NewPart<DisableAnchorFX>(intro.gameObject, "DialogPanel", 0, typeof(UIWidget));
            Inspector.Set(anchor, "pivotTransform", anchor.transform);
            Inspector.Set(intro, "disableAnchorFx", anchor);
            Placeholders.FillUI(intro);
            Placeholders.FillUI(NewScreen<PauseGameScreen>(controller, screens));
            Placeholders.FillUI(NewScreen<HubWeaponsScreen>(controller, screens));
            AddStoreScreens(controller, screens);
        }

        // The store: the weapons (main weapon and the three to buy, two stats to upgrade, the main
        // and secondary slots) and the four ammo packs for the three ammo slots.
        static void AddStoreScreens(GameObject controller, List<EG_ScreenBase> screens)
        {
            UpdateAndPurchaseWeaponScreen weapons = NewScreen<UpdateAndPurchaseWeaponScreen>(controller, screens);
            GameObject go = weapons.gameObject;
            Inspector.Set(weapons, "weaponsUI", Placeholders.NewUIParts<WeaponItemUI>(go, "Weapon", 4));
            Inspector.Set(weapons, "weaponsNavigation", NavigationItems(go, "WeaponItem", 4));
            StatUIElement[] stats = Placeholders.NewUIParts<StatUIElement>(go, "Stat", 2);
            Inspector.Set(stats[0], "statName", GameEnums.AttributeType.AttackRateAttr);
            Inspector.Set(stats[1], "statName", GameEnums.AttributeType.AttackPowerAttr);
            Inspector.Set(weapons, "statsUI", stats);
            Inspector.Set(weapons, "statsNavigation", NavigationItems(go, "StatItem", 2));
            Inspector.Set(weapons, "weaponSlotUis", Placeholders.NewUIParts<WeaponSlotUI>(go, "WeaponSlot", 2));
            Placeholders.FillUI(weapons);

            PurchaseAmmoScreen ammo = NewScreen<PurchaseAmmoScreen>(controller, screens);
            go = ammo.gameObject;
            Inspector.Set(ammo, "ammoItems", Placeholders.NewUIParts<AmmoItemUI>(go, "Ammo", 4));
            SlotItemUI[] slots = new SlotItemUI[Constants.MaxAmmoSlots];
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i] = Placeholders.NewUIPart<SlotItemUI>(go, "Slot" + i, 3, typeof(UINavItemButtonNGUI), typeof(UIButton), typeof(ZoomAndBackFX));
            }
            Inspector.Set(ammo, "slotItemsUI", slots);
            Inspector.Set(ammo, "pivotsAmmoAnimations", LevelScene.Pivots(go, "AmmoAnimationPivot", 4));
            Placeholders.FillUI(ammo);
        }

        // Buttons that the gamepad moves through: each pulses when selected.
        static EG_NavigationItem[] NavigationItems(GameObject parent, string name, int count)
        {
            EG_NavigationItem[] items = new EG_NavigationItem[count];
            for (int i = 0; i < count; i++)
            {
                items[i] = Placeholders.NewUIPart<UINavItemButtonNGUI>(parent, name + i, 0, typeof(UIButton), typeof(ZoomAndBackFX));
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

        // A prefab that a screen instantiates: kept as an asset, outside the scene.
        static GameObject NewPrefab<T>(string name) where T : Component
        {
            GameObject go = Scenes.NewObject(name, typeof(T));
            Placeholders.FillUI(go.GetComponent<T>());
            StandInEngine.RegisterPrefab("Host/UI/" + name, go);
            return go;
        }

        // The HUD's panel for one player, kept as an asset outside the scene: its weapon arrows
        // pulse when the weapon changes.
        static GameObject NewPlayerUIPrefab()
        {
            GameObject go = Scenes.NewObject("PlayerUI", typeof(PlayerUI));
            PlayerUI panel = go.GetComponent<PlayerUI>();
            Inspector.Set(panel, "leftArrowSpr", Placeholders.NewPart<UISprite>(go, "LeftArrow", 0, typeof(ZoomAndBackFX)));
            Inspector.Set(panel, "rightArrowSpr", Placeholders.NewPart<UISprite>(go, "RightArrow", 0, typeof(ZoomAndBackFX)));
            Placeholders.FillUI(panel);
            StandInEngine.RegisterPrefab("Host/UI/PlayerUI", go);
            return go;
        }
    }
}
