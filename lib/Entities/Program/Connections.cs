using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program
{
    /// <summary>
    /// Sides of a ladder cell that are wired (flags). Names from the files' several vocabularies that mean one side share its value.
    /// </summary>
    [Flags]
    public enum Connections
    {
        /// <summary>None.</summary>
        None = 0,
        /// <summary>Same as None.</summary>
        NONE = None,
        /// <summary>Same as None.</summary>
        NoConnection = None,
        /// <summary>Up.</summary>
        Up = 1,
        /// <summary>Same as Up.</summary>
        UP = Up,
        /// <summary>Same as Up.</summary>
        Top = Up,
        /// <summary>Same as Up.</summary>
        TOP = Up,
        /// <summary>Same as Up.</summary>
        ConnectionTop = Up,
        /// <summary>Same as Up.</summary>
        UpConnected = Up,
        /// <summary>Same as Up.</summary>
        UpConnect = Up,
        /// <summary>Down.</summary>
        Down = 2,
        /// <summary>Same as Down.</summary>
        DOWN = Down,
        /// <summary>Same as Down.</summary>
        Bottom = Down,
        /// <summary>Same as Down.</summary>
        BOTTOM = Down,
        /// <summary>Same as Down.</summary>
        ConnectionBottom = Down,
        /// <summary>Same as Down.</summary>
        DownConnected = Down,
        /// <summary>Same as Down.</summary>
        DownConnect = Down,
        /// <summary>Left.</summary>
        Left = 4,
        /// <summary>Same as Left.</summary>
        LEFT = Left,
        /// <summary>Same as Left.</summary>
        left = Left,
        /// <summary>Same as Left.</summary>
        ConnectionLeft = Left,
        /// <summary>Same as Left.</summary>
        LeftConnected = Left,
        /// <summary>Same as Left.</summary>
        LeftConnect = Left,
        /// <summary>Same as Left.</summary>
        West = Left,
        /// <summary>Right.</summary>
        Right = 8,
        /// <summary>Same as Right.</summary>
        RIGHT = Right,
        /// <summary>Same as Right.</summary>
        ConnectionRight = Right,
        /// <summary>Same as Right.</summary>
        RightConnected = Right,
        /// <summary>Same as Right.</summary>
        RightConnect = Right,
        /// <summary>Same as Right.</summary>
        East = Right,
        /// <summary>LeftRight.</summary>
        LeftRight = Left | Right,
        /// <summary>Same as LeftRight.</summary>
        LEFT_RIGHT = LeftRight,
        /// <summary>Same as LeftRight.</summary>
        Horizontal = LeftRight,
        /// <summary>Same as LeftRight.</summary>
        WestToEast = LeftRight,
        /// <summary>DOWN_UP.</summary>
        DOWN_UP = Up | Down,
        /// <summary>Same as DOWN_UP.</summary>
        AboveBelow = DOWN_UP,
        /// <summary>NorthEast.</summary>
        NorthEast = Up | Right,
        /// <summary>NorthWest.</summary>
        NorthWest = Up | Left,
        /// <summary>FirstConnectionPresent.</summary>
        FirstConnectionPresent = 16,
        /// <summary>SecondConnectionPresent.</summary>
        SecondConnectionPresent = 32,
        /// <summary>ThirdConnectionPresent.</summary>
        ThirdConnectionPresent = 64
    }
}
