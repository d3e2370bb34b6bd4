namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns
{
    using System.Collections.Generic;
    using JaldeMex.Automation.SoMachineBasic;

    /// <summary>
    /// Contains all allowed operands for range word (use type SimpleOperandType to select semantic instruction)
    /// </summary>
    public class RangeWordPattern : Pattern
    {
        #region Constants

        /// <summary>
        /// Pattern of memory word range.
        /// </summary>
        public const string MemoryWordRange = @"%MW\d+:\d+";

        /// <summary>
        /// Pattern of constant word range.
        /// </summary>
        public const string ConstantWordRange = @"%KW\d+:\d+";

        /// <summary>
        /// Pattern of system word range.
        /// </summary>
        public const string SystemWordRange = @"%SW\d+:\d+";

        /// <summary>
        /// Pattern of Analog input range.
        /// </summary>
        public const string AnalogInputRange = "%IW(?:\\d+\\.)?\\d+\\.\\d+:\\d+";

        /// <summary>
        /// Pattern of Analog output range.
        /// </summary>
        public const string AnalogOutputRange = "%QW(?:\\d+\\.)?\\d+\\.\\d+:\\d+";

        /// <summary>
        /// Pattern of Analog input status range.
        /// </summary>
        public const string AnalogInputStatusRange = "%IWS(?:\\d+\\.)?\\d+\\.\\d+:\\d+";

        /// <summary>
        /// Pattern of Analog output status range.
        /// </summary>
        public const string AnalogOutputStatusRange = "%QWS(?:\\d+\\.)?\\d+\\.\\d+:\\d+";

        /// <summary>
        /// Pattern of input assembly range.
        /// </summary>
        public const string InputAssemblyRange = @"%IWE\d+:\d+";

        /// <summary>
        /// Pattern of output assembly range.
        /// </summary>
        public const string OutputAssemblyRange = @"%QWE\d+:\d+";

        /// <summary>
        /// Pattern of input register range.
        /// </summary>
        public const string InputRegisterRange = @"%QWM\d+:\d+";

        /// <summary>
        /// Pattern of holding register range.
        /// </summary>
        public const string HoldingRegisterRange = @"%IWM\d+:\d+";

        /// <summary>
        /// Pattern of register Input Scanner range.
        /// </summary>
        public const string RegisterInputIoScannerRange = @"%IWN\d+\.\d+\.\d+:\d+";

        /// <summary>
        /// Pattern of register Output Scanner range.
        /// </summary>
        public const string RegisterOutputIoScannerRange = @"%QWN\d+\.\d+\.\d+:\d+";
        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeWordPattern"/> class.
        /// </summary>
        public RangeWordPattern()
            : base(ObjectType.RangeWord)
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Allows to initialize patterns specific properties.
        /// </summary>
        /// <remarks>
        /// Do not call this method directly, it's only called in constructor.
        /// </remarks>
        protected override void InitializePattern()
        {
            // The first entry is a double-quoted string of 3 to 510 characters from 0x00 to 0x7F,
            // excluding the double quote (0x22). The other entries are read-only word ranges
            // written as start:count, such as %KW10:4.
            this.AllowedInstructions[ObjectAccessType.Read].AddRange(new List<string>
                                                       {
                                                           "\"([\\x00-\\x21]|[\\x23-\\x7F]){3,510}\"",
                                                           ConstantWordRange,
                                                           AnalogInputRange,
                                                           AnalogInputStatusRange,
                                                           InputAssemblyRange,
                                                           HoldingRegisterRange,
                                                           RegisterInputIoScannerRange
                                                       });

            // Write targets are the ranges that can be assigned: memory, system, output and
            // scanner-output words.
            this.AllowedInstructions[ObjectAccessType.Write].AddRange(new List<string>
                                                       {
                                                           MemoryWordRange,
                                                           SystemWordRange,
                                                           AnalogOutputRange,
                                                           AnalogOutputStatusRange,
                                                           OutputAssemblyRange,
                                                           InputRegisterRange,
                                                           RegisterOutputIoScannerRange
                                                       });

            // The operand-type lists name only constant, memory and system word ranges. Other
            // listed regex forms have no matching operand type here.
            this.AllowedSimpleOperands[ObjectAccessType.Read].AddRange(new List<JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType>
                                                                   {
                                                                       JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.ConstantWordRange
                                                                   });

            this.AllowedSimpleOperands[ObjectAccessType.Write].AddRange(new List<JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType>
                                                                    {
                                                                        JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.MemoryWordRange,
                                                                        JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.SystemWordRange,
                                                                    });
        }
        #endregion
    }
}
