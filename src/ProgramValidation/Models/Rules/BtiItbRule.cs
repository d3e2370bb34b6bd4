/*
 * Validates assignments whose right side is a one-operand Bti or Itb conversion that writes a word
 * or double word into a left-side register. The constructor builds the allowed operand types from
 * the instruction patterns: write-access word and double-word types for the left side, and
 * read-write ones for the converted operand. Apply first checks each side's type on its own. It
 * then checks that both sides have the same width, word with word or double word with double word.
 * If any type error was found, it adds one generic incompatibility result, and it returns the
 * ResultsHelper list.
 */
#region using

using System.Linq;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    /// <summary>
    /// This costy animal check the validity of the 4 types of BtiItb, for one part of them :
    /// When Left operand is a register (Output)
    /// </summary>
    public class BtiItbRule : Rule
    {
        #region Properties

        /// <summary>
        /// Left-side types allowed when the target is a word: the Word pattern types with write
        /// access, built once in the constructor.
        /// </summary>
        protected System.Collections.Generic.List<JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType> Operand1Word;

        /// <summary>
        /// Left-side types allowed when the target is a double word: the DoubleWord pattern types
        /// with write access.
        /// </summary>
        protected System.Collections.Generic.List<JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType> Operand1DWord;

        /// <summary>
        /// Types allowed for the operand inside Bti or Itb when the target is a word: the Word
        /// pattern types with read-write access.
        /// </summary>
        protected System.Collections.Generic.List<JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType> Operand2Word;

        /// <summary>
        /// Types allowed for the operand inside Bti or Itb when the target is a double word: the
        /// DoubleWord pattern types with read-write access.
        /// </summary>
        protected System.Collections.Generic.List<JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType> Operand2DWord;

        #endregion

        #region .ctor

        /// <summary>
        /// This costy animal check the validity of the 4 types of BtiItb, for one part of them :
        /// When Left operand is a register (Output)
        /// </summary>
        public BtiItbRule()
        {
            // Marks this rule as concerning conversions.
            this.IsRelevantFor = JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.RuleAbout.Convert;

            this.Operand1Word = JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionPatterns.GetAllowedSimpleOperands(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns.ObjectType.Word, JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns.ObjectAccessType.Write).ToList();
            this.Operand2Word = JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionPatterns.GetAllowedSimpleOperands(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns.ObjectType.Word, JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns.ObjectAccessType.ReadWrite).ToList();

            this.Operand1DWord = JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionPatterns.GetAllowedSimpleOperands(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns.ObjectType.DoubleWord, JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns.ObjectAccessType.Write).ToList();
            this.Operand2DWord = JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionPatterns.GetAllowedSimpleOperands(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns.ObjectType.DoubleWord, JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns.ObjectAccessType.ReadWrite).ToList();

            // The inherited left-operand allow list gets both the word and the double-word write
            // types, so either width is accepted as a target.
            this._leftOperandAllowed.AddRange(this.Operand1Word);
            this._leftOperandAllowed.AddRange(this.Operand1DWord);
        }

        #endregion

        #region Public for Loaded

        /// <summary>
        /// Apply check for needs of btitb instruction, for particularity of Work or Extension word
        /// </summary>
        /// <param name="binaryInstruction">Binary instruction to check</param>
        /// <returns>List of results</returns>
        public override System.Collections.Generic.List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);

            binaryInstruction.LeftOperand.ToString(this.UseSymbols);
            // Only assignments are checked; comparisons and instructions that are not valid binary
            // ones go straight to returning the results.
            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison)
            {
                // For all instructions, the lest operand must be of type Integer type
                if (binaryInstruction.RightOperand.IsExpression && !binaryInstruction.RightOperand.Expression.IsBinary &&
                    (binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.UnaryExpressionOperator.Bti ||
                    binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.UnaryExpressionOperator.Itb))
                {
                    // Exactly one operand must sit inside the conversion; with zero or several,
                    // none of the checks below run and nothing is added here.
                    if (binaryInstruction.RightOperand.Expression.SingleOperand.Count == 1)
                    {
                        // The left side must be a variable or a function block; anything else,
                        // such as a value, is reported as an invalid left type in the else branch.
                        if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                        {
                            // Before all, Check type of operand :
                            if (!Operand1Word.Contains(binaryInstruction.LeftOperand.OperandType) && !Operand1DWord.Contains(binaryInstruction.LeftOperand.OperandType))
                            {
                                // A type found in neither write list fails here, and the read-only
                                // checks in the else branch are skipped for it.
                                ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(this.UseSymbols));
                            }
                            else
                            {
                                // A system word is rejected if the catalogue item of the project's
                                // current CPU lists its base variable as read-only.
                                if (binaryInstruction.LeftOperand.OperandType == JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.SystemWord)
                                {
                                    // Request Connection
                                    var serviceManager = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<JaldeMex.Automation.SoMachineBasic.Entities.ISoMachineBasicContext>();

                                    // Request Catalogue item
                                    var catalogueService = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog.ICatalogueService>();

                                    // First, get catalogue item of the curront device
                                    var catalogItem = catalogueService.GetCatalogueItem(((JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities.DeviceObject)serviceManager.CurrentProject.HardwareConfiguration.Plc.Cpu).Reference);

                                    // check if the system variable is read-only
                                    if (catalogItem != null)
                                    {
                                        // When no catalogue item is found for the CPU reference,
                                        // the read-only check is skipped and no result is added.
                                        if (catalogItem.SystemObjectsReadOnly.Any(s => s.Equals(binaryInstruction.LeftOperand.Variable.BaseVariable)))
                                        {
                                            ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.SystemObjectReadOnly, binaryInstruction.LeftOperand.Variable.BaseVariable);
                                        }
                                    }
                                }
                                else
                                {
                                    // For IO scanner output registers, the address itself is
                                    // checked for being read-only; other left types pass without a
                                    // further check.
                                    if ((binaryInstruction.LeftOperand.OperandType == JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.RegisterOutputIoScanner)
                                        && (JaldeMex.Automation.SoMachineBasic.Entities.Helpers.IoScannerHelper.IsAddressReadOnly(binaryInstruction.LeftOperand.Variable.BaseVariable)))
                                    {
                                        ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.IoScannerAddressReadOnly, binaryInstruction.LeftOperand.Variable.BaseVariable);
                                    }
                                }
                            }
                        }
                        else
                        {
                            ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(this.UseSymbols));
                        }

                        // The sole converted operand; the count check above guarantees it exists.
                        var op = binaryInstruction.RightOperand.Expression.SingleOperand.First();
                        // The converted operand follows the same rule as the left side: it must be
                        // a variable or function block whose type is in either read-write list;
                        // values and other kinds are rejected.
                        if (op.IsVariable || op.IsFunctionBlock)
                        {
                            // Before all, Check type of operand
                            if (!Operand2Word.Contains(op.OperandType) && !Operand2DWord.Contains(op.OperandType))
                            {
                                ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.InvalidTypeOp2RightOperand, op.ToString(this.UseSymbols));
                            }
                        }
                        else
                        {
                            ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.InvalidTypeOp2RightOperand, op.ToString(this.UseSymbols));
                        }

                        // Then check compatibility
                        if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                        {
                            // Checking work
                            if (Operand1Word.Contains(binaryInstruction.LeftOperand.OperandType) &&
                                (!binaryInstruction.LeftOperand.IsFunctionBlock || this.IfBlkWithWordExtension(binaryInstruction.LeftOperand)))
                            {
                                // Reached when the left side is a word type and, if it is a
                                // function block, passes IfBlkWithWordExtension. The converted
                                // operand must then be a word type. For example, a word target
                                // with an operand whose type is only in the double-word read-write
                                // list passes the earlier type check, because that check accepts
                                // either list, but it is reported as incompatible here.
                                if (op.IsVariable || op.IsFunctionBlock)
                                {
                                    if (!Operand2Word.Contains(op.OperandType))
                                    {
                                        ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(this.UseSymbols), binaryInstruction.RightOperand.ToString(this.UseSymbols));
                                    }

                                    // A function-block operand is also passed to
                                    // CheckWordExtensionOnly, whatever the outcome of the type
                                    // test above.
                                    if (op.IsFunctionBlock)
                                    {
                                        this.CheckWordExtensionOnly(op, binaryInstruction);
                                    }
                                }
                                else
                                {
                                    // A converted operand that is neither a variable nor a
                                    // function block is reported as incompatible, on top of the
                                    // invalid-type result already added for it.
                                    ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(this.UseSymbols), binaryInstruction.RightOperand.ToString(this.UseSymbols));
                                }
                            }
                            else
                            {
                                // Reached when the left type is not a word type, or when it is a
                                // word-type function block that fails IfBlkWithWordExtension; a
                                // left type found in neither write list ends up here and adds
                                // nothing more.
                                if (Operand1DWord.Contains(binaryInstruction.LeftOperand.OperandType))
                                {
                                    // A double-word function block on the left must pass
                                    // IfBlkWithDoubleExtension; if it fails, no compatibility
                                    // result is added.
                                    if (!binaryInstruction.LeftOperand.IsFunctionBlock || this.IfBlkWithDoubleExtension(binaryInstruction.LeftOperand))
                                    {
                                        if (op.IsVariable || op.IsFunctionBlock)
                                        {
                                            // The operand must be a double-word type to match a
                                            // double-word target.
                                            if (!Operand2DWord.Contains(op.OperandType))
                                            {
                                                ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(this.UseSymbols), binaryInstruction.RightOperand.ToString(this.UseSymbols));
                                            }

                                            if (op.IsFunctionBlock)
                                            {
                                                // Function-block operands are further checked by
                                                // CheckDoubleExtensionOnly.
                                                this.CheckDoubleExtensionOnly(op, binaryInstruction);
                                            }
                                        }
                                        else
                                        {
                                            ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(this.UseSymbols), binaryInstruction.RightOperand.ToString(this.UseSymbols));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Runs for every valid non-comparison instruction, not only Bti or Itb ones, and
                // looks at everything ResultsHelper holds at this point. Any invalid-type result
                // brings one generic incompatibility result, and the Contains guard stops this
                // step from adding a second one.
                if (ResultsHelper.Contains(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.InvalidTypeLeftOperand) ||
                    ResultsHelper.Contains(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.InvalidTypeOp2RightOperand))
                {
                    // Add the gterneric error to be more clear
                    if (!ResultsHelper.Contains(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.IncompatibleLeftRightOperands))
                    {
                        ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(this.UseSymbols), binaryInstruction.RightOperand.ToString(this.UseSymbols));
                    }
                }
            }

            // Returned in every case, including when the instruction did not match the Bti or Itb
            // shape.
            return ResultsHelper.Results;
        }

        #endregion
    }
}
