/*
 * Holds fixed identifiers for one custom Rewired controller: a source id, a name, a type GUID and
 * the element ids of its axes and buttons. Axes use ids 0 to 5 and buttons carry on from 6 to 20,
 * so all elements share one numbering with no overlap. Because these are constants, callers
 * compile the numbers in, and they must stay equal to the ids in the controller definition.
 */
using System;
using Rewired;

namespace RewiredConsts
{
    public static class CustomController {
        public static class PS5Controller {
            public const int sourceId = 0;
            public const String name = "PS5Controller";
            /// <summary>
            /// A readonly static field rather than a const, since C# does not allow a Guid as a
            /// compile-time constant.
            /// </summary>
            public static readonly System.Guid typeGuid = new System.Guid("02564d14-a78a-48c0-89a2-380389d5f8d6");

            /// <summary>
            /// The two stick axes come in X and Y pairs, and the two triggers follow as separate
            /// axes.
            /// </summary>
            public static class Axis {
                public const int Left_Joystick_X = 0;
                public const int Left_Joystick_Y = 1;
                public const int Right_Joystick_X = 2;
                public const int Right_Joystick_Y = 3;
                public const int L2 = 4;
                public const int R2 = 5;
            } // Axis

            /// <summary>
            /// Numbering starts at 6, right after the last axis, so no button id matches an axis
            /// id.
            /// </summary>
            public static class Button {
                public const int Cross = 6;
                public const int Circle = 7;
                public const int Square = 8;
                public const int Triangle = 9;
                public const int L1 = 10;
                public const int R1 = 11;
                public const int L3 = 12;
                public const int R3 = 13;
                public const int Options = 14;
                public const int Share = 15;
                public const int Touch_Pad_Button = 16;
                public const int D_Pad_Right = 17;
                public const int D_Pad_Left = 18;
                public const int D_Pad_Up = 19;
                public const int D_Pad_Down = 20;
            } // Button
        } // PS5Controller
    } // CustomController
} // RewiredConsts
