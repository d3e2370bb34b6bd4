using System.Collections.Generic; 
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums; 

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns
{
    /// <summary>
    /// Represents the concrete implementation of %MD[%MW]: Index of Double Word
    /// </summary>
    public class IndexDoubleWordPattern : Pattern
    {
        /// <summary>
        /// Holds memory double word index word pattern
        /// </summary>
        public const string MemoryDoubleWordIndex = @"%MD\d+\[%MW\d+\]"; 

        /// <summary>
        /// Holds constant double word index word pattern 
        /// </summary>
        public const string ConstantDoubleWordIndex = @"%KD\d+\[%MW\d+\]";

        /// <summary>
        /// Constructor 
        /// Sets the base type %MD[%MW]; Index of Double Word
        /// </summary>
        public IndexDoubleWordPattern() : base(ObjectType.IndexDoubleWord)
        {
       
        }

        protected override void InitializePattern()
        {
            // Constant double word tables are read-only operands and memory double word tables are
            // writable; the bracketed index is always a memory word.
            AllowedInstructions[ObjectAccessType.Read].AddRange(new List<string>() { ConstantDoubleWordIndex });
            AllowedInstructions[ObjectAccessType.Write].AddRange(new List<string>() { MemoryDoubleWordIndex });

            // Operand kinds follow the same read and write split as the instruction patterns, so
            // changing one list means changing the other to keep them aligned.
            AllowedSimpleOperands[ObjectAccessType.Read].AddRange(new List<SimpleOperandType>() { SimpleOperandType.ConstantDoubleWordIndex });
            AllowedSimpleOperands[ObjectAccessType.Write].AddRange(new List<SimpleOperandType>() { SimpleOperandType.MemoryDoubleWordIndex });
        }
    }
}
