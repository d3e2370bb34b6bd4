/*
 * Edits the element graph of a grafcet program unit: linking, inserting and removing steps,
 * transitions, operators and links, moving steps, and swapping in a whole new element set. Most
 * public edits are wrapped between GrafcetControllerChanges.BeginGrafcetTransaction and
 * EndGrafcetTransaction, each given a fresh copy of Pou.Elements and the unit Id, so that one user
 * action is recorded as one named change. Two pieces of state must stay in agreement:
 * Pou.Elements, and _grafcetElementControllers, which holds one IlLadderController per step or
 * transition. Removing a step or transition detaches its outgoing and incoming links, unsubscribes
 * and drops its controller, and removes the element, all between CallStartDrawAction and
 * CallEndDrawAction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Drawing;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet
{
    public partial class GrafcetController : PouController
    {
        /// <summary>
        /// Ajout d'un lien entre une transition et une step.
        /// </summary>
        /// <param name="source">Transition.</param>
        /// <param name="destination">Step.</param>
        public void AddLink(GrafcetAndFork source, GrafcetNodeStep destination)
        {
            if (source == null) { throw new ArgumentNullException("source"); }
            if (destination == null) { throw new ArgumentNullException("destination"); }

            // When CanLink refuses, the method returns without any change or exception.
            if (CanLink(source, destination))
            {
                // Only the first transition found from the fork is linked to the step; if none is
                // found, nothing is linked.
                IList<IGrafcetElement> transitionConnection = GrafcetHelper.FindElementsFrom(source, GrafcetElementType.Transition, true);
                if (transitionConnection.Any())
                {
                    AddLinkTransition(transitionConnection.First() as GrafcetTransition, destination);
                }
            }
        }

        /// <summary>
        /// Replaces the existing pou elements with a new collection
        /// </summary>
        /// <param name="newGrafcetElements">the new collection of grafcet elements</param>
        public void ReplacePouElements(IList<IGrafcetElement> newGrafcetElements)
        {
            // The argument is checked before anything is cleared, so a null argument leaves the
            // current elements and controllers as they were.
            if (null == newGrafcetElements)
            {
                throw new ArgumentNullException("newGrafcetElements");
            }

            // clean up the old collection
            foreach (IlLadderController controller in _grafcetElementControllers)
            {
                // Old controllers are unsubscribed before the list is cleared; once cleared they
                // could no longer be reached to unsubscribe them.
                controller.UnsubscribeEvent();
            }

            _grafcetElementControllers.Clear();
            this.Pou.Elements.Clear();

            foreach (IGrafcetElement element in newGrafcetElements)
            {
                GrafcetNodeStep step = element as GrafcetNodeStep;
                if (step != null)
                {
                    // Each step gets a new controller, and each of its rungs then refreshes its
                    // position within the unit.
                    StepPouController stepController = CreateController(step, false, false, true);
                    foreach (RungController rungController in stepController.Rungs)
                    {
                        rungController.UpdatePositionInPou();
                    }
                }

                // Elements that are neither steps nor transitions get no controller, but they are
                // still kept in the new element collection.
                GrafcetTransition transition = element as GrafcetTransition;
                if (transition != null)
                {
                    CreateController(transition, false, false, true);
                }
            }

            // The ObservableCollection constructor copies the list, so later changes to the
            // caller's list do not reach Pou.Elements.
            this.Pou.Elements = new ObservableCollection<IGrafcetElement>(newGrafcetElements);

        }

        /// <summary>
        /// Insert une step lors d'un drag and drop.
        /// </summary>
        /// <param name="grafcetElement">Instance de grafcet pou qui est a deposer.</param>
        /// <param name="row">Ligne de destination.</param>
        /// <param name="column">Colonne de destination.</param>
        public void InsertStep(GrafcetNodeStep grafcetElement, int row, int column)
        {
            if (grafcetElement == null) { throw new ArgumentNullException("grafcetElement"); }

            // A rejected drop returns without opening a transaction, so no empty change is
            // recorded.
            if (CanInsertStep(grafcetElement, row, column))
            {
                GrafcetControllerChanges.BeginGrafcetTransaction(this.Pou.Elements.ToList(),
                                                             this.Pou.Id,
                                                             LocalizationResources.GrafcetControllerChangesInsertStep);

                // Add the step
                GrafcetNodeStep step = AddStep(row, column);

                // Add the link with the input element
                AddLinkStep(grafcetElement, step);

                GrafcetControllerChanges.EndGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id);

            }
        }

        /// <summary>
        /// Supprimer un element de grafcet.
        /// </summary>
        /// <param name="elementToRemove">Element a supprimer.</param>
        /// <returns>True si l'element a ete supprime.</returns>
        public bool RemoveElement(IGrafcetElement elementToRemove)
        {
            // The type only selects the name of the recorded change; transitions, links, forcings,
            // operators and comments all share the remove-link name.
            string undoRedoCommandName;
            switch (elementToRemove.ElementType)
            {
                case GrafcetElementType.Step:
                    undoRedoCommandName = LocalizationResources.GrafcetControllerChangesRemoveStep;
                    break;

                case GrafcetElementType.Transition:
                    undoRedoCommandName = LocalizationResources.GrafcetControllerChangesRemoveLink;
                    break;

                case GrafcetElementType.Link:
                case GrafcetElementType.Forcing:
                case GrafcetElementType.Operator:
                case GrafcetElementType.Comment:
                    undoRedoCommandName = LocalizationResources.GrafcetControllerChangesRemoveLink;
                    break;

                default:
                    // Unsupported types throw before a transaction is begun.
                    throw new NotSupportedException(string.Format("Unkown type {0}", elementToRemove.ElementType));
            }

            GrafcetControllerChanges.BeginGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id,
                                                             undoRedoCommandName);

            // EndGrafcetTransaction runs whether or not the removal succeeded, so a refused
            // removal still closes the transaction it opened.
            bool result = RemoveGrafcetElement(elementToRemove);

            GrafcetControllerChanges.EndGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id);

            return result;
        }

        /// <summary>
        /// Supprimer des elements de grafcet.
        /// </summary>
        /// <param name="elementsToRemove">Elements a supprimer.</param>
        public void RemoveElements(IList<IGrafcetElement> elementsToRemove)
        {
            if (elementsToRemove == null) { throw new ArgumentNullException("elementsToRemove"); }

            // Several elements share one transaction and one validation pass. A single element
            // goes through RemoveElement, which opens its own transaction. An empty list does
            // nothing.
            if (elementsToRemove.Count > 1)
            {
                GrafcetControllerChanges.BeginGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id,
                                                             LocalizationResources.GrafcetControllerChangesRemoveElements);

                foreach (IGrafcetElement element in elementsToRemove)
                {
                    // The result of each individual removal is ignored, so a refused element does
                    // not stop the rest.
                    RemoveGrafcetElement(element);
                }

                // Validation runs once, after all removals, instead of after each element.
                ValidateAllGrafcetController();

                GrafcetControllerChanges.EndGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id);

            }
            else if (elementsToRemove.Count == 1)
            {
                RemoveElement(elementsToRemove.First());
            }
        }

        /// <summary>
        /// Supprimer un lien entre deux elements.
        /// </summary>
        /// <param name="fromGrafcetElement">Element source.</param>
        /// <param name="toGrafcetElement">Element destination.</param>
        public void RemoveLink(IGrafcetElement fromGrafcetElement, IGrafcetElement toGrafcetElement)
        {
            GrafcetControllerChanges.BeginGrafcetTransaction(this.Pou.Elements.ToList(),
                                                             this.Pou.Id,
                                                             LocalizationResources.GrafcetControllerChangesDeleteLink);

            // toGrafcetElement must implement either the single-input or the multiple-input
            // interface, or the explicit cast below throws InvalidCastException.
            var inputGrafcetElement = toGrafcetElement as IGrafcetSingleInputElement;
            if (inputGrafcetElement != null)
            {
                // A single-input target loses its From link whatever it pointed to;
                // fromGrafcetElement is not compared.
                inputGrafcetElement.From = null;
            }
            else
            {
                IGrafcetMultipleInputsElement multipleInputElement = (IGrafcetMultipleInputsElement)toGrafcetElement;
                // A multiple-input target keeps its other sources; only fromGrafcetElement is
                // removed from its From list.
                multipleInputElement.From.Remove(fromGrafcetElement);
            }

            var outputGrafcetElement = fromGrafcetElement as IGrafcetSingleOutputElement;
            if (outputGrafcetElement != null)
            {
                // The source side follows the same rule: a single output is cleared, and a
                // multiple output drops only toGrafcetElement.
                outputGrafcetElement.To = null;
            }
            else
            {
                var outputMultipleElement = (IGrafcetMultipleOutputsElement)fromGrafcetElement;
                outputMultipleElement.To.Remove(toGrafcetElement);
            }

            // Both ends are refreshed only after both sides of the link are detached, so each sees
            // the final state.
            UpdateGrafcetElementLink(fromGrafcetElement);
            UpdateGrafcetElementLink(toGrafcetElement);
            GrafcetControllerChanges.EndGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id);
        }

        /// <summary>
        /// Supprimer un grafcet step.
        /// </summary>
        /// <param name="stepToRemove">Step a supprimer.</param>
        /// <returns>True si l'element a ete supprime.</returns>
        public bool RemoveStep(GrafcetNodeStep stepToRemove)
        {
            if (stepToRemove == null) { throw new ArgumentNullException("stepToRemove"); }

            // A refused step returns false with no drawing action started.
            if (CanRemoveStep(stepToRemove))
            {
                // This drawing action is paired with CallEndDrawAction just before the method
                // returns true.
                CallStartDrawAction(stepToRemove);

                if (stepToRemove.To != null)
                {
                    RemoveTo(stepToRemove);
                }

                if (stepToRemove.From != null)
                {
                    RemoveFrom(stepToRemove);
                }

                // Single requires exactly one controller whose Pou Id equals the step's
                // StepIlLadderPou Id, and throws if there is none or more than one.
                IlLadderController controller = _grafcetElementControllers.Single(c => c.Pou.Id == stepToRemove.StepIlLadderPou.Id);
                controller.UnsubscribeEvent();

                _grafcetElementControllers.Remove(controller);
                this.Pou.Elements.Remove(stepToRemove);
                // Debug messages tied to the step are discarded together with it.
                _debugMessageService.RemoveGrafcetMessages(stepToRemove);

                // Step removal revalidates the program and every grafcet controller; transition
                // and operator removal do not.
                ValidateProgram();
                ValidateAllGrafcetController();

                CallEndDrawAction(stepToRemove, false);

                return true;
            }
            else
            {
                return false;
            }


        }

        /// <summary>
        /// Supprimer un grafcet transition.
        /// </summary>
        /// <param name="transitionToRemove">Transition a supprimer.</param>
        /// <returns>True si l'element a ete supprime.</returns>
        public bool RemoveTransition(GrafcetTransition transitionToRemove)
        {
            if (transitionToRemove == null) { throw new ArgumentNullException("transitionToRemove"); }

            // A refused transition returns false with no drawing action started.
            if (CanRemoveTransition(transitionToRemove))
            {
                CallStartDrawAction(transitionToRemove);

                if (transitionToRemove.To != null)
                {
                    RemoveTo(transitionToRemove);
                }

                if (transitionToRemove.From != null)
                {
                    RemoveFrom(transitionToRemove);
                }

                // Unlike RemoveStep, the element is removed from Pou.Elements before its
                // controller is looked up; the lookup reads only the controller list.
                this.Pou.Elements.Remove(transitionToRemove);
                // The controller is matched through TransitionPou.Id, and Single throws unless
                // exactly one controller matches.
                IlLadderController controller = _grafcetElementControllers.Single(c => c.Pou.Id == transitionToRemove.TransitionPou.Id);
                controller.UnsubscribeEvent();
                _grafcetElementControllers.Remove(controller);
                _debugMessageService.RemoveGrafcetMessages(transitionToRemove);

                CallEndDrawAction(transitionToRemove, true);

                return true;
            }
            else
            {
                return false;
            }


        }

        /// <summary>
        /// Supprimer un operateur
        /// </summary>
        /// <param name="grafcetOperator">Operateur a detruire</param>
        /// <returns>resultat de la suppression</returns>
        public bool RemoveOperator(IGrafcetElement grafcetOperator)
        {
            if (grafcetOperator == null) { throw new ArgumentNullException("grafcetOperator"); }


            // Operators have no controller, so only their links and the element itself are
            // removed.
            if (CanRemoveOperator(grafcetOperator))
            {
                CallStartDrawAction(grafcetOperator);

                // Outgoing links are detached before incoming ones, in the same order as for steps
                // and transitions.
                if (grafcetOperator.To != null)
                {
                    RemoveTo(grafcetOperator);
                }

                if (grafcetOperator.From != null)
                {
                    RemoveFrom(grafcetOperator);
                }

                this.Pou.Elements.Remove(grafcetOperator);

                CallEndDrawAction(grafcetOperator, true);

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Move steps in the grafcet view.
        /// </summary>
        /// <param name="steps">Enumerable of steps to move.</param>
        /// <param name="newPositions">Destination positions of the steps.</param>
        public void MoveSteps(IList<GrafcetNodeStep> steps, IList<Point> newPositions)
        {
            // The recorded name depends on the count: one step gets the singular move name, and
            // two or more get the plural.
            GrafcetControllerChanges.BeginGrafcetTransaction(
                this.Pou.Elements.ToList(), this.Pou.Id, steps.Count > 1 ? LocalizationResources.GrafcetControllerChangesMoveSteps : LocalizationResources.GrafcetControllerChangesMoveStep);

            // Steps and positions are paired by index, so newPositions needs at least as many
            // entries as steps. For example, steps [A, B] with positions [(2,3), (5,1)] move A to
            // X=2, Y=3 and B to X=5, Y=1.
            for (int i = 0; i < steps.Count(); i++)
            {
                MoveStep(steps.ElementAt(i), newPositions.ElementAt(i).X, newPositions.ElementAt(i).Y);
            }

            GrafcetControllerChanges.EndGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id);
        }
    }
}
