// Stand-in for Rewired's ReInput: the players, controllers and map categories of the project's setup, and connection events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        private static PlayerHelper playerHelper;
        private static ControllerHelper controllerHelper;
        private static MappingHelper mappingHelper;
        private static InputRunner runner;
        private static int nextJoystickId;

        internal static int frame;
        internal static double time;

        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        public static PlayerHelper players
        {
            get { Ensure(); return playerHelper; }
        }

        public static ControllerHelper controllers
        {
            get { Ensure(); return controllerHelper; }
        }

        public static MappingHelper mapping
        {
            get { Ensure(); return mappingHelper; }
        }

        #region Test devices

        /// <summary>
        /// This test hook has no Rewired counterpart and stands in for a device being plugged in.
        /// The joystick joins the connected list but is given to no player.
        /// </summary>
        public static Joystick ConnectJoystick(string name)
        {
            // A new session numbers its joysticks from 0.
            Ensure();
            Joystick joystick = new Joystick(nextJoystickId++, name);
            controllers.all.Add(joystick);
            if (ControllerConnectedEvent != null)
                ControllerConnectedEvent(new ControllerStatusChangedEventArgs(joystick.name, joystick.id, joystick.type));
            return joystick;
        }

        public static void DisconnectJoystick(Joystick joystick)
        {
            if (joystick == null || !controllers.all.Contains(joystick))
                return;

            ControllerStatusChangedEventArgs args = new ControllerStatusChangedEventArgs(joystick.name, joystick.id, joystick.type);
            if (ControllerPreDisconnectEvent != null)
                ControllerPreDisconnectEvent(args);
            controllerHelper.RemoveControllerFromAllPlayers(joystick, true);
            controllerHelper.all.Remove(joystick);
            if (ControllerDisconnectedEvent != null)
                ControllerDisconnectedEvent(args);
        }

        /// <summary>
        /// This test hook has no Rewired counterpart. Dropping the player helper makes the next
        /// access rebuild players, controllers and mappings and restart the frame count and clock.
        /// The runner object is kept.
        /// </summary>
        public static void Reset()
        {
            playerHelper = null;
            ControllerConnectedEvent = null;
            ControllerPreDisconnectEvent = null;
            ControllerDisconnectedEvent = null;
        }

        #endregion

        /// <summary>
        /// In this stub, the first access sets everything up with no InputManager in the scene. In
        /// Rewired, ReInput is only ready once an InputManager has initialized it.
        /// </summary>
        private static void Ensure()
        {
            if (playerHelper == null)
            {
                mappingHelper = new MappingHelper();
                controllerHelper = new ControllerHelper();
                playerHelper = new PlayerHelper();
                nextJoystickId = 0;
                frame = 0;
                time = 0.0;
            }
            if (runner == null)
            {
                GameObject go = new GameObject("Rewired Input");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<InputRunner>();
            }
        }

        internal sealed class InputRunner : MonoBehaviour
        {
            private void Update()
            {
                if (runner != this || playerHelper == null)
                    return;

                frame++;
                time += Time.unscaledDeltaTime;
                foreach (Player player in playerHelper.Every())
                {
                    player.Tick();
                }
            }
        }

        public class PlayerHelper
        {
            private readonly List<Player> numbered = new List<Player>();
            private readonly Player system;

            internal PlayerHelper()
            {
                foreach (FieldInfo field in typeof(RewiredConsts.Player).GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    Dev.PlayerIdFieldInfoAttribute info = field.GetCustomAttribute<Dev.PlayerIdFieldInfoAttribute>();
                    if (info == null)
                        continue;
                    Player player = new Player((int)field.GetRawConstantValue());
                    if (info.friendlyName == "System")
                        system = player;
                    else
                        numbered.Add(player);
                }
            }

            public int playerCount
            {
                get { return numbered.Count; }
            }

            public Player GetPlayer(int playerId)
            {
                Player player = Every().FirstOrDefault(p => p.id == playerId);
                if (player == null)
                    Debug.LogError("Rewired: no player with id " + playerId);
                return player;
            }

            public Player GetSystemPlayer()
            {
                return system;
            }

            internal IEnumerable<Player> Every()
            {
                return numbered.Concat(new[] { system });
            }
        }

        public class ControllerHelper
        {
            internal readonly List<Controller> all = new List<Controller>();

            internal ControllerHelper()
            {
                all.Add(new Keyboard());
                all.Add(new Mouse());
                polling = new PollingHelper();
            }

            public PollingHelper polling { get; private set; }
            public IList<Controller> Controllers { get { return new List<Controller>(all); } }
            public IList<Joystick> Joysticks { get { return all.OfType<Joystick>().ToList(); } }
            public int joystickCount { get { return all.OfType<Joystick>().Count(); } }
            public Keyboard Keyboard { get { return all.OfType<Keyboard>().FirstOrDefault(); } }
            public Mouse Mouse { get { return all.OfType<Mouse>().FirstOrDefault(); } }

            public Joystick GetJoystick(int joystickId)
            {
                return GetController<Joystick>(joystickId);
            }

            public T GetController<T>(int controllerId) where T : Controller
            {
                return all.OfType<T>().FirstOrDefault(c => Matches(c, controllerId));
            }

            public void RemoveControllerFromAllPlayers(Controller controller, bool includeSystemPlayer)
            {
                foreach (Player player in players.Every())
                {
                    if (includeSystemPlayer || player != players.GetSystemPlayer())
                        player.controllers.RemoveController(controller);
                }
            }

            // There is one keyboard and one mouse, so they answer to any id the caller gives.
            internal static bool Matches(Controller controller, int controllerId)
            {
                return controller.type == ControllerType.Keyboard || controller.type == ControllerType.Mouse || controller.id == controllerId;
            }

            public class PollingHelper
            {
                internal PollingHelper()
                {
                }

                /// <summary>
                /// This stub yields nothing, unlike Rewired, which returns each button held on any
                /// controller.
                /// </summary>
                public IEnumerable<ControllerPollingInfo> PollAllControllersForAllButtons()
                {
                    yield break;
                }

                /// <summary>
                /// This stub always gives an empty result whose success is false, unlike Rewired,
                /// which reports the first element pressed on that controller.
                /// </summary>
                public ControllerPollingInfo PollControllerForFirstElementDown(ControllerType controllerType, int controllerId)
                {
                    return new ControllerPollingInfo();
                }
            }
        }

        public class MappingHelper
        {
            private readonly Dictionary<string, int> actions = new Dictionary<string, int>();
            private readonly HashSet<string> reported = new HashSet<string>();
            internal readonly List<InputMapCategory> categories = new List<InputMapCategory>();

            internal MappingHelper()
            {
                foreach (FieldInfo field in typeof(RewiredConsts.Action).GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (field.GetCustomAttribute<Dev.ActionIdFieldInfoAttribute>() != null)
                        actions[field.Name] = (int)field.GetRawConstantValue();
                }
                foreach (FieldInfo field in typeof(RewiredConsts.Category).GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (field.IsLiteral)
                        categories.Add(new InputMapCategory((int)field.GetRawConstantValue(), field.Name));
                }
            }

            internal IEnumerable<int> ActionIds
            {
                get { return actions.Values; }
            }

            public int GetMapCategoryId(string name)
            {
                InputMapCategory category = categories.Find(c => c.name == name);
                return category != null ? category.id : -1;
            }

            public InputMapCategory GetMapCategory(int mapCategoryId)
            {
                return categories.Find(c => c.id == mapCategoryId);
            }

            internal int ActionId(string actionName)
            {
                int actionId;
                if (actionName != null && actions.TryGetValue(actionName, out actionId))
                    return actionId;
                Report("no action named " + actionName);
                return -1;
            }

            internal bool HasAction(int actionId)
            {
                if (actions.ContainsValue(actionId))
                    return true;
                if (actionId != -1)
                    Report("no action with id " + actionId);
                return false;
            }

            private void Report(string message)
            {
                if (reported.Add(message))
                    Debug.LogError("Rewired: " + message);
            }
        }
    }
}
