// The host's "Menu" scene: the intro that MenuSceneFirstTime plays (IntroGame with its widgets and data), "MenuIntroGO" with the intro ship on its path, and the menu ships flying to and fro.
using System;
using PathCreation;
using PathCreation.Examples;
using UnityEngine;
using welvalin.welvalin.audio;
using welvalin.welvalin.ui;
using Object = UnityEngine.Object;

namespace Host
{
    public static class MenuScene
    {
        public const string Name = Constants.MENU_SCENE;

        const float FadeTime = 0.5f;

        public static void Build()
        {
            GameObject intro = NewIntro(typeof(IntroGame), "Data/Intro");

            GameObject menuIntro = Scenes.NewObject("MenuIntroGO");
            PathCreator introPath = NewPath(menuIntro, "IntroPath", new Vector3(0f, 0f, -40f), new Vector3(0f, 0f, 0f), new Vector3(0f, 10f, 60f));
            GameObject introShip = Scenes.NewChild(menuIntro, "IntroShip", typeof(PathFollower));
            Inspector.Set(introShip.GetComponent<PathFollower>(), "pathCreator", introPath);

            GameObject ships = Scenes.NewObject("MenuShips");
            for (int i = 0; i < 2; i++)
            {
                float x = i == 0 ? -30f : 30f;
                PathCreator path = NewPath(ships, "ShipPath" + i, new Vector3(x, 0f, 0f), new Vector3(x, 5f, 40f), new Vector3(x * 0.5f, 10f, 80f));
                GameObject ship = Scenes.NewChild(ships, "MenuShip" + i, typeof(PathFollowerMenu));
                PathFollowerMenu follower = ship.GetComponent<PathFollowerMenu>();
                Inspector.Set(follower, "pathCreator", path);
                Inspector.Set(follower, "endOfPathInstruction", EndOfPathInstruction.Reverse);
                Inspector.Set(follower, "childFollowerTr", Scenes.NewChild(ship, "Ship").transform);
            }

            intro.SetActive(true);
            menuIntro.SetActive(true);
            ships.SetActive(true);
        }

        // Starts the game with the given save folder and runs frames until the menu screen is open
        // and takes input, as a player reaches it; null if it does not open in that time.
        public static MenuScreen StartToMenu(string persistentDataPath, float maxSeconds = 60f)
        {
            Scenes.Start(persistentDataPath);
            for (float time = 0f; time < maxSeconds && !StandInEngine.QuitRequested; time += Scenes.FrameTime)
            {
                StandInEngine.RunFrame(Scenes.FrameTime);
                EG_ScreensController screens = Object.FindObjectOfType<EG_ScreensController>();
                MenuScreen menu = screens == null ? null : screens.GetScreen<MenuScreen>();
                if (menu != null && menu.IsOpen)
                {
                    Scenes.Run(2f * FadeTime);
                    return menu;
                }
            }
            return null;
        }

        // An intro of the given kind playing the given data: a fading layer with the caption, the
        // black bars and the sequence layer with its image, and the skip prompt. Images and music
        // are blank placeholders.
        public static GameObject NewIntro(Type kind, string data)
        {
            GameObject root = Scenes.NewObject(kind.Name, kind);
            GameObject fade = NewFader(root, "IntroFade", typeof(FadeItemUI));
            GameObject sequence = NewFader(fade, "SequenceFade", typeof(FadeItemUI));
            UITexture image = Scenes.NewChild(sequence, "Image0", typeof(UITexture)).GetComponent<UITexture>();
            UILabel text = Scenes.NewChild(fade, "Text", typeof(UILabel)).GetComponent<UILabel>();
            string[] bars = { "Left", "Bottom", "Right", "Top" };
            UISprite[] borders = new UISprite[bars.Length];
            for (int i = 0; i < bars.Length; i++)
            {
                borders[i] = Scenes.NewChild(fade, "BlackBorder" + bars[i], typeof(UISprite)).GetComponent<UISprite>();
            }
            GameObject skip = NewFader(root, "SkipIntro", typeof(SkipIntroUI));
            Inspector.Set(skip.GetComponent<SkipIntroUI>(), "buttonImage", Scenes.NewChild(skip, "ButtonImage", typeof(UISprite)).GetComponent<UISprite>());

            Component intro = root.GetComponent(kind);
            Inspector.Set(intro, "introDataAsset", GameData.Load(data));
            Inspector.Set(intro, "poolImages", new Texture2D[0]);
            Inspector.Set(intro, "images", new[] { image });
            Inspector.Set(intro, "skipIntroUI", skip.GetComponent<SkipIntroUI>());
            Inspector.Set(intro, "text", text);
            Inspector.Set(intro, "blackborders", borders);
            Inspector.Set(intro, "fadeItemUI", fade.GetComponent<FadeItemUI>());
            Inspector.Set(intro, "fadeItemsSequenceUI", sequence.GetComponent<FadeItemUI>());
            Inspector.Set(intro, "music", new AudioFile());
            return root;
        }

        // A widget that fades in and out through AlphaBlendNGUIOpenCloseFX; it starts transparent.
        static GameObject NewFader(GameObject parent, string name, Type behaviour)
        {
            GameObject go = Scenes.NewChild(parent, name, typeof(UIWidget), typeof(AlphaBlendNGUIOpenCloseFX), behaviour);
            MenuScreens.Fade(go.GetComponent<UIWidget>(), go.GetComponent<AlphaBlendNGUIOpenCloseFX>(), "rootObject", FadeTime);
            return go;
        }

        static PathCreator NewPath(GameObject parent, string name, params Vector3[] waypoints)
        {
            PathCreator path = Scenes.NewChild(parent, name, typeof(PathCreator)).GetComponent<PathCreator>();
            path.waypoints = waypoints;
            return path;
        }
    }
}
