/*
 * Places Grafcet transitions on the chart grid, builds the ladder-editing controllers behind steps
 * and transitions, and removes or bypasses chart elements while keeping their links consistent.
 * UpdateTransitionLocation resolves column collisions within a 32-column grid (0 to 31) and moves
 * the transition to the next row when no column is free. CreateController builds a
 * StepPouController for each step or transition and registers it in _grafcetElementControllers.
 * For new transitions it numbers the controller with GetNextTransitionIndex, which reads that same
 * list. UpdateGrafcetElementLink removes a transition or an operator left with missing links, or
 * splices out an operator with a single remaining branch, using RemoveGrafcetElement and
 * SetOrReplaceTo to rewire the neighbours.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.Grafcet
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Microsoft.Practices.ServiceLocation;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.Grafcet;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;

    public partial class GrafcetController : PouController
    {
        /// <summary>
        /// Places the transition at the requested cell; a column of -1 skips all collision handling
        /// and is stored as is. When the cell is taken, the nearest free column is searched outward
        /// on both sides. If the search runs out of the 0 to 31 range, the whole placement is
        /// retried one row lower, recursively.
        /// </summary>
        public void UpdateTransitionLocation(GrafcetTransition transition, int row, int column)
        {
            int newTransitionColumn = column;
            bool rowShiftRequired = false;

            if (column != -1)
            {
                // Columns held by sibling transitions on the transition's current row that leave
                // the same OR fork or enter the same OR junction; the moved transition must not
                // land on any of them.
                var forbiddenColumns = new List<int>();
                var fromStepElement = transition.From as GrafcetOrFork;
                if (fromStepElement != null)
                {
                    forbiddenColumns.AddRange(GrafcetHelper.FindElementsTo(fromStepElement, GrafcetElementType.Transition, true).OfType<GrafcetTransition>().Where(t => t.Row == transition.Row && t.Id != transition.Id).ToList().Select(s => s.Column));
                }

                var toStepElement = transition.To as GrafcetOrJunction;
                if (toStepElement != null)
                {
                    forbiddenColumns.AddRange(GrafcetHelper.FindElementsFrom(toStepElement, GrafcetElementType.Transition, true).OfType<GrafcetTransition>().Where(t => t.Row == transition.Row && t.Id != transition.Id).ToList().Select(s => s.Column));
                }

                // Relocation is needed if another transition already sits at the requested cell,
                // or if the column is one that a sibling branch uses.
                if (this.Pou.Elements.OfType<GrafcetTransition>().Any(t => t.Row == row && t.Column == column && !transition.Equals(t)) || forbiddenColumns.Contains(column))
                {
                    bool incrementOrder = true;
                    // Direction preference: the columns of steps reached from the transition's
                    // target and source are compared with the requested column, and incrementOrder
                    // stays true when at least as many lie left as right. If either link is
                    // missing, the default true is kept.
                    if ((transition.To != null) && (transition.From != null))
                    {
                        var next = GrafcetHelper.FindElementsTo(transition.To, GrafcetElementType.Step, true).OfType<GrafcetNodeStep>().ToList().Select(s => s.Column).ToList();
                        var previous = GrafcetHelper.FindElementsFrom(transition.From, GrafcetElementType.Step, true).OfType<GrafcetNodeStep>().ToList().Select(s => s.Column).ToList();
                        List<int> existing = next.Concat(previous).ToList();
                        IEnumerable<int> existingElementsGT = existing.Where(c => c > column);
                        IEnumerable<int> existingElementLT = existing.Where(c => c < column);
                        incrementOrder = existingElementLT.Count() >= existingElementsGT.Count();
                    }

                    bool elementsExists = false;

                    // With incrementOrder true, gap runs 1, 2, 3 and so on, and column - gap
                    // (left) is probed before column + gap; with false, gap runs -1, -2 and so on,
                    // so the right side is probed first. Example: if column 5 is taken and
                    // incrementOrder is true, the probes go 4, 6, 3, 7.
                    int gap = incrementOrder ? 1 : -1;
                    while (!elementsExists)
                    {
                        // A side is usable only if no other transition occupies it on the target
                        // row, it lies within 0 to 31, and it is not forbidden. The other side is
                        // tried only when the preferred side fails.
                        if (this.Pou.Elements.OfType<GrafcetTransition>().Any(t => t.Row == row && t.Column == column - gap && !transition.Equals(t)) || ((column - gap) < 0) || ((column - gap) > 31) || forbiddenColumns.Contains(column - gap))
                        {
                            if (!this.Pou.Elements.OfType<GrafcetTransition>().Any(t => t.Row == row && t.Column == column + gap && !transition.Equals(t)) && ((column + gap) >= 0) && ((column + gap) <= 31) && !forbiddenColumns.Contains(column + gap))
                            {
                                elementsExists = true;
                                newTransitionColumn = column + gap;
                            }
                        }
                        else
                        {
                            elementsExists = true;
                            newTransitionColumn = column - gap;
                        }

                        // Once both candidate columns fall outside 0 to 31, every column on this
                        // row has been tried, so the loop stops and the row shift takes over.
                        // Example: starting from column 0, gap 32 gives -32 and 32, both out of
                        // range.
                        if (((column - gap) < 0) || ((column - gap) > 31))
                        {
                            if (((column + gap) < 0) || ((column + gap) > 31))
                            {
                                rowShiftRequired = true;
                                break;
                            }
                        }

                        gap = incrementOrder ? gap + 1 : gap - 1;
                    }
                }
            }

            if (rowShiftRequired)
            {
                // The original column is requested again on the next row, so the search restarts
                // there.
                this.UpdateTransitionLocation(transition, row + 1, column);
                return;
            }

            // Row is written together with the column, after the recursion check, so a shifted
            // transition stores only its final position.
            transition.Column = newTransitionColumn;
            transition.Row = row;
        }

        /// <summary>
        /// Returns the smallest non-negative rung index not used by any transition controller in
        /// _grafcetElementControllers; with no transition controllers it returns 0. Example:
        /// indexes 0, 1 and 3 in use give 2.
        /// </summary>
        private int GetNextTransitionIndex()
        {
            int index = 0;
            if (this._grafcetElementControllers.OfType<TransitionPouController>().Any())
            {
                bool indexFound = false;
                while (!indexFound)
                {
                    if (this._grafcetElementControllers.OfType<TransitionPouController>().All(t => t.Entity.RungIndex.Value != index))
                    {
                        indexFound = true;
                    }
                    else
                    {
                        index++;
                    }
                }
            }

            return index;
        }

        /// <summary>
        /// Builds and registers the controller for a step or transition and returns null for any
        /// other element type. The ladder column count is read from user data before the controller
        /// is created, and the POU's maximum column is applied once the controller is registered.
        /// </summary>
        private StepPouController CreateController(IGrafcetElement grafcetElement, bool addDefaultRung, bool usedInReport = false)
        {
            var pwc = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();

            GrafcetNodeStep stepElement = grafcetElement as GrafcetNodeStep;
            if (stepElement != null)
            {
                stepElement.StepIlLadderPou.ColumnCount = UserDataHelper.RetrieveLadderColumnCount();
                // Step rung indexes are renumbered before the controller is built on that POU.
                stepElement.StepIlLadderPou.UpdateRungIndexes();

                var controller = (StepPouController)PouController.Create(PouType.Step, stepElement.StepIlLadderPou, this, usedInReport);
                controller.AttachedView = pwc.AttachedView;

                this._grafcetElementControllers.Add(controller);
                
                int lastPouColumn = ProgramWorkspaceController.FindIlLadderPouMaxColumn(stepElement.StepIlLadderPou);
                ProgramWorkspaceController.UpdateIlLadderPouMaxColumn((IlLadderController)controller, lastPouColumn);
                return controller;
            }

            GrafcetTransition transitionElement = grafcetElement as GrafcetTransition;
            if (transitionElement != null)
            {
                transitionElement.TransitionPou.ColumnCount = UserDataHelper.RetrieveLadderColumnCount();
                var controller = (StepPouController)PouController.Create(PouType.Transition, transitionElement.TransitionPou, this, usedInReport);
                controller.AttachedView = pwc.AttachedView;
                controller.IsTransitionPou = true;

                // A new transition gets one rung holding a normally open contact followed by a
                // coil. The transaction manager's IsEnable and CanClearUndoStack are switched off
                // while this default content is built, and their earlier values are restored
                // afterwards.
                if (addDefaultRung)
                {
                    bool canClearUndoStack = ServiceLocator.Current.GetInstance<ITransactionManager>().CanClearUndoStack;
                    bool isEnable = ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable;
                    ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
                    ServiceLocator.Current.GetInstance<ITransactionManager>().CanClearUndoStack = false;

                    // The index is taken before this controller joins the list, so the new
                    // controller's own rung cannot affect the search. The displayed name uses
                    // index + 1, so index 0 yields a name numbered 1.
                    int transitionIndex = this.GetNextTransitionIndex();
                    controller.AddNewRung(null, 0, false);
                    controller.SelectedRung.Entity.RungIndex = transitionIndex;
                    controller.SelectedRung.Entity.Name = string.Format(LocalizationResources.GrafcetTransitionDefaultName, transitionIndex + 1);

                    this._grafcetElementControllers.Add(controller);

                    // add a NO contact
                    LadderElementViewModel contact = controller.SelectedRung.AddNewElement(ProgramElementTypes.ContactNO, Connections.Right, false);
                    // Called after each inserted element, before the next one is added.
                    controller.SwitchFloatingState(false);

                    // add a Coil
                    controller.SelectedRung.AddNewElement(ProgramElementTypes.Coil, Connections.Left, false);
                    controller.SwitchFloatingState(false);

                    // Refreshes the contact's neighbour links once both the contact and the coil
                    // are on the rung.
                    controller.SelectedRung.LadderElements.UpdateNeighbourhood(contact);
                    controller.UnselectAllLadderItems();

                    ServiceLocator.Current.GetInstance<ITransactionManager>().CanClearUndoStack = canClearUndoStack;
                    ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = isEnable;
                }
                else
                {
                    // Existing transitions keep their loaded rungs; only the first rung is
                    // renumbered to the next free index before registration.
                    controller.Rungs.First().Entity.RungIndex = this.GetNextTransitionIndex();
                    this._grafcetElementControllers.Add(controller);
                }

                int lastPouColumn = ProgramWorkspaceController.FindIlLadderPouMaxColumn(transitionElement.TransitionPou);
                ProgramWorkspaceController.UpdateIlLadderPouMaxColumn((IlLadderController)controller, lastPouColumn);
                return controller;
            }

            return null;
        }

        /// <summary>
        /// Dispatches removal by element type and returns the result of the specific remover; any
        /// other type throws NotSupportedException.
        /// </summary>
        private bool RemoveGrafcetElement(IGrafcetElement elementToRemove)
        {
            switch (elementToRemove.ElementType)
            {
                case GrafcetElementType.Step:
                    return this.RemoveStep(elementToRemove as GrafcetNodeStep);
                case GrafcetElementType.Transition:
                    return this.RemoveTransition(elementToRemove as GrafcetTransition);
                case GrafcetElementType.AndFork:
                case GrafcetElementType.OrFork:
                case GrafcetElementType.AndJunction:
                case GrafcetElementType.OrJunction:
                    return this.RemoveOperator(elementToRemove);
                default:
                    throw new NotSupportedException($"Unkown type {elementToRemove.ElementType}");
            }
        }

        /// <summary>
        /// Handles an element whose links may have changed. A transition is always removed. An
        /// operator is removed when one of its sides has lost all its links, and spliced out when
        /// its branching side has exactly one link left; with two or more branches it is kept.
        /// </summary>
        private void UpdateGrafcetElementLink(IGrafcetElement grafcetElement)
        {
            switch (grafcetElement.ElementType)
            {
                case GrafcetElementType.Transition:
                var transition = (GrafcetTransition)grafcetElement;
                this.RemoveTransition(transition);
                break;

                case GrafcetElementType.OrFork:
                case GrafcetElementType.AndFork:
                case GrafcetElementType.OrJunction:
                case GrafcetElementType.AndJunction:
                    // Single-input operators are treated as having multiple outputs. Any other
                    // operator must implement both the multiple-input and single-output
                    // interfaces, or the casts throw InvalidCastException.
                    var singleInputElement = grafcetElement as IGrafcetSingleInputElement;
                    if (singleInputElement != null)
                    {
                        var multipleOutputsElement = (IGrafcetMultipleOutputsElement)grafcetElement;
                        if ((singleInputElement.From == null) || (multipleOutputsElement.To.Count == 0))
                        {
                            this.RemoveGrafcetElement(grafcetElement);
                            return;
                        }

                        // With one output left, the operator is bypassed: the output is linked
                        // from the operator's input in place of the operator, and the input is
                        // linked to that output. The operator's own links are then cleared before
                        // it is removed.
                        if (multipleOutputsElement.To.Count == 1)
                        {
                            var toElement = multipleOutputsElement.To.First();
                            this.SetOrReplaceFrom(toElement, singleInputElement.From, grafcetElement);
                            this.SetOrReplaceTo(singleInputElement.From, toElement, null);
                            multipleOutputsElement.To.Remove(toElement);
                            singleInputElement.From = null;
                            this.RemoveGrafcetElement(grafcetElement);
                            return;
                        }
                    }
                    else
                    {
                        var multipleInputsElement = (IGrafcetMultipleInputsElement)grafcetElement;
                        var singleOutputElement = (IGrafcetSingleOutputElement)grafcetElement;

                        if ((singleOutputElement.To == null) || (multipleInputsElement.From.Count == 0))
                        {
                            this.RemoveGrafcetElement(grafcetElement);
                            return;
                        }

                        // Mirror of the single-output bypass: the sole input is linked to the
                        // operator's output in the operator's place, and the output is linked back
                        // from that input.
                        if (multipleInputsElement.From.Count == 1)
                        {
                            var fromElement = multipleInputsElement.From.First();
                            this.SetOrReplaceTo(fromElement, singleOutputElement.To, grafcetElement);
                            this.SetOrReplaceFrom(singleOutputElement.To, fromElement, null);
                            multipleInputsElement.From.Remove(fromElement);
                            singleOutputElement.To = null;
                            this.RemoveGrafcetElement(grafcetElement);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Points source at newToElement. A single-output source simply has its To overwritten, and
        /// replacedElement is ignored. A multiple-output source drops replacedElement when one is
        /// given and adds newToElement when it is non-null. A null source does nothing, and a
        /// source implementing neither interface makes the cast throw.
        /// </summary>
        private void SetOrReplaceTo(IGrafcetElement source, IGrafcetElement newToElement, IGrafcetElement replacedElement)
        {
            if (source != null)
            {
                var single = source as IGrafcetSingleOutputElement;

                if (single != null)
                {
                    single.To = newToElement;
                    return;
                }

                var multiple = (IGrafcetMultipleOutputsElement)source;
                if (replacedElement != null)
                {
                    multiple.To.Remove(replacedElement);
                }

                if (newToElement != null)
                {
                    multiple.To.Add(newToElement);
                }
            }
        }
    }
}
