/*
 * Converts one ladder rung that holds function blocks into IL, piece by piece, and gathers every
 * piece into a SeveralFunctionBlocksILConversionResult. GetRungBeginningOutputRowItems first
 * splits the rung into pools of final elements, and each pool records the function blocks just
 * before and just after it. Function blocks are then taken in the order
 * LadderFunctionBlockViewModelsSorter returns. For each block, the pools leading into it are
 * emitted first, then the block's header, its input networks, its output networks and an end
 * marker, and then any pool whose blocks before it are all done. Each layout is rebuilt from
 * cloned rung items, extended leftward with IncrementalLeftSearch, made compliant by
 * FinalizeIecCompliancy and converted by LadderToIlConverter. Pools still left after the last
 * block are converted at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    /// <summary>
    /// Manage conversion of Ladder Programs made of one or several blocks to the Il langage
    /// </summary>
    public static partial class ProgramConverter
    {
        #region Private methods

        /// <summary>
        /// Convert a function block to his own function block il expression
        /// </summary>
        private static SeveralFunctionBlocksILConversionResult ConvertFunctionsBlockToIL(RungController rungController, IEnumerable<LadderElementViewModel> items, int columnCount, bool useGraph)
        {
            // Collects every piece in the order it is emitted: pools, block headers with their
            // inputs and outputs, and end markers. The early-return paths below hand it back with
            // whatever was already added.
            var result = new SeveralFunctionBlocksILConversionResult();

            // The free-address check runs only when a rung controller is given. With a null
            // controller, or a null answer from GetMultiFunctionBlocksInSameRung (the
            // null-conditional skips HasAfreeAddress), memoryFinderResult stays null and the check
            // is skipped.
            var memoryFinderResult = rungController == null ? null : ServiceLocator.Current.GetInstance<IInstructionParserEngine>()
                                                          .GetMultiFunctionBlocksInSameRung(rungController.Entity.Id)
                                                          ?.HasAfreeAddress();
            // A null finder result means no check was made. A failing result stops the method
            // before any IL is produced.
            if (memoryFinderResult != null && !memoryFinderResult.Success)
            {
                // The single error goes through ValidationMessageProvider. Its source is
                // Compilation when the finder reported an infinite loop and Conversion otherwise,
                // so the two cases stay apart in the debug list.
                result.AddLadderError(new DebugMessageViewModelBase(ValidationMessageProvider.BuildMessage(new List<RuleResult> {memoryFinderResult.Error}, string.Empty), "0", MessageLevel.Compilation, memoryFinderResult.IsInfiniteLoop ? MessageSource.Compilation : MessageSource.Conversion, true));
                return result;
            }
            // Returns the blocks in the order the loop below converts them. result is passed in so
            // the sorter can record errors, which the next check reads through result.Success.
            var orderedFunctionblocks = LadderFunctionBlockViewModelsSorter.SortFunctionBlockViewModels(result, items);

            // If sorting left result unsuccessful, nothing at all is converted.
            if (!result.Success)
            {
                return result;
            }

            List<LadderElementViewModel> remainingItems;

            Dictionary<Guid, List<LadderElementViewModel>> poolFunctionBlockInput = new Dictionary<Guid, List<LadderElementViewModel>>();
            // Pools of final elements found from the rung's output side. A pool is removed as soon
            // as it is emitted, so no pool is written twice across the before-block, after-block
            // and trailing loops.
            List<FinalElementsDecomposition> poolsOfLdInRung = new List<FinalElementsDecomposition>();
            // Ids of the function blocks already emitted. A pool with blocks just before it waits
            // until every one of them appears here.
            List<Guid> functionBlockIdTreated = new List<Guid>();
            // Ids of final elements whose pool has been emitted. After each block, pools made only
            // of such elements are dropped.
            List<Guid> finalLadderElementIds = new List<Guid>();

            // remainingItems is rebuilt this same way from items before every helper that receives
            // it. Each pool, input or output search therefore starts from the whole rung and not
            // from an earlier search's list.
            remainingItems = items.ToList().Select(clonedLadderElt => clonedLadderElt.CloneStrictly()).ToList();
            // Fills poolsOfLdInRung, which every pool conversion below reads and shrinks.
            GetRungBeginningOutputRowItems(remainingItems, poolsOfLdInRung, true);

            // The order matters because, after each block, functionBlockIdTreated decides which
            // waiting pools may be emitted. A pool that depends on a later block stays in the list
            // until that block is done.
            foreach (var functionBlockVm in orderedFunctionblocks)
            {
                // Selects the pools that lead directly into this block, because their IL must be
                // emitted ahead of the block's own piece.
                var futurePreviousPool = new List<FinalElementsDecomposition>();

                foreach (var pool in poolsOfLdInRung)
                {
                    // A pool with no block just after it never matches here. Such pools are
                    // emitted by the after-block loop or the trailing loop instead.
                    if (pool.FunctionBlockDecompositionJustAfter.Any() && pool.FunctionBlockDecompositionJustAfter.Contains(functionBlockVm.EntityId.Id))
                    {
                        futurePreviousPool.Add(pool);
                    }
                }

                remainingItems = items.ToList().Select(clonedLadderElt => clonedLadderElt.CloneStrictly()).ToList();
                foreach (var poolVm in futurePreviousPool)
                {
                    // Every pool starts from a fresh clone list, like the other two pool loops.
                    remainingItems = items.ToList().Select(clonedLadderElt => clonedLadderElt.CloneStrictly()).ToList();
                    //construction of the layout for each pool with the function block
                    var partOfLayout = new SimpleILConversionResult();
                    var intermediateLayout = new List<LadderElementViewModel>();
                    // The layout starts from the pool's final elements. For each of them,
                    // IncrementalLeftSearch adds what is reached leftward, so the layout holds the
                    // whole network ending in that pool.
                    foreach (var poolElement in poolVm.FinalElementsViewModel)
                    {
                        intermediateLayout.Add(poolElement);

                        IncrementalLeftSearch(remainingItems,
                                              intermediateLayout,
                                              poolElement,
                                              Connections.left,
                                              false,
                                              true);
                    }

                    // Two final elements can reach the same left items, so duplicates are removed
                    // before connections are adjusted and compliance is applied.
                    intermediateLayout = intermediateLayout.Distinct().ToList();
                    FixInputItemsConnections(intermediateLayout);
                    // The compliant layout is converted next, with 30 as the converter's second
                    // argument. The other two pool loops pass 30 as well, block inputs pass the
                    // block's right edge, and block outputs pass columnCount.
                    var finalLayout = FinalizeIecCompliancy(intermediateLayout, false, useGraph).ToList();

                    //converting pool in IL code
                    var poolConverted = LadderToIlConverter.Convert(finalLayout, 30, true, true);

                    // A failed pool adds its errors to result as a separate piece. The break
                    // leaves only this pool loop, so the block is still converted and the selected
                    // pools are still removed below.
                    if (!poolConverted.Success)
                    {
                        partOfLayout.AppendErrors(poolConverted);
                        result.AddConversionResult(partOfLayout);
                        break;
                    }

                    // Only with a rung controller: every converted line whose text ends with the
                    // descriptor of a temporary contact in the layout has its ToValid flag
                    // cleared. Matching is by text suffix only.
                    if(rungController != null)
                    {
                        var contacts = finalLayout.OfType<TempLadderContactOrCoilViewModel>().Where(l => l.IsContact);

                        for (int cpt = 0; cpt < contacts.Count(); cpt++)
                        {
                            var contact = contacts.ElementAt(cpt);
                            for (int i = 0; i < poolConverted.Instructions.Count(); i++)
                            {
                                var instruction = poolConverted.Instructions.ElementAt(i);
                                if (instruction.Instruction.EndsWith(contact.Descriptor))
                                {
                                    instruction.UnsetToValid();
                                }
                            }
                        }
                    }

                    //copy the pool instructions into the final IL code
                    foreach (var instructionPool in poolConverted.Instructions)
                    {
                        // Copies each line under the same entity id into partOfLayout as a main
                        // instruction. A cleared ToValid flag on the source line is cleared again
                        // on the copy.
                        var addedInstructionPool = new LadderInstruction(instructionPool.LadderEntityId, instructionPool.Instruction);
                        partOfLayout.AddMainInstruction(addedInstructionPool);
                        if (!instructionPool.ToValid)
                        {
                            addedInstructionPool.UnsetToValid();
                        }
                    }

                    // Each pool becomes its own piece, placed ahead of the block it leads into.
                    result.AddConversionResult(partOfLayout);
                }

                //clean pool cheked in IL
                foreach (var poolDone in futurePreviousPool)
                {
                    // Emitted pools leave the list so no later loop writes them again. Their
                    // element ids are recorded for the pruning after the block.
                    poolsOfLdInRung.Remove(poolDone);
                    foreach (var poolElt in poolDone.FinalElementsViewModel)
                    {
                        finalLadderElementIds.Add(poolElt.EntityId.Id);
                    }
                }

                remainingItems = items.ToList().Select(clonedLadderElt => clonedLadderElt.CloneStrictly()).ToList();

                #region output conversion

                // isFunctionBlockPhysical selects the user-block branches below. For a standard
                // block the two user-block values stay null.
                bool isFunctionBlockPhysical = false;
                var userFunctionBlockPou = default(UserFunctionBlockPou);
                UserDefineFunctionBlock userFunctionBlock = null;

                var projectDescriptor = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject;
                // Looks up the PLC object registered under the block's descriptor. It seeds
                // functionBlockResult and, for user blocks, supplies the instance data read below.
                var baseFunctionBlock = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetPlcObject(functionBlockVm.Descriptor);

                // functionBlockResult gathers the block header, its inputs, outputs and end marker as a single
                // result added to result.
                var functionBlockResult = new FunctionBlockILConversionResult(baseFunctionBlock);

                // Adjust the IL and LD conversion behavior according to nature of Function Block (physical or standard)
                if (functionBlockVm.ElementType == ProgramElementTypes.UserFunctionBlock)
                {
                    // A user function block must resolve to a UserDefineFunctionBlock whose
                    // Address contains the element name. Otherwise a generic error is added and
                    // the method returns, and the pieces already in result stay there.
                    isFunctionBlockPhysical = true;
                    userFunctionBlock = baseFunctionBlock as UserDefineFunctionBlock;
                    if (userFunctionBlock == null || !userFunctionBlock.Address.Contains(functionBlockVm.ElementName))
                    {
                        result.AddLadderError(new DebugMessageViewModelBase("Error", "0", MessageLevel.Compilation, MessageSource.Conversion, true));
                        return result;
                    }

                    // The POU is matched by the id stored on the instance. The user-block steps
                    // below read its inputs, parameters, variables, outputs, template blocks and
                    // index, so a matching POU is needed.
                    userFunctionBlockPou = projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous.SingleOrDefault(udfbPou => udfbPou.Id == userFunctionBlock.UserDefineFunctionPouId);
                }

                // Change the IL and LD conversion behavior according to nature of Function Block (physical or standard)
                if (isFunctionBlockPhysical)
                {
                    // Opens the user block with BLK_UDFB and the instance index; index 2 gives
                    // "BLK_UDFB 2". This line and every other user-block line added below has
                    // ToValid cleared.
                    var userDefineFunctionBlockInstruction = new LadderInstruction(functionBlockVm.Entity.Id, string.Format("{0} {1}", "BLK_UDFB", userFunctionBlock.UdfbIndex));
                    userDefineFunctionBlockInstruction.UnsetToValid();
                    functionBlockResult.AddMainInstruction(userDefineFunctionBlockInstruction);
                }
                else
                {
                    // A standard block writes its own header line through its view model's
                    // ToIL(false).
                    functionBlockResult.AddMainInstruction(new LadderInstruction(functionBlockVm.Entity.Id, functionBlockVm.ToIL(false)));
                }

                //if elements are connected to the function block inputs
                remainingItems = items.ToList().Select(clonedLadderElt => clonedLadderElt.CloneStrictly()).ToList();
                // Input networks are looked for only when some element's right edge reaches the
                // block's left column. For example, a block at column 4 is fed by an element at
                // column 3 with width 1.
                if (items.Any(i => i.Column + i.Width == functionBlockVm.Column))
                {
                    //search all rows of inputs for function block
                    var rowUsedInRung = new List<int>();
                    // Rows of the input pins, one per input counted from the block's row. A block
                    // at row 2 with three inputs uses rows 2, 3 and 4.
                    for (int currentRow = functionBlockVm.Row; currentRow < functionBlockVm.Row + functionBlockVm.Inputs.Count; currentRow++)
                    {
                        rowUsedInRung.Add(currentRow);
                    }

                    //search all rows occupied on the rung
                    var rowUsed = new List<int>();
                    // Collects every row covered by the elements touching the block's left side,
                    // using each element's height.
                    foreach (var elementVm in items.Where(i => i.Column + i.Width == functionBlockVm.Column))
                    {
                        for (int i = elementVm.Row; i < elementVm.Row + elementVm.Height; i++)
                        {
                            rowUsed.Add(i);
                        }
                    }

                    //if input and rung rows cross each other
                    if (rowUsedInRung.Any(fbInRow => rowUsed.Contains(fbInRow)))
                    {
                        // Inputs are converted only when a pin row meets an occupied row. The
                        // helper returns, for each input name, the elements that feed that pin.
                        var functionBlocksInputItems = GetFunctionBlocksInputItems(remainingItems, functionBlockVm);
                        // Merges all the pins' elements into one layout, without duplicates, so
                        // they can go through compliance and conversion together.
                        var flattenedListOfInput = functionBlocksInputItems.SelectMany(i => i.Value).Distinct().ToList();

                        var tempItems = flattenedListOfInput.OfType<TempLadderContactOrCoilViewModel>();

                        // Temporary contacts or coils that share a descriptor are cut down to the
                        // last one of each group. With three temporaries of the same descriptor,
                        // the first two leave the flattened list but stay in the per-pin lists.
                        var itemsGrouped = tempItems.GroupBy(temp => temp.Descriptor);

                        foreach (var g in itemsGrouped)
                        {
                            foreach (var tempItem in g)
                            {
                                if (tempItem != g.Last())
                                {
                                    flattenedListOfInput.Remove(tempItem);
                                }
                            }
                        }

                        if(!poolFunctionBlockInput.ContainsKey(functionBlockVm.Entity.Id))
                        {
                            poolFunctionBlockInput.Add(functionBlockVm.Entity.Id, flattenedListOfInput);
                        }
                        else
                        {
                            poolFunctionBlockInput[functionBlockVm.Entity.Id].AddRange(flattenedListOfInput);
                        }

                        // rowModifier tracks the pin offset and grows for every input, wired or
                        // not. The third input's contact therefore lands at the block row plus 2.
                        int rowModifier = 0;
                        foreach (string input in functionBlockVm.Inputs)
                        {
                            // Every pin with feeding elements gets a contact placed at the block's
                            // own column, on the pin's row, connected on the left and named after
                            // the pin. It is added both to the layout and to that pin's list.
                            if (functionBlocksInputItems.ContainsKey(input) && functionBlocksInputItems[input].Any())
                            {
                                //input items are coming directly from a variable input
                                var entity = new LadderEntity {
                                Column = functionBlockVm.Column,
                                Row = functionBlockVm.Row + rowModifier,
                                ChosenConnection = Connections.left,
                                Descriptor = input,
                                ElementType = ProgramElementTypes.ContactOrCoil,
                                ElementName = ProgramElementTypes.ContactOrCoil.ToString().ToUpperInvariant()};

                                var newVariableInput = new LadderContactOrCoilViewModel(entity, null, false);
                                flattenedListOfInput.Add(newVariableInput);
                                functionBlocksInputItems[input].Add(newVariableInput);
                            }

                            rowModifier++;
                        }

                        // Connections are adjusted on the merged input layout before compliance is
                        // applied.
                        FixInputItemsConnections(flattenedListOfInput);

                        var intermediateLayout = FinalizeIecCompliancy(flattenedListOfInput, false, useGraph).ToList();

                        if (intermediateLayout == null)
                        {
                            functionBlockResult = new FunctionBlockILConversionResult(userFunctionBlock);
                            functionBlockResult.AddLadderError(LocalizationResources.LadderFunctionBlockInputInvalid);
                            result.AddConversionResult(functionBlockResult);
                            // This break, like the ones after the reversibility error and after
                            // the failed-conversion check, leaves the loop over function blocks.
                            // Later blocks are not converted, but the leftover pools are still
                            // converted after that loop.
                            break;
                        }

                        var finalLayout = intermediateLayout.ToList();

                        // CheckReversibility returns null when the layout passes. Any other value
                        // is attached to the not-reversible error.
                        var reversibilityCheckResult = CheckReversibility(finalLayout);
                        if (reversibilityCheckResult != null)
                        {
                            functionBlockResult = new FunctionBlockILConversionResult(userFunctionBlock);
                            functionBlockResult.AddLadderError(LocalizationResources.LadderToIlConversionError_NotReversible, reversibilityCheckResult);
                            result.AddConversionResult(functionBlockResult);
                            break;
                        }

                        // The pin lists are rebuilt from the compliant layout, because the loop
                        // below finds the elements to remove from finalLayout by looking them up
                        // in these lists.
                        functionBlocksInputItems = GetFunctionBlocksInputCompliantItems(finalLayout);

                        // oldLayoutCount lets each pass see whether it removed anything.
                        var oldLayoutCount = finalLayout.Count;

                        // Set only when a conversion fails. It makes the block loop stop after the
                        // while loop ends.
                        var hasInstructionBeenWritten = false;

                        //convert function block in IL code
                        //most of functionblock will be converted on first level if there is no connection like OR before
                        //that is why a while is used with a check on the number of item existing at the end of the treatment
                        while (finalLayout.Any(i => !i.IsConnector))
                        {
                            //convert the input layout of the function block
                            var convertedFunctionBlock = LadderToIlConverter.Convert(finalLayout, functionBlockVm.Column + functionBlockVm.Width, true, true);


                            // Each pass converts everything still left in finalLayout, bounded by
                            // the block's right edge. A failure adds its errors as a separate
                            // piece and ends both loops through hasInstructionBeenWritten.
                            if (!convertedFunctionBlock.Success)
                            {
                                var finalResult = new FunctionBlockILConversionResult(userFunctionBlock);
                                finalResult.AppendErrors(convertedFunctionBlock);
                                result.AddConversionResult(finalResult);
                                hasInstructionBeenWritten = true;
                                break;
                            }

                            // As in the pool loops, lines ending with a temporary contact's
                            // descriptor get ToValid cleared.
                            if(rungController != null)
                            {
                                var contacts = finalLayout.OfType<TempLadderContactOrCoilViewModel>().Where(l => l.IsContact);

                                for (int cpt = 0; cpt < contacts.Count(); cpt++)
                                {
                                    var contact = contacts.ElementAt(cpt);
                                    for (int i = 0; i < convertedFunctionBlock.Instructions.Count(); i++)
                                    {
                                        var instruction = convertedFunctionBlock.Instructions.ElementAt(i);
                                        if (instruction.Instruction.EndsWith(contact.Descriptor))
                                        {
                                            instruction.UnsetToValid();
                                        }
                                    }
                                }
                            }
                            // Names of the pins assigned in this pass. Their elements are removed
                            // from finalLayout at the end of the pass.
                            var addedFunctionBlockParameters = new List<string>();

                            foreach (var instruction in convertedFunctionBlock.Instructions)
                            {
                                bool isParameterFunctionBlock = false;
                                var instructionToAdd = instruction.Instruction;

                                //if this instruction starts with ST, the instruction has to be renamed
                                string inst = instruction.Instruction.TrimStart();
                                // A line that starts with ST after leading spaces stores into a
                                // pin. " ST IN" becomes the bare name IN, which is recorded as
                                // assigned and is built with the name-and-flag constructor instead
                                // of an entity id; any other line keeps its entity id.
                                if (inst.StartsWith("ST"))
                                {
                                    isParameterFunctionBlock = true;
                                    instructionToAdd = inst.Remove(0, "ST".Length);
                                    instructionToAdd= instructionToAdd.Trim();
                                    addedFunctionBlockParameters.Add(instructionToAdd);
                                }

                                var addedInstruction = isParameterFunctionBlock ? new LadderInstruction(instructionToAdd, true) : new LadderInstruction(instruction.LadderEntityId, instructionToAdd);

                                functionBlockResult.AddMainInstruction(addedInstruction);
                                // A cleared ToValid on the converted line carries over to the
                                // added one.
                                if (!instruction.ToValid)
                                {
                                    addedInstruction.UnsetToValid();
                                }

                                // For a user block, every pin assignment also has ToValid cleared,
                                // even when the converted line still had it set.
                                if (isFunctionBlockPhysical)
                                {
                                    // UDFBInputs that have been added
                                    if (isParameterFunctionBlock)
                                    {
                                        addedInstruction.UnsetToValid();
                                    }
                                }
                            }

                            //memorize all contact instructions
                            if (!addedFunctionBlockParameters.Any() && convertedFunctionBlock.Instructions.Any())
                            {
                                // When a pass produced lines but no ST, and exactly one pin still
                                // has elements, a line carrying that pin's name is appended and
                                // the pin counts as assigned. With two or more such pins nothing
                                // is appended, and the count check below ends the loop.
                                if (functionBlocksInputItems.Count(k => k.Value.Any()) == 1)
                                {
                                    var paramToSet =
                                        functionBlocksInputItems.First(k => k.Value.Any());

                                    var paramToSetname = paramToSet.Key;

                                    functionBlockResult.AddMainInstruction(new LadderInstruction(paramToSetname, false));
                                    addedFunctionBlockParameters.Add(paramToSetname);
                                }
                            }

                            //remove from the current layout of the rung the added parameter from the result of the il conversion
                            foreach (string added in addedFunctionBlockParameters)
                            {
                                // Removes each assigned pin's elements from finalLayout and then
                                // drops the pin, so the next pass sees only the pins not yet
                                // assigned.
                                if (functionBlocksInputItems.ContainsKey(added))
                                {
                                    foreach (var parameter in functionBlocksInputItems[added])
                                    {
                                        if (finalLayout.Contains(parameter))
                                        {
                                            finalLayout.Remove(parameter);
                                        }
                                    }
                                }

                                functionBlocksInputItems.Remove(added);
                            }

                            //if no instruction is added or no contact is computed,
                            //that mean that we have a most complex layout that can not be handled
                            //one of the rung should be splitted in several lines.
                            if (finalLayout.Count == oldLayoutCount)
                            {
                                // A pass that removed nothing would repeat the same result, so a
                                // too-complex error is added and the while loop ends.
                                // hasInstructionBeenWritten stays false, so the block's outputs
                                // and end marker are still written.
                                functionBlockResult.AddLadderError(LocalizationResources.LadderToIlConversionError_TooComplexFunctionBlockInput);
                                break;
                            }

                            // For example, with pins A and B a first pass may assign only A. A's
                            // elements leave finalLayout, the count drops, and a second pass
                            // converts B's network. The loop stops once only connectors remain.
                            oldLayoutCount = finalLayout.Count;
                        }

                        //if conversion fail, leave function
                        if (hasInstructionBeenWritten)
                        {
                            // Leaves the loop over function blocks after a failed input
                            // conversion. The current block's piece, header included, is never
                            // added to result.
                            break;
                        }
                    }
                }

                // Adjust the IL and LD conversion behavior according to nature of Function Block (physical or standard)
                if (isFunctionBlockPhysical)
                {
                    // Before the call, a user block loads 1, stores it into each POU input's
                    // MinorIoName, and copies instance values into the POU. These lines go through
                    // AddOptionnalMainInstruction, while the call and end lines use
                    // AddMainInstruction.
                    var loadInstruction = new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "{0} 1", "LD"), true);
                    loadInstruction.UnsetToValid();
                    functionBlockResult.AddOptionnalMainInstruction(loadInstruction);
                    foreach (var userDefineFunctionBlockInput in userFunctionBlockPou.Inputs)
                    {
                        var inputInstruction = new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "{0} {1}", "ST", userDefineFunctionBlockInput.MinorIoName), true);
                        inputInstruction.UnsetToValid();
                        functionBlockResult.AddOptionnalMainInstruction(inputInstruction);
                    }
                    // Parameters are paired by index. The i-th POU parameter receives the instance
                    // address, a dot, and the i-th instance parameter's displayed address without
                    // its first character: instance address A with displayed address xP gives [ Q
                    // := A.P ] for POU parameter Q.
                    for (int i = 0; i < userFunctionBlockPou.Parameters.Count(); i++)
                    {
                        var parameterCommonName = userFunctionBlockPou.Parameters.ElementAt(i).Address;
                        var parameterPouName = string.Format("{0}.{1}", userFunctionBlock.Address, userFunctionBlock.Parameters.ElementAt(i).DisplayedAddress.Substring(1));
                        var parameterInstruction = new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "[ {0} := {1} ]", parameterCommonName, parameterPouName), true);
                        parameterInstruction.UnsetToValid();
                        functionBlockResult.AddOptionnalMainInstruction(parameterInstruction);
                    }
                    // Variables are copied into the POU in the same way, paired by index with the
                    // instance's variables.
                    for (int i = 0; i < userFunctionBlockPou.Variables.Count(); i++)
                    {
                        var variableCommonName = userFunctionBlockPou.Variables.ElementAt(i).Address;
                        var variablePouName = string.Format("{0}.{1}", userFunctionBlock.Address, userFunctionBlock.Variables.ElementAt(i).DisplayedAddress.Substring(1));
                        var variableInstruction = new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "[ {0} := {1} ]", variableCommonName, variablePouName), true);
                        variableInstruction.UnsetToValid();
                        functionBlockResult.AddOptionnalMainInstruction(variableInstruction);
                    }

                    // outputNumCpt indexes the instance's OutputObjects in step with the POU
                    // outputs, so the instance needs at least as many outputs as the POU.
                    var outputNumCpt = 0;
                    foreach (var outputNum in userFunctionBlockPou.OutputObjects)
                    {
                        var outputInstruction = new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "[ {0} := {1} ]", outputNum.Address, userFunctionBlock.OutputObjects[outputNumCpt].Address), true);
                        outputInstruction.UnsetToValid();
                        functionBlockResult.AddOptionnalMainInstruction(outputInstruction);
                        outputNumCpt++;
                    }

                    var templateFunctionBlockCpt = 0;
                    // Each template block of the POU is assigned the instance block at the same
                    // index.
                    foreach (var templateFunctionBlock in userFunctionBlockPou.TemplateFunctionBlocks)
                    {
                        var templateInstruction = new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "[ {0} := {1} ]", templateFunctionBlock.IndexedUserFunctionObject.Address, userFunctionBlock.InstanceFunctionBlocks[templateFunctionBlockCpt].IndexedUserFunctionObject.Address), true);
                        templateInstruction.UnsetToValid();
                        functionBlockResult.AddOptionnalMainInstruction(templateInstruction);
                        templateFunctionBlockCpt++;
                    }

                    // The call names the POU by UdfbPouIndex minus one, so index 3 gives UDF2. The
                    // output marker below uses the same number.
                    var callInstruction = new LadderInstruction(string.Concat("UDF", userFunctionBlockPou.UdfbPouIndex - 1), true);
                    callInstruction.UnsetToValid();
                    functionBlockResult.AddMainInstruction(callInstruction);

                    var outputBlockInstruction = new LadderInstruction(string.Concat("OUT_BLK_UDFB", userFunctionBlockPou.UdfbPouIndex - 1), true);
                    outputBlockInstruction.UnsetToValid();
                    // The entry at the last index of SignificantInstructions, counted after the
                    // call was added, is replaced by OUT_BLK_UDFB with the same number.
                    functionBlockResult.ReplaceSignficantMainInstruction(functionBlockResult.SignificantInstructions.Count() - 1, outputBlockInstruction);
                    outputNumCpt = 0;
                    // After the call, values flow back, paired by index: POU outputs go into
                    // instance outputs, then instance variables and instance parameters take their
                    // POU counterparts.
                    foreach (var ouput in userFunctionBlock.OutputObjects)
                    {
                        var outputInstruction = new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "[ {0} := {1} ]", ouput.Address, userFunctionBlockPou.OutputObjects[outputNumCpt].Address), true);
                        outputInstruction.UnsetToValid();
                        functionBlockResult.AddOptionnalMainInstruction(outputInstruction);
                        outputNumCpt++;
                    }

                    for (int i = 0; i < userFunctionBlockPou.Variables.Count(); i++)
                    {
                        var variableCommonName = string.Format("{0}.{1}", userFunctionBlock.Address, userFunctionBlock.Variables.ElementAt(i).DisplayedAddress.Substring(1));
                        var variablePouName = userFunctionBlockPou.Variables.ElementAt(i).Address;
                        var variableInstruction = new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "[ {0} := {1} ]", variableCommonName, variablePouName), true);
                        variableInstruction.UnsetToValid();
                        functionBlockResult.AddOptionnalMainInstruction(variableInstruction);
                    }

                    for (int i = 0; i < userFunctionBlockPou.Parameters.Count(); i++)
                    {
                        var parameterCommonName = string.Format("{0}.{1}", userFunctionBlock.Address, userFunctionBlock.Parameters.ElementAt(i).DisplayedAddress.Substring(1));
                        var parameterPouName = userFunctionBlockPou.Parameters.ElementAt(i).Address;
                        var parameterInstruction = new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "[ {0} := {1} ]", parameterCommonName, parameterPouName), true);
                        parameterInstruction.UnsetToValid();
                        functionBlockResult.AddOptionnalMainInstruction(parameterInstruction);
                    }
                }
                else
                {
                    // A standard block writes OUT_BLK only when some element sits at its right
                    // column, within its rows, and is connected on its left. A block at row 1 with
                    // height 3 checks rows 1 to 3.
                    if (items.Any(i => i.Column == functionBlockVm.Column + functionBlockVm.Width && i.Row >= functionBlockVm.Row && i.Row <= functionBlockVm.Row + functionBlockVm.Height - 1 && (i.Connections & Connections.left) == Connections.left))
                    {
                        //write the function block in IL
                        functionBlockResult.AddMainInstruction(new LadderInstruction(
                            "OUT_BLK", true));
                    }
                }

                remainingItems = items.ToList().Select(clonedLadderElt => clonedLadderElt.CloneStrictly()).ToList();
                // Output networks are searched only when an element starts at the block's right
                // column. The output pin rows are then matched against the rows those elements
                // cover, the same way as for inputs.
                if (items.Any(i => i.Column == functionBlockVm.Column + functionBlockVm.Width))
                {
                    //search all function outputs row
                    var rowUsedInRung = new List<int>();
                    for (int currentRow = functionBlockVm.Row; currentRow < functionBlockVm.Row + functionBlockVm.Outputs.Count; currentRow++)
                    {
                        rowUsedInRung.Add(currentRow);
                    }

                    //search all rows occupied on the rung
                    var rowUsed = new List<int>();
                    foreach (var elementVm in items.Where(i => i.Column == functionBlockVm.Column + functionBlockVm.Width))
                    {
                        for (int i = elementVm.Row; i < elementVm.Row + elementVm.Height; i++)
                        {
                            rowUsed.Add(i);
                        }
                    }

                    //if output and rung rows cross each other
                    if (rowUsedInRung.Any(fbOutRow => rowUsed.Contains(fbOutRow)))
                    {
                        string outputErrorResult;
                        // Returns one layout per output, in the order of Outputs, and may report
                        // an error through outputErrorResult. It also receives the pool list.
                        var outputFinalLdElementElements = GetFunctionBlocksOutputItems(rungController, remainingItems, poolsOfLdInRung, functionBlockVm, out outputErrorResult);

                        // An output error ends the whole method. The block's piece, header and
                        // inputs included, is added, but no end marker, later block or leftover
                        // pool follows.
                        if (!string.IsNullOrEmpty(outputErrorResult))
                        {
                            functionBlockResult.AddLadderError(outputErrorResult, functionBlockVm);
                            result.AddConversionResult(functionBlockResult);

                            return result;
                        }

                        //forall output of the function block
                        foreach (string output in functionBlockVm.Outputs)
                        {
                            // The layout is taken by the output's position in Outputs. IndexOf
                            // returns the first match, so two outputs with the same name would
                            // share one layout.
                            var resultOutput = outputFinalLdElementElements[functionBlockVm.Outputs.IndexOf(output)];
                            FixOutputItemsConnections(resultOutput);

                            var finalLayout = FinalizeIecCompliancy(resultOutput, false, useGraph);

                            // Here FinalizeIecCompliancy's result is checked before it becomes a
                            // list, and a null gives an invalid-output error naming the output.
                            // This break and the next two leave only the outputs loop, so the end
                            // marker is still written.
                            if (finalLayout == null)
                            {
                                functionBlockResult = new FunctionBlockILConversionResult(userFunctionBlock);
                                functionBlockResult.AddLadderError(string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderFunctionBlockOutputInvalid, output));
                                result.AddConversionResult(functionBlockResult);
                                break;
                            }

                            var finalLayoutAsList = finalLayout.ToList();
                            var outputCheck = CheckReversibility(finalLayoutAsList);
                            if (outputCheck != null)
                            {
                                functionBlockResult = new FunctionBlockILConversionResult(userFunctionBlock);
                                functionBlockResult.AddLadderError(LocalizationResources.LadderToIlConversionError_NotReversible, outputCheck);
                                result.AddConversionResult(functionBlockResult);
                                break;
                            }
                            //convert function block in IL code
                            var convertedFunctionBlock = LadderToIlConverter.Convert(finalLayout, columnCount, false, true);

                            // Output networks are converted across columnCount with false as the
                            // third argument, unlike pools and inputs, which pass true.
                            if (!convertedFunctionBlock.Success)
                            {
                                var finalResult = new FunctionBlockILConversionResult(userFunctionBlock);
                                finalResult.AppendErrors(convertedFunctionBlock);
                                result.AddConversionResult(finalResult);
                                break;
                            }

                            //if there is at least one instruction for this output
                            if (convertedFunctionBlock.Instructions.Any())
                            {
                                //Adjust the IL and LD conversion behavior according to nature of Function Block (physical or standard)
                                if (isFunctionBlockPhysical)
                                {
                                    // The output's value is loaded first. A user block loads the
                                    // POU output whose Name equals the output, and a standard
                                    // block loads the output name itself.
                                    var loadOutputInstruction = new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "{0} {1}", "LD", userFunctionBlockPou.Outputs.SingleOrDefault(io => io.Name.Equals(output)).Name), true);
                                    loadOutputInstruction.UnsetToValid();
                                    functionBlockResult.AddMainInstruction(loadOutputInstruction);
                                }
                                else
                                {
                                    functionBlockResult.AddMainInstruction(new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "{0} {1}", "LD", output), true));
                                }

                                //the first instruction of the output is prefixed with AND
                                var idPostIL = "AND";

                                // The network is joined to the loaded output with AND, unless the
                                // first converted line contains XOR or AND, equals N or MPS, or
                                // starts with RISING or FALLING. In those cases nothing is
                                // prefixed.
                                if (!string.IsNullOrEmpty(convertedFunctionBlock.Instructions.First().Instruction))
                                {
                                    if (convertedFunctionBlock.Instructions.First().Instruction.Contains("XOR") ||
                                        convertedFunctionBlock.Instructions.First().Instruction.Contains("AND") ||
                                        convertedFunctionBlock.Instructions.First().Instruction.Equals("N") ||
                                        convertedFunctionBlock.Instructions.First().Instruction.StartsWith("RISING") ||
                                        convertedFunctionBlock.Instructions.First().Instruction.StartsWith("FALLING") ||
                                        convertedFunctionBlock.Instructions.First().Instruction.Equals("MPS") )
                                    {
                                        //no prefix when the first instruction already combines the loaded output
                                        idPostIL = string.Empty;
                                    }
                                }

                                //prefix the first instruction
                                if (convertedFunctionBlock.MainInstructions.Any() && !string.IsNullOrEmpty(convertedFunctionBlock.MainInstructions.ElementAt(0).Instruction))
                                {
                                    // The prefix is written with no separator onto the first main
                                    // instruction when it has text, or else onto the first stack
                                    // instruction: a first line T becomes ANDT. The test above
                                    // reads the first of Instructions.
                                    var firstMainInstruction = convertedFunctionBlock.MainInstructions.ElementAt(0);
                                    convertedFunctionBlock.ReplaceMainInstruction(0, new LadderInstruction(firstMainInstruction.LadderEntityId, string.Format(CultureInfo.InvariantCulture, "{0}{1}", idPostIL, firstMainInstruction.Instruction)));
                                }
                                else if (convertedFunctionBlock.StackInstructions.Any() && !string.IsNullOrEmpty(convertedFunctionBlock.StackInstructions.ElementAt(0).Instruction))
                                {
                                    var firstStackInstruction = convertedFunctionBlock.StackInstructions.ElementAt(0);
                                    convertedFunctionBlock.ReplaceStackInstruction(0, new LadderInstruction(firstStackInstruction.LadderEntityId, string.Format(CultureInfo.InvariantCulture, "{0}{1}", idPostIL, firstStackInstruction.Instruction)));
                                }

                                // With a rung controller, lines ending with a temporary coil's
                                // descriptor get ToValid cleared. Here coils are checked, not
                                // contacts.
                                if(rungController != null)
                                {
                                    var coils = finalLayout.OfType<TempLadderContactOrCoilViewModel>().Where(l => l.IsCoil);
                                    for (int cpt = 0; cpt < coils.Count(); cpt++)
                                    {
                                        var coil = coils.ElementAt(cpt);
                                        for (int i = 0; i < convertedFunctionBlock.Instructions.Count(); i++)
                                        {
                                            var instruction = convertedFunctionBlock.Instructions.ElementAt(i);
                                            if (instruction.Instruction.EndsWith(coil.Descriptor))
                                            {
                                                instruction.UnsetToValid();
                                            }
                                        }
                                    }
                                }
                                // Every line of the output network, the prefixed one included, is
                                // appended after the output's LD line.
                                functionBlockResult.AddMainInstructions(convertedFunctionBlock.Instructions);
                            }
                        }
                    }
                }

                if (isFunctionBlockPhysical)
                {
                    // The block piece closes with END_BLK_UDFB and the instance index for a user
                    // block, or END_BLK otherwise. It is then added to result.
                    var endUdfbInstruction = new LadderInstruction(string.Format("{0} {1}", "END_BLK_UDFB", userFunctionBlock.UdfbIndex), true);
                    endUdfbInstruction.UnsetToValid();
                    functionBlockResult.AddMainInstruction(endUdfbInstruction);
                }
                else
                {
                    functionBlockResult.AddMainInstruction(new LadderInstruction("END_BLK", true));
                }

                #endregion

                result.AddConversionResult(functionBlockResult);

                // Marking the block as treated lets the pools waiting on it be emitted just below.
                functionBlockIdTreated.Add(functionBlockVm.EntityId.Id);

                // Pools whose final elements were all emitted already are dropped. A pool with no
                // final elements is dropped too, because All is true on an empty list.
                foreach (var pool in poolsOfLdInRung.ToList())
                {
                    var finalFBIds = pool.FinalElementsViewModel;
                    if (finalFBIds.All(f => finalLadderElementIds.Contains(f.EntityId.Id)))
                    {
                        poolsOfLdInRung.Remove(pool);
                    }
                }

                // Reuses futurePreviousPool to gather the pools that lead into no block and either
                // have no block before them or have all of those blocks treated. They are emitted
                // right after this block.
                futurePreviousPool.Clear();
                foreach (var pool in poolsOfLdInRung)
                {
                    if (!pool.FunctionBlockDecompositionJustAfter.Any())
                    {
                        if (pool.FunctionBlockDecompositionJustBefore.Any() &&
                            pool.FunctionBlockDecompositionJustBefore.All(id => functionBlockIdTreated.Contains(id)))
                        {
                            futurePreviousPool.Add(pool);
                        }
                        else if (!pool.FunctionBlockDecompositionJustBefore.Any())
                        {
                            futurePreviousPool.Add(pool);
                        }
                    }
                }

                // Same steps as the pools before the block: fresh clones, left search from each
                // final element, duplicates removed, compliance, conversion with 30, temporary
                // contacts flagged, then the lines copied into a piece.
                foreach (var pool in futurePreviousPool)
                {
                    remainingItems = items.ToList().Select(clonedLadderElt => clonedLadderElt.CloneStrictly()).ToList();
                    //construction of the layout for each pool with the function block
                    var partOfLayout = new SimpleILConversionResult();
                    var intermediateLayout = new List<LadderElementViewModel>();
                    foreach (var poolElement in pool.FinalElementsViewModel)
                    {
                        intermediateLayout.Add(poolElement);

                        IncrementalLeftSearch(remainingItems,
                                              intermediateLayout,
                                              poolElement,
                                              Connections.left,
                                              false,
                                              true);
                    }

                    intermediateLayout = intermediateLayout.Distinct().ToList();
                    FixInputItemsConnections(intermediateLayout);
                    var finalLayout = FinalizeIecCompliancy(intermediateLayout, false, useGraph).ToList();

                    //converting pool in IL code
                    var poolConverted = LadderToIlConverter.Convert(finalLayout, 30, true, true);

                    if (!poolConverted.Success)
                    {
                        partOfLayout.AppendErrors(poolConverted);
                        result.AddConversionResult(partOfLayout);
                        // A failure stops this loop only. Every selected pool, including the
                        // failed one and any not reached, is still removed below.
                        break;
                    }
                    if(rungController != null)
                    {
                        var contacts = finalLayout.OfType<TempLadderContactOrCoilViewModel>().Where(l => l.IsContact);

                        for (int cpt = 0; cpt < contacts.Count(); cpt++)
                        {
                            var contact = contacts.ElementAt(cpt);
                            for (int i = 0; i < poolConverted.Instructions.Count(); i++)
                            {
                                var instruction = poolConverted.Instructions.ElementAt(i);
                                if (instruction.Instruction.EndsWith(contact.Descriptor))
                                {
                                    instruction.UnsetToValid();
                                }
                            }
                        }
                    }

                    //copy the pool instructions into the final IL code
                    foreach (var instructionPool in poolConverted.Instructions)
                    {
                        var addedInstructionPool = new LadderInstruction(instructionPool.LadderEntityId, instructionPool.Instruction);
                        partOfLayout.AddMainInstruction(addedInstructionPool);
                        if (!instructionPool.ToValid)
                        {
                            addedInstructionPool.UnsetToValid();
                        }
                    }

                    result.AddConversionResult(partOfLayout);
                }

                //clean pool cheked in IL
                foreach (var poolDone in futurePreviousPool)
                {
                    // Removes the pools just handled and records their element ids for the pruning
                    // after the next block.
                    poolsOfLdInRung.Remove(poolDone);
                    foreach (var poolElt in poolDone.FinalElementsViewModel)
                    {
                        finalLadderElementIds.Add(poolElt.EntityId.Id);
                    }
                }
            }

            //search the last pool for creating relation between function block variables and final pool
            foreach (var pool in poolsOfLdInRung)
            {
                // Pools still in the list after the last block are converted here in list order,
                // the same way. These include pools waiting on a block never marked treated, for
                // example after an input failure left the block loop.
                remainingItems = items.ToList().Select(clonedLadderElt => clonedLadderElt.CloneStrictly()).ToList();
                //construction of the layout for each pool with the function block
                var partOfLayout = new SimpleILConversionResult();
                var intermediateLayout = new List<LadderElementViewModel>();
                foreach (var poolElement in pool.FinalElementsViewModel)
                {
                    intermediateLayout.Add(poolElement);

                    IncrementalLeftSearch(remainingItems,
                                          intermediateLayout,
                                          poolElement,
                                          Connections.left,
                                          false,
                                          true);
                }

                intermediateLayout = intermediateLayout.Distinct().ToList();
                FixInputItemsConnections(intermediateLayout);
                // Same connection adjustment and compliance as in the loops above, before
                // conversion with 30.
                var finalLayout = FinalizeIecCompliancy(intermediateLayout, false, useGraph).ToList();

                //converting pool in IL code
                var poolConverted = LadderToIlConverter.Convert(finalLayout, 30, true, true);

                if (!poolConverted.Success)
                {
                    partOfLayout.AppendErrors(poolConverted);
                    result.AddConversionResult(partOfLayout);
                    // A failed trailing pool stops this loop, so no later pool is converted.
                    break;
                }

                if(rungController != null)
                {
                    var contacts = finalLayout.OfType<TempLadderContactOrCoilViewModel>().Where(l => l.IsContact);

                    for (int cpt = 0; cpt < contacts.Count(); cpt++)
                    {
                        var contact = contacts.ElementAt(cpt);
                        for (int i = 0; i < poolConverted.Instructions.Count(); i++)
                        {
                            var instruction = poolConverted.Instructions.ElementAt(i);
                            if (instruction.Instruction.EndsWith(contact.Descriptor))
                            {
                                instruction.UnsetToValid();
                            }
                        }
                    }
                }

                //copy the pool instructions into the final IL code
                foreach (var instructionPool in poolConverted.Instructions)
                {
                    var addedInstructionPool = new LadderInstruction(instructionPool.LadderEntityId, instructionPool.Instruction);
                    partOfLayout.AddMainInstruction(addedInstructionPool);
                    if (!instructionPool.ToValid)
                    {
                        addedInstructionPool.UnsetToValid();
                    }
                }

                // Each trailing pool becomes its own piece after all block pieces.
                result.AddConversionResult(partOfLayout);
            }
            // Returns result with every piece added in emission order.
            return result;
        }

        #endregion
    }
}
