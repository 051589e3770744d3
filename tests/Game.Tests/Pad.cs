// The player's side of the tests: one pad, its buttons and sticks, frames of game time, and what the screen shows.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using welvalin;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using welvalin.welvalin.ui;
using Xunit;

namespace Game.Tests
{
    public sealed class Pad
    {
        private readonly Rewired.Joystick joystick;

        public Pad()
        {
            Rewired.ReInput.Reset();
            joystick = Rewired.ReInput.ConnectJoystick("Pad");
        }

        // The pad reaches the Rewired players that hold it: the system player in the menu, the
        // hero's player once the hero takes the pad.
        public void Hold(int action, float value)
        {
            foreach (Rewired.Player player in new[] { Rewired.ReInput.players.GetSystemPlayer(), Rewired.ReInput.players.GetPlayer(0) })
            {
                if (player.controllers.Joysticks.Contains(joystick))
                {
                    player.SetAxis(action, value, joystick);
                }
            }
        }

        public void Press(int action)
        {
            Hold(action, 1f);
            Run(0.1f);
            Hold(action, 0f);
            Run(0.1f);
        }

        // The left stick steers the hero to a point of the ground (the camera looks along +z), then
        // is let go; tells whether the hero got there.
        public bool WalkTo(EntityController hero, Vector3 target, float within = 0.3f, float maxSeconds = 10f)
        {
            bool there = RunUntil(() =>
            {
                Vector3 way = target - hero.transform.position;
                way.y = 0f;
                if (way.magnitude <= within)
                {
                    return true;
                }
                Vector3 stick = way.magnitude > 1f ? way.normalized : way;
                Hold(EG_Gamepad.PC_LAxisX, stick.x);
                Hold(EG_Gamepad.PC_LAxisY, stick.z);
                return false;
            }, maxSeconds);
            Hold(EG_Gamepad.PC_LAxisX, 0f);
            Hold(EG_Gamepad.PC_LAxisY, 0f);
            Run(0.2f);
            return there;
        }

        // From the menu into level 1 with the first hero, up to the intro characters screen, which
        // takes A once its dialog is shown.
        public GameplayController PlayLevelOne(string dataPath)
        {
            Assert.NotNull(TestCore.StartToMenu(dataPath));
            Press(EG_Gamepad.PC_ButtonA);
            Run(1f);
            Press(EG_Gamepad.PC_ButtonA);
            Assert.True(RunUntil(() => Screen<IntroCharactersScreen>().IsOpen, 20f));
            Run(1f);
            return Level();
        }

        // Past the intro the hero has the pad.
        public GameplayController PlayLevelOnePastTheIntro(string dataPath)
        {
            Assert.NotNull(TestCore.StartToMenu(dataPath));
            Press(EG_Gamepad.PC_ButtonA);
            Run(1f);
            Press(EG_Gamepad.PC_ButtonA);
            return PastTheIntro();
        }

        // The level loads with the hero's walk-in and intro; A takes the intro away.
        public GameplayController PastTheIntro()
        {
            Assert.True(RunUntil(() => Screen<IntroCharactersScreen>().IsOpen, 30f));
            Run(1f);
            Press(EG_Gamepad.PC_ButtonA);
            Run(1f);
            return Level();
        }

        // The right stick aims at the target and R2 fires until it is dead (or the condition holds).
        public bool ShootAt(EntityController hero, EntityController target, Func<bool> until = null)
        {
            bool done = RunUntil(() =>
            {
                Vector3 aim = (target.transform.position - hero.transform.position).normalized;
                Hold(EG_Gamepad.PC_RAxisX, aim.x);
                Hold(EG_Gamepad.PC_RAxisY, aim.z);
                Hold(EG_Gamepad.PC_R2, 1f);
                return until == null ? target.IGetIsDead : until();
            }, 20f);
            Hold(EG_Gamepad.PC_R2, 0f);
            Run(0.2f);
            return done;
        }

        // Once the objectives are done, the hero walks onto the end point, which takes it over as
        // it steps in; A closes the finish screen.
        public void Finish(GameplayController level, EntityController hero)
        {
            Assert.True(RunUntil(() => Stage(level) == GameEnums.GameFlow.EndLevel, 10f));
            WalkTo(hero, level.GetEndLevelPoint.transform.position);
            Assert.True(RunUntil(() => Screen<FinishLevelScreen>().IsOpen, 5f));
            Run(1f);
            Press(EG_Gamepad.PC_ButtonA);
            Press(EG_Gamepad.PC_ButtonA);
        }

        // The hero walks into the trigger of the level's spawner, which sends out its enemy.
        public EntityController MeetEnemy(EntityController hero)
        {
            Assert.True(WalkTo(hero, UnityEngine.Object.FindObjectOfType<SpawnerEnemies>().transform.position));
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectsOfType<EntityController>().Any(entity => entity != hero && entity.gameObject.activeInHierarchy), 2f));
            return UnityEngine.Object.FindObjectsOfType<EntityController>().Single(entity => entity != hero && entity.gameObject.activeInHierarchy);
        }

        // A click on a navigation item's button.
        public static void Click(EG_ScreenBase screen, string item)
        {
            EventDelegate.Execute(screen.GetComponentsInChildren<EG_NavigationItem>(true).First(i => i.name == item).GetComponent<UIButton>().onClick);
            Run(1f);
        }

        public static T Screen<T>() where T : EG_ScreenBase
        {
            return EG_Core.GetInstance().GetScreen<T>();
        }

        public static GameplayController Level()
        {
            EG_Scene scene = EG_Core.GetInstance().CurrentScene;
            return scene is BossRushScene bossRush ? bossRush.GameplayController : (scene as GameplayScene)?.GameplayController;
        }

        // The stage the level's flow is in.
        public static GameEnums.GameFlow Stage(GameplayController level)
        {
            GameplayFlowController flow = level.GetGameplayFlowController;
            int current = (int)Inspector.Get(flow, "currentStage");
            return current < 0 ? GameEnums.GameFlow.None : (GameEnums.GameFlow)Inspector.Get(((IList)Inspector.Get(flow, "stages"))[current], "flow");
        }

        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            for (float time = 0f; time < maxSeconds; time += Scenes.FrameTime)
            {
                StandInEngine.RunFrame(Scenes.FrameTime);
                if (condition())
                {
                    return true;
                }
            }
            return false;
        }

        public static void Run(float seconds)
        {
            Scenes.Run(seconds);
        }
    }

    // A test played from the start with one pad, on a save folder of its own.
    public abstract class PlayedTest : IDisposable
    {
        protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        protected readonly Pad pad = new Pad();

        public void Dispose()
        {
            StandInEngine.Reset();
            Rewired.ReInput.Reset();
            Directory.Delete(dataPath, true);
        }
    }
}
