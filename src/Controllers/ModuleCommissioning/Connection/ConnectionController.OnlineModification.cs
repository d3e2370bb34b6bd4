/*
 * Sends one edited IL instruction of a rung to the connected PLC as an online change, and reports
 * the outcome in the rung's view. DoOnlineModification first refuses edits it cannot send: a null
 * rung or POU, user-function rungs not shown in ladder, loop or conditional instructions, and UDFB
 * instances not allocated online. It then walks the POU's rungs to turn the edited source line
 * into a position in the PLC's instruction list, and rewrites displayed addresses. The change goes
 * through the code generator service's Begin/End insert, delete or replace pair, blocking until it
 * completes. Errors go to the rung's attached view on the main thread, and success marks the
 * project as changed online unless an undo is being replayed.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Input;
    using Automation.SoMachineBasic.Business.ProgramDiff;
    using Automation.SoMachineBasic.Common.CommonCore.UserNotification;
    using Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
    using Automation.SoMachineBasic.Entities.Program.Pou;
    using Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
    using Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
    using Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
    using Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
    using Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
    using Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
    using Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
    using Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction;
    using Automation.SoMachineBasic.Business.Helpers;
    using Automation.SoMachineBasic.Business.OperationParser;
    using Automation.SoMachineBasic.Business.OperationParser.Engine;
    using Automation.SoMachineBasic.Business.OperationParser.Parser;
    using Automation.SoMachineBasic.Business.OperationParser.Results;
    using Automation.SoMachineBasic.Business.Resources;
    using Automation.SoMachineBasic.Common.CommonCore.Extensions;
    using Automation.SoMachineBasic.Entities.Program;
    using Automation.SoMachineBasic.Common.CommonHelper;
    using Automation.SoMachineBasic.CodeGeneratorService;
    using Microsoft.Practices.ServiceLocation;
    using CustomerSoftware.Pace.ShellToolkit.Controls.Input;
    using CommonResources = Automation.SoMachineBasic.Common.CommonResources;

    /// <summary>
    /// Defines properties and methods to handle connection with Plc device.
    /// </summary>
    public partial class ConnectionController : BaseController<IModuleCommissioningView>
    {
        #region Public methods

        /// <summary>
        /// Send modification to Plc.
        /// Return false when the instruction is not sendable or has compile error.
        /// </summary>
        /// <param name="instructionModification">The instruction modification.</param>
        /// <param name="modifiedRung">The modified rung.</param>
        /// <param name="modifiedRungSize">Modified rung size</param>
        /// <param name="transactionMode">Transaction mode</param>
        /// <param name="isUndoing">Is undoing latest Undo command (used e.g. to restore connection after undo/redo)</param>
        /// <returns>Whether diff is done</returns>
        public bool DoOnlineModification(IInstructionModification instructionModification, RungController modifiedRung, int modifiedRungSize, bool transactionMode, bool isUndoing = false)
        {
            // The rung and its POU are dereferenced throughout the method. Rejecting them here
            // returns before the wait cursor is set, so nothing needs restoring.
            if (modifiedRung == null || modifiedRung.PouController.Pou == null)
            {
                // Only logged; no message reaches the view because there may be no rung to attach
                // it to.
                this.LogError("Cannot send online change, rung or POU is null.");
                return false;
            }

            // in a function, an online modification is refused when the rung is not displayed in ladder.
            if (!modifiedRung.IsLadderSelected)
            {
                // Only user-function POUs are refused on this path. Sections, subroutines and
                // Grafcet steps shown in IL continue to the checks below.
                var function = modifiedRung.PouController as UserFunctionPouController;
                if (function != null)
                {
                    if (modifiedRung.AttachedView != null)
                    {
                        // The view is updated through AsyncHelper on the main thread. Every error
                        // report in this method passes !isUndoing as its second argument.
                        AsyncHelper.ExecuteActionInMainThread(() => modifiedRung.AttachedView.DisplayOnlineModificationErrors(new List<string> { LocalizationResources.InvalidOnlineModification }, !isUndoing));
                    }

                    // Returning false tells the caller that nothing was sent to the PLC.
                    return false;
                }
            }

            // parse instructions for loop operators and conditional structures
            var backupParseResult = ServiceLocator.Current.GetInstance<IInstructionParserEngine>().Run(modifiedRung, instructionModification.BackupInstruction);
            // Both the previous text (BackupInstruction) and the new text are parsed with the rung
            // as context, so either side can veto the change.
            var instructionsParseResult = ServiceLocator.Current.GetInstance<IInstructionParserEngine>().Run(modifiedRung, instructionModification.Instruction);
            
            // Each test masks one flag out of the Type bit set. If the old or the new instruction
            // carries any of If, Then, Else, EndIf, For or EndFor, the change is refused.
            // Replacing a plain line by a FOR line is therefore rejected just like deleting an
            // existing ENDFOR.
            if ((backupParseResult.Type & InstructionType.If) == InstructionType.If ||
                    (backupParseResult.Type & InstructionType.Then) == InstructionType.Then ||
                    (backupParseResult.Type & InstructionType.Else) == InstructionType.Else ||
                    (backupParseResult.Type & InstructionType.EndIf) == InstructionType.EndIf ||
                    (backupParseResult.Type & InstructionType.For) == InstructionType.For ||
                    (backupParseResult.Type & InstructionType.EndFor) == InstructionType.EndFor ||
                    (instructionsParseResult.Type & InstructionType.If) == InstructionType.If ||
                    (instructionsParseResult.Type & InstructionType.Then) == InstructionType.Then ||
                    (instructionsParseResult.Type & InstructionType.Else) == InstructionType.Else ||
                    (instructionsParseResult.Type & InstructionType.EndIf) == InstructionType.EndIf ||
                    (instructionsParseResult.Type & InstructionType.For) == InstructionType.For ||
                    (instructionsParseResult.Type & InstructionType.EndFor) == InstructionType.EndFor)
            {
                if (modifiedRung.AttachedView != null)
                {
                    AsyncHelper.ExecuteActionInMainThread(() => modifiedRung.AttachedView.DisplayOnlineModificationErrors(new List<string> { LocalizationResources.OnlineChange_LoopOrConditionnalInstruction }, !isUndoing));
                }

                // Refused before any index computation or PLC call, so the cursor and project
                // flags are untouched.
                return false;
            }

            var function2 = modifiedRung.PouController as UserFunctionPouController;
            if (function2 != null && !modifiedRung.IsLadderSelected && instructionModification.Type != ModificationType.Insert)
            {
                var instructions = instructionModification.Type == ModificationType.Replace
                    ? backupParseResult.Instructions
                    : instructionsParseResult.Instructions;
                var instructionsToBeRemoved = instructionModification.Type == ModificationType.Replace
                    ? instructionsParseResult.Instructions
                    : new List<string>();

                var unusedUdfbInstructions = this._programValidationService.GetUdfbUnusedAddresses(modifiedRung, instructions, instructionsToBeRemoved);
                if (unusedUdfbInstructions.Any())
                {
                    if (modifiedRung.AttachedView != null)
                    {
                        string message = string.Format(CommonResources.LocalizationResources.UdfObjectsNotUsedInProgramError, string.Join(", ", unusedUdfbInstructions));
                        AsyncHelper.ExecuteActionInMainThread(() => modifiedRung.AttachedView.DisplayOnlineModificationErrors(new List<string> { message }, !isUndoing));
                    }

                    return false;
                }
            }

            // check if the has allocated udfb instances
            if (instructionModification.Type != ModificationType.Delete)
            {
                // Delete skips this check. Insert checks the new text and Replace checks the
                // previous text.
                var instruction = instructionModification.Type == ModificationType.Insert
                    ? instructionModification.Instruction
                    : instructionModification.BackupInstruction;
                // A UDFB matches when the instruction with all spaces removed equals BLK_UDFB
                // followed by its UdfbIndex, or when it contains the block's Address followed by a
                // dot. For example, with UdfbIndex 2, "BLK_UDFB 2" matches. Reverse makes the last
                // matching block in the configuration list win.
                var udfb = CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Reverse().FirstOrDefault(
                    u =>
                    instruction.Replace(" ", string.Empty).Equals("BLK_UDFB" + u.UdfbIndex) ||
                    instruction.Contains(string.Format("{0}.", u.Address)));
                // Only a matched block that is not allocated online blocks the change.
                // Instructions that match no block pass through.
                if (udfb != null && !udfb.IsAllocatedOnline)
                {
                    if (modifiedRung.AttachedView != null)
                    {
                        // The message names the block's Address, formatted in the current culture.
                        AsyncHelper.ExecuteActionInMainThread(
                            () =>
                                modifiedRung.AttachedView.DisplayOnlineModificationErrors(
                                    new List<string>
                                    {
                                        string.Format(CultureInfo.CurrentCulture, CommonResources.LocalizationResources.
                                            LadderOperatorNonAllocatedDescriptor,
                                            udfb.Address)
                                    }, !isUndoing));
                    }

                    // Like the earlier refusals, this returns before the cursor changes.
                    return false;
                }
            }            

            // From here on, every return resets OverrideCursor to null before leaving.
            SECursor.OverrideCursor = Cursors.Wait;

            // index becomes the position of the edited line in the instruction list sent to the
            // PLC. nbEmptyLines counts blank source lines passed on the way, and these are removed
            // from index later.
            int index = 0;
            int nbEmptyLines = 0;

            // The increment below makes rungSize count the edited line itself. Compiled POU
            // instructions are added afterwards, and the total drives the Insert-to-Replace
            // switch.
            int rungSize = 0;            
            
            // Calcul the of the rung size using the modified instruction line
            rungSize++;
            #region Specific rung size for G7 pou or Subroutine
            // G7 transition rungs cannot be edited online. An InvalidOperationException is thrown
            // instead of returning false, so callers see an exception rather than a refused
            // change.
            var transitionController = modifiedRung.PouController as TransitionPouController;
            if (transitionController != null)
            {
                //ignore online modification for transition rung of G7.
                throw new InvalidOperationException("Online modification on G7 transition rung is not allowed");
            }
            
            // For a Grafcet step, the size comes from the step's compiled instructions, and the
            // section branch further down is skipped.
            var stepController = modifiedRung.PouController as StepPouController;
            if (stepController != null)
            {
                // If no step is found for the POU id, rungSize stays 1 and index stays 0 until the
                // POU offsets are applied.
                var step = CurrentProject.SoftwareConfiguration.GetGrafcetNodeStep(modifiedRung.PouController.Pou.Id);
                if (step != null)
                {
                    // Three associated actions are counted ahead of the step's rungs. With 10
                    // compiled instructions across all entries, rungSize becomes 1 + 10 + 3 = 14
                    // and index starts at 3 + 1 = 4.
                    int numberOfAssociatedActions = 3;
                    rungSize += step.CompiledInstructions.Sum(d => d.Value.Count) + numberOfAssociatedActions;
                    index += numberOfAssociatedActions + 1;
                    
                    // Rungs are visited in POU order. Every rung before the edited one is counted
                    // in full, and the loop stops at the edited rung, so later rungs never affect
                    // index.
                    foreach (RungEntity rungEntity in modifiedRung.PouController.Pou.RungEntities)
                    {
                        if (rungEntity != modifiedRung.Entity)
                        {
                            // Each source line counts as its decomposed instructions when it has
                            // any, checked in the order multi-operand, loop or condition, then
                            // UDFB instance initialisation; otherwise it counts as one. A line
                            // decomposed into 3 instructions advances index by 3.
                            foreach (var instruction in rungEntity.InstructionLines)
                            {
                                if (instruction.HasMultiOperandDecompositionInstructions)
                                {
                                    index += instruction.GetMultiOperandDecompositionInstructions.Count();
                                }
                                else if (instruction.HasLoopOrConditionDecompositionInstructions)
                                {
                                    index += instruction.GetLoopOrCondDecompositionInstructions.Count();
                                }
                                else if (instruction.HasInitUdfbInstancesDecompositionInstructions)
                                {
                                    index += instruction.GetInitUdfbInstancesDecompositionInstructions.Count();
                                }
                                else
                                {
                                    index++;
                                }

                                // Blank lines are still added to index above. They are tallied
                                // here and subtracted once all counting is done.
                                if (string.IsNullOrWhiteSpace(instruction.InstructionLine))
                                {
                                    nbEmptyLines++;
                                }
                            }
                        }
                        else
                        {
                            // In transaction mode, the PLC-side offset LineOnPlc is added
                            // directly. The loop below then only advances a local counter to find
                            // how many blank lines precede that offset.
                            if (transactionMode)
                            {
                                index += instructionModification.LineOnPlc;
                            }

                            int currentIndex = 0;
                            // Outside transaction mode, source lines before
                            // instructionModification.Line are counted with the same decomposition
                            // rules, and the loop breaks on reaching that line.
                            for (int j = 0; j < rungEntity.InstructionLines.Count; j++)
                            {
                                var instruction = rungEntity.InstructionLines[j];
                                if (!transactionMode)
                                {
                                    if (j < instructionModification.Line)
                                    {
                                        if (instruction.HasMultiOperandDecompositionInstructions)
                                        {
                                            index += instruction.GetMultiOperandDecompositionInstructions.Count();
                                        }
                                        else if (instruction.HasLoopOrConditionDecompositionInstructions)
                                        {
                                            index += instruction.GetLoopOrCondDecompositionInstructions.Count();
                                        }
                                        else if (instruction.HasInitUdfbInstancesDecompositionInstructions)
                                        {
                                            index += instruction.GetInitUdfbInstancesDecompositionInstructions.Count();
                                        }
                                        else
                                        {
                                            index++;
                                        }
                                    }
                                    else
                                    {
                                        // we are at the correspondent line
                                        break;
                                    }
                                }
                                else
                                {
                                    // Lines are consumed while currentIndex stays below LineOnPlc.
                                    // With LineOnPlc 4 and lines of sizes 1, 3, 1, the counter
                                    // goes 0 to 1 to 4 and breaks at the third line after
                                    // consuming two.
                                    if (currentIndex < instructionModification.LineOnPlc)
                                    {
                                        if (instruction.HasMultiOperandDecompositionInstructions)
                                        {
                                            currentIndex += instruction.GetMultiOperandDecompositionInstructions.Count();
                                        }
                                        else if (instruction.HasLoopOrConditionDecompositionInstructions)
                                        {
                                            currentIndex += instruction.GetLoopOrCondDecompositionInstructions.Count();
                                        }
                                        else if (instruction.HasInitUdfbInstancesDecompositionInstructions)
                                        {
                                            currentIndex += instruction.GetInitUdfbInstancesDecompositionInstructions.Count();
                                        }
                                        else
                                        {
                                            currentIndex++;
                                        }
                                    }
                                    else
                                    {
                                        // we are at the correspondent line
                                        break;
                                    }
                                }

                                // Only lines consumed before the break reach this check, so the
                                // edited line itself is never counted as blank.
                                if (string.IsNullOrWhiteSpace(instruction.InstructionLine))
                                {
                                    nbEmptyLines++;
                                }                                
                            }

                            // The edited rung has been handled, so no later rung is examined.
                            break;
                        }
                    }
                }
            }
            #endregion

            #region Specific rung size for Section or Function - Never compiled rung
            // Every POU that is not a Grafcet step takes this branch. It counts rungs exactly as
            // the step branch does, but without the three-action offset.
            if (transitionController == null && stepController == null)
            {
                // When BodyCompiledInstructions is empty, rungSize stays 1, which can trigger the
                // Insert-to-Replace switch further down.
                rungSize += modifiedRung.PouController.Pou.BodyCompiledInstructions.Count;
                foreach (RungEntity rungEntity in modifiedRung.PouController.Pou.RungEntities)
                {
                    if (rungEntity != modifiedRung.Entity)
                    {
                        foreach (var instruction in rungEntity.InstructionLines)
                        {
                            if (instruction.HasMultiOperandDecompositionInstructions)
                            {
                                index += instruction.GetMultiOperandDecompositionInstructions.Count();
                            }
                            else if (instruction.HasLoopOrConditionDecompositionInstructions)
                            {
                                index += instruction.GetLoopOrCondDecompositionInstructions.Count();
                            }
                            else if (instruction.HasInitUdfbInstancesDecompositionInstructions)
                            {
                                index += instruction.GetInitUdfbInstancesDecompositionInstructions.Count();
                            }
                            else
                            {
                                index++;
                            }                            

                            if (string.IsNullOrWhiteSpace(instruction.InstructionLine))
                            {
                                nbEmptyLines++;
                            }
                        }
                    }
                    else
                    {
                        // Same rule as for steps: LineOnPlc is an offset inside the edited rung,
                        // added on top of the preceding rungs' count.
                        if (transactionMode)
                        {
                            index += instructionModification.LineOnPlc;
                        }

                        int currentIndex = 0;
                        for (int j = 0; j < rungEntity.InstructionLines.Count; j++)
                        {
                            var instruction = rungEntity.InstructionLines[j];
                            if (!transactionMode)
                            {
                                if (j < instructionModification.Line)
                                {
                                    if (instruction.HasMultiOperandDecompositionInstructions)
                                    {
                                        index += instruction.GetMultiOperandDecompositionInstructions.Count();
                                    }
                                    else if (instruction.HasLoopOrConditionDecompositionInstructions)
                                    {
                                        index += instruction.GetLoopOrCondDecompositionInstructions.Count();
                                    }
                                    else if (instruction.HasInitUdfbInstancesDecompositionInstructions)
                                    {
                                        index += instruction.GetInitUdfbInstancesDecompositionInstructions.Count();
                                    }
                                    else
                                    {
                                        index++;
                                    }
                                }
                                else
                                {
                                    // we are at the correspondent line
                                    break;
                                }
                            }
                            else
                            {
                                // The local counter stops at LineOnPlc, so only blank lines met
                                // before it are recorded.
                                if (currentIndex < instructionModification.LineOnPlc)
                                {
                                    if (instruction.HasMultiOperandDecompositionInstructions)
                                    {
                                        currentIndex += instruction.GetMultiOperandDecompositionInstructions.Count();
                                    }
                                    else if (instruction.HasLoopOrConditionDecompositionInstructions)
                                    {
                                        currentIndex += instruction.GetLoopOrCondDecompositionInstructions.Count();
                                    }
                                    else if (instruction.HasInitUdfbInstancesDecompositionInstructions)
                                    {
                                        currentIndex += instruction.GetInitUdfbInstancesDecompositionInstructions.Count();
                                    }
                                    else
                                    {
                                        currentIndex++;
                                    }
                                }
                                else
                                {
                                    // we are at the correspondent line
                                    break;
                                }
                            }

                            if (string.IsNullOrWhiteSpace(instruction.InstructionLine))
                            {
                                nbEmptyLines++;
                            }
                        }

                        // Later rungs are not part of the count.
                        break;
                    }
                }
            }
            #endregion

            // The count is corrected by removing the blank source lines met before the edited
            // line. For example, 7 counted positions with 2 blanks give index 5.
            if (nbEmptyLines > 0)
            {
                this.LogDebug(string.Format(CultureInfo.InvariantCulture, "There are {0} empty lines before the modifed line at index {1} => decrement the index", nbEmptyLines, index));
                index -= nbEmptyLines;
            }

            // if the rung size is lower than 3 then we insert instruction on an empty rung
            var givenModificationType = instructionModification.Type;
            // When rungSize is below 3 and index lies past it, an Insert is sent as a Replace. For
            // example, a section with no compiled instructions has rungSize 1, so an insert
            // computed at index 2 becomes a Replace. Delete and Replace are unchanged.
            if (rungSize < 3 && index > rungSize)
            {
                if (instructionModification.Type == ModificationType.Insert)
                {
                    givenModificationType = ModificationType.Replace;
                }
            }

            // With more than one MAST POU, every non-step POU is shifted by one position.
            // Otherwise, only subroutines and user functions get the one-position header offset
            // below.
            if (CurrentProject.SoftwareConfiguration.MastPous.Count > 1 && transitionController == null && stepController == null)
            {
                index++;
            }
            else
            {
                // 0 is the function header
                if (modifiedRung.PouController.Pou is Subroutine)
                {
                    index++;
                }

                // 0 is return type and 1 is version
                if (modifiedRung.PouController.Pou is UserFunctionPou)
                {
                    index++;
                }
            }

            // Return true if the PLC is ready to run and the validation of the POU gives no error or warning
            bool responseIsReadyToRun = true;
            // Only IL edits are validated here. For ladder edits, responseIsReadyToRun stays true
            // and is sent unchanged.
            if (!modifiedRung.IsLadderSelected)
            {
                // ValidateIlProgram will also update ReadyToRun
                responseIsReadyToRun = this._programValidationService.ValidateIlProgram(modifiedRung, true);
                this.LogDebug("Modified rung in IL: the result of rung validation with the modification to send is " + responseIsReadyToRun + " (ReadyToRun flag)");

                // A failed validation refuses the change only while the application context
                // reports running. When stopped, the change is still sent, with the false flag
                // passed to the service.
                if (ApplicationContext.IsRunning && !responseIsReadyToRun)
                {
                    SECursor.OverrideCursor = null;
                    if (modifiedRung.AttachedView != null)
                    {
                        AsyncHelper.ExecuteActionInMainThread(() => modifiedRung.AttachedView.DisplayOnlineModificationErrors(new List<string> { LocalizationResources.OnlineChange_PlcNotReadyToRun }, !isUndoing));
                    }

                    return false;
                }
            }

            // The text is rewritten from displayed addresses, first for user-function POUs and
            // then for UDFB addresses. The parsing and checks above used the unconverted text.
            string convertedInstruction = instructionModification.Instruction;
            var userFunctionPou = modifiedRung.PouController.Pou as UserFunctionPou;
            if (userFunctionPou != null)
            {
                convertedInstruction = UserFunctionCodeGenerator.ConvertUserFunctionPouFromDisplayedAddress(userFunctionPou, convertedInstruction);
            }

            // The UDFB conversion runs only when some block's Address appears as a substring of
            // the text.
            if (CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Any(u => convertedInstruction.Contains(u.Address)))
            {
                convertedInstruction = CodeGeneratorBase.ConvertUserFunctionBlockFromDisplayedAddress(this._projectContext.CurrentProject, modifiedRung.PouController.Pou.Id, convertedInstruction);
            }

            // The empty-text cases below set result to null. That skips all result handling, yet
            // the method still returns true.
            ActionResult result = new ActionResult();
            // sendLineResult collects the boolean payload of the service result when one is
            // present. It is separate from result.Success and is only read after a successful
            // call.
            bool sendLineResult = true;
            switch (givenModificationType)
            {
                case ModificationType.Insert:
                    if (string.IsNullOrWhiteSpace(convertedInstruction))
                    {
                        this.LogDebug("New instruction is empty: do nothing");
                        result = null;
                        break;
                    }

                    // Every service call follows the same pattern: Begin with an empty callback,
                    // block on AsyncWaitHandle until the operation finishes, then End to obtain
                    // the ActionResult. Insert passes the POU, its section number, the computed
                    // index, the converted text, Progress as an int, the caller's rung size and
                    // the ready-to-run flag.
                    var initResult1 = this._codeGeneratorService.BeginInsertLine(modifiedRung.PouController.Pou, modifiedRung.PouController.Pou.SectionNumber, index, convertedInstruction, (int)instructionModification.Progress, modifiedRungSize, responseIsReadyToRun, new AsyncCallback(t =>
                    {
                    }), null);
                    initResult1.AsyncWaitHandle.WaitOne();
                    result = this._codeGeneratorService.EndInsertLine(initResult1);
                    if (result.Result != null)
                    {
                        // Result is unboxed as bool. A false value is handled after the switch
                        // even when Success is true.
                        sendLineResult &= (bool)result.Result;
                    }

                    break;

                // Delete sends only the section number, index, progress and ready-to-run flag. If
                // the text in Instruction is blank, no call is made.
                case ModificationType.Delete:
                    if (string.IsNullOrWhiteSpace(convertedInstruction))
                    {
                        this.LogDebug("Deleted line is empty: do nothing.");
                        result = null;
                        break;
                    }

                    var initResult = this._codeGeneratorService.BeginDeleteLine(modifiedRung.PouController.Pou.SectionNumber, index, (int)instructionModification.Progress, responseIsReadyToRun, new AsyncCallback(t =>
                    {
                    }), null);
                    initResult.AsyncWaitHandle.WaitOne();
                    result = this._codeGeneratorService.EndDeleteLine(initResult);
                    if (result.Result != null)
                    {
                        sendLineResult &= (bool)result.Result;
                    }

                    break;

                case ModificationType.Replace:
                    // Replace is mapped by which side is empty. An empty previous text becomes an
                    // insert with progress 0, and an empty new text becomes a delete. Only two
                    // non-empty texts go through BeginReplaceLine.
                    if (!string.IsNullOrWhiteSpace(instructionModification.BackupInstruction))
                    {
                        if (string.IsNullOrWhiteSpace(convertedInstruction))
                        {
                            this.LogDebug(string.Format(CultureInfo.InvariantCulture, "Replace line at index {0} by empty instruction => delete line.", index));
                            var initResult2 = this._codeGeneratorService.BeginDeleteLine(modifiedRung.PouController.Pou.SectionNumber, index, (int)instructionModification.Progress, responseIsReadyToRun, new AsyncCallback(t =>
                            {
                            }), null);
                            initResult2.AsyncWaitHandle.WaitOne();
                            result = this._codeGeneratorService.EndDeleteLine(initResult2);
                            if (result.Result != null)
                            {
                                sendLineResult &= (bool)result.Result;
                            }
                        }
                        else
                        {
                            // Replace sends no progress or rung size, only the POU, section,
                            // index, text and ready-to-run flag.
                            var initResult3 = this._codeGeneratorService.BeginReplaceLine(modifiedRung.PouController.Pou, modifiedRung.PouController.Pou.SectionNumber, index, convertedInstruction, responseIsReadyToRun, new AsyncCallback(t =>
                            {
                            }), null);
                            initResult3.AsyncWaitHandle.WaitOne();
                            result = this._codeGeneratorService.EndReplaceLine(initResult3);
                            if (result.Result != null)
                            {
                                sendLineResult &= (bool)result.Result;
                            }
                        }
                    }
                    else
                    {
                        this.LogDebug(string.Format(CultureInfo.InvariantCulture, "Replace empty line at index {0} => insert instruction {1}.", index, convertedInstruction));
                        var initResult4 = this._codeGeneratorService.BeginInsertLine(modifiedRung.PouController.Pou, modifiedRung.PouController.Pou.SectionNumber, index, convertedInstruction, 0, modifiedRungSize, responseIsReadyToRun, new AsyncCallback(t =>
                        {
                        }), null);
                        initResult4.AsyncWaitHandle.WaitOne();
                        result = this._codeGeneratorService.EndInsertLine(initResult4);
                        if (result.Result != null)
                        {
                            sendLineResult &= (bool)result.Result;
                        }
                    }

                    break;
            }

            // These steps run after every branch, even when nothing was sent: the watch list is
            // flagged as changed, the last compilation is discarded and the wait cursor is
            // cleared.
            WatchListHelper.Instance.InstructionsChanged = true;
            this._compilationManager.DiscardLastCompilation();
            SECursor.OverrideCursor = null;

            if (result != null)
            {
                // Display the online modification errors
                if (!result.Success && modifiedRung.AttachedView != null)
                {
                    // On failure, the texts of ExecutionMessages are shown; if ExecutionMessages
                    // is null, null is passed to the view. The project's online-change flags are
                    // not set on this path.
                    AsyncHelper.ExecuteActionInMainThread(() => modifiedRung.AttachedView.DisplayOnlineModificationErrors(result.ExecutionMessages != null ? result.ExecutionMessages.Select(m => m.Message).ToList() : null, !isUndoing));
                    return false;
                }
                else if (result.Success)
                {
                    // Previous online-change errors are cleared before the boolean payload is
                    // examined.
                    this.ResetOnlineModifErrors();

                    if (!sendLineResult)
                    {
                        // A false payload while the application context reports running is shown
                        // as the PLC not being ready to run, and the change is refused.
                        if (ApplicationContext.IsRunning)
                        {
                            if (modifiedRung.AttachedView != null)
                            {
                                AsyncHelper.ExecuteActionInMainThread(() => modifiedRung.AttachedView.DisplayOnlineModificationErrors(new List<string> { LocalizationResources.OnlineChange_PlcNotReadyToRun }, !isUndoing));
                            }

                            return false;
                        }
                        else
                        {
                            if (responseIsReadyToRun)
                            {
                                // When stopped and validation passed, compilation messages are
                                // fetched with the same blocking pattern. They are handed to
                                // CompilationResultManagement on the main thread, and the lambda
                                // reads result after its reassignment, so it gets the compilation
                                // messages.
                                var asyncResult = this._codeGeneratorService.BeginGetCompilationMessages(new AsyncCallback(t =>
                                {
                                }), null);
                                asyncResult.AsyncWaitHandle.WaitOne();
                                result = this._codeGeneratorService.EndGetCompilationMessages(asyncResult);
                                AsyncHelper.ExecuteActionInMainThread(() => this._programValidationService.CompilationResultManagement(this._compilationManager, false, result, false, true));
                            }

                            // In both stopped cases the rung's online-change errors are added, and
                            // the method goes on to return true.
                            this.AddRungOnlineModifErrors();
                        }
                    }
                }
            }

            // Replaying an undo leaves the project's online-change flags as they are.
            if (!isUndoing)
            {
                CurrentProject.HasOnlineChange = true;
                CurrentProject.OnlineChangeSentNotBackup = true;
            }

            // True also covers an empty instruction that sent nothing, and a line sent to a
            // stopped PLC whose payload came back false.
            return true;
        }
        #endregion
    }
}
