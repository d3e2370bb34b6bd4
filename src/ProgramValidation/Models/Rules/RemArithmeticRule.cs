/*
 * Validates assignments whose right side is a binary remainder expression, adding findings to
 * ResultsHelper and returning its Results list. It first checks the written left operand: its
 * type, read-only system words and I/O scanner registers, and two-character literals, which are
 * allowed only with certain left types. It then checks each right-hand operand and whether the two
 * share one width and, for function blocks, one extension kind. Width-specific checks on literals
 * and extensions follow, chosen by the left operand's type. Apply then flags a constant zero
 * divisor and adds the pairwise incompatibility results whenever a matching per-operand type error
 * was recorded.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class RemArithmeticRule : Rule
    {
        /// <summary>
        /// Types a word-sized left operand may have, taken from the write-access word pattern in
        /// the constructor.
        /// </summary>
        protected List<SimpleOperandType> Operand1Word;
        /// <summary>
        /// Types a double-word left operand may have, from the write-access double-word pattern.
        /// </summary>
        protected List<SimpleOperandType> Operand1DWord;
        /// <summary>
        /// Types accepted for each right-hand operand in the word case, from the read-write word
        /// pattern.
        /// </summary>
        protected List<SimpleOperandType> Operand23Word;
        /// <summary>
        /// Types accepted for each right-hand operand in the double-word case, from the read-write
        /// double-word pattern.
        /// </summary>
        protected List<SimpleOperandType> Operand23DWord;

        public RemArithmeticRule()
        {
            IsRelevantFor = RuleAbout.Arithmetic;
            Operand1Word = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word, ObjectAccessType.Write).ToList();
            Operand23Word = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word,ObjectAccessType.ReadWrite).ToList();
            Operand1DWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.Write).ToList();
            Operand23DWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.ReadWrite).ToList();

           // Both write lists go into _leftOperandAllowed, so a left operand of either width is
           // accepted there.
           _leftOperandAllowed.AddRange(Operand1Word);
            _leftOperandAllowed.AddRange(Operand1DWord);
        }

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);
            // Comparisons are excluded, so only assignments go on to the remainder test.
            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison)
            {
                // Every later check reads Expression.LeftOperand and Expression.RightOperand,
                // which exist only because this guard requires a binary expression using
                // Remainder.
                if (binaryInstruction.RightOperand.IsExpression && binaryInstruction.RightOperand.Expression.IsBinary && binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Remainder)
                {
                    #region Any operand type test
                    //---Test LeftOperand type-----------------------------------------------------

                    if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                    {   //Test if LeftOperand is composed of :
                        //- A word(16 bits) simple operand with write access
                        //- A double word(32 bits) simple operand with write access
                        if (!Operand1Word.Contains(binaryInstruction.LeftOperand.OperandType) && !Operand1DWord.Contains(binaryInstruction.LeftOperand.OperandType))
                        {
                            // A variable or function block whose type is in neither write list is
                            // rejected here; the read-only and two-character checks below still
                            // run for it.
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));}
                        // A system word that passes the type test may still be read-only on the
                        // configured CPU.
                        if (binaryInstruction.LeftOperand.OperandType == SimpleOperandType.SystemWord)
                        {
                            var soMachineBasicContext = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
                            var catalogueService = ServiceLocator.Current.GetInstance<ICatalogueService>();
                            // The CPU's catalogue entry is looked up by the current project's CPU
                            // reference; both services are fetched from the service locator on
                            // every call.
                            Device hardwareDevice = catalogueService.GetCatalogueItem(soMachineBasicContext.CurrentProject.HardwareConfiguration.Plc.Cpu.Reference);
                            // With no catalogue entry the read-only list cannot be consulted, and
                            // nothing is reported.
                            if (hardwareDevice != null)
                            {
                                // The left operand's base variable is compared with each entry of
                                // the device's read-only system objects.
                                if (hardwareDevice.SystemObjectsReadOnly.Any(s => s.Equals(binaryInstruction.LeftOperand.Variable.BaseVariable)))
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.SystemObjectReadOnly, binaryInstruction.LeftOperand.Variable.BaseVariable);
                                }
                            }
                        }
                        else if (binaryInstruction.LeftOperand.OperandType == SimpleOperandType.RegisterOutputIoScanner)
                        {
                            // I/O scanner output registers are instead checked through
                            // IoScannerHelper for read-only addresses.
                            if (IoScannerHelper.IsAddressReadOnly(binaryInstruction.LeftOperand.Variable.BaseVariable))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.IoScannerAddressReadOnly, binaryInstruction.LeftOperand.Variable.BaseVariable);
                            }
                        }
                        //Test if LeftOperand is composed of :
                        //- A word(16 bits) simple operand with write access and 2 chars
                        //- A double word(32 bits) simple operand with write access and 2 chars
                        if ((binaryInstruction.RightOperand.Expression.LeftOperand.OperandType == SimpleOperandType.TwoChars ||
                            binaryInstruction.RightOperand.Expression.RightOperand.OperandType == SimpleOperandType.TwoChars) &&
                            binaryInstruction.LeftOperand.OperandType != SimpleOperandType.MemoryWord &&
                            binaryInstruction.LeftOperand.OperandType != SimpleOperandType.SystemWord &&
                            binaryInstruction.LeftOperand.OperandType != SimpleOperandType.UserFunctionParamWord &&
                            binaryInstruction.LeftOperand.OperandType != SimpleOperandType.UserFunctionVarWord &&
                            binaryInstruction.LeftOperand.OperandType != SimpleOperandType.UserFunctionRetWord &&
                            !OperandTypeHelpers.IsFunctionBlock(binaryInstruction.LeftOperand.OperandType))
                                    ResultsHelper.AddResult(LadderValidationStates.TwoCharsInvalidUsing, binaryInstruction.LeftOperand.ToString(UseSymbols));
                    }
                    else
                    { ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols)); }

                    //---Test Right_Operand 2 type-----------------------------------------------------
                    if (binaryInstruction.RightOperand.Expression.LeftOperand.IsVariable || binaryInstruction.RightOperand.Expression.LeftOperand.IsValue ||
                        binaryInstruction.RightOperand.Expression.LeftOperand.IsFunctionBlock)
                    {   //Test if RightOperand is composed of :
                        //- A word(16 bits) simple operand with read access
                        //- A double word(32 bits) simple operand with read access
                        if (!Operand23Word.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType) &&
                            !Operand23DWord.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType))
                        { ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols)); }
                    }
                    else
                    { ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols)); }

                    //---Test Right_Operand 3 type-----------------------------------------------------
                    if (binaryInstruction.RightOperand.Expression.RightOperand.IsVariable || binaryInstruction.RightOperand.Expression.RightOperand.IsValue ||
                        binaryInstruction.RightOperand.Expression.RightOperand.IsFunctionBlock)
                    {   //Test if RightOperand is composed of :
                        //- A word(16 bits) simple operand with read access
                        //- A double word(32 bits) simple operand with read access
                        if (!Operand23Word.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType) &&
                            !Operand23DWord.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                        { ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand, binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols)); }
                    }
                    else
                    { ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand, binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols)); }

                    //Cross test
                    if (!Operand23Word.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType) ||
                        !Operand23Word.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                    {
                        // Reached when at least one right operand is not a word type; the pair
                        // then passes only if both are double-word types. Example: a word and a
                        // double word fail both tests and give IncompatibleRightRightOperands,
                        // while two words never reach this test.
                        if (!Operand23DWord.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType) ||
                            !Operand23DWord.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                        {
                            // Operands that already failed their own type checks above fall
                            // through to this point as well, so they also produce this pair
                            // result.
                            ResultsHelper.AddResult(LadderValidationStates.IncompatibleRightRightOperands, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                        }
                    }

                    //RightOperand uses FunctionBlock extensions
                    if (binaryInstruction.RightOperand.Expression.LeftOperand.IsFunctionBlock && binaryInstruction.RightOperand.Expression.RightOperand.IsFunctionBlock)
                    {
                        // When both right operands are function blocks, both extensions must be
                        // double or both not; a mismatch in either order is reported once.
                        if ((IsDoubleExtension(binaryInstruction.RightOperand.Expression.LeftOperand.FunctionBlock) && !IsDoubleExtension(binaryInstruction.RightOperand.Expression.RightOperand.FunctionBlock)) ||
                            (!IsDoubleExtension(binaryInstruction.RightOperand.Expression.LeftOperand.FunctionBlock) && IsDoubleExtension(binaryInstruction.RightOperand.Expression.RightOperand.FunctionBlock)))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.IncompatibleBlkExtensions, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                        }
                    }

                    #endregion

                    #region Word Region
                    //---All Word right operands could be attached to a variable, all variables, literals and one or two Block extensions
                    if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                    {   //If LeftOperand is composed of:
                        //-A word(16 bits) simple operand with write access
                        //Do not check right operator if a function block is used as it must use word extension
                        if (Operand1Word.Contains(binaryInstruction.LeftOperand.OperandType) &&
                            (!binaryInstruction.LeftOperand.IsFunctionBlock || IfBlkWithWordExtension(binaryInstruction.LeftOperand)))
                        {
                            //---Left operand 2 check---
                            if (binaryInstruction.RightOperand.Expression.LeftOperand.IsValue)
                            {   //Right operand was checked before so "Integer" or "Hexadecimal" is sufficient
                                // Reached only when the left operand has a word write type and is
                                // either not a function block or is one with a word extension; the
                                // remainder's operands are then held to word rules.
                                CheckInteger(binaryInstruction.RightOperand.Expression.LeftOperand);
                                CheckHexaInteger(binaryInstruction.RightOperand.Expression.LeftOperand);
                            }
                            else if (binaryInstruction.RightOperand.Expression.LeftOperand.IsFunctionBlock)
                                CheckWordExtensionOnly(binaryInstruction.RightOperand.Expression.LeftOperand, binaryInstruction);

                            //---Left operand 3 check---
                            if (binaryInstruction.RightOperand.Expression.RightOperand.IsValue)
                            {
                                // The second right-hand operand gets the same literal and
                                // extension checks as the first.
                                CheckInteger(binaryInstruction.RightOperand.Expression.RightOperand);
                                CheckHexaInteger(binaryInstruction.RightOperand.Expression.RightOperand);
                            }
                            else if (binaryInstruction.RightOperand.Expression.RightOperand.IsFunctionBlock)
                                CheckWordExtensionOnly(binaryInstruction.RightOperand.Expression.RightOperand, binaryInstruction);

                            //---Typing check---
                            if (!Operand23Word.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType) ||
                                !Operand23Word.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                            {
                                // Both right operands must be read-write word types for a word
                                // target; e.g. a word target with a double-word divisor is
                                // reported here as well as by the cross test.
                                ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
                            }
                        }
                    #endregion

                        #region Double Word Region
                        //---All Word right operands could be attached to a variable, all variables, literals and one or two Block extensions
                        //If LeftOperand is composed of:
                        else if (Operand1DWord.Contains(binaryInstruction.LeftOperand.OperandType))
                        {//-A double word(32 bits) simple operand with write access
                            //Do not check right operator if a function block is used as it must use double extension
                            if (!binaryInstruction.LeftOperand.IsFunctionBlock || IfBlkWithDoubleExtension(binaryInstruction.LeftOperand))
                            {
                                //---Left operand 2 check---
                                if (binaryInstruction.RightOperand.Expression.LeftOperand.IsValue)
                                {
                                    // The double-word branch runs when the word branch's condition
                                    // failed and the left type is a double-word write type. A
                                    // function block target must also pass
                                    // IfBlkWithDoubleExtension; otherwise no width-specific check
                                    // runs.
                                    CheckDInteger(binaryInstruction.RightOperand.Expression.LeftOperand);
                                    CheckHexaDInteger(binaryInstruction.RightOperand.Expression.LeftOperand);
                                }
                                else if (binaryInstruction.RightOperand.Expression.LeftOperand.IsFunctionBlock)
                                    CheckDoubleExtensionOnly(binaryInstruction.RightOperand.Expression.LeftOperand, binaryInstruction);

                                //---Left operand 3 check---
                                if (binaryInstruction.RightOperand.Expression.RightOperand.IsValue)
                                {
                                    // The divisor gets the same double-word literal and extension
                                    // checks as the dividend.
                                    CheckDInteger(binaryInstruction.RightOperand.Expression.RightOperand);
                                    CheckHexaDInteger(binaryInstruction.RightOperand.Expression.RightOperand);
                                }
                                else if (binaryInstruction.RightOperand.Expression.RightOperand.IsFunctionBlock)
                                    CheckDoubleExtensionOnly(binaryInstruction.RightOperand.Expression.RightOperand, binaryInstruction);

                                //---Typing check---
                                if (!Operand23DWord.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType) ||
                                    !Operand23DWord.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                                { ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols)); }
                            }
                        }
                        #endregion
                    }

                    //---Test div by zero-----------------------------------------------------
                    if (binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Divide ||
                        binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Remainder)
                        if (binaryInstruction.RightOperand.Expression.RightOperand.IsValue)
                        {
                            OperandValue value = binaryInstruction.RightOperand.Expression.RightOperand.Value;
                            // A short receives the first conversion, so that attempt treats the
                            // hexadecimal text as 16 bits.
                            short valueHex;
                            int valueDint;
                            if (value.IsHexadecimal)
                            {
                                // The 16-bit conversion is tried first; if it fails or gives a
                                // nonzero value, the 32-bit conversion is tried. A literal that
                                // does not fit a short is still tested this way.
                                if (HexaHelper.HexaToInt(value.Hexadecimal, out valueHex) && valueHex.Equals((short)0))
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.DivRemByZero, binaryInstruction.RightOperand.Expression.ToString(UseSymbols));
                                }
                                else if (HexaHelper.HexaToDInt(value.Hexadecimal, out valueDint) && valueDint.Equals(0))
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.DivRemByZero, binaryInstruction.RightOperand.Expression.ToString(UseSymbols));
                                }
                            }
                            else if (value.IsInteger)
                            {
                                // A decimal literal is reported only when it equals zero exactly.
                                if (value.Integer.Equals(0))
                                    ResultsHelper.AddResult(LadderValidationStates.DivRemByZero, binaryInstruction.RightOperand.Expression.ToString(UseSymbols));
                            }
                            else if (value.IsFloat)
                            {
                                // A float divisor counts as zero when its magnitude is below
                                // 1e-12; 0.0 and 1e-13 are reported, 0.001 is not.
                                if (Math.Abs(value.Float - 0) < 0.000000000001)
                                    ResultsHelper.AddResult(LadderValidationStates.DivRemByZero, binaryInstruction.RightOperand.Expression.ToString(UseSymbols));
                            }
                        }
                    //Typing check failed
                    if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand) || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp3RightOperand))
                    {
                        // A bad type on either right operand also implies that the pair is
                        // incompatible; the Contains test stops a second copy when the cross test
                        // already added it.
                        if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleRightRightOperands))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.IncompatibleRightRightOperands, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                        }
                    }

                    // Likewise, an invalid left operand type implies
                    // IncompatibleLeftRightOperands.
                    if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand))
                    {
                        // Skipped if a typing check in the word or double-word branch already
                        // added it.
                        if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
                        }
                    }
                }
            }
            // Returned whether or not the instruction matched the guards; the list holds whatever
            // ResultsHelper has after this call.
            return ResultsHelper.Results;
        }
    }
}
