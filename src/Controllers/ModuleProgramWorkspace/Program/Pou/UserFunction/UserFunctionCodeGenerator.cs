/*
 * Compiles the rungs of a user function or user function block into a flat list of instruction
 * strings. It also translates operands between three spellings: the displayed address, the
 * business address (as %UDF0.PARAMW0) and the compiled address (as %UDFPARAMW0). GenerateBodyCode
 * expands each instruction line, then passes every instruction through
 * ConvertUserFunctionPouFromDisplayedAddress and the inherited block conversion. It fills each
 * rung's BodyCompiledInstructions and then the POU's. ConvertFromCompiloAddress and
 * ConvertToDisplayedAddress map the other way, using the same UserFunctionObjects and comparing
 * Address, CompiledAddress and DisplayedAddress without regard to case.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

    /// <summary>
    /// Specialises the IL/ladder generator for user functions; the POU goes to the base constructor
    /// and is also kept here with its own type, so its rungs, parameters, variables and return
    /// value stay reachable.
    /// </summary>
    public class UserFunctionCodeGenerator : IlLadderCodeGenerator
    {
        private readonly UserFunctionPou _userFunctionPou;

        public UserFunctionCodeGenerator(ProjectDescriptor currentProject, UserFunctionPou userFunctionPou) : base(currentProject, userFunctionPou)
        {
            _userFunctionPou = userFunctionPou;
        }

        /// <summary>
        /// Generate the body instructions of the User Function.
        /// </summary>
        public override void GenerateBodyCode()
        {
            // Invalidate previous compilation
            this.InvalidatePreviousCompilation();

            // Generate instructions from IL instructions
            foreach (var rung in _userFunctionPou.RungEntities)
            {
                // Each rung's output is gathered here first, so the FOR/ELSE reordering below can
                // move instructions within the rung before they are appended.
                var tempRungBodyCompiledInstructions = new List<string>();
                // Blank instruction lines produce no output.
                foreach (var instructionLine in rung.InstructionLines.Where(i => !string.IsNullOrEmpty(i.InstructionLine)))
                {
                    List<string> tempInstructionList = new List<string>();

                    // The three decompositions are checked in this order and are exclusive; a line
                    // flagged for several uses only the first, and a line with none is emitted as
                    // written.
                    if (instructionLine.HasMultiOperandDecompositionInstructions)
                    {
                        tempInstructionList.AddRange(instructionLine.GetMultiOperandDecompositionInstructions);
                    }
                    else if (instructionLine.HasLoopOrConditionDecompositionInstructions)
                    {
                        tempInstructionList.AddRange(instructionLine.GetLoopOrCondDecompositionInstructions);
                    }
                    else if (instructionLine.HasInitUdfbInstancesDecompositionInstructions)
                    {
                        tempInstructionList.AddRange(instructionLine.GetInitUdfbInstancesDecompositionInstructions);
                    }
                    else
                    {
                        tempInstructionList.Add(instructionLine.InstructionLine);
                    }

                    // The function's own parameters, variables and return value are resolved
                    // first; the inherited block-instance conversion then sees the already
                    // rewritten text.
                    tempInstructionList = tempInstructionList.Select(tempInstruction => ConvertUserFunctionPouFromDisplayedAddress(_userFunctionPou, tempInstruction)).ToList();
                    tempInstructionList = tempInstructionList.Select(tempInstruction => ConvertUserFunctionBlockFromDisplayedAddress(CurrentProject, _userFunctionPou.Id, tempInstruction)).ToList();

                    // This is the rung's last instruction before this line's output is appended;
                    // it is empty when the rung has nothing yet, so it can never equal a found BLK
                    // call.
                    var lastTempRungBodyCompiledInstruction = tempRungBodyCompiledInstructions.Any() ? tempRungBodyCompiledInstructions.Last() : string.Empty;
                    tempRungBodyCompiledInstructions.AddRange(tempInstructionList);

                    // Moves to the end of the Temporary Udfb Instances declaration the Calls of the Udfbs in IL Section into 
                    // for the complicated cases: IF and FOR conditions related to Udfb calls in IL section.
                    if (instructionLine.HasLoopOrConditionDecompositionInstructions)
                    {
                        // Finds the latest instruction starting with BLK, which also covers
                        // BLK_UDFB, including any just added for this line.
                        var lastCompiledUdfbCall = tempRungBodyCompiledInstructions.LastOrDefault(i => i.StartsWith("BLK") || i.StartsWith("BLK_UDFB"));
                        // LastIndexOf compares by value, so idx is the last identical copy; when
                        // no call exists the condition below fails before idx is used.
                        var idx = tempRungBodyCompiledInstructions.LastIndexOf(lastCompiledUdfbCall);

                        // The move happens only for an ELSE or FOR line whose preceding rung
                        // output ended with that same BLK call, compared by value, and never for a
                        // BLK_UDFB call.
                        if (lastCompiledUdfbCall != null && ((instructionLine.InstructionLine.StartsWith("ELSE") && lastTempRungBodyCompiledInstruction == lastCompiledUdfbCall && !lastCompiledUdfbCall.StartsWith("BLK_UDFB")) || (instructionLine.InstructionLine.StartsWith("FOR") && lastTempRungBodyCompiledInstruction == lastCompiledUdfbCall && !lastCompiledUdfbCall.StartsWith("BLK_UDFB"))))
                        {
                            // The call goes right after the last %L instruction, or to index 0
                            // when there is none, since FindLastIndex then gives -1. Example: [A,
                            // %L1, B, BLK x, E] with idx 3 and last %L at 1 inserts at 2, giving
                            // [A, %L1, BLK x, B, BLK x, E], then removes index 4.
                            var lastIndexOfTempVar = tempRungBodyCompiledInstructions.FindLastIndex(i => i.StartsWith("%L"));
                            tempRungBodyCompiledInstructions.Insert(lastIndexOfTempVar + 1, lastCompiledUdfbCall);
                            // When the insert happens at or before idx, the old copy has moved one
                            // slot down; the removal accounts for that shift.
                            tempRungBodyCompiledInstructions.RemoveAt(lastIndexOfTempVar + 1 <= idx ? idx + 1 : idx);
                        }
                    }
                }

                // Appended, not assigned, so the rung list keeps any entries it already held.
                rung.BodyCompiledInstructions.AddRange(tempRungBodyCompiledInstructions);
            }

            // The POU body is every rung's compiled list joined in rung order, read only after all
            // rungs have been processed.
            _userFunctionPou.BodyCompiledInstructions.AddRange(_userFunctionPou.RungEntities.SelectMany(r => r.BodyCompiledInstructions));
        }

        // =========================================================================

        private static readonly Regex _compiloUdfbIoRegex = new Regex(@"%UDF(PARAM|RETURN)(W)\d+:X\d+", RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches compiled word, double and float operands. The bit-level pattern must run before
        /// it, because this one also matches the word part of %UDFPARAMW1:X1 and would leave :X1
        /// behind.
        /// </summary>
        private static readonly Regex _compiloUdfRegex = new Regex(@"%UDF(PARAM|VAR|RETURN)(W|D|F)\d+", RegexOptions.IgnoreCase);
        /// <summary>
        /// RET is tried before RETURN; for RETURND0 the engine backtracks to RETURN, because U is
        /// not one of the type letters.
        /// </summary>
        private static readonly Regex _businessUdfRegex = new Regex(@"%UDF\d+.(PARAM|VAR|RET|RETURN)(W|D|F)\d+", RegexOptions.IgnoreCase);

        /// <summary>
        /// Rewrites displayed operands into business addresses and, for a block, a trailing %input
        /// or %output into that I/O's MainIoName; text with nothing to match is returned unchanged.
        /// </summary>
        public static string ConvertUserFunctionPouFromDisplayedAddress(UserFunctionPou userFunctionPou, string instruction)
        {
            var containsUdfb = false;
            var containsUdfOrUdfbIoChannel = false;

            var tempUserFunctionBlockPou = userFunctionPou as UserFunctionBlockPou;
            // A block reference is detected as an input or output name prefixed with % anywhere in
            // the upper-cased instruction.
            if ((tempUserFunctionBlockPou != null) && (tempUserFunctionBlockPou.Inputs.Any(input => instruction.ToUpper().Contains(string.Format("%{0}", input.Name.ToUpper()))) || tempUserFunctionBlockPou.Outputs.Any(output => instruction.ToUpper().Contains(string.Format("%{0}", output.Name.ToUpper())))))
            {
                // Udfb instruction case
                containsUdfb = true;
            }

            // Udf instruction case
            containsUdfOrUdfbIoChannel = userFunctionPou.Parameters.Any(param => instruction.ToUpper().Contains(param.DisplayedAddress.ToUpper())) || userFunctionPou.Variables.Any(variable => instruction.ToUpper().Contains(variable.DisplayedAddress.ToUpper())) || ((userFunctionPou.ReturnValue != null) && instruction.ToUpper().Contains(userFunctionPou.ReturnValue.DisplayedAddress.ToUpper()));

            // The I/O step below runs whenever the POU is a block, even if only a parameter,
            // variable or return value was found.
            if (containsUdfb || containsUdfOrUdfbIoChannel)
            {
                // Construct the list of all DisplayedAddress
                var displayedAddresses = new List<string>();
                displayedAddresses.AddRange(userFunctionPou.Parameters.Select(param => param.DisplayedAddress));
                displayedAddresses.AddRange(userFunctionPou.Variables.Select(variable => variable.DisplayedAddress));
                if (userFunctionPou.ReturnValue != null)
                {
                    displayedAddresses.Add(userFunctionPou.ReturnValue.DisplayedAddress);
                }

                // Longest first, because regex alternation takes the first alternative that
                // matches at a position: with AB listed before ABC, the text ABC would match only
                // AB and leave C.
                displayedAddresses = displayedAddresses.OrderByDescending(obj => obj.Length).ToList();

                if (displayedAddresses.Any())
                {
                    // Construct the regex to find UDF or UDFB value in instruction
                    var regex = new Regex(string.Format("({0})", string.Join("|", displayedAddresses)), RegexOptions.IgnoreCase);

                    if (regex.IsMatch(instruction))
                    {
                        // The result of this replacement is then passed to the function block
                        // input/output replacement below.
                        instruction = regex.Replace(
                            instruction,
                            match =>
                            {
                                // Each match is resolved through UserFunctionObjects, not through
                                // the lists that built the pattern; an address with no object
                                // there is kept as it was.
                                var tempUserFunctionObject = userFunctionPou.UserFunctionObjects.FirstOrDefault(udfo => udfo.DisplayedAddress.Equals(match.Value, System.StringComparison.InvariantCultureIgnoreCase));
                                if (tempUserFunctionObject != null)
                                {
                                    return tempUserFunctionObject.Address;
                                }

                                return match.Value;
                            });
                    }
                }

                if (tempUserFunctionBlockPou != null)
                {
                    // Construct the list of all DisplayedAddress
                    var displayedIo = new List<string>();
                    displayedIo.AddRange(tempUserFunctionBlockPou.Inputs.Select(input => input.Name));
                    displayedIo.AddRange(tempUserFunctionBlockPou.Outputs.Select(output => output.Name));
                    // Sorted longest first for the same alternation reason as the address list
                    // above.
                    displayedIo = displayedIo.OrderByDescending(io => io.Length).ToList();

                    if (displayedIo.Any())
                    {
                        // Construct the regex to find UDF or UDFB value in instruction
                        var regex = new Regex(string.Format(@"(%({0})$)", string.Join("|", displayedIo)), RegexOptions.IgnoreCase);

                        // The $ anchor limits this to a %name at the very end of the instruction;
                        // the same name earlier in the text is not replaced.
                        if (regex.IsMatch(instruction))
                        {
                            return regex.Replace(
                                instruction,
                                match =>
                                {
                                    // Inputs are checked before outputs, so a name shared by both
                                    // resolves to the input's MainIoName.
                                    var tempInput = tempUserFunctionBlockPou.Inputs.FirstOrDefault(ipt => (string.Format("%{0}", ipt.Name)).Equals(match.Value, System.StringComparison.InvariantCultureIgnoreCase));
                                    if (tempInput != null)
                                    {
                                        return tempInput.MainIoName;
                                    }

                                    var tempOutput = tempUserFunctionBlockPou.Outputs.FirstOrDefault(opt => (string.Format("%{0}", opt.Name)).Equals(match.Value, System.StringComparison.InvariantCultureIgnoreCase));
                                    if (tempOutput != null)
                                    {
                                        return tempOutput.MainIoName;
                                    }

                                    return match.Value;
                                });
                        }
                    }
                }
            }

            return instruction;
        }

        /// <summary>
        /// Turns compiled text back into business form: block I/O bit references become %Name, then
        /// compiled word, double and float operands become their Address. Text without a compiled
        /// prefix is returned untouched.
        /// </summary>
        public static string ConvertFromCompiloAddress(UserFunctionPou userFunctionPou, string instruction)
        {
            if (instruction.ToUpper().Contains("%UDFPARAM") || instruction.ToUpper().Contains("%UDFVAR") || instruction.ToUpper().Contains("%UDFRETURN"))
            {
                // Case of compilo address, we replace by business address
                var tempUserFunctionBlockPou = userFunctionPou as UserFunctionBlockPou;
                // Only W operands with a :X bit suffix on PARAM or RETURN are matched here; a VAR
                // bit is left to the word pattern below.
                if (tempUserFunctionBlockPou != null && _compiloUdfbIoRegex.IsMatch(instruction))
                {
                    // In this case, instruction can be "... %UDFPARAMW1:X1 ..."
                    // or "... %UDFRETURNW5:X4"
                    instruction = _compiloUdfbIoRegex.Replace(
                        instruction,
                        match =>
                        {
                            // Matched against MainCompiledIoName, inputs first. An unmatched bit
                            // reference stays, and its word part may still be rewritten by the
                            // word pattern below.
                            var tempInput = tempUserFunctionBlockPou.Inputs.FirstOrDefault(ipt => ipt.MainCompiledIoName.Equals(match.Value, System.StringComparison.InvariantCultureIgnoreCase));
                            if (tempInput != null)
                            {
                                return string.Format("%{0}", tempInput.Name);
                            }

                            var tempOutput = tempUserFunctionBlockPou.Outputs.FirstOrDefault(opt => opt.MainCompiledIoName.Equals(match.Value, System.StringComparison.InvariantCultureIgnoreCase));
                            if (tempOutput != null)
                            {
                                return string.Format("%{0}", tempOutput.Name);
                            }

                            return match.Value;
                        });
                }

                // Like : %UDFPARAMW0 ou %UDFPARAMD3 or %UDFVARD4 or %UDFRETURND2
                if (_compiloUdfRegex.IsMatch(instruction))
                {
                    return _compiloUdfRegex.Replace(
                        instruction,
                        match =>
                        {
                            // Looked up by CompiledAddress; an operand with no matching object is
                            // left unchanged.
                            var tempUserFunctionObject = userFunctionPou.UserFunctionObjects.FirstOrDefault(udfo => udfo.CompiledAddress.Equals(match.Value, System.StringComparison.InvariantCultureIgnoreCase));
                            if (tempUserFunctionObject != null)
                            {
                                return tempUserFunctionObject.Address;
                            }

                            return match.Value;
                        });
                }
            }

            return instruction;
        }

        /// <summary>
        /// Turns business addresses into their displayed spelling; text without %UDF, or without a
        /// pattern match, is returned as it was.
        /// </summary>
        public static string ConvertToDisplayedAddress(UserFunctionPou userFunctionPou, string instruction)
        {
            if (instruction.ToUpper().Contains("%UDF") && _businessUdfRegex.IsMatch(instruction))
            {
                // Like : %UDF0.PARAMW0 ou %UDF1.PARAMW0 ou %UDF3.VARW0 or %UDF2.RETD0 or %UDF2.RETURND0
                // There is always 1 digit for the UDF index due to only 3 Udfs can be added in the project
                // and the regex is configured to find it
                return _businessUdfRegex.Replace(
                    instruction,
                    match =>
                    {
                        // With a null POU, the ?. operator makes the lookup null, so every match
                        // is returned unchanged.
                        var tempUserFunctionObject = userFunctionPou?.UserFunctionObjects.FirstOrDefault(udfo => udfo.Address.Equals(match.Value, System.StringComparison.InvariantCultureIgnoreCase));
                        if (tempUserFunctionObject != null)
                        {
                            return tempUserFunctionObject.DisplayedAddress;
                        }

                        return match.Value;
                    });
            }

            return instruction;
        }
    }
}
