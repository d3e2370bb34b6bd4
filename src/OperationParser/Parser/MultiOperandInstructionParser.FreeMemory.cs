/*
 * Picks a temporary memory address for a multi-operand instruction and formats that instruction's
 * binary form. FindFreeMemory first rejects requests it cannot serve: no last-used address for the
 * operand type, an Event POU, or an online POU type whose range is not allowed. It then derives a
 * [min, max] index window from the last address used in the program plus per-level, per-POU
 * offsets. It walks that window downward and returns the first candidate that IsAddressUsed clears
 * and that no other POU kind has reserved. Every failure comes back as a RuleResult in
 * result.Error. The two Build methods bracket the binary instructions and may prefix the
 * comparison operator, filling the offline or the compiled instruction list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Nodes;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Interfaces;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser
{
    public partial class MultiOperandInstructionParser : InstructionParser, IMultiOperandInstructionParser
    {
        /// <summary>
        /// Find a free address for multi operand
        /// If not found return null
        /// </summary>
        /// <param name="parser"></param>
        /// <param name="expectedType"></param>
        /// <returns></returns>
        private MultiOperandMemoryFinderResult FindFreeMemory(IInternalParser parser, SimpleOperandType expectedType)
        {
            MultiOperandMemoryFinderResult result = new MultiOperandMemoryFinderResult();
            // The management level is read once from the current project and drives both the error
            // message choice and the bounds table lookup below.
            var managementLevel = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.ManagementLevel;

            // Without a last-used address for this operand type there is no base index for the
            // bounds, so the search cannot start. If neither support check passes, the result
            // returns without an Error being set.
            if (!parser.DictLastAddressUsedInPg.ContainsKey(expectedType))
            {
                if (Supports.SupportsMultiOpComp(managementLevel))
                {
                    result.Error = new RuleResult
                    {
                        State = LadderValidationStates.MultiOperandCustomMessage,
                        Elements = new string[] { LocalizationResources.MultiOperandNotEnoughMemoryWordFL6 }
                    };
                }
                else if (Supports.SupportsMultiOpOper(managementLevel))
                {
                    result.Error = new RuleResult
                    {
                        State = LadderValidationStates.MultiOperandCustomMessage,
                        Elements = new string[] { LocalizationResources.MultiOperandNotEnoughMemoryWordFL5 }
                    };
                }
                return result;
            }

            // Event POUs are refused before any online check or search is done.
            if (PouType == IlLadderPouType.Event)
            {
                result.Error = new RuleResult
                {
                    State = LadderValidationStates.MultiOperandCustomMessage,
                    Elements = new string[] { LocalizationResources.MultiOperandEventPouException }
                };
                return result;
            }

            // Online mode means the application is connected and the engine service is not
            // suspended. Only then must the POU type have a temporary range allowed for online
            // use.
            bool live = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().ApplicationContext.IsConnected && !_instructionParserEngine.IsServiceSuspended;

            if (live)
            {
                if (PouType == IlLadderPouType.MastAndFree || PouType == IlLadderPouType.Function)
                {
                    if (!_instructionParserEngine.MultiOperandRanges.MultiOperandInMastAndFreePouRangeAllowedOnline)
                    {
                        result.Error = new RuleResult { State = LadderValidationStates.MultiOperandCustomMessage, Elements = new string[] { LocalizationResources.MultiOperandNoTempAddressRegisteredForMastAndFreePou } };
                        return result;
                    }
                }
                else if (PouType == IlLadderPouType.Fast)
                {
                    if (!_instructionParserEngine.MultiOperandRanges.MultiOperandInFastPouRangeAllowedOnline)
                    {
                        result.Error = new RuleResult { State = LadderValidationStates.MultiOperandCustomMessage, Elements = new string[] { LocalizationResources.MultiOperandNoTempAddressRegisteredForFastPou } };
                        return result;
                    }
                }
                else if (PouType == IlLadderPouType.Udf)
                {
                    if (!_instructionParserEngine.MultiOperandRanges.MultiOperandInUdfPouRangeAllowedOnline)
                    {
                        // Udf and Udfb failures reuse the MastAndFree-and-Free message resource.
                        result.Error = new RuleResult { State = LadderValidationStates.MultiOperandCustomMessage, Elements = new string[] { LocalizationResources.MultiOperandNoTempAddressRegisteredForMastAndFreePou } };
                        return result;
                    }
                }
                else if (PouType == IlLadderPouType.Udfb)
                {
                    if (!_instructionParserEngine.MultiOperandRanges.MultiOperandInUdfbPouRangeAllowedOnline)
                    {
                        result.Error = new RuleResult { State = LadderValidationStates.MultiOperandCustomMessage, Elements = new string[] { LocalizationResources.MultiOperandNoTempAddressRegisteredForMastAndFreePou} };
                        return result;
                    }
                }
                else
                {
                    // Any other POU type reaching the online check is treated as impossible and
                    // throws.
                    throw new InvalidOperationException();
                }
            }
            // The candidate memory objects depend on whether the search runs online or offline.
            IEnumerable<MemoryObject> addresses = GetCollection(expectedType, live);

            #region use bounds

            // Both bounds start at int.MinValue but are only read after the bounds lookup
            // succeeds, because every other path returns or throws first.
            var max = int.MinValue;
            var min = int.MinValue;

            // The bounds table is keyed by management level, then by POU type. A missing level
            // gives a user-facing error, while a missing POU type for a known level throws.
            if (MultiOperandHelper.MultiOperandBounds.ContainsKey(managementLevel))
            {
                Dictionary<IlLadderPouType, KeyValuePair<int, int>> dict =
                    MultiOperandHelper.MultiOperandBounds[managementLevel];
                if (dict.ContainsKey(PouType))
                {
                    KeyValuePair<int, int> pair = dict[PouType];
                    int lastAddressIndex = parser.DictLastAddressUsedInPg[expectedType].Index;
                    // Offsets are relative to the last used index. Example: last index 100 and
                    // pair (5, 20) give min 106 and max 120, or max 121 when SupportsMultiOpRanges
                    // is true.
                    min = lastAddressIndex + pair.Key + 1;
                    max = lastAddressIndex + pair.Value;
                    if (Supports.SupportsMultiOpRanges(managementLevel))
                    {
                        max++;
                    }
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
            else
            {
                result.Error = new RuleResult
                {
                    State = LadderValidationStates.MultiOperandCustomMessage,
                    Elements = new string[] { LocalizationResources.MultiopFunctionnalLevelError }
                };
                return result;
            }

            #endregion use bounds

            // Start from the upper bound
            long freeIndex = max;

            // Incase of space used by a second value when the first variable is a double
            if (expectedType == SimpleOperandType.MemoryFloatWord || expectedType == SimpleOperandType.MemoryDoubleWord)
            {
                // A float or double word spans two cells, so starting one lower keeps its second
                // cell inside the window. With max 121 the first try is index 120, covering 120
                // and 121.
                freeIndex--;
            }

            // The loop runs only when the starting index is below the number of candidate objects.
            // Otherwise it is skipped and the not-enough-memory error is returned.
            bool isThreeStepsDone = freeIndex >= addresses.Count();

            while (!isThreeStepsDone)
            {
                // Get next free location
                MemoryObject location = addresses.FirstOrDefault(mo => mo.Index == freeIndex);

                // A candidate is accepted only if none of its cells overlap an address already
                // used in the program or a temporary address recorded by the parser.
                if (location != null && (!IsAddressUsed(parser, location.Address)))
                {
                    // POU kinds are checked in a fixed chain. Fast takes any free cell,
                    // MastAndFree/Function avoid Fast temporaries, Udf also avoids MastAndFree
                    // ones, and Udfb also avoids Udf ones. A rejected candidate falls through to
                    // the decrement.
                    if (PouType == IlLadderPouType.Fast)
                    {
                        // No need to check for single operand on fastLoop
                        result.Success = true;
                        result.Address = location.Address;
                        return result;
                    }
                    else if (PouType == IlLadderPouType.MastAndFree || PouType == IlLadderPouType.Function)
                    {
                        if (!_instructionParserEngine.GetAddressTempOfFastPou().Contains(location.Address))
                        {
                            result.Success = true;
                            result.Address = location.Address;
                            return result;
                        }
                    }
                    else if (PouType == IlLadderPouType.Udf)
                    {
                        if (!_instructionParserEngine.GetAddressTempOfFastPou().Contains(location.Address) &&
                            !_instructionParserEngine.GetAddressTempOfMastAndFreePou().Contains(location.Address))
                        {
                            result.Success = true;
                            result.Address = location.Address;
                            return result;
                        }
                    }
                    else if (PouType == IlLadderPouType.Udfb)
                    {
                        if (!_instructionParserEngine.GetAddressTempOfFastPou().Contains(location.Address) &&
                            !_instructionParserEngine.GetAddressTempOfMastAndFreePou().Contains(location.Address) &&
                            !_instructionParserEngine.GetAddressTempOfUdfPou().Contains(location.Address))
                        {
                            result.Success = true;
                            result.Address = location.Address;
                            return result;
                        }
                    }
                    else
                    {
                        // Same guard as the online check: unknown POU types throw rather than pick
                        // an address.
                        throw new InvalidOperationException();
                    }
                }

                // Decrement free address
                freeIndex--;

                // Break if last is reached (Min bounds)
                if (freeIndex < min)
                {
                    // The scan is inclusive of min, so the highest free index in [min, max] wins.
                    // In the example, indexes 120 down to 106 are tried.
                    isThreeStepsDone = true;
                }
            }

            //Error no memory free found
            if (Supports.SupportsMultiOpComp(managementLevel))
            {
                // Reaching here means no index in the window qualified. The message is chosen by
                // the same support checks as the early exit, and again no Error is set if neither
                // applies.
                result.Error = new RuleResult
                {
                    State = LadderValidationStates.MultiOperandCustomMessage,
                    Elements = new string[] { LocalizationResources.MultiOperandNotEnoughMemoryWordFL6 }
                };
            }
            else if (Supports.SupportsMultiOpOper(managementLevel))
            {
                result.Error = new RuleResult
                {
                    State = LadderValidationStates.MultiOperandCustomMessage,
                    Elements = new string[] { LocalizationResources.MultiOperandNotEnoughMemoryWordFL5 }
                };
            }

            return result;
        }

        /// <summary>
        /// One cell can be used only once and can't be used for multiple addresses
        /// </summary>
        /// <param name="parser"></param>
        /// <param name="address"></param>
        /// <returns></returns>
        private static bool IsAddressUsed(IInternalParser parser, string address)
        {
            // The helper is called with true and returns the addresses to compare for the
            // candidate. Overlap is tested against this list, not just the candidate string
            // itself.
            IEnumerable<string> otherAddress = MultiOperandHelper.GetSimpleOperandAddressUsed(address, true);

            // Retrieve every address used in the Current pou
            var dictLastAddressUsedInPgAdressses = parser.DictLastAddressUsedInPg.Select(dict => dict.Value.Address);

            // Retrieve every address current used in the Current pou for the FastLoop
            List<string> addressTempOfFastPouCurrentlyUsed = parser.DictTempAddress.SelectMany(dict => dict.Value).ToList();

            // Both sources are checked: each type's last-used address in the program, and every
            // entry of every list in DictTempAddress flattened together. Any match marks the
            // candidate as used.
            if (dictLastAddressUsedInPgAdressses.Any(a => otherAddress.Contains(a)) ||
                addressTempOfFastPouCurrentlyUsed.Any(a => otherAddress.Contains(a)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Offline formatting keeps two views of the same binary instructions: raw text and display
        /// text.
        /// </summary>
        private InstructionsParseResult BuildOfflineInstructions(Node node)
        {
            var result = new InstructionsParseResult();
            result.Success = true;
            var instructions = GetAllBinaryInstructions(node);
            // RawInstructions is filled before bracketing. Strings are immutable and AddRange
            // copies the references, so later edits to the list leave the raw text unbracketed.
            result.RawInstructions.AddRange(instructions);

            if (_addBrackets)
            {
                for (int i = 0; i < instructions.Count; i++)
                {
                    instructions[i] = string.Format("[ {0} ]", instructions[i]);
                }

                // The operator prefix is added only when the MultiOperandOperation flag is absent.
                // Either EveryWhere or Comparison then prefixes the last entry, so with operator
                // op the last "[ A ]" becomes "op [ A ]". Without brackets no prefix is added at
                // all.
                if ((Type & InstructionType.MultiOperandOperation) != InstructionType.MultiOperandOperation)
                {
                    if ((Type & InstructionType.MultiOperandOperationEveryWhere) == InstructionType.MultiOperandOperationEveryWhere)
                    {
                        instructions[instructions.Count - 1] = string.Format("{0} {1}", _comparisonOperator,
                                                                             instructions[instructions.Count - 1]);
                    }
                    else if ((Type & InstructionType.MultiOperandComparison) == InstructionType.MultiOperandComparison)
                    {
                        instructions[instructions.Count - 1] = string.Format("{0} {1}", _comparisonOperator,
                                                                             instructions[instructions.Count - 1]);
                    }
                    else
                    {
                        // A type with none of the three multi-operand flags is not valid here and
                        // throws.
                        throw new InvalidOperationException();
                    }
                }
            }
            result.Instructions.AddRange(instructions);
            result.Type = Type;
            return result;
        }

        private InstructionsParseResult BuildOnlineInstructions(Node node)
        {
            var result = new InstructionsParseResult();
            result.Success = true;
            // Online formatting fills only CompiledInstructions; neither RawInstructions nor
            // Instructions is touched.
            var compiledInstructions = GetAllBinaryInstructions(node);

            if (_addBrackets)
            {
                for (int i = 0; i < compiledInstructions.Count; i++)
                {
                    compiledInstructions[i] = string.Format("[ {0} ]", compiledInstructions[i]);
                }

                // Unlike the offline path, an EveryWhere type gets no operator prefix online. Only
                // Comparison types are prefixed, and any type outside all three flags throws.
                if ((Type & InstructionType.MultiOperandOperation) != InstructionType.MultiOperandOperation &&
                    (Type & InstructionType.MultiOperandOperationEveryWhere) != InstructionType.MultiOperandOperationEveryWhere)
                {
                    if ((Type & InstructionType.MultiOperandComparison) == InstructionType.MultiOperandComparison)
                    {
                        compiledInstructions[compiledInstructions.Count - 1] = string.Format("{0} {1}", _comparisonOperator,
                                                                                     compiledInstructions[compiledInstructions.Count - 1]);
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }
            }

            // The bracketed and possibly prefixed list is what callers receive as the compiled
            // form, tagged with this parser's Type.
            result.CompiledInstructions.AddRange(compiledInstructions);
            result.Type = Type;

            return result;
        }
    }
}
