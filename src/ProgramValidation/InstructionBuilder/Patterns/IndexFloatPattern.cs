using System.Collections.Generic; 
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums; 

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns
{
    /// <summary>
    /// Represents the concrete implementation of %MF[%MW]: Index of Float
    /// </summary>
    public class IndexFloatPattern : Pattern
    {
        /// <summary>
        /// Holds memory float index word pattern
        /// </summary>
        public const string MemoryFloatIndex = @"%MF\d+\[%MW\d+\]"; 

        /// <summary>
        /// Holds constant float index word pattern
        /// </summary>
        public const string ConstantFloatIndex = @"%KF\d+\[%MW\d+\]";

        /// <summary>
        /// Constructor 
        /// Sets the base type %MF[%MW]: Index of Float
        /// </summary>
        public IndexFloatPattern() : base(ObjectType.IndexFloat)
        {
      
        }

        protected override void InitializePattern()
        {
            // Constant float tables are read-only operands and memory float tables are writable;
            // asking for ReadWrite returns both forms. The index inside the brackets is always a
            // memory word, never a constant word.
            AllowedInstructions[ObjectAccessType.Read].AddRange(new List<string>() { ConstantFloatIndex });
            AllowedInstructions[ObjectAccessType.Write].AddRange(new List<string>() { MemoryFloatIndex });

            // The operand kinds are listed in the same order and split as the instruction patterns
            // above, so the two lists stay aligned for each access right.
            AllowedSimpleOperands[ObjectAccessType.Read].AddRange(new List<SimpleOperandType>() { SimpleOperandType.ConstantFloatWordIndex });
            AllowedSimpleOperands[ObjectAccessType.Write].AddRange(new List<SimpleOperandType>() { SimpleOperandType.MemoryFloatWordIndex });
        }
    }
}
