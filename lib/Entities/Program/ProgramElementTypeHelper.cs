using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program
{
    /// <summary>
    /// Facts about the kinds of program elements: which are function blocks, which are actions
    /// (elements closing a rung on the right), and how many cells they take.
    /// </summary>
    public static class ProgramElementTypeHelper
    {
        /// <summary>Columns taken by comparison and operation blocks, the FOR block and function blocks.</summary>
        public const int BlockWidth = 2;

        private static readonly HashSet<ProgramElementTypes> FunctionBlocks = Collect(IsFunctionBlockName);
        private static readonly HashSet<ProgramElementTypes> Actions = Collect(IsActionName);
        private static readonly HashSet<ProgramElementTypes> WideBlocks = new HashSet<ProgramElementTypes>
        {
            ProgramElementTypes.CompareBlock, ProgramElementTypes.ComparisonBlock, ProgramElementTypes.Comparison,
            ProgramElementTypes.OperateBlock, ProgramElementTypes.OperationBlock, ProgramElementTypes.For
        };

        /// <summary>
        /// Gives the ladder element of a kind and name (the instruction validator registers its
        /// factory here when it starts); it tells the height of function blocks.
        /// </summary>
        public static Func<ProgramElementTypes, string, ILadderProgramElement> LadderProgramElementFactory { get; set; }

        /// <summary>True for function blocks (timers, counters, user function blocks, motion blocks …).</summary>
        public static bool IsFunctionBlock(this ProgramElementTypes elementType)
        {
            return FunctionBlocks.Contains(elementType);
        }

        /// <summary>True for the elements that end a rung on its right side (coils, operation blocks, jumps, returns, the ends of the program and of a transition).</summary>
        public static bool IsAction(this ProgramElementTypes elementType)
        {
            return Actions.Contains(elementType);
        }

        /// <summary>True for the elements that cannot be added while connected to the controller (function blocks).</summary>
        public static bool IsForbiddenOnline(this ProgramElementTypes elementType)
        {
            return IsFunctionBlock(elementType);
        }

        /// <summary>Columns an element of the kind takes.</summary>
        public static int GetWidth(this ProgramElementTypes elementType)
        {
            if (elementType == ProgramElementTypes.None)
            {
                return 0;
            }
            return WideBlocks.Contains(elementType) || IsFunctionBlock(elementType) ? BlockWidth : 1;
        }

        /// <summary>
        /// Rows a ladder cell takes: one, or for a function block one a pin on its longer side.
        /// </summary>
        public static int GetHeight(LadderEntity entity)
        {
            if (!IsFunctionBlock(entity.ElementType))
            {
                return 1;
            }
            var factory = LadderProgramElementFactory;
            var element = factory != null ? factory(entity.ElementType, entity.ElementName) : null;
            return element != null ? Math.Max(1, element.Height) : 1;
        }

        private static HashSet<ProgramElementTypes> Collect(Func<string, bool> test)
        {
            return new HashSet<ProgramElementTypes>(Enum.GetNames(typeof(ProgramElementTypes))
                                                        .Where(test)
                                                        .Select(n => (ProgramElementTypes)Enum.Parse(typeof(ProgramElementTypes), n)));
        }

        private static bool IsFunctionBlockName(string name)
        {
            if (name.StartsWith("FunctionBlockOutput", StringComparison.Ordinal)
                || name == "FunctionBlockNegatedOutput" || name == "FunctionBlockJunctionOrConnectorVertical")
            {
                return false;
            }
            return name.Contains("FunctionBlock")
                   || name.StartsWith("Udf", StringComparison.Ordinal)
                   || name.StartsWith("Mc", StringComparison.Ordinal)
                   || name.StartsWith("MC_", StringComparison.Ordinal)
                   || name.StartsWith("Fb_", StringComparison.Ordinal)
                   || new[]
                      {
                          "TimerBlock", "CounterBlock", "DrumBlock", "RegisterBlock", "FastCounterBlock", "HighSpeedCounterBlock",
                          "MessageBlock", "ShiftBitRegisterBlock", "StepCounterBlock", "PulseWidthModulationBlock",
                          "FrequencyGeneratorBlock", "PulseBlock", "DataLogging", "CounterDown", "CounterUpDown", "ShiftRegister"
                      }.Contains(name);
        }

        private static bool IsActionName(string name)
        {
            if (name == "CoilCreate" || name == "CoilInsert" || name == "CoilRemove" || name == "ContactOrCoil")
            {
                return false;
            }
            return name.Contains("Coil") || name.StartsWith("COIL", StringComparison.Ordinal)
                   || new[]
                      {
                          "SetCoil", "ResetCoil", "OperateBlock", "OperationBlock", "Jump", "JumpCN", "JumpCNC", "JUMPCN",
                          "ConditionalJump", "Return", "ReturnPou", "End", "EndCn", "EndTransition"
                      }.Contains(name);
        }
    }
}
