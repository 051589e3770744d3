// Stand-in for Rewired's controllers (keyboard, mouse, joysticks, custom controllers), polling results and connection event data.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public abstract class Controller
    {
        protected Controller(int id, string name, ControllerType type)
        {
            this.id = id;
            this.name = name;
            this.type = type;
        }

        public int id { get; private set; }
        public string name { get; private set; }
        public ControllerType type { get; private set; }
    }

    public class Joystick : Controller
    {
        internal Joystick(int id, string name) : base(id, name, ControllerType.Joystick)
        {
        }
    }

    public class Keyboard : Controller
    {
        internal Keyboard() : base(0, "Keyboard", ControllerType.Keyboard)
        {
        }

        public static string GetKeyName(KeyCode keyCode)
        {
            return keyCode.ToString();
        }

        public IEnumerable<ControllerPollingInfo> PollForAllKeys()
        {
            // This stub yields no keys, unlike Rewired, which returns a result for each keyboard
            // key currently held.
            yield break;
        }
    }

    public class Mouse : Controller
    {
        internal Mouse() : base(0, "Mouse", ControllerType.Mouse)
        {
        }

        public Vector2 screenPosition
        {
            get { return new Vector2(Input.mousePosition.x, Input.mousePosition.y); }
        }
    }

    public class CustomController : Controller
    {
        internal CustomController(int id, string name) : base(id, name, ControllerType.Custom)
        {
        }
    }

    public struct ControllerPollingInfo
    {
        public bool success { get; private set; }
        public string controllerName { get; private set; }
        public ControllerElementType elementType { get; private set; }
        public int elementIdentifierId { get; private set; }
        public string elementIdentifierName { get; private set; }
        public Pole axisPole { get; private set; }
        public KeyCode keyboardKey { get; private set; }
    }

    public class ControllerStatusChangedEventArgs
    {
        public ControllerStatusChangedEventArgs(string controllerName, int controllerId, ControllerType controllerType)
        {
            this.controllerName = controllerName;
            this.controllerId = controllerId;
            this.controllerType = controllerType;
        }

        /// <summary>
        /// The name is private in this stub and cannot be read, unlike Rewired, where
        /// controllerName is public.
        /// </summary>
        private string controllerName { get; set; }
        public int controllerId { get; private set; }
        public ControllerType controllerType { get; private set; }
    }
}
