/*
 * Declares which operands a rising or falling edge object accepts, split by access type: the read
 * side accepts a digital input address and the write side a memory bit. Each side is given both as
 * a regular expression over the operand text and as a semantic SimpleOperandType kind. All entries
 * come from fixed constants, so nothing depends on the current project.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns
{
    /// <summary>
    /// Contains all allowed operands for Boolean Rising Falling edge (use type SimpleOperandType to select semantic instruction)
    /// </summary>
    public class BitRisingFallingEdgePattern : Pattern
    {
        #region Constants

        /// <summary>
        /// Matches a memory bit address such as "%M12"; the bracket class holds only M, so it
        /// behaves like a literal M.
        /// </summary>
        private const string MemoryBit = @"%[M]\d+";
        /// <summary>
        /// Matches a digital input written as two dot-separated numbers, for example "%I0.3".
        /// </summary>
        private const string DigitalInput = @"%[I]\d+\.\d+";
        private const string DigitalInputIoScanner = @"%IN\d+\.\d+\.\d+";

        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="BitRisingFallingEdgePattern"/> class.
        /// </summary>
        public BitRisingFallingEdgePattern()
            : base(ObjectType.BitRisingFallingEdge)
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
            // The edge is read from a digital input only; this single text pattern pairs with the
            // DiscretInput kind added to the read operands below.
            this.AllowedInstructions[ObjectAccessType.Read].AddRange(new System.Collections.Generic.List<string>
                                                      {
                                                          DigitalInput,
                                                      });

            // The write side takes only a memory bit, pairing with the MemoryBit kind below.
            this.AllowedInstructions[ObjectAccessType.Write].AddRange(new System.Collections.Generic.List<string>
                                                      {
                                                          MemoryBit
                                                      });

            this.AllowedSimpleOperands[ObjectAccessType.Read].AddRange(new System.Collections.Generic.List<JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType>
                                                                   {
                                                                       JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.DiscretInput
                                                                   });

            this.AllowedSimpleOperands[ObjectAccessType.Write].AddRange(new System.Collections.Generic.List<JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType>
                                                                    {
                                                                        JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.MemoryBit,
                                                                    });
        }
        #endregion
    }
}
