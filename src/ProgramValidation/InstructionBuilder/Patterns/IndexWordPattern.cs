namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns
{
    using System.Collections.Generic;
    using JaldeMex.Automation.SoMachineBasic;

    /// <summary>
    /// Contains all allowed operands for index word (use type SimpleOperandType to select semantic instruction)
    /// </summary>
    public class IndexWordPattern : Pattern
    {
        #region Constants

        /// <summary>
        /// Pattern of memory word index.
        /// </summary>
        public const string MemoryWordIndex = @"%MW\d+\[(%MW|%UDF\d+\.PARAMW)\d+\]";

        /// <summary>
        /// Pattern of constant word index.
        /// </summary>
        public const string ConstantWordIndex = @"%KW\d+\[%MW\d+\]";
        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="IndexWordPattern"/> class.
        /// </summary>
        public IndexWordPattern()
            : base(ObjectType.IndexWord)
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
            // Constant-indexed words are read-only, and memory-indexed words are the only indexed
            // write target.
            this.AllowedInstructions[ObjectAccessType.Read].AddRange(new List<string>
                                                       {
                                                           ConstantWordIndex
                                                       });
            this.AllowedInstructions[ObjectAccessType.Write].AddRange(new List<string>
                                                       {
                                                           MemoryWordIndex
                                                       });

            // The operand types mirror the regex lists: one kind for reading and one for writing.
            this.AllowedSimpleOperands[ObjectAccessType.Read].AddRange(new List<JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType>
                                                                   {
                                                                       JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.ConstantWordIndex
                                                                   });
            this.AllowedSimpleOperands[ObjectAccessType.Write].AddRange(new List<JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType>
                                                                    {
                                                                        JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.MemoryWordIndex
                                                                    });
        }
        #endregion
    }
}
