/*
 * Validates one ladder rung and collects localized error and warning messages, each tied to the
 * rung and, where possible, to the element at fault. A single method runs an ordered series of
 * checks over the rung's ladder elements: label and grafcet step clashes, empty rungs, final items
 * and function blocks, per-element placement and connection rules, column completeness, unshown
 * rows, reverse OR branches, descriptors not allowed in event subroutines, and
 * IF/ELSE/FOR/ENDIF/ENDFOR/THEN placement. Several checks return early with only the messages
 * gathered so far, so the later checks never run for those rungs. Layout is measured against the
 * POU controller's column count, or 11 columns when the rung has none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Project;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    public partial class ProgramValidationService : IProgramValidationService
    {
        #region Private methods

        /// <summary>
        /// Check consistency for ladder program
        /// </summary>
        /// <param name="rung">the Rung to check</param>
        /// <returns>The list of errors found in the rung</returns>
        private static IEnumerable<DebugMessageViewModel> ValidateLadder(RungController rung)
        {
            // Messages accumulate here in the order the checks run. A null rung yields this empty
            // list instead of an exception.
            var invalidMessages = new List<DebugMessageViewModel>();
            if (rung == null)
            {
                return invalidMessages;
            }

            // Fallback width used when the rung has no POU controller. Placement checks compare
            // Column + Width with this value, so with 11 columns an element at column 10 of width
            // 1 ends exactly at the rung's right edge.
            var columns = 11;
            if (rung.PouController != null)
            {
                columns = rung.PouController.ColumnCount;
            }

            // Do not take into account floating element (neither in validity check
            // neither in GoTo Error list
            var ladderElements = rung.LadderElements.Where(i => i.IsFloating == false);
            // Both queries are deferred and are re-evaluated on each use. Connectors are dropped
            // from items, so a rung holding only connectors counts as empty and can never meet the
            // final-item or function-block rule. ladderElements still includes connectors for the
            // per-element loop.
            var items = ladderElements.Where(i => i.IsConnector == false);

            // Stays null, so the rung-level messages below are attached to the rung and not to a
            // particular element.
            LadderElementViewModel currentLadderElementViewModel = null;
            // Check Label
            if (ProjectDescriptorUtils.IsExistingLabel(rung.CurrentProject, rung.Label, rung.Entity))
            {
                // The label clash and the grafcet step clash are mutually exclusive: the grafcet
                // check below runs only when the label is not already in use.
                invalidMessages.Add(new DebugMessageViewModel(
                    new DebugMessageViewModelBase(string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.LocalizationResources.LadderRungLabelAlreayUsed, rung.Label), currentLadderElementViewModel, MessageLevel.Error, MessageSource.RungConsistency, true, true, false), rung));
            }
            else
            {
                // Before parsing, the markers =*= and -*- are removed and the result trimmed. For
                // example, "=*= 12 =*=" becomes "12", which is then compared with the project's
                // existing grafcet steps. Labels that are not integers skip this check. Invariant
                // culture keeps the parse independent of the user's locale.
                int stepNumber;
                // Check special case of grafcet step
                // The label is an integer equal to step number
                var cleanLabel = rung.Label.Replace("=*=", string.Empty).Replace("-*-", string.Empty).Trim();
                if (int.TryParse(cleanLabel, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out stepNumber)
                    && ProjectDescriptorUtils.IsExistingGrafcetStep(rung.CurrentProject, stepNumber, rung.Entity))
                {
                    invalidMessages.Add(new DebugMessageViewModel(
                        new DebugMessageViewModelBase(string.Format(System.Globalization.CultureInfo.CurrentCulture, Common.CommonResources.LocalizationResources.GrafcetStepAlreadyDefined, stepNumber), currentLadderElementViewModel, MessageLevel.Error, MessageSource.RungConsistency, false, true, false), rung));
                }
            }

            // Check if there is a minimum one item
            if (items.Any() == false)
            {
                // An empty rung is reported and validation stops, so no other message is produced
                // for it.
                invalidMessages.Add(new DebugMessageViewModel(
                    new DebugMessageViewModelBase(Resources.LocalizationResources.LadderEmptyRung, currentLadderElementViewModel, MessageLevel.Error, MessageSource.RungConsistency, false, true, false), rung));
                return invalidMessages;
            }

            // Check at least a final item or a function block
            var finalItems = items.Where(n => n.IsFinal);
            var functionBlocks = items.Where(n => n.IsFunctionBlock);
            // A rung needs at least one final (action) item or one function block. This check does
            // not stop validation.
            if (finalItems.Any() == false && functionBlocks.Any() == false)
            {
                invalidMessages.Add(new DebugMessageViewModel(
                    new DebugMessageViewModelBase(Resources.LocalizationResources.LadderRungNoFinalItem, currentLadderElementViewModel, MessageLevel.Error, MessageSource.RungConsistency, false, true, false), rung));
            }
            //Check there is not only final items
            if (items.Count() == 1 && finalItems.Count() == 1)
            {
                // When the only item is a final END or RETURN, it is reported on that element and
                // validation stops. A single final item of any other type falls through to the
                // next checks.
                var firstItem = finalItems.First();
                if (firstItem.ElementType == ProgramElementTypes.End
                    || firstItem.ElementType == ProgramElementTypes.Return)
                {
                    invalidMessages.Add(new DebugMessageViewModel(
                    new DebugMessageViewModelBase(string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.LocalizationResources.LadderRungInvalidOnlyFinalItem, ProgramElementTypeFormatter.ToString(firstItem.ElementType)), firstItem, MessageLevel.Error, MessageSource.RungConsistency, false, true, false), rung));
                    return invalidMessages;
                }
            }
            //Check if there are multiple final item
            var firstEndFbk = finalItems.FirstOrDefault(e => e.ElementType == ProgramElementTypes.Fbkend);
            // FBKEND must be the only final item. For example, FBKEND plus a coil makes two final
            // items, which is reported on the FBKEND and stops validation.
            if (firstEndFbk != null && finalItems.Count() > 1)
            {
                invalidMessages.Add(new DebugMessageViewModel(
                    new DebugMessageViewModelBase(Resources.LocalizationResources.LadderRungInvalidEndtOnlyOneFinalItem, firstEndFbk, MessageLevel.Error, MessageSource.RungConsistency, false, true, false), rung));
                return invalidMessages;
            }

            // Both are filled in the element loop below. They decide the function-block checks
            // after the loop, the maxRow calculation, and whether the reverse OR check runs.
            var hasFunctionBlock = false;
            var functionBlocks2 = new List<LadderFunctionBlockViewModel>();
            // Check if all items are linked correctly
            foreach (var element in ladderElements)
            {
                // Check last column must contains only final item
                if (element.IsFinal == false
                    && element.IsFunctionBlock == false
                    && (element.Column + element.Width) == columns
                    && element.Connections != Connections.None)
                {
                    // Any element that is neither final nor a function block, has some connection,
                    // and ends at the last column is misplaced. With 11 columns, a contact at
                    // column 9 of width 2 triggers this.
                    invalidMessages.Add(new DebugMessageViewModel(
                        new DebugMessageViewModelBase(Resources.LocalizationResources.LadderOnlyActionItemsInLastColumn, element, MessageLevel.Error, MessageSource.RungConsistency, false, true, false), rung));
                }

                //check strange ladders
                invalidMessages.AddRange(CheckStrangeLadder(element, rung));

                //Check inputs of function blocks are connected
                if (element.IsFunctionBlock)
                {
                    LadderFunctionBlockViewModel functionBlock = element as LadderFunctionBlockViewModel;
                    hasFunctionBlock = true;
                    functionBlocks2.Add(functionBlock);
                    // Set to true once a neighbour that counts as an input link is found directly
                    // left of the block's anchor cell (Column - 1, same Row).
                    var existing = false;

                    foreach (var fbInput in functionBlock.Inputs)
                    {
                        // Check (optimized) linked element is connected one the item inputs
                        List<LadderElementViewModel> links = rung.LadderElements.Where(item => item.Column == functionBlock.Column - 1 && item.Row == functionBlock.Row)
                            .ToList();
                        if (links.Any())
                        {
                            List<LadderFunctionBlockViewModel> tempFBlist = links.OfType<LadderFunctionBlockViewModel>().ToList();
                            if (tempFBlist.Any())
                            {
                                // A neighbouring function block with a non-zero Viewbox does not
                                // count as a link, so the next iteration is tried. Any other
                                // neighbour, or neighbouring blocks that all have a zero-sized
                                // Viewbox, marks the input as linked and ends the loop.
                                if (!tempFBlist.All(cat => cat.Viewbox.Height == 0 && cat.Viewbox.Width == 0))
                                {
                                    continue;
                                }
                            }
                            existing = true;
                            break;
                        }
                    }

                    // Without any link, the block is reported as an error, with its descriptor in
                    // the message.
                    if (existing == false)
                    {
                        // Display a message only if the function block is not alone in rudder
                        var fbDescriptor = functionBlock.BaseObject;
                        var message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.LocalizationResources.LadderFunctionBlockNoInput, functionBlock.Descriptor);
                        invalidMessages.Add(new DebugMessageViewModel(
                            new DebugMessageViewModelBase(message, element, MessageLevel.Error, MessageSource.RungConsistency, true, true, false), rung));
                    }
                    else
                    {
                        if (functionBlock.BaseObject is IFunctionBlock)
                        {
                            var baseFunctionBlock = functionBlock.BaseObject as IFunctionBlock;
                            // Blocks backed by IFunctionBlock are checked on the input flagged
                            // IsEntryPoint. SingleOrDefault returns null when no input is flagged
                            // and throws if more than one is.
                            var entryInputPoint = baseFunctionBlock.Inputs.Cast<IFunctionBlockInputElement>().SingleOrDefault(item => item.IsEntryPoint);
                            // The left neighbour must carry a Right connection. Merely occupying
                            // the cell, which was enough for the test above, is not sufficient
                            // here.
                            if (entryInputPoint != null)
                            {
                                // Check that entry input is connected
                                if (!rung.LadderElements.Any(
                                    e => e.Column == functionBlock.Column - 1 && e.Row == functionBlock.Row && (e.Connections & Connections.Right) == Connections.Right))
                                {
                                    // Message arguments are the entry input's visible name, the
                                    // block's localized name, and the instance descriptor.
                                    var localizedErrorMessage = string.Format(
                                                                               System.Globalization.CultureInfo.CurrentCulture,
                                                                               Resources.LocalizationResources.LadderFunctionBlockEntryInputNotConnected,
                                                                               entryInputPoint.VisibleName,
                                                                               baseFunctionBlock.GetLocalizedName(),
                                                                               functionBlock.Descriptor);

                                    // Unlike the missing-input error above, an unconnected entry
                                    // input is only a warning.
                                    var levelErrorFunctionBlockEntryInputNotConnected = new DebugMessageViewModelBase(localizedErrorMessage, element, MessageLevel.Warning, MessageSource.RungConsistency, false, true, false);
                                    var debugMessage = new DebugMessageViewModel(
                                                                    levelErrorFunctionBlockEntryInputNotConnected,
                                                                    rung);
                                    invalidMessages.Add(debugMessage);
                                }
                            }
                        }
                        else
                        {
                            //To not break SM3000 compatibility we must keep the already used function block with 2 entry inputs (ex. LE or Ramp) with the error "function block with no input"
                            if (functionBlock.Inputs.Count == 1)
                            {
                                // A warning is raised when the cell to the left is empty and no
                                // function block has its start cell at the block's own position.
                                // Blocks with more than one input get no further check in this
                                // branch.
                                if (!rung.LadderElements.Any(ladderElement => ladderElement.Column == functionBlock.Column - 1 && ladderElement.Row == functionBlock.Row) &&
                                    !rung.LadderElements.OfType<LadderFunctionBlockViewModel>().Any(item => item.IsStartCell && item.Column == functionBlock.Column && item.Row == functionBlock.Row))
                                {
                                    var message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.LocalizationResources.LadderFunctionBlockEntryInputNotConnected, functionBlock.Inputs.First(), ProgramElementTypeFormatter.ToString(element.ElementType), functionBlock.Descriptor);
                                    invalidMessages.Add(new DebugMessageViewModel(
                                        new DebugMessageViewModelBase(message, element, MessageLevel.Warning, MessageSource.RungConsistency, false, true, false), rung));
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (element.IsFinal)
                    {
                        //Check that action blocks are in the last column
                        if (element.Column + element.Width != columns)
                        {
                            // Final items must end exactly at the last column. This is the
                            // counterpart of the check at the top of the loop.
                            invalidMessages.Add(new DebugMessageViewModel(
                                new DebugMessageViewModelBase(Resources.LocalizationResources.ActionItemNotInLastColumn, element, MessageLevel.Error, MessageSource.RungConsistency, true, true, false), rung));
                        }

                        // Check JUMP is the last instruction on the rung, and then the rung is the last of the POU
                        if (element.IsJumpOrCall)
                        {
                            // Only JUMP elements are checked here; a CALL passes.
                            var currentLadderJumpOrCaller = element as LadderJumpOrCallViewModel;
                            if (currentLadderJumpOrCaller != null && currentLadderJumpOrCaller.IsJump)
                            {
                                // A JUMP is reported when any element in its column lies on a
                                // greater row, so it must be the bottom-most element in that
                                // column.
                                if (rung.LadderElements.Any(ladderElement => ladderElement.Column == element.Column && ladderElement.Column == element.Column && ladderElement.Row > element.Row))
                                {
                                    invalidMessages.Add(new DebugMessageViewModel(
                                        new DebugMessageViewModelBase(Resources.LocalizationResources.JumpNotLastInstruction, element, MessageLevel.Error, MessageSource.RungConsistency, true, true, false), rung));
                                }
                            }
                        }
                    }
                }
            }

            // With function blocks present, only a rung with exactly one block is checked for
            // elements stacked under it. With no block, every column must be occupied instead.
            if (functionBlocks2.Any())
            {
                if (functionBlocks2.Count == 1)
                {
                    var f = functionBlocks2.First();

                    // Rows strictly between the block's row and its row plus
                    // FUNCTION_BLOCK_HEIGHT, in the block's column, count as below it. Whether
                    // this is allowed depends on the project's management level.
                    var isAnyComponentBelowFunctionBlock = rung.LadderElements.Any(ladderElement => ladderElement.Column == functionBlocks2.First().Column
                                                                                                 && ladderElement.Row > f.Row
                                                                                                 && ladderElement.Row < f.Row + LadderConstants.FUNCTION_BLOCK_HEIGHT);

                    //can contains a component below function block if we speak about a fix version of product
                    if (isAnyComponentBelowFunctionBlock && Supports.SupportsFbInputInParallal(rung.CurrentProject.ManagementLevel) == false)
                    {
                        var message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.LocalizationResources.LadderInvalidItemsBelowFunctionBlock, ProgramElementTypeFormatter.ToString(f.ElementType), f.Descriptor);
                        invalidMessages.Add(new DebugMessageViewModel(
                            new DebugMessageViewModelBase(message, f, MessageLevel.Error, MessageSource.RungConsistency, true, true, false), rung));
                    }
                }
            }
            else
            {
                //Check rung is complete
                for (var colIndex = 0; colIndex < columns; colIndex++)
                {
                    // Each column from 0 to columns - 1 must hold at least one element on any row,
                    // floating elements included. A gap is reported 1-based, so an empty column 4
                    // appears as 5 in the message.
                    var currentElement = rung.LadderElements.FirstOrDefault(element => element.Column == colIndex);
                    if (currentElement == null)
                    {
                        var message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.LocalizationResources.LadderNetworkIncomplete, (colIndex + 1));
                        invalidMessages.Add(new DebugMessageViewModel(
                            new DebugMessageViewModelBase(message, null, MessageLevel.Error, MessageSource.RungConsistency, true, true, false), rung));
                    }
                }
            }

            // Check shortest rung count must be equal to Minimum (FinalItem.Row + 1)
            var maxRow = 1;
            //There is one only row when no final row : only final item can be on 2 rows
            if (items.Any(e => e.IsFinal))
            {
                // maxRow is one past the lowest row holding a final item. For example, final items
                // on rows 0 and 2 give 1.
                maxRow = items.Where(e => e.IsFinal).Min(e => e.Row) + 1;
            }
            //If there is a function block, take the longest one
            if (hasFunctionBlock && functionBlocks.Any())
            {
                // A function block overrides this with the largest Row + Height among the blocks.
                // For example, a block at row 0 with height 4 gives 4.
                maxRow = functionBlocks.Max(e => (e.Row + e.Height));
            }

            //Get the longest row connected
            var maxRowConnected = 0;
            if (rung.LadderElements.Any(i => i.Connections != Connections.None && i.IsFloating == false))
            {
                // maxRowConnected is the highest row with a connected, non-floating element. It
                // stays 0 when there is none, so with maxRow at 1 or more the loop below does
                // nothing.
                maxRowConnected = rung.LadderElements.Where(i => i.Connections != Connections.None && i.IsFloating == false).Max(i => i.Row);
            }

            //Check all lines are warned of their existence
            for (var rowIndex = maxRow; rowIndex <= maxRowConnected; rowIndex++)
            {
                // Each occupied row from maxRow to maxRowConnected must have an occupied row
                // directly above it. Otherwise it is reported 1-based; for example, elements on
                // row 3 with nothing on row 2 give 4.
                if (rung.LadderElements.Any(e => e.Row == rowIndex))
                {
                    //Row is not displayed
                    if (rung.LadderElements.Any(e => e.Row == rowIndex - 1) == false)
                    {
                        var message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.LocalizationResources.LadderNestedRungMessage, rowIndex + 1);
                        invalidMessages.Add(new DebugMessageViewModel(
                            new DebugMessageViewModelBase(message, null, MessageLevel.Error, MessageSource.RungConsistency, true, true, false), rung));
                    }
                }
            }

            if (!hasFunctionBlock)
            {
                // Only elements whose connections are exactly Down and Right start a branch. For
                // each, the column just right of the element is walked upward.
                var orItems = rung.LadderElements.Where(e => e.Connections == (Connections.Down | Connections.Right));
                foreach (var orElem in orItems)
                {
                    var column = orElem.Column + orElem.Width;
                    var row = orElem.Row;
                    // The walk starts one row above the branch and stops at an empty cell or at a
                    // cell connected to the right. A cell reached before that which is not
                    // connected upward is reported once as an invalid reverse OR. For example, a
                    // width-1 OR at column 2, row 3 checks column 3 at rows 2, 1 and 0 in turn.
                    while (row > 0)
                    {
                        --row;
                        var found = rung.LadderElements.FirstOrDefault(e => e.Column == column && e.Row == row);
                        if (found == null || found.IsRightConnected)
                        {
                            break;
                        }

                        if (found.IsUpConnected == false)
                        {
                            var message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.LocalizationResources.LadderInvalidReverseOr, column, row, (row + 1));
                            invalidMessages.Add(new DebugMessageViewModel(
                                new DebugMessageViewModelBase(message, orElem, MessageLevel.Error, MessageSource.RungConsistency, true, true, false), rung));
                            break;
                        }
                    }
                }
            }

            //Warns use uf unauthorized descriptors in subroutine
            if (rung.PouController?.Pou is EventPou ep && string.IsNullOrEmpty(ep.LinkedEvent) == false)
            {
                // Only rungs in an event POU with a non-empty linked event are checked. Every
                // contact or coil descriptor, and every non-empty base variable on either side of
                // a comparator or operator instruction, is classified by operand type and reported
                // when not valid in a subroutine.
                foreach (var le in rung.LadderElements)
                {
                    if (le is LadderContactOrCoilViewModel)
                    {
                        var ladderElement = le as LadderContactOrCoilViewModel;
                        var opType = OperandTypeHelpers.ItsOperandType(ladderElement.Descriptor);
                        if (ProgramValidation.ValidationService.IsValidForSubroutine(opType, ladderElement.Descriptor) == false)
                        {
                            //when paste a network from main, cannot paste output module descriptors
                            var message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.LocalizationResources.LadderInvalidDescriptor_CanNotUseIoModuleInSubroutine, ladderElement.Descriptor);
                            invalidMessages.Add(new DebugMessageViewModel(
                                new DebugMessageViewModelBase(message, le, MessageLevel.Error, MessageSource.RungConsistency, false, true, false), rung));
                        }
                    }
                    else if (le is LadderComparatorViewModel)
                    {
                        var ladderElement = le as LadderComparatorViewModel;
                        if (ladderElement.ComparisonInstruction != null)
                        {
                            // The left and right operands are checked independently, so one
                            // instruction can add two messages.
                            foreach (var instruction in ladderElement.ComparisonInstruction)
                            {
                                if (instruction.LeftOperand != null && instruction.LeftOperand.Variable != null && !string.IsNullOrEmpty(instruction.LeftOperand.Variable.BaseVariable))
                                {
                                    var leftOperand = instruction.LeftOperand.Variable.BaseVariable;
                                    var opType = OperandTypeHelpers.ItsOperandType(leftOperand);
                                    if (ProgramValidation.ValidationService.IsValidForSubroutine(opType, leftOperand) == false)
                                    {
                                        var message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.LocalizationResources.LadderInvalidDescriptor_CanNotUseIoModuleInSubroutine, leftOperand);
                                        invalidMessages.Add(new DebugMessageViewModel(
                                            new DebugMessageViewModelBase(message, le, MessageLevel.Error, MessageSource.RungConsistency, false, true, false), rung));
                                    }
                                }
                                if (instruction.RightOperand != null && instruction.RightOperand.Variable != null && !string.IsNullOrEmpty(instruction.RightOperand.Variable.BaseVariable))
                                {
                                    var rightOperand = instruction.RightOperand.Variable.BaseVariable;
                                    var opType = OperandTypeHelpers.ItsOperandType(rightOperand);
                                    if (ProgramValidation.ValidationService.IsValidForSubroutine(opType, rightOperand) == false)
                                    {
                                        var message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.LocalizationResources.LadderInvalidDescriptor_CanNotUseIoModuleInSubroutine, rightOperand);
                                        invalidMessages.Add(new DebugMessageViewModel(
                                            new DebugMessageViewModelBase(message, le, MessageLevel.Error, MessageSource.RungConsistency, false, true, false), rung));
                                    }
                                }
                            }
                        }
                    }
                    else if (le is LadderOperatorViewModel operateur)
                    {
                        if (operateur.OperationInstruction != null)
                        {
                            // Operation instructions follow the same operand rules as comparison
                            // instructions.
                            foreach (var instruction in operateur.OperationInstruction)
                            {
                                if (instruction.LeftOperand != null && instruction.LeftOperand.Variable != null && !string.IsNullOrEmpty(instruction.LeftOperand.Variable.BaseVariable))
                                {
                                    var leftOperand = instruction.LeftOperand.Variable.BaseVariable;
                                    var opType = OperandTypeHelpers.ItsOperandType(leftOperand);
                                    if (ProgramValidation.ValidationService.IsValidForSubroutine(opType, leftOperand) == false)
                                    {
                                        var message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.LocalizationResources.LadderInvalidDescriptor_CanNotUseIoModuleInSubroutine, leftOperand);
                                        invalidMessages.Add(new DebugMessageViewModel(
                                            new DebugMessageViewModelBase(message, le, MessageLevel.Error, MessageSource.RungConsistency, false, true, false), rung));
                                    }
                                }
                                if (instruction.RightOperand != null && instruction.RightOperand.Variable != null && !string.IsNullOrEmpty(instruction.RightOperand.Variable.BaseVariable))
                                {
                                    var rightOperand = instruction.RightOperand.Variable.BaseVariable;
                                    var opType = OperandTypeHelpers.ItsOperandType(rightOperand);
                                    if (ProgramValidation.ValidationService.IsValidForSubroutine(opType, rightOperand) == false)
                                    {
                                        var message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.LocalizationResources.LadderInvalidDescriptor_CanNotUseIoModuleInSubroutine, rightOperand);
                                        invalidMessages.Add(new DebugMessageViewModel(
                                            new DebugMessageViewModelBase(message, le, MessageLevel.Error, MessageSource.RungConsistency, false, true, false), rung));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Only the first IF, FOR or ELSE element found decides which keyword appears in the
            // message.
            var conditionToConstraint = rung.LadderElements.FirstOrDefault(elt => elt.ElementType == ProgramElementTypes.IfStart
                                                                                  || elt.ElementType == ProgramElementTypes.ForStart
                                                                                  || elt.ElementType == ProgramElementTypes.Else);
            if (conditionToConstraint != null)
            {
                // Any element with a Left connection other than the one at column 0, row 0 is
                // reported, and the first such element is the one highlighted.
                var existing = rung.LadderElements.FirstOrDefault(elt => (elt.Column != 0 || elt.Row != 0) && (elt.Connections & Connections.Left) == Connections.Left);
                if (existing != null)
                {
                    // Maps the element type to the keyword shown in the message. Anything other
                    // than IF or ELSE is shown as FOR.
                    var errMess = conditionToConstraint.ElementType == ProgramElementTypes.IfStart ? "IF"
                        : (conditionToConstraint.ElementType == ProgramElementTypes.Else ? "ELSE"
                        : "FOR");
                    invalidMessages.Add(new DebugMessageViewModel(
                    new DebugMessageViewModelBase(string.Format(Resources.LocalizationResources.NoElementAllowedInFirstColumn, errMess), existing, MessageLevel.Error, MessageSource.RungConsistency, true, true, false), rung));
                }
            }
            // An ENDIF may share its rung only with label, rising, SharpEIEP, SharpRCPR and line
            // elements. Any other element type, floating ones included, reports an error on the
            // first ENDIF.
            if (rung.LadderElements.Count(elt => elt.ElementType == ProgramElementTypes.Endif) > 0
                && rung.LadderElements.Any(elt => elt.ElementType != ProgramElementTypes.Endif
                                                   && elt.ElementType != ProgramElementTypes.Label
                                                   && elt.ElementType != ProgramElementTypes.Rising
                                                   && elt.ElementType != ProgramElementTypes.SharpEIEP
                                                   && elt.ElementType != ProgramElementTypes.SharpRCPR
                                                   && elt.ElementType != ProgramElementTypes.Line))
            {
                invalidMessages.Add(new DebugMessageViewModel(
                new DebugMessageViewModelBase(string.Format(Resources.LocalizationResources.AloneInItsRungError, "ENDIF"), rung.LadderElements.First(elt => elt.ElementType == ProgramElementTypes.Endif), MessageLevel.Error, MessageSource.RungConsistency, true, true, false), rung));

            }
            // The same rule applies to ENDFOR, with ENDFOR taking ENDIF's place among the allowed
            // types.
            if (rung.LadderElements.Count(elt => elt.ElementType == ProgramElementTypes.Endfor) > 0
                && rung.LadderElements.Any(elt => elt.ElementType != ProgramElementTypes.Endfor
                                                   && elt.ElementType != ProgramElementTypes.Label
                                                   && elt.ElementType != ProgramElementTypes.Rising
                                                   && elt.ElementType != ProgramElementTypes.SharpEIEP
                                                   && elt.ElementType != ProgramElementTypes.SharpRCPR
                                                   && elt.ElementType != ProgramElementTypes.Line))
            {
                invalidMessages.Add(new DebugMessageViewModel(
                new DebugMessageViewModelBase(string.Format(Resources.LocalizationResources.AloneInItsRungError, "ENDFOR"), rung.LadderElements.First(elt => elt.ElementType == ProgramElementTypes.Endfor), MessageLevel.Error, MessageSource.RungConsistency, true, true, false), rung));
            }

            // One loop or condition element is always accepted. Two are accepted only when they
            // are exactly one IF start and one THEN; for example, IF with ELSE, or any three such
            // elements, is reported on the first one.
            var condLblCtnt = rung.LadderElements.Where(elt => elt.IsLoopOrCondition);
            if (condLblCtnt.Count() > 1)
            {
                if (condLblCtnt.Count() != 2 || condLblCtnt.Count(elt => elt.ElementType == ProgramElementTypes.IfStart) != 1 || condLblCtnt.Count(elt => elt.ElementType == ProgramElementTypes.Then) != 1)
                {
                    invalidMessages.Add(new DebugMessageViewModel(
                    new DebugMessageViewModelBase(Resources.LocalizationResources.MultipleForOrConditionError, condLblCtnt.First(), MessageLevel.Error, MessageSource.RungConsistency, true, true, false), rung));
                    // Stops after this error. The list returned is the same as at the final
                    // return.
                    return invalidMessages;
                }
            }

            return invalidMessages;
        }

        #endregion
    }
}
