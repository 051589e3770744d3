// Stand-in for Rewired's controller maps: per player, controller and map category, with an enabled flag and element maps.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public class InputMapCategory
    {
        internal InputMapCategory(int id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public int id { get; private set; }
        public string name { get; private set; }
    }

    public class ActionElementMap
    {
        public int id { get; internal set; }
        public int actionId { get; internal set; }
        public ControllerElementType elementType { get; internal set; }
        public int elementIdentifierId { get; internal set; }
        public string elementIdentifierName { get; internal set; }
        public Pole axisContribution { get; internal set; }
        public AxisRange axisRange { get; internal set; }
        public KeyCode keyCode { get; internal set; }
        public ModifierKeyFlags modifierKeyFlags { get; internal set; }
        public bool invert { get; internal set; }
    }

    public class ControllerMap
    {
        private static int nextId;
        // Bindings come from Rewired's editor data, which is not part of the project, so maps start empty.
        internal readonly List<ActionElementMap> elementMaps = new List<ActionElementMap>();

        internal Controller controller;

        public int id { get; private set; }
        public int categoryId { get; private set; }
        public bool enabled { get; set; }
        public ControllerType controllerType { get { return controller.type; } }

        internal static ControllerMap Create(Controller controller, int categoryId)
        {
            ControllerMap map;
            // Keyboards get a plain ControllerMap, and mice and custom controllers a
            // ControllerMapWithAxes, in this stub, where Rewired has its own KeyboardMap, MouseMap
            // and CustomControllerMap types for them.
            switch (controller.type)
            {
                case ControllerType.Joystick:
                    map = new JoystickMap();
                    break;
                case ControllerType.Keyboard:
                    map = new ControllerMap();
                    break;
                default:
                    map = new ControllerMapWithAxes();
                    break;
            }
            map.id = nextId++;
            map.controller = controller;
            map.categoryId = categoryId;
            map.enabled = true;
            return map;
        }

        public ActionElementMap GetFirstButtonMapWithAction(string actionName)
        {
            return FirstElementMap(actionName, ControllerElementType.Button);
        }

        public string[] GetButtonNames()
        {
            return elementMaps.Where(e => e.elementType == ControllerElementType.Button).Select(e => e.elementIdentifierName).ToArray();
        }

        public bool ReplaceElementMap(int elementMapId, int actionId, Pole axisContribution, KeyCode keyboardKey, ModifierKeyFlags modifierKeyFlags)
        {
            ActionElementMap map = elementMaps.Find(e => e.id == elementMapId);
            if (map == null)
                return false;

            map.actionId = actionId;
            map.axisContribution = axisContribution;
            map.keyCode = keyboardKey;
            map.modifierKeyFlags = modifierKeyFlags;
            map.elementType = ControllerElementType.Button;
            map.elementIdentifierName = Keyboard.GetKeyName(keyboardKey);
            return true;
        }

        public bool ReplaceElementMap(int elementMapId, int actionId, Pole axisContribution, int elementIdentifierId, ControllerElementType elementType, AxisRange axisRange, bool invert)
        {
            ActionElementMap map = elementMaps.Find(e => e.id == elementMapId);
            if (map == null)
                return false;

            map.actionId = actionId;
            map.axisContribution = axisContribution;
            map.elementIdentifierId = elementIdentifierId;
            map.elementType = elementType;
            map.axisRange = axisRange;
            map.invert = invert;
            return true;
        }

        internal ActionElementMap FirstElementMap(string actionName, ControllerElementType elementType)
        {
            int actionId = ReInput.mapping.ActionId(actionName);
            return elementMaps.Find(e => e.actionId == actionId && e.elementType == elementType);
        }
    }

    public class ControllerMapWithAxes : ControllerMap
    {
        public IList<ActionElementMap> AxisMaps
        {
            get { return elementMaps.FindAll(e => e.elementType == ControllerElementType.Axis); }
        }

        public ActionElementMap GetFirstAxisMapWithAction(string actionName)
        {
            return FirstElementMap(actionName, ControllerElementType.Axis);
        }
    }

    public class JoystickMap : ControllerMapWithAxes
    {
    }
}
