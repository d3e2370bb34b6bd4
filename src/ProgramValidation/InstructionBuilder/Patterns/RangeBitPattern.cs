using System.Collections.Generic; 
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums; 

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns
{
    /// <summary>
    /// Represents the concrete implementation of %M/%S/%I/%Q[i:j] or %IN/%QN[i:j] : Table of Bit
    /// </summary>
    public class RangeBitPattern : Pattern
    {
        /// <summary>
        ///  Memory Bit Table
        /// </summary>
        private const string MemoryBitTable = @"%[M]\d+:\d+";

        /// <summary>
        /// System Bit Table
        /// </summary>
        private const string SystemBitTable = @"%[S]\d+:\d+";

        /// <summary>
        /// Digital Input Table 
        /// </summary>
        private const string DigitalInputTable = @"%[I]\d+\.\d+:\d+";

        /// <summary>
        /// Digital Output Table 
        /// </summary>
        private const string DigitalOutputTable = @"%[Q]\d+\.\d+:\d+";

        /// <summary>
        /// Digital Input IO Scanner Table 
        /// </summary>
        private const string DigitalInputIoScannerTable = @"%IN\d+\.\d+\.\d+:\d+"; 

        /// <summary>
        /// Digital Output IO Scanner Table
        /// </summary>
        private const string DigitalOutpuIoScannerTable = @"%QN\d+\.\d+\.\d+:\d+";

        /// <summary>
        /// Grafcet Table
        /// </summary>
        private const string GrafcetTable = @"%[X]\d+\:\d+";

        /// <summary>
        /// Constructor 
        /// Sets the base type %M/%S/%I/%Q[i:j] or %IN/%QN[i:j]; Table of Bit
        /// </summary>
        public RangeBitPattern() : base(ObjectType.RangeBit)
        {
        
        }

        protected override void InitializePattern()
        {
            // Inputs can only be read, while memory, system, output and step bits are writable.
            // Input and output tables need a module.channel prefix before the ":" count, as in
            // %I0.2:4, and IO scanner tables need three dotted numbers.
            AllowedInstructions[ObjectAccessType.Read].AddRange(new List<string>() { DigitalInputTable, DigitalInputIoScannerTable });
            AllowedInstructions[ObjectAccessType.Write].AddRange(new List<string>() { MemoryBitTable, SystemBitTable, DigitalOutputTable, DigitalOutpuIoScannerTable, GrafcetTable });

            // Entries keep the same order and read or write split as the regex lists above, so the
            // nth instruction lines up with the nth operand kind.
            AllowedSimpleOperands[ObjectAccessType.Read].AddRange(new List<SimpleOperandType>() { SimpleOperandType.DiscretInputRange, SimpleOperandType.DigitalInputIoScannerRange });
            AllowedSimpleOperands[ObjectAccessType.Write].AddRange(new List<SimpleOperandType>() 
            { SimpleOperandType.MemoryBitRange, SimpleOperandType.SystemBitRange, SimpleOperandType.DiscretOutputRange, SimpleOperandType.DigitalOutputIoScannerRange, SimpleOperandType.GraphcetRange });
        }
    }
}
