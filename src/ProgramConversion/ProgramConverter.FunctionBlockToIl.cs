/*
 * Turns a ladder rung that holds a function block into the block's IL text, collected in a
 * FunctionBlockILConversionResult. The first function block among the items is taken, and the rung
 * is rejected when GetRungBeginningOutputRowItems finds output rows on the cloned items. The IL is
 * written in order: the block opening, then the input networks drawn left of the block, then the
 * block's output marker, then each output network, then the closing instruction. A user function
 * block is handled by its own path. That path opens with BLK_UDFB, copies the instance's
 * parameters, variables, outputs and nested blocks onto the POU's addresses, calls the shared UDF
 * code, and copies the values back before END_BLK_UDFB. Any other block gets the IL from its view
 * model and closes with END_BLK.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    public static partial class ProgramConverter
    {
        /// <summary>
        /// Convert a function block object for IL
        /// </summary>
        private static FunctionBlockILConversionResult ConvertFunctionBlockToIL(IEnumerable<LadderElementViewModel> items, int columnCount, bool useGraph)
        {
            // Only the first function block in the items is converted. With none, the result wraps
            // a null object and holds no instructions.
            var functionBlockViewModel = items.OfType<LadderFunctionBlockViewModel>().FirstOrDefault();
            if (functionBlockViewModel == null)
            {
                return new FunctionBlockILConversionResult(null);
            }
            // clone all items
            var itemsList = items.ToList();
            // GetRungBeginningOutputRowItems is given clones, so the original items, which every
            // later step reads again, are not passed to it.
            var clonedItems = itemsList.Select(clonedLadderElt => clonedLadderElt.CloneStrictly()).ToList();

            var outputsRowPositions = new List<FinalElementsDecomposition>();
            // Each entry this call adds to outputsRowPositions stops the conversion with the
            // FbInputParallal error. The error is attached to the function block view model.
            GetRungBeginningOutputRowItems(clonedItems, outputsRowPositions, true);
            // This result carries the view model's BaseObject and only serves the early error
            // return below. It is replaced once the PLC object has been resolved.
            var result = new FunctionBlockILConversionResult(functionBlockViewModel.BaseObject);

            if (outputsRowPositions.Any())
            {
                result.Errors.Add(new DebugMessageViewModelBase(FbInputParallal, functionBlockViewModel, MessageLevel.Error, MessageSource.Compilation, true, true, false));
                return result;
            }

            var isUdfb = false;
            UserFunctionBlockPou udfbPou = null;
            UserDefineFunctionBlock userFunctionBlock = null;

            var project = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject;
            // The project and the PLC object both come from the context registered in the
            // ServiceLocator. The object is looked up by the block's descriptor.
            var plcObject = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetPlcObject(functionBlockViewModel.Descriptor, false, true);
            // From here on the result wraps the resolved PLC object. Later error paths build a
            // fresh result from BaseObject instead, which drops every instruction gathered so far.
            result = new FunctionBlockILConversionResult(plcObject);
            if (functionBlockViewModel.ElementType == ProgramElementTypes.UserFunctionBlock)
            {
                isUdfb = true;
                userFunctionBlock = plcObject as UserDefineFunctionBlock;
                // A user function block goes on only when the resolved object is a
                // UserDefineFunctionBlock whose Address contains the element name. Otherwise the
                // result is returned with no instructions at all, not even a closing one.
                if (userFunctionBlock == null || !userFunctionBlock.Address.Contains(functionBlockViewModel.ElementName))
                {
                    return result;
                }
                // user function block
                udfbPou = project.SoftwareConfiguration.UserFunctionBlockPous.SingleOrDefault(pou => pou.Id == userFunctionBlock.UserDefineFunctionPouId);
            }

            if (isUdfb)
            {
                // to hack the evaluation of the preceding instruction
                if (!HackUdfb)
                {
                    // When HackUdfb is false, the block call is preceded by the constant load "LD
                    // 1". It is not tied to any ladder entity.
                    var ilPreInstruction = new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "{0} 1", "LD"), true);
                    ilPreInstruction.UnsetToValid();
                    result.AddMainInstruction(ilPreInstruction);
                }

                // add the udfb call,  in the main part of the ilcode
                var udfb = new LadderInstruction(
                    functionBlockViewModel.Entity.Id,
                    // the IL code cannot directly call the UDFB name,  we call the index
                    string.Format("{0} {1}", "BLK_UDFB", userFunctionBlock.UdfbIndex));
                // Every instruction generated for a user function block goes through UnsetToValid
                // before it is added.
                udfb.UnsetToValid();
                result.AddMainInstruction(udfb);
            }
            else
            {
                // add the code of the function block
                result.AddMainInstruction(new LadderInstruction(functionBlockViewModel.Entity.Id, functionBlockViewModel.ToIL(false)));
            }

            // Inputs are converted only when at least one element lies in a column left of the
            // block.
            if (items.Any(i => i.Column < functionBlockViewModel.Column))
            {
                var inputsRungBeginningLines = GetFunctionBlockInputItems(items, functionBlockViewModel);

                // The working list keeps only the elements left of the block. The block itself is
                // excluded, because its column is not less than its own.
                var tmpItems = items.Where(i => i.Column < functionBlockViewModel.Column).ToList();
                var inputIndex = 0;

                // inputIndex counts every input, wired or not, so each synthetic contact sits on
                // its input's own row. For example, with the block at row 3, the third input gets
                // row 5. The contact's Descriptor is the input name, which is what the ST lines
                // below are matched against.
                foreach (var input in functionBlockViewModel.Inputs)
                {
                    if (inputsRungBeginningLines.ContainsKey(input) && inputsRungBeginningLines[input].Any())
                    {
                        var newItem = new LadderEntity
                        {
                            Column = functionBlockViewModel.Column,
                            Row = functionBlockViewModel.Row + inputIndex,
                            ChosenConnection = Connections.East,
                            Descriptor = input,
                            ElementType = ProgramElementTypes.ContactOrCoil,
                            ElementName = ProgramElementTypes.ContactOrCoil.ToString().ToUpperInvariant()
                        };

                        var contact = new LadderContactOrCoilViewModel(newItem, null, false);
                        tmpItems.Add(contact);
                        inputsRungBeginningLines[input].Add(contact);
                    }
                    inputIndex++;
                }
                // finalize inputs according to IEC rules
                var tmpFinalItems = FinalizeIecCompliancy(tmpItems, false, useGraph);
                if (tmpFinalItems == null)
                {
                    result = new FunctionBlockILConversionResult(functionBlockViewModel.BaseObject);
                    result.AddLadderError(LocalizationResources.LadderFunctionBlockInputInvalid, null, true);
                    return result;
                }
                var tmpFinalItemsList = tmpFinalItems.ToList();
                // CheckReversibility returns null when the network is acceptable. Otherwise the
                // value it returns is handed to the NotReversible error.
                var reversibilityError = CheckReversibility(tmpFinalItemsList);
                if (reversibilityError != null)
                {
                    result = new FunctionBlockILConversionResult(functionBlockViewModel.BaseObject);
                    result.AddLadderError(LocalizationResources.LadderToIlConversionError_NotReversible, reversibilityError, true);
                    return result;
                }

                // The input map is rebuilt from the finalized list, because the removal below
                // looks its items up in tmpFinalItemsList.
                inputsRungBeginningLines = GetFunctionBlockInputCompliantItems(tmpFinalItemsList);
                // This count is the baseline for the no-progress check at the end of each pass.
                var instructionCount = tmpFinalItemsList.Count;

                // Each pass converts what is left and then removes the elements of every input
                // whose store was emitted. It repeats until only connectors remain or a pass
                // removes nothing.
                while (tmpFinalItemsList.Any(i => !i.IsConnector))
                {
                    // convert all inputs
                    var ilResultInput = LadderToIlConverter.Convert(tmpFinalItemsList, functionBlockViewModel.Column + functionBlockViewModel.Width, true, false);
                    if (!ilResultInput.Success)
                    {
                        var cantConvertInputCode = new FunctionBlockILConversionResult(functionBlockViewModel.BaseObject);
                        cantConvertInputCode.AppendErrors(ilResultInput);

                        return cantConvertInputCode;
                    }

                    var storageInput = new List<string>();
                    foreach (var inputInstruction in ilResultInput.Instructions)
                    {
                        var bHack = false;
                        var resultInstruction = inputInstruction.Instruction;
                        var trimmedInstruction = inputInstruction.Instruction.TrimStart();
                        LadderInstruction inputST;
                        // A store line loses its mnemonic and surrounding spaces, so "  ST IN1"
                        // becomes "IN1". That bare name is written as a detached instruction and
                        // recorded as converted. Any other line is kept as it is, with its ladder
                        // entity id.
                        if (trimmedInstruction.StartsWith("ST"))
                        {
                            bHack = true;
                            resultInstruction = trimmedInstruction.Remove(0, "ST".Length);
                            resultInstruction = resultInstruction.Trim();
                            storageInput.Add(resultInstruction);
                            inputST = new LadderInstruction(resultInstruction, true);
                        }
                        else
                        {
                            inputST = new LadderInstruction(inputInstruction.LadderEntityId, resultInstruction);
                        }

                        result.AddMainInstruction(inputST);

                        // For a user function block, only the stripped store lines pass through
                        // UnsetToValid.
                        if (isUdfb)
                        {
                            if (bHack)
                            {
                                inputST.UnsetToValid();
                            }
                        }
                    }

                    // Sometimes a pass produces instructions but no store. If exactly one input
                    // still has elements, its name is written and treated as stored, so its
                    // elements are removed. With two or more such inputs nothing is added, and the
                    // check below can end the loop.
                    if (storageInput.Count == 0 && ilResultInput.Instructions.Any())
                    {
                        //Hack to add a nonexistant result when there is no instruction for the fb input
                        if (inputsRungBeginningLines.Count(k => k.Value.Any()) == 1)
                        {
                            var toAdd = inputsRungBeginningLines.First(k => k.Value.Any()).Key;
                            result.AddMainInstruction(new LadderInstruction(toAdd, true));
                            storageInput.Add(toAdd);
                        }
                    }

                    // remove all the converted items from the ladder
                    foreach (var storage in storageInput)
                    {
                        // The elements of each stored input are removed from the working list. The
                        // key is then dropped, so later passes no longer offer that input.
                        if (inputsRungBeginningLines.ContainsKey(storage))
                        {
                            foreach (var ladderItem in inputsRungBeginningLines[storage])
                            {
                                if (tmpFinalItemsList.Contains(ladderItem))
                                {
                                    tmpFinalItemsList.Remove(ladderItem);
                                }
                            }
                        }

                        inputsRungBeginningLines.Remove(storage);
                    }

                    // Equal counts mean the pass removed nothing, for example 12 items before and
                    // 12 after. The error is recorded and the loop stops, but the outputs are
                    // still converted and the result is returned with the error.
                    if (tmpFinalItemsList.Count == instructionCount)
                    {
                        // an infinite loop occurs,  let's exit and ask the user to simplify what he drawed
                        result.AddLadderError(LocalizationResources.LadderToIlConversionError_TooComplexFunctionBlockInput, null, true);
                        break;
                    }
                    instructionCount = tmpFinalItemsList.Count;
                }
            }

            if (isUdfb)
            {
                // This starts the copy-in, which consists entirely of optional instructions. First
                // comes "LD 1", then "ST" with each POU input's MinorIoName, then one "[ target :=
                // source ]" assignment per member.
                var ilPreInstruction = new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "{0} 1", "LD"), true);
                ilPreInstruction.UnsetToValid();
                result.AddOptionnalMainInstruction(ilPreInstruction);

                foreach (var input in udfbPou.Inputs)
                {
                    var udfbInput = new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "{0} {1}", "ST", input.MinorIoName), true);
                    udfbInput.UnsetToValid();
                    result.AddOptionnalMainInstruction(udfbInput);
                }

                for (var i = 0; i < udfbPou.Parameters.Count(); i++)
                {
                    // The i-th POU parameter is paired with the i-th instance parameter, so the
                    // instance list needs at least as many entries. The source is the instance
                    // Address, a dot, and the DisplayedAddress without its first character. For
                    // example, Address "A" and DisplayedAddress "%B" give "A.B".
                    var udfbPouParameter = udfbPou.Parameters.ElementAt(i).Address;
                    var userFunctionBlockParameter = string.Format("{0}.{1}", userFunctionBlock.Address, userFunctionBlock.Parameters.ElementAt(i).DisplayedAddress.Substring(1));

                    var udfbInput = new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "[ {0} := {1} ]", udfbPouParameter, userFunctionBlockParameter), true);
                    udfbInput.UnsetToValid();
                    result.AddOptionnalMainInstruction(udfbInput);
                }

                for (var i = 0; i < udfbPou.Variables.Count(); i++)
                {
                    var udfbPouVariable = udfbPou.Variables.ElementAt(i).Address;
                    // Variables are paired by index in the same way as parameters, and their
                    // source is built from the instance address in the same way.
                    var userFunctionBlockVariable = string.Format("{0}.{1}", userFunctionBlock.Address, userFunctionBlock.Variables.ElementAt(i).DisplayedAddress.Substring(1));

                    var udfbInput = new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "[ {0} := {1} ]", udfbPouVariable, userFunctionBlockVariable), true);
                    udfbInput.UnsetToValid();
                    result.AddOptionnalMainInstruction(udfbInput);
                }

                var outputIndex = 0;
                // Each POU output object receives the instance output object at the same position.
                foreach (var outputObject in udfbPou.OutputObjects)
                {
                    var udfbInput = new LadderInstruction(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "[ {0} := {1} ]",
                            outputObject.Address,
                            userFunctionBlock.OutputObjects[outputIndex].Address),
                        true);
                    udfbInput.UnsetToValid();
                    result.AddOptionnalMainInstruction(udfbInput);
                    outputIndex++;
                }

                var fbIndex = 0;
                // Each template block of the POU receives the address of the instance block at the
                // same position.
                foreach (var fb in udfbPou.TemplateFunctionBlocks)
                {
                    var udfbInput = new LadderInstruction(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "[ {0} := {1} ]",
                            fb.IndexedUserFunctionObject.Address,
                            userFunctionBlock.InstanceFunctionBlocks[fbIndex].IndexedUserFunctionObject.Address),
                        true);
                    udfbInput.UnsetToValid();
                    result.AddOptionnalMainInstruction(udfbInput);
                    fbIndex++;
                }

                // Add call udf
                var udfbCall = new LadderInstruction("UDF" + (udfbPou.UdfbPouIndex - 1), true);
                udfbCall.UnsetToValid();
                result.AddMainInstruction(udfbCall);

                var udfbCallOutput = new LadderInstruction("OUT_BLK_UDFB" + (udfbPou.UdfbPouIndex - 1), true);
                udfbCallOutput.UnsetToValid();
                // The entry at the last position of SignificantInstructions is replaced with
                // OUT_BLK_UDFB and the same zero-based number as the UDF call. With UdfbPouIndex 3
                // that is OUT_BLK_UDFB2.
                result.ReplaceSignficantMainInstruction(result.SignificantInstructions.Count() - 1, udfbCallOutput);

                outputIndex = 0;
                // The copy-out reverses the copy-in's direction: the instance side receives the
                // POU side. It writes the outputs first, then the variables, then the parameters.
                foreach (var output in userFunctionBlock.OutputObjects)
                {
                    var udfbOutput = new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "[ {0} := {1} ]", output.Address, udfbPou.OutputObjects[outputIndex].Address), true);
                    udfbOutput.UnsetToValid();
                    result.AddOptionnalMainInstruction(udfbOutput);

                    outputIndex++;
                }

                for (var i = 0; i < udfbPou.Variables.Count(); i++)
                {
                    // The same "Address.DisplayedAddress-minus-first-character" form as the
                    // copy-in is used, but here it is the assignment target.
                    var udfbPouParameter = string.Format("{0}.{1}", userFunctionBlock.Address, userFunctionBlock.Variables.ElementAt(i).DisplayedAddress.Substring(1));
                    var parameterIo = udfbPou.Variables.ElementAt(i).Address;

                    var udfbOutput = new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "[ {0} := {1} ]", udfbPouParameter, parameterIo), true);
                    udfbOutput.UnsetToValid();
                    result.AddOptionnalMainInstruction(udfbOutput);
                }

                for (var i = 0; i < udfbPou.Parameters.Count(); i++)
                {
                    var udfbPouParameter = string.Format("{0}.{1}", userFunctionBlock.Address, userFunctionBlock.Parameters.ElementAt(i).DisplayedAddress.Substring(1));
                    var parameterIo = udfbPou.Parameters.ElementAt(i).Address;

                    var udfbOutput = new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "[ {0} := {1} ]", udfbPouParameter, parameterIo), true);
                    udfbOutput.UnsetToValid();
                    result.AddOptionnalMainInstruction(udfbOutput);
                }
            }
            else if (items.Any(i =>
                i.Column == functionBlockViewModel.Column + functionBlockViewModel.Width &&
                i.Row >= functionBlockViewModel.Row && i.Row <= functionBlockViewModel.Row + functionBlockViewModel.Height - 1 &&
                (i.Connections & Connections.East) == Connections.East))
            {
                result.AddMainInstruction(new LadderInstruction("OUT_BLK", true));
            }

            // convert all output
            if (items.Any(i => i.Column >= functionBlockViewModel.Column + functionBlockViewModel.Width))
            {
                // compute all output lines
                var outputsRungBeginningLines = GetFunctionBlockOutputItems(items, functionBlockViewModel, columnCount);

                foreach (var output in functionBlockViewModel.Outputs)
                {
                    // The output line is picked by the output's index among the block outputs.
                    // IndexOf returns the first match, so repeated output names share one line.
                    var outputsRungBeginningLine = outputsRungBeginningLines[functionBlockViewModel.Outputs.IndexOf(output)];

                    // finalize IEC
                    var tmpResultList = FinalizeIecCompliancy(outputsRungBeginningLine, false, useGraph);
                    if (tmpResultList == null)
                    {
                        result = new FunctionBlockILConversionResult(functionBlockViewModel.BaseObject);
                        result.AddLadderError(
                            string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderFunctionBlockOutputInvalid, output),
                            null, true);
                        return result;
                    }

                    var reversibilityError = CheckReversibility(tmpResultList.ToList());
                    if (reversibilityError != null)
                    {
                        result = new FunctionBlockILConversionResult(functionBlockViewModel.BaseObject);
                        result.AddLadderError(LocalizationResources.LadderToIlConversionError_NotReversible, reversibilityError, true);
                        return result;
                    }

                    // Unlike the input networks, output networks are converted against the full
                    // rung width of columnCount columns.
                    var ilResultList = LadderToIlConverter.Convert(tmpResultList, columnCount, false, false);

                    if (!ilResultList.Success)
                    {
                        var cantConvertOutputCode = new FunctionBlockILConversionResult(functionBlockViewModel.BaseObject);
                        cantConvertOutputCode.AppendErrors(ilResultList);

                        return cantConvertOutputCode;
                    }

                    // An output whose network yields no IL is skipped entirely, so no load is
                    // written for it.
                    if (ilResultList.Instructions.Any())
                    {
                        //If the FB generate IL code
                        if (isUdfb)
                        {
                            // For a user function block, the loaded name is the instance output
                            // whose Name equals this output.
                            var udfbOutputLoad = new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "{0} {1}", "LD", userFunctionBlock.Outputs.SingleOrDefault(io => io.Name.Equals(output)).Name), true);
                            udfbOutputLoad.UnsetToValid();
                            result.AddMainInstruction(udfbOutputLoad);
                        }
                        else
                        {
                            result.AddMainInstruction(new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "{0} {1}", "LD", output), true));
                        }

                        var udfbOutputFirstInstruction = ilResultList.Instructions.First().Instruction;
                        // By default the first instruction is prefixed with "AND", so the network
                        // is combined with the loaded output. The prefix is dropped when the first
                        // instruction already contains XOR or AND, equals N or MPS, or starts with
                        // RISING or FALLING. The prefix is joined without a separator.
                        var firstOperator = "AND";
                        if (!string.IsNullOrEmpty(udfbOutputFirstInstruction))
                        {
                            // We want to add "AND" only if the operation is not a ope style stements
                            if (udfbOutputFirstInstruction.Contains("XOR") ||
                                udfbOutputFirstInstruction.Contains("AND") ||
                                udfbOutputFirstInstruction.Equals("N") ||
                                udfbOutputFirstInstruction.StartsWith("RISING") ||
                                udfbOutputFirstInstruction.StartsWith("FALLING") ||
                                udfbOutputFirstInstruction.Equals("MPS"))
                            {
                                firstOperator = string.Empty;
                            }
                        }

                        // The prefix goes onto the first main instruction when it has text.
                        // Otherwise it goes onto the first stack instruction. The check above read
                        // the first entry of Instructions instead.
                        if (ilResultList.MainInstructions.Any() && !string.IsNullOrEmpty(ilResultList.MainInstructions.ElementAt(0).Instruction))
                        {
                            var resultInstruction = ilResultList.MainInstructions.ElementAt(0);

                            ilResultList.ReplaceMainInstruction(0, new LadderInstruction(resultInstruction.LadderEntityId, string.Format(CultureInfo.InvariantCulture, "{0}{1}", firstOperator, resultInstruction.Instruction)));
                        }
                        else if (ilResultList.StackInstructions.Any() && !string.IsNullOrEmpty(ilResultList.StackInstructions.ElementAt(0).Instruction))
                        {
                            var resultInstruction = ilResultList.StackInstructions.ElementAt(0);

                            ilResultList.ReplaceStackInstruction(0, new LadderInstruction(resultInstruction.LadderEntityId, string.Format(CultureInfo.InvariantCulture, "{0}{1}", firstOperator, resultInstruction.Instruction)));
                        }

                        // The output's whole IL, including the changed first instruction, is
                        // appended after its load.
                        result.AddMainInstructions(ilResultList.Instructions);
                    }
                }
            }

            if (isUdfb)
            {
                // The closing BLK_UDFB index matches the opening BLK_UDFB instruction. Error
                // returns earlier in the method never reach this closing step.
                var udfbEnd = new LadderInstruction(string.Format("{0} {1}", "END_BLK_UDFB", userFunctionBlock.UdfbIndex), true);
                udfbEnd.UnsetToValid();
                result.AddMainInstruction(udfbEnd);
            }
            else
            {
                result.AddMainInstruction(new LadderInstruction("END_BLK", true));
            }

            return result;
        }
    }
}
