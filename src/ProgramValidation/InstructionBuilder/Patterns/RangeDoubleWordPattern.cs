using System.Collections.Generic; 
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums; 

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns
{
    /// <summary>
    /// Represents the concrete implementation of %MD/%KD[i:j] : Table of Double Word
    /// </summary>
    public class RangeDoubleWordPattern : Pattern
    {
        /// <summary>
        /// Holds memory double word range pattern
        /// </summary>
        public const string MemoryDoubleWordRange = @"%MD\d+:\d+";

        /// <summary>
        /// Holds constant double word range pattern 
        /// </summary>
        public const string ConstantDoubleWordRange = @"%KD\d+:\d+"; 

        /// <summary>
        /// Constructor
        /// Sets the base type %MD/%KD[i:j] : Table of Double Word
        /// </summary>
        public RangeDoubleWordPattern() : base(ObjectType.RangeDoubleWord)
        {

        }

        protected override void InitializePattern()
        {
            // Constant double word ranges are read-only and memory double word ranges are
            // writable; both use the start:count form, as in %MD10:4.
            AllowedInstructions[ObjectAccessType.Read].AddRange(new List<string>() { ConstantDoubleWordRange });
            AllowedInstructions[ObjectAccessType.Write].AddRange(new List<string>() { MemoryDoubleWordRange }); 

            // Keep aligned with the instruction lists above: one operand kind per pattern, in the
            // same read or write list.
            AllowedSimpleOperands[ObjectAccessType.Read].AddRange(new List<SimpleOperandType>() { SimpleOperandType.ConstantDoubleWordRange });
            AllowedSimpleOperands[ObjectAccessType.Write].AddRange(new List<SimpleOperandType>() { SimpleOperandType.MemoryDoubleWordRange });
        }
    }
}
