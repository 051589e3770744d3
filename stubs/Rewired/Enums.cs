// Stand-in for Rewired's enums: controller types, axis ranges and poles, element types, modifier keys, update loop.
using System;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2,
        Custom = 20
    }

    public enum ControllerElementType
    {
        Axis = 0,
        Button = 1
    }

    public enum AxisRange
    {
        Full = 0,
        Positive = 1
    }

    public enum Pole
    {
    }

    [Flags]
    public enum ModifierKeyFlags
    {
        None = 0
    }

    public enum UpdateLoopType
    {
        Update = 0
    }
}
