// Stand-in for Rewired's input event data and input source data handed to the game.
namespace Rewired
{
    public struct InputActionEventData
    {
        private readonly Player player;

        internal InputActionEventData(Player player, int actionId)
        {
            this.player = player;
            this.actionId = actionId;
        }

        private int actionId { get; set; }

        public bool IsCurrentInputSource(ControllerType controllerType)
        {
            // This sees at most one source, since this stub's Player reports only the controller
            // that last set the action.
            foreach (InputActionSourceData source in player.GetCurrentInputSources(actionId))
            {
                if (source.controllerType == controllerType)
                    return true;
            }
            return false;
        }
    }

    public struct InputActionSourceData
    {
        internal InputActionSourceData(Controller controller, ControllerMap controllerMap)
        {
            this.controller = controller;
            this.controllerMap = controllerMap;
        }

        public Controller controller { get; private set; }
        public ControllerMap controllerMap { get; private set; }
        public ControllerType controllerType { get { return controller.type; } }
    }
}
