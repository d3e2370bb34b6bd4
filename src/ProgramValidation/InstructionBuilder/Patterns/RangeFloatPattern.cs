using System.Collections.Generic; 
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums; 

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns
{
    /// <summary>
    /// Represents the concrete implementation of %MF/%KF[i:j] : Table of Float
    /// </summary>
    public class RangeFloatPattern : Pattern
    {
        /// <summary>
        /// Holds memory float range pattern
        /// </summary>
        public const string MemoryFloatRange = @"%MF\d+:\d+";

        /// <summary>
        /// Holds constant float range pattern 
        /// </summary>
        public const string ConstantFloatRange = @"%KF\d+:\d+"; 
        
        /// <summary>
        /// Constructor
        /// Sets the base type %MF/%KF[i:j] : Table of Float
        /// </summary>
        public RangeFloatPattern() : base(ObjectType.RangeFloat)
        {
       
        }

        protected override void InitializePattern()
        {
            // Constant float ranges are read-only and memory float ranges are writable; both use
            // the start:count form, as in %MF0:8.
            AllowedInstructions[ObjectAccessType.Read].AddRange(new List<string>() { ConstantFloatRange });
            AllowedInstructions[ObjectAccessType.Write].AddRange(new List<string>() { MemoryFloatRange }); 

            // Operand kinds match the pattern lists above one for one, so adding a range form here
            // means adding its regex too.
            AllowedSimpleOperands[ObjectAccessType.Read].AddRange(new List<SimpleOperandType>() { SimpleOperandType.ConstantFloatWordRange });
            AllowedSimpleOperands[ObjectAccessType.Write].AddRange(new List<SimpleOperandType>() { SimpleOperandType.MemoryFloatWordRange });
        }
    }
}
