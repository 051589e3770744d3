// Stand-in for Rewired's Player: action state that a test sets, the controllers assigned to it and their maps.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public class Player
    {
        private class ActionState
        {
            public float value;
            public float previous;
            public int changeFrame = -1;
            public double activeSince;
            public Controller source;
        }

        private readonly Dictionary<int, ActionState> states = new Dictionary<int, ActionState>();
        private readonly List<Action<InputActionEventData>> inputDelegates = new List<Action<InputActionEventData>>();

        internal Player(int id)
        {
            this.id = id;
            isPlaying = true;
            controllers = new ControllerHelper(this);
        }

        public int id { get; private set; }
        public bool isPlaying { get; set; }
        public ControllerHelper controllers { get; private set; }

        #region Reading input

        /// <summary>
        /// In this stub, actions read only what SetAxis stored, not live devices as in Rewired. A
        /// value set in frame N is read from frame N+1, and Down or Up is true only in that frame.
        /// </summary>
        public bool GetButton(int actionId)
        {
            return Value(actionId) != 0f;
        }

        public bool GetButtonDown(int actionId)
        {
            return Changed(actionId, true);
        }

        public bool GetButtonDown(string actionName)
        {
            return Changed(ReInput.mapping.ActionId(actionName), true);
        }

        public bool GetButtonUp(int actionId)
        {
            return Changed(actionId, false);
        }

        public float GetAxis(int actionId)
        {
            return Value(actionId);
        }

        public double GetAxisRawTimeActive(int actionId)
        {
            ActionState state;
            if (Value(actionId) == 0f || !states.TryGetValue(actionId, out state))
                return 0.0;
            return ReInput.time - state.activeSince;
        }

        public bool GetAnyButtonDown()
        {
            return states.Keys.Any(actionId => Changed(actionId, true));
        }

        /// <summary>
        /// This gives at most one source: the controller that last set a nonzero value, paired with
        /// that controller's first map. Rewired lists every controller that contributes.
        /// </summary>
        public IList<InputActionSourceData> GetCurrentInputSources(int actionId)
        {
            List<InputActionSourceData> result = new List<InputActionSourceData>();
            ActionState state;
            if (Value(actionId) != 0f && states.TryGetValue(actionId, out state) && state.source != null)
                result.Add(new InputActionSourceData(state.source, controllers.maps.FirstMapOf(state.source)));
            return result;
        }

        public IList<InputActionSourceData> GetCurrentInputSources(string actionName)
        {
            return GetCurrentInputSources(ReInput.mapping.ActionId(actionName));
        }

        private float Value(int actionId)
        {
            ActionState state;
            if (!isPlaying || !ReInput.mapping.HasAction(actionId) || !states.TryGetValue(actionId, out state))
                return 0f;
            return ReInput.frame > state.changeFrame ? state.value : state.previous;
        }

        private bool Changed(int actionId, bool down)
        {
            ActionState state;
            if (!isPlaying || !ReInput.mapping.HasAction(actionId) || !states.TryGetValue(actionId, out state) || ReInput.frame != state.changeFrame + 1)
                return false;
            bool now = state.value != 0f;
            bool before = state.previous != 0f;
            return down ? now && !before : before && !now;
        }

        #endregion

        #region Input events

        /// <summary>
        /// The update loop argument is ignored in this stub. Delegates run from the stub's own
        /// per-frame Update, once per action each frame.
        /// </summary>
        public void AddInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop)
        {
            inputDelegates.Add(callback);
        }

        public void ClearInputEventDelegates()
        {
            inputDelegates.Clear();
        }

        internal void Tick()
        {
            foreach (ActionState state in states.Values)
            {
                if (state.changeFrame == ReInput.frame - 1 && state.value != 0f && state.previous == 0f)
                    state.activeSince = ReInput.time;
            }
            if (inputDelegates.Count == 0)
                return;

            Action<InputActionEventData>[] callbacks = inputDelegates.ToArray();
            foreach (int actionId in ReInput.mapping.ActionIds)
            {
                foreach (Action<InputActionEventData> callback in callbacks)
                {
                    callback(new InputActionEventData(this, actionId));
                }
            }
        }

        #endregion

        #region Test input

        /// <summary>
        /// This test hook has no Rewired counterpart. The first call in a frame moves the old value
        /// to previous. A nonzero value with no source is credited to the player's first controller
        /// and also becomes its last active one.
        /// </summary>
        public void SetAxis(int actionId, float value, Controller source = null)
        {
            if (!ReInput.mapping.HasAction(actionId))
                return;

            ActionState state;
            if (!states.TryGetValue(actionId, out state))
            {
                state = new ActionState();
                states[actionId] = state;
            }
            if (state.changeFrame != ReInput.frame)
            {
                state.previous = state.value;
                state.changeFrame = ReInput.frame;
            }
            state.value = value;
            if (value != 0f)
            {
                state.source = source ?? controllers.Controllers.FirstOrDefault();
                controllers.lastActive = state.source;
            }
        }

        // A controller taken from the player no longer holds its actions there: they read as let go.
        private void Release(Controller controller)
        {
            foreach (KeyValuePair<int, ActionState> action in states)
            {
                if (action.Value.source == controller && action.Value.value != 0f)
                    SetAxis(action.Key, 0f, controller);
            }
        }

        #endregion

        public class ControllerHelper
        {
            private readonly Player player;
            private readonly List<Controller> assigned = new List<Controller>();
            internal Controller lastActive;

            internal ControllerHelper(Player player)
            {
                this.player = player;
                maps = new MapHelper();
            }

            public MapHelper maps { get; private set; }
            public ReInput.ControllerHelper.PollingHelper polling { get { return ReInput.controllers.polling; } }
            public IList<Controller> Controllers { get { return new List<Controller>(assigned); } }
            public IList<Joystick> Joysticks { get { return assigned.OfType<Joystick>().ToList(); } }
            public IList<CustomController> CustomControllers { get { return assigned.OfType<CustomController>().ToList(); } }
            public int joystickCount { get { return assigned.OfType<Joystick>().Count(); } }
            public Keyboard Keyboard { get { return assigned.OfType<Keyboard>().FirstOrDefault(); } }
            public Mouse Mouse { get { return assigned.OfType<Mouse>().FirstOrDefault(); } }
            public bool hasKeyboard { get { return Keyboard != null; } }
            public bool hasMouse { get { return Mouse != null; } }

            public Controller GetLastActiveController()
            {
                return assigned.Contains(lastActive) ? lastActive : null;
            }

            /// <summary>
            /// Each added controller gets one empty map per category in this stub, where Rewired
            /// loads the maps defined in its editor data.
            /// </summary>
            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (controller == null)
                    return;

                if (removeFromOtherPlayers)
                {
                    foreach (Player other in ReInput.players.Every())
                    {
                        if (other.controllers != this)
                            other.controllers.RemoveController(controller);
                    }
                }
                if (assigned.Contains(controller))
                    return;

                assigned.Add(controller);
                maps.Load(controller);
            }

            public void AddController<T>(int controllerId, bool removeFromOtherPlayers) where T : Controller
            {
                AddController(ReInput.controllers.GetController<T>(controllerId), removeFromOtherPlayers);
            }

            public void RemoveController(Controller controller)
            {
                if (controller != null && assigned.Remove(controller))
                {
                    maps.Unload(controller);
                    player.Release(controller);
                }
            }

            public void RemoveController<T>(int controllerId) where T : Controller
            {
                RemoveController(assigned.OfType<T>().FirstOrDefault(c => ReInput.ControllerHelper.Matches(c, controllerId)));
            }

            public void ClearAllControllers()
            {
                foreach (Controller controller in assigned.ToArray())
                {
                    RemoveController(controller);
                }
            }

            public class MapHelper
            {
                private readonly List<ControllerMap> all = new List<ControllerMap>();

                internal MapHelper()
                {
                }

                public IEnumerable<ControllerMap> GetAllMapsInCategory(string categoryName)
                {
                    int categoryId = ReInput.mapping.GetMapCategoryId(categoryName);
                    return all.FindAll(m => m.categoryId == categoryId);
                }

                public ControllerMap GetFirstMapInCategory(ControllerType controllerType, int controllerId, int categoryId)
                {
                    return all.Find(m => m.controllerType == controllerType && m.categoryId == categoryId && ReInput.ControllerHelper.Matches(m.controller, controllerId));
                }

                public ControllerMap GetMap(ControllerType controllerType, int controllerId, int mapId)
                {
                    return all.Find(m => m.controllerType == controllerType && m.id == mapId && ReInput.ControllerHelper.Matches(m.controller, controllerId));
                }

                public T GetMap<T>(int controllerId, int mapId) where T : ControllerMap
                {
                    return all.Find(m => m is T && m.id == mapId && ReInput.ControllerHelper.Matches(m.controller, controllerId)) as T;
                }

                public ActionElementMap GetFirstAxisMapWithAction(string actionName, bool skipDisabledMaps)
                {
                    foreach (ControllerMap map in all)
                    {
                        if (skipDisabledMaps && !map.enabled)
                            continue;
                        ActionElementMap elementMap = map.FirstElementMap(actionName, ControllerElementType.Axis);
                        if (elementMap != null)
                            return elementMap;
                    }
                    return null;
                }

                internal ControllerMap FirstMapOf(Controller controller)
                {
                    return all.Find(m => m.controller == controller);
                }

                internal void Load(Controller controller)
                {
                    foreach (InputMapCategory category in ReInput.mapping.categories)
                    {
                        all.Add(ControllerMap.Create(controller, category.id));
                    }
                }

                internal void Unload(Controller controller)
                {
                    all.RemoveAll(m => m.controller == controller);
                }
            }
        }
    }
}
