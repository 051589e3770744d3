#pragma warning disable 1591

using System;
using System.ComponentModel;

namespace RewiredConsts {
    /// <summary>
    /// Ids 0 to 34 each appear exactly once, but not in declaration order. The numbers, not the
    /// positions, have to match the Rewired input setup, so look values up by name and never by
    /// order.
    /// </summary>
    public static class Action {
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"Horizontal")]
        public const int Horizontal = 0;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"Vertical")]
        public const int Vertical = 1;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"Accept")]
        public const int Accept = 2;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"Cancel")]
        public const int Cancel = 3;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"Up")]
        public const int Up = 4;

        /// <summary>
        /// The d-pad variants take ids 21 to 24, each listed right after the matching stick
        /// direction (Up 4, Down 5, Left 6, Right 7). For example, DpadDown is 22 and sits next to
        /// Down at 5.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"DpadUp")]
        public const int DpadUp = 21;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"Down")]
        public const int Down = 5;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"DpadDown")]
        public const int DpadDown = 22;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"Left")]
        public const int Left = 6;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"DpadLeft")]
        public const int DpadLeft = 23;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"Right")]
        public const int Right = 7;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"DpadRight")]
        public const int DpadRight = 24;

        /// <summary>
        /// The face buttons A, B, X and Y take the consecutive ids 8 to 11.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"ButtonA")]
        public const int ButtonA = 8;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"ButtonB")]
        public const int ButtonB = 9;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"ButtonX")]
        public const int ButtonX = 10;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"ButtonY")]
        public const int ButtonY = 11;

        /// <summary>
        /// The trigger and bumper actions use 17 to 20, so they come numerically after
        /// VerticalRight (16) even though they are declared before it.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"ButtonRT")]
        public const int ButtonRT = 17;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"ButtonLT")]
        public const int ButtonLT = 18;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"ButtonRB")]
        public const int ButtonRB = 19;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"ButtonLB")]
        public const int ButtonLB = 20;

        /// <summary>
        /// The stick-click actions L3 and R3 follow the d-pad range at 25 and 26.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"ButtonL3")]
        public const int ButtonL3 = 25;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"ButtonR3")]
        public const int ButtonR3 = 26;

        /// <summary>
        /// Start, Select and JoinGame continue the ids 12 to 14, after the face buttons.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"Start")]
        public const int Start = 12;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"Select")]
        public const int Select = 13;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"JoinGame")]
        public const int JoinGame = 14;

        /// <summary>
        /// The right-stick axes take 15 and 16, the last ids below the trigger block.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"HorizontalRight")]
        public const int HorizontalRight = 15;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"VerticalRight")]
        public const int VerticalRight = 16;

        /// <summary>
        /// The JM_ actions fill the top range, 27 to 34. New actions added to this class need an id
        /// above 34 to avoid clashing with an existing one.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"JM_Up")]
        public const int JM_Up = 27;

        /// <summary>
        /// JM_Right is 29 and JM_Down is 28, so among these four directions the declaration order
        /// and the numeric order differ.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"JM_Right")]
        public const int JM_Right = 29;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"JM_Down")]
        public const int JM_Down = 28;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"JM_Left")]
        public const int JM_Left = 30;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"JM_A")]
        public const int JM_A = 31;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"JM_Skip")]
        public const int JM_Skip = 32;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"JM_SubmitPopup")]
        public const int JM_SubmitPopup = 33;

        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = @"JM_ClosePopup")]
        public const int JM_ClosePopup = 34;


} // Action
    /// <summary>
    /// Category ids are 0 and 3 only. Code should use these names and not assume categories are
    /// numbered from 0 without gaps.
    /// </summary>
    public static class Category {
        public const int Default = 0;

        public const int PressStartToJoin = 3;


} // Category
    /// <summary>
    /// The two numbered players take ids 0 and 1. The System player's very large id keeps it well
    /// apart from them.
    /// </summary>
    public static class Player {
        /// <summary>
        /// A player id of 9999999. This is for the System player.
        /// </summary>
        [Rewired.Dev.PlayerIdFieldInfo(friendlyName = @"System")]
        public const int System = 9999999;

        /// <summary>
        /// A player id of 0. This is for the Player0 player.
        /// </summary>
        [Rewired.Dev.PlayerIdFieldInfo(friendlyName = @"Player0")]
        public const int Player0 = 0;

        /// <summary>
        /// A player id of 1. This is for the Player1 player.
        /// </summary>
        [Rewired.Dev.PlayerIdFieldInfo(friendlyName = @"Player1")]
        public const int Player1 = 1;


} // Player
} // RewiredConsts
