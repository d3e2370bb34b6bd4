using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program
{
    /// <summary>
    /// Sides of a ladder cell that are wired (flags: Up 1, Down 2, Left 4, Right 8), and the other connection marks the files use. Names that mean one side share its value.
    /// </summary>
    [Flags]
    public enum Connections : long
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
        /// <summary>Same as Left.</summary>
        Input = Left,
        /// <summary>Same as Left.</summary>
        InputConnection = Left,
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
        /// <summary>Same as Right.</summary>
        Output = Right,
        /// <summary>Same as Right.</summary>
        OutputConnection = Right,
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
        /// <summary>DownUp.</summary>
        DownUp = 16,
        /// <summary>DownwardFlow.</summary>
        DownwardFlow = 32,
        /// <summary>Same as Right: the link a branch walk follows to the next cell on the row.</summary>
        Ending = Right,
        /// <summary>ExecutionControlFlow.</summary>
        ExecutionControlFlow = 128,
        /// <summary>FirstConnectionPresent.</summary>
        FirstConnectionPresent = 256,
        /// <summary>HybridEmptyNode1.</summary>
        HybridEmptyNode1 = 512,
        /// <summary>HybridEmptyNode2.</summary>
        HybridEmptyNode2 = 1024,
        /// <summary>HybridEmptyNode3.</summary>
        HybridEmptyNode3 = 2048,
        /// <summary>InputOrLowerInput.</summary>
        InputOrLowerInput = 4096,
        /// <summary>InputOutput.</summary>
        InputOutput = 8192,
        /// <summary>Same as Left: an action drawn from IL is joined on its left, as every ordinary element is.</summary>
        IsLastValidatedRung = Left,
        /// <summary>LeftAbove.</summary>
        LeftAbove = 32768,
        /// <summary>LeftBelow.</summary>
        LeftBelow = 65536,
        /// <summary>LeftHorizontal.</summary>
        LeftHorizontal = 131072,
        /// <summary>LeftVertical.</summary>
        LeftVertical = 262144,
        /// <summary>LowerInput.</summary>
        LowerInput = 524288,
        /// <summary>LowerOutput.</summary>
        LowerOutput = 1048576,
        /// <summary>MergeNode.</summary>
        MergeNode = 2097152,
        /// <summary>OutputLeft.</summary>
        OutputLeft = 4194304,
        /// <summary>RightAbove.</summary>
        RightAbove = 8388608,
        /// <summary>RightBelow.</summary>
        RightBelow = 16777216,
        /// <summary>RightHorizontal.</summary>
        RightHorizontal = 33554432,
        /// <summary>RightStype.</summary>
        RightStype = 67108864,
        /// <summary>RightVertical.</summary>
        RightVertical = 134217728,
        /// <summary>RightVerticalFeedBelow.</summary>
        RightVerticalFeedBelow = 268435456,
        /// <summary>SecondConnectionPresent.</summary>
        SecondConnectionPresent = 536870912,
        /// <summary>SignalFlow.</summary>
        SignalFlow = 1073741824,
        /// <summary>Same as Up: the link a branch walk follows to the cell above.</summary>
        Starting = Up,
        /// <summary>ThirdConnectionPresent.</summary>
        ThirdConnectionPresent = 4294967296,
        /// <summary>TypeForAll.</summary>
        TypeForAll = 8589934592,
        /// <summary>UpperOutput.</summary>
        UpperOutput = 17179869184
    }
}
