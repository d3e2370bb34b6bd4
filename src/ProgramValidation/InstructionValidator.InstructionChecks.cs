/*
 * Validates Instruction List lines typed by the user and builds their display form.
 * IsValidInstruction takes a line through internal UDF naming, up to three syntax passes, a block
 * check when a block line is given and ExternalCheck. On success it formats the parsed tokens with
 * SymbolConversion followed by FormatInstruction. The GetBlockName overloads work out which
 * function block a line belongs to. IsValidInstructionList splits a rung that holds several
 * function blocks into per-block groups before validating each group. Services are fetched from
 * the ServiceLocator on each call.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Microsoft.Practices.ServiceLocation;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
    using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.UserFunctionObjectsRelations;
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;

    /// <summary>
    /// Class to validate Instruction List user entries.
    /// </summary>
    public static partial class InstructionValidator
    {
        #region Methods

        /// <summary>
        /// Converts the IL text into symbol or descriptor form.
        /// </summary>
        /// <param name="text">IL text to be converted</param>
        /// <param name="useSymbols">Flag to tell if symbol or descriptors to be used.</param>
        /// <returns>ILText with user symbols or descriptors.</returns>
        public static ILText SymbolConversion(ILText text, bool useSymbols)
        {
            var result = new ILText();

            // SetText is later called on result with indexes taken from text, so those indexes
            // rely on result having been filled from text here.
            result.Copy(text);

            IValidationService validator = null;

            // Para atender a cobertura 
            if (ServiceLocator.Current != null)
            {
                validator = ServiceLocator.Current.GetInstance<IValidationService>();
            }

            // Without the validation service nothing can be converted, and null is returned
            // instead of the copy.
            if (validator == null)
            {
                return null;
            }

            for (var index = 0; index < text.Text.Count; index++)
            {
                var item = text.Text[index];
                var part = item.Value;
                // A "PID" token counts only when another token follows it; the two are then looked
                // up together, e.g. tokens "PID" and "0" give the lookup key "PID 0".
                var isPIDCompare = part.Trim().Equals("PID", StringComparison.OrdinalIgnoreCase) && (index + 1) < text.Text.Count;
                if (isPIDCompare)
                {
                    // When PID, take the next elements and compose the operand.
                    var nextPart = text.Text[index + 1];
                    part = string.Format(CultureInfo.InvariantCulture, "{0} {1}", "PID", nextPart.Value);
                }

                // Only tokens whose key contains "Operand", or a PID pair, are converted; other
                // tokens stay as copied.
                if (isPIDCompare || item.Key.Contains("Operand"))
                {
                    // Direct addresses begin with "%"; a PID pair is treated like an address, so
                    // it can get a symbol lookup but never a descriptor lookup.
                    var notAnIndirectAddress = part.StartsWith("%", StringComparison.OrdinalIgnoreCase) || isPIDCompare;
                    // Symbol mode: an address with a known symbol is replaced by it; when the
                    // lookup gives null or empty the address stays.
                    if (useSymbols && notAnIndirectAddress)
                    {
                        var symbol = validator.GetSymbol(part);
                        if (!string.IsNullOrEmpty(symbol))
                        {
                            var validSymbol = symbol;
                            result.SetText(index, string.IsNullOrEmpty(validSymbol) ? string.Empty : validSymbol);
                            if (isPIDCompare)
                            {
                                // The symbol now stands for both PID tokens, so the second one is
                                // blanked to keep the number from showing twice.
                                result.SetText(index + 1, string.Empty);
                            }
                        }
                    }
                    else if (!useSymbols && !notAnIndirectAddress && validator.IsValidSymbol(part)
                        && ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().IsValidSymbol(part)             // Only if is a valid symbol
                        && !ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().IsKeyWord(part))        // ... and NOT a reserved wordsl
                    {
                        var descriptor = validator.GetDescriptor(part);
                        if (!string.IsNullOrEmpty(descriptor))
                        {
                            var validSymbol = descriptor;
                            result.SetText(index, string.IsNullOrEmpty(validSymbol) ? string.Empty : validSymbol);
                        }
                    }
                }

                if (isPIDCompare)
                {
                    // Skips the second PID token, which was already used in the pair.
                    index++;
                }
            }

            return result;
        }

        /// <summary>
        /// Applies the specific instruction format.
        /// </summary>
        /// <param name="text">Instruction to be formatted</param>
        /// <returns>Instruction with format</returns>
        public static string FormatInstruction(ILText text)
        {
            var result = string.Empty;

            foreach (var item in text.Text)
            {
                // Tokens are joined with '!'; the first token gets no separator because result is
                // still empty at that point.
                result += string.IsNullOrEmpty(result) ? result : '!'.ToString(CultureInfo.InvariantCulture);
                var part = item.Value.Trim();
                if (item.Key.StartsWith("v_", StringComparison.OrdinalIgnoreCase))
                {
                    // Keys starting with "v_" are padded to width 6, e.g. "LD" becomes "LD" plus
                    // four spaces, so with a following "n_" token "%I0.1" the text reads "LD
                    // !%I0.1".
                    result += part.PadRight(6, ' ');
                }
                else if (item.Key.StartsWith("s_", StringComparison.OrdinalIgnoreCase))
                {
                    // Keys starting with "s_" get exactly one trailing space; "n_" keys and all
                    // other keys are appended trimmed.
                    result += part.PadRight(part.Length + 1, ' ');
                }
                else if (item.Key.StartsWith("n_", StringComparison.OrdinalIgnoreCase))
                {
                    result += part;
                }
                else
                {
                    result += part;
                }
            }

            // Case handling of the joined text is left to Utils.ApplyUpperCaseOnString.
            return Utils.ApplyUpperCaseOnString(result, false);
        }

        /// <summary>
        /// If the instruction is Function block then returns its name
        /// </summary>
        /// <param name="block">Instruction having block name</param>
        /// <param name="rungController">Controller object</param>
        /// <returns>Block name if function block else empty string</returns>
        /// <exception cref="System.InvalidOperationException">UDFB instance number must be a valid integer</exception>
        public static string GetBlockName(string block, IRungController rungController)
        {
            var blockName = string.Empty;
            var blockIndex = block.IndexOf("%", 0, StringComparison.OrdinalIgnoreCase);

            // A "%" at position 0 fails the > 0 test, so a line that starts with an address falls
            // through to the other branches.
            if (blockIndex > 0)
            {
                // Example: "BLK %TM0" gives "%TM0", which is upper-cased and mapped through
                // UserToInternalUdfFormat with the relations of the controller's POU, or with an
                // empty relation object when there is no controller.
                blockName = block.Substring(blockIndex).ToUpperInvariant();
                var currentPouRelations = new UserFunctionPouRelation();
                if (rungController != null)
                {
                    currentPouRelations = ServiceLocator.Current.GetInstance<IUserFunctionObjectsRelation>().GetCurrentPouRelations(rungController.PouController.Pou.Id, false);
                }

                blockName = UserToInternalUdfFormat(blockName, currentPouRelations, true);
            }
            else if (block.StartsWith("BLK_UDFB"))
            {
                // The text after "BLK_UDFB" is the instance number, matched against UdfbIndex of
                // the project's UDFBs to return that block's Address.
                var numberValue = block.Substring("BLK_UDFB".Length).Trim();
                numberValue = Utils.CleanInstruction(numberValue);
                int instanceNumber;
                if (int.TryParse(numberValue, out instanceNumber))
                {
                    var udfbPous = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks;
                    var pou = udfbPous.FirstOrDefault(udfbPou => udfbPou.UdfbIndex == instanceNumber);
                    if (pou != null)
                    {
                        // A number with no matching UDFB leaves the name empty; a non-numeric one
                        // throws below.
                        blockName = pou.Address;
                    }
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
            else
            {
                // Otherwise the text after the first "!" that is not at the start is the block
                // name, swapped for its descriptor when the validation service is present.
                blockIndex = block.IndexOf("!", 0, StringComparison.OrdinalIgnoreCase);
                if (blockIndex > 0)
                {
                    blockName = block.Substring(blockIndex + 1);

                    // Para atender a cobertura 
                    if (ServiceLocator.Current != null)
                    {
                        // Try to take description if symbol is used.
                        var validator = ServiceLocator.Current.GetInstance<IValidationService>();
                        if (validator != null)
                        {
                            blockName = validator.GetDescriptor(blockName);
                        }
                    }
                }
            }

            return blockName;
        }

        /// <summary>
        /// Gets the block name, if any, on instructions list.
        /// </summary>
        /// <param name="instructions">All instructions</param>
        /// <param name="instruction">Current instruction</param>
        /// <returns>Block name if on List, otherwise empty.</returns>
        public static string GetBlockName(IEnumerable<string> instructions, string instruction)
        {
            if (!string.IsNullOrEmpty(instruction))
            {
                // Any text containing "BLK", which also covers "BLK_UDFB" and "END_BLK", is
                // returned itself as the block.
                if (instruction.Contains("BLK") || instruction.Contains("BLK_UDFB"))
                {
                    return instruction;
                }
            }

            var result = string.Empty;
            if (instructions != null)
            {
                // Falls back to the first list entry containing "BLK"; with no match or a null
                // list the result is empty.
                result = instructions.FirstOrDefault(i =>
                    i.Contains("BLK") ||
                    i.Contains("BLK_UDFB")
                    );
            }

            return result ?? string.Empty;
        }

        /// <summary>
        /// Is valid instruction is used to know if user instruction 
        /// can be converted or not to LD001 format;
        /// </summary>
        /// <param name="value">User instruction line</param>
        /// <param name="fullValue">User instruction line as is</param>
        /// <param name="useSymbol">Bool to know if symbols are to be used instead of descriptors</param>
        /// <param name="block">Instruction Block</param>
        /// <param name="inBlock">Flag to indicate if block has been defined before.</param>
        /// <param name="rungController">RungController controller, if any</param>
        /// <param name="fullRungInstructions">Currents instructions.</param>
        /// <returns>True if there's no syntax problems</returns>
        public static InstructionValidationResult IsValidInstruction(string value, string fullValue, bool useSymbol, string block, bool inBlock, IRungController rungController, IEnumerable<string> fullRungInstructions)
        {
            // Cleaning and UDF name mapping happen before any check, so every later pass sees
            // internal names.
            value = Utils.CleanInstruction(value);
            var currentPouRelations = new UserFunctionPouRelation();
            if (rungController != null)
            {
                currentPouRelations = ServiceLocator.Current.GetInstance<IUserFunctionObjectsRelation>().GetCurrentPouRelations(rungController.PouController.Pou.Id, false);
            }

            value = UserToInternalUdfFormat(value, currentPouRelations, true);

            // In symbol mode the value is turned into descriptors first, so SyntaxCheck sees
            // addresses instead of user symbols.
            var result = SyntaxCheck(useSymbol ? IlHelper.ConvertToDescriptors(value, false) : value);

            // Length below one means the plain syntax check produced nothing; the block check is
            // tried only then, and only when the block line resolves to a name.
            if (result.Length < 1 && !string.IsNullOrEmpty(block))
            {
                var blockName = GetBlockName(block, rungController);
                if (!string.IsNullOrEmpty(blockName))
                {
                    result = SyntaxBlockCheck(value, blockName, inBlock);
                }
            }

            if (result.Length < 1)
            {
                // Last pass: Utils.ConvertTwoCharsIntoGuid rewrites the value before
                // SyntaxSymbolCheck, ConvertBackTwoCharsIntoGuid undoes it on the check's output
                // using the returned ConvertedExpression, and the restored text is then checked by
                // SyntaxCheck again.
                var convertedInstruction = Utils.ConvertTwoCharsIntoGuid(value, false);
                result = SyntaxSymbolCheck(convertedInstruction.Instruction);
                result.InstructionText = Utils.ConvertBackTwoCharsIntoGuid(convertedInstruction.ConvertedExpression, result.InstructionText);
                result = SyntaxCheck(result.InstructionText);
            }

            // ExternalCheck runs even when no pass parsed the line, so its messages are reported
            // alongside parse failures.
            var finalResult = ExternalCheck(result, fullValue, useSymbol, rungController, fullRungInstructions);
            // A non-empty line that parsed to nothing and drew no message from ExternalCheck gets
            // the generic InvalidInstruction error, so it cannot pass; an empty value gets no
            // error here.
            if ((result.Length < 1) && string.IsNullOrEmpty(finalResult.Message) && !string.IsNullOrEmpty(value))
            {
                finalResult.AddError(
                    string.Format(CultureInfo.CurrentCulture, LocalizationResources.InvalidInstruction, value), false);
            }

            // The line is valid only when no message was added; the formatted text is shown in
            // symbols or descriptors according to useSymbol.
            if (string.IsNullOrEmpty(finalResult.Message))
            {
                finalResult.SetIsValid();
                finalResult.SetFormattedExpression(FormatInstruction(SymbolConversion(result, useSymbol)));
            }

            // Add the IlRageText so we could (if needed) modify the ins to convert UDF inputs in transitions.
            finalResult.IlText = result;

            return finalResult;
        }

        /// <summary>
        /// Is valid instruction list is used to validate instructions for MFB appearing in Same Rung
        /// </summary>
        /// <param name="values">User instruction list</param>
        /// <param name="rungController">RungController controller, if any</param>
        /// <returns>True if there's no syntax problems</returns>
        public static List<DebugMessageViewModelBase> IsValidInstructionList(List<string> values, IRungController rungController = null)
        {
            var returnResult = new List<DebugMessageViewModelBase>();
            var isMultiFb = false;
            // Multi-block handling is decided only when a rung controller is given; otherwise the
            // whole list is validated in one call.
            if (rungController != null)
            {
                var multiFb = ServiceLocator.Current.GetInstance<IInstructionParserEngine>().GetMultiFunctionBlocksInSameRung(rungController.Entity.Id);
                if (multiFb != null)
                {
                    isMultiFb = multiFb.IsMultiFbInSameRung;
                }
            }

            if (isMultiFb)
            {
                var tempList = new List<string>();
                // The caller's list is changed in place. Example: ["%L1:", "a", "b", "c", "d"]
                // drops "a", "b" and "d", keeping "%L1:" and "c"; a list of more than two items
                // not matching that case loses its first two and its last item; lists of two or
                // fewer are left as they are.
                if (values.Count > 3 && values[0].StartsWith("%L"))
                {
                    values.RemoveAt(1);
                    values.RemoveAt(1);
                    values.RemoveAt(values.Count - 1);
                }
                else if (values.Count > 2)
                {
                    values.RemoveAt(0);
                    values.RemoveAt(0);
                    values.RemoveAt(values.Count - 1);
                }

                // Groups: a "BLK" line flushes the pending group and opens a new one, an "LD"
                // outside a block also starts a new group, and "END_BLK" closes and validates the
                // current group, e.g. "LD a", "BLK b", "IN", "END_BLK", "LD c", "ST d" are
                // validated as three groups.
                var blockSeen = false;
                for (var i = 0; i < values.Count; i++)
                {
                    var value = values[i];
                    if (value.StartsWith("BLK"))
                    {
                        if (tempList.Any())
                        {
                            returnResult.AddRange(IsValidInstructionsList(tempList, rungController));
                            tempList.Clear();
                        }

                        blockSeen = true;
                        tempList.Add(value);
                    }
                    else if (value.StartsWith("LD") && !blockSeen)
                    {
                        if (tempList.Any())
                        {
                            returnResult.AddRange(IsValidInstructionsList(tempList, rungController));
                            tempList.Clear();
                        }

                        tempList.Add(value);
                    }
                    else if (value.StartsWith("END_BLK") || value.StartsWith("END_BLK_UDFB"))
                    {
                        blockSeen = false;
                        tempList.Add(value);
                        returnResult.AddRange(IsValidInstructionsList(tempList, rungController));
                        tempList.Clear();
                    }
                    else
                    {
                        tempList.Add(value);
                    }

                    // Whatever is still pending after the last item is validated as a final group.
                    if (i == values.Count - 1 && tempList.Any())
                    {
                        returnResult.AddRange(IsValidInstructionsList(tempList, rungController));
                        tempList.Clear();
                    }
                }
            }
            else
            {
                returnResult.AddRange(IsValidInstructionsList(values, rungController));
            }

            return returnResult;
        }
        #endregion Methods
    }
}
