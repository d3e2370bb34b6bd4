/*
 * Edits the Grafcet chart held by this controller. It links steps through Or/And operators,
 * inserts steps, swaps in a whole element list, removes elements and moves steps. Most public
 * edits run between GrafcetControllerChanges.BeginGrafcetTransaction and EndGrafcetTransaction,
 * each given a snapshot of Pou.Elements, so the edit is recorded as one change with a localized
 * description. The removal helpers first ask a CanRemove rule. They then detach links through
 * RemoveTo/RemoveFrom and drop the element from Pou.Elements, all inside
 * CallStartDrawAction/CallEndDrawAction. Steps and transitions also lose their entry in
 * _grafcetElementControllers and their debug messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.Grafcet
{
	public partial class GrafcetController : PouController
	{
		/// <summary>
		/// The junction is turned into a concrete step: the first step that
		/// GrafcetHelper.FindElementsTo returns for the destination is linked to source. Nothing
		/// happens if CanLinkStep refuses or the search finds no step.
		/// </summary>
		public void AddLinkStep(GrafcetNodeStep source, GrafcetOrJunction destination)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			if (destination == null)
			{
				throw new ArgumentNullException("destination");
			}
			if (CanLinkStep(source, destination))
			{
				IList<IGrafcetElement> list = GrafcetHelper.FindElementsTo(destination, GrafcetElementType.Step, true);
				if (list.Any<IGrafcetElement>())
				{
					AddLinkStep(source, list.First<IGrafcetElement>() as GrafcetNodeStep);
				}
			}
		}

		/// <summary>
		/// For an Or fork, the first step that FindElementsFrom returns for the fork becomes the
		/// link source, and the link is made step to step. If no step is found, nothing is linked.
		/// </summary>
		public void AddLink(GrafcetOrFork source, GrafcetNodeStep destination)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			if (destination == null)
			{
				throw new ArgumentNullException("destination");
			}
			if (CanLink(source, destination))
			{
				IList<IGrafcetElement> list = GrafcetHelper.FindElementsFrom(source, GrafcetElementType.Step, true);
				if (list.Any<IGrafcetElement>())
				{
					AddLinkStep(list.First<IGrafcetElement>() as GrafcetNodeStep, destination);
				}
			}
		}

		/// <summary>
		/// For an And fork, the first transition found from the fork is linked to the destination
		/// step through AddLinkTransition. No transition found means no link.
		/// </summary>
		public void AddLink(GrafcetAndFork source, GrafcetNodeStep destination)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			if (destination == null)
			{
				throw new ArgumentNullException("destination");
			}
			if (CanLink(source, destination))
			{
				IList<IGrafcetElement> list = GrafcetHelper.FindElementsFrom(source, GrafcetElementType.Transition, true);
				if (list.Any<IGrafcetElement>())
				{
					AddLinkTransition(list.First<IGrafcetElement>() as GrafcetTransition, destination);
				}
			}
		}
		
		/// <summary>
		/// Rebuilds the chart from the given list without recording a transaction. Existing child
		/// controllers are unsubscribed before being cleared so they stop handling events.
		/// Controllers are created only for steps and transitions; other element types get none.
		/// </summary>
		public void ReplacePouElements(IList<IGrafcetElement> newGrafcetElements)
		{
			if (newGrafcetElements == null)
			{
				throw new ArgumentNullException("newGrafcetElements");
			}
			foreach (PouController current in this._grafcetElementControllers)
			{
				current.UnsubscribeEvent();
			}
			this._grafcetElementControllers.Clear();
			this.Pou.Elements.Clear();
			foreach (IGrafcetElement current2 in newGrafcetElements)
			{
				GrafcetNodeStep grafcetNodeStep = current2 as GrafcetNodeStep;
				if (grafcetNodeStep != null)
				{
					StepPouController stepPouController = this.CreateController(grafcetNodeStep, false, false);
					// Each rung of the new step controller refreshes its position in the owning
					// Pou after creation.
					foreach (RungController current3 in stepPouController.Rungs)
					{
						current3.UpdatePositionInPou();
					}
				}
				GrafcetTransition grafcetTransition = current2 as GrafcetTransition;
				if (grafcetTransition != null)
				{
					this.CreateController(grafcetTransition, false, false);
				}
			}
			// Replaces the cleared collection with a new ObservableCollection filled from the
			// caller's list, so later changes to that list do not reach Pou.Elements.
			this.Pou.Elements = new ObservableCollection<IGrafcetElement>(newGrafcetElements);
		}
		
		public void InsertStep(GrafcetNodeStep grafcetElement, int row, int column)
		{
			if (grafcetElement == null)
			{
				throw new ArgumentNullException("grafcetElement");
			}
			// The new step and its link are made inside one transaction, so both are recorded as a
			// single insert-step change.
			if (this.CanInsertStep(grafcetElement, row, column))
			{
				GrafcetControllerChanges.BeginGrafcetTransaction(this.Pou.Elements.ToList<IGrafcetElement>(), this.Pou.Id, LocalizationResources.GrafcetControllerChangesInsertStep);
				GrafcetNodeStep grafcetNodeStep = this.AddStep(row, column);
				this.AddLinkStep(grafcetElement, grafcetNodeStep);
				GrafcetControllerChanges.EndGrafcetTransaction(this.Pou.Elements.ToList<IGrafcetElement>(), this.Pou.Id);
			}
		}
		
		/// <summary>
		/// Chooses the change description by element type: Step gets the remove-step text, while
		/// Transition and the Or, Fork, And and JunctionOr operators all share the remove-link
		/// text. Any other type throws NotSupportedException before a transaction is opened. The
		/// result of RemoveGrafcetElement is returned unchanged.
		/// </summary>
		public bool RemoveElement(IGrafcetElement elementToRemove)
		{
			string description;
			switch (elementToRemove.ElementType)
			{
			case GrafcetElementType.Step:
				description = LocalizationResources.GrafcetControllerChangesRemoveStep;
				break;
			case GrafcetElementType.Transition:
				description = LocalizationResources.GrafcetControllerChangesRemoveLink;
				break;
			case GrafcetElementType.Or:
			case GrafcetElementType.Fork:
			case GrafcetElementType.And:
			case GrafcetElementType.JunctionOr:
				description = LocalizationResources.GrafcetControllerChangesRemoveLink;
				break;
			default:
				throw new NotSupportedException(string.Format("Unkown type {0}", elementToRemove.ElementType));
			}
			GrafcetControllerChanges.BeginGrafcetTransaction(this.Pou.Elements.ToList<IGrafcetElement>(), this.Pou.Id, description);
			bool result = this.RemoveGrafcetElement(elementToRemove);
			GrafcetControllerChanges.EndGrafcetTransaction(this.Pou.Elements.ToList<IGrafcetElement>(), this.Pou.Id);
			return result;
		}

		public void RemoveElements(IList<IGrafcetElement> elementsToRemove)
		{
			if (elementsToRemove == null)
			{
				throw new ArgumentNullException("elementsToRemove");
			}
			// With several elements, one transaction wraps all removals, their individual results
			// are ignored, and all controllers are validated once at the end. For example,
			// removing three elements records a single remove-elements change.
			if (elementsToRemove.Count > 1)
			{
				GrafcetControllerChanges.BeginGrafcetTransaction(this.Pou.Elements.ToList<IGrafcetElement>(), this.Pou.Id, LocalizationResources.GrafcetControllerChangesRemoveElements);
				foreach (IGrafcetElement current in elementsToRemove)
				{
					this.RemoveGrafcetElement(current);
				}
				this.ValidateAllGrafcetController();
				GrafcetControllerChanges.EndGrafcetTransaction(this.Pou.Elements.ToList<IGrafcetElement>(), this.Pou.Id);
				return;
			}
			// A single element goes through RemoveElement, which records its own type-specific
			// description. An empty list does nothing and opens no transaction.
			if (elementsToRemove.Count == 1)
			{
				this.RemoveElement(elementsToRemove.First<IGrafcetElement>());
			}
		}
		
		public void RemoveLink(IGrafcetElement fromGrafcetElement, IGrafcetElement toGrafcetElement)
		{
			GrafcetControllerChanges.BeginGrafcetTransaction(this.Pou.Elements.ToList<IGrafcetElement>(), this.Pou.Id, LocalizationResources.GrafcetControllerChangesDeleteLink);
			// The target end of the link is cleared first. A single-input element loses its From,
			// while any other element is cast to a multiple-inputs element and the source is
			// removed from its From list. An element implementing neither interface throws
			// InvalidCastException.
			IGrafcetSingleInputElement grafcetSingleInputElement = toGrafcetElement as IGrafcetSingleInputElement;
			if (grafcetSingleInputElement != null)
			{
				grafcetSingleInputElement.From = null;
			}
			else
			{
				((IGrafcetMultipleInputsElement)toGrafcetElement).From.Remove(fromGrafcetElement);
			}
			// The source end is cleared in the same way, through To or the multiple-outputs To
			// list.
			IGrafcetSingleOutputElement grafcetSingleOutputElement = fromGrafcetElement as IGrafcetSingleOutputElement;
			if (grafcetSingleOutputElement != null)
			{
				grafcetSingleOutputElement.To = null;
			}
			else
			{
				((IGrafcetMultipleOutputsElement)fromGrafcetElement).To.Remove(toGrafcetElement);
			}
			// Both ends are refreshed after the link data has changed on each side.
			this.UpdateGrafcetElementLink(fromGrafcetElement);
			this.UpdateGrafcetElementLink(toGrafcetElement);
			GrafcetControllerChanges.EndGrafcetTransaction(this.Pou.Elements.ToList<IGrafcetElement>(), this.Pou.Id);
		}
		
		public bool RemoveStep(GrafcetNodeStep stepToRemove)
		{
			if (stepToRemove == null)
			{
				throw new ArgumentNullException("stepToRemove");
			}
			// If CanRemoveStep refuses, it returns false and nothing changes.
			if (this.CanRemoveStep(stepToRemove))
			{
				this.CallStartDrawAction(stepToRemove);
				// Outgoing links are detached before incoming ones, and only when present.
				if (stepToRemove.To != null)
				{
					this.RemoveTo(stepToRemove);
				}
				if (stepToRemove.From != null)
				{
					this.RemoveFrom(stepToRemove);
				}
				// The step's controller is found by matching its Pou Id to the step's
				// StepIlLadderPou Id. Single throws InvalidOperationException if no controller
				// matches or more than one does.
				PouController pouController = this._grafcetElementControllers.Single((PouController c) => c.Pou.Id == stepToRemove.StepIlLadderPou.Id);
				pouController.UnsubscribeEvent();
				this._grafcetElementControllers.Remove(pouController);
				this.Pou.Elements.Remove(stepToRemove);
				this._debugMessageService.RemoveGrafcetMessages(stepToRemove);
				// Program and controller validation run after the step and its controller are
				// gone, so the checks see the reduced chart.
				this.ValidateProgram();
				this.ValidateAllGrafcetController();
				this.CallEndDrawAction(stepToRemove, false);
				return true;
			}
			return false;
		}
		
		public bool RemoveTransition(GrafcetTransition transitionToRemove)
		{
			if (transitionToRemove == null)
			{
				throw new ArgumentNullException("transitionToRemove");
			}
			if (this.CanRemoveTransition(transitionToRemove))
			{
				this.CallStartDrawAction(transitionToRemove);
				if (transitionToRemove.To != null)
				{
					this.RemoveTo(transitionToRemove);
				}
				if (transitionToRemove.From != null)
				{
					this.RemoveFrom(transitionToRemove);
				}
				// Here the element leaves Pou.Elements before its controller, matched by
				// TransitionPou Id, is looked up and removed. True is passed to CallEndDrawAction,
				// unlike the false used for steps.
				this.Pou.Elements.Remove(transitionToRemove);
				PouController pouController = this._grafcetElementControllers.Single((PouController c) => c.Pou.Id == transitionToRemove.TransitionPou.Id);
				this._grafcetElementControllers.Remove(pouController);
				this._debugMessageService.RemoveGrafcetMessages(transitionToRemove);
				this.CallEndDrawAction(transitionToRemove, true);
				return true;
			}
			return false;
		}
		
		public bool RemoveOperator(IGrafcetElement grafcetOperator)
		{
			if (grafcetOperator == null)
			{
				throw new ArgumentNullException("grafcetOperator");
			}
			// Operators get no controller lookup, in line with ReplacePouElements creating
			// controllers only for steps and transitions.
			if (this.CanRemoveOperator(grafcetOperator))
			{
				this.CallStartDrawAction(grafcetOperator);
				if (grafcetOperator.To != null)
				{
					this.RemoveTo(grafcetOperator);
				}
				if (grafcetOperator.From != null)
				{
					this.RemoveFrom(grafcetOperator);
				}
				this.Pou.Elements.Remove(grafcetOperator);
				this.CallEndDrawAction(grafcetOperator, true);
				return true;
			}
			return false;
		}
		
		public void MoveSteps(IList<GrafcetNodeStep> steps, IList<Point> newPositions)
		{
			// The singular or plural description is chosen from the step count; for example, two
			// steps give the move-steps text. All moves form one change.
			GrafcetControllerChanges.BeginGrafcetTransaction(this.Pou.Elements.ToList<IGrafcetElement>(), this.Pou.Id, (steps.Count > 1) ? LocalizationResources.GrafcetControllerChangesMoveSteps : LocalizationResources.GrafcetControllerChangesMoveStep);
			// steps[i] moves to newPositions[i].X and Y. newPositions needs at least as many
			// entries as steps, or ElementAt throws ArgumentOutOfRangeException.
			for (int i = 0; i < steps.Count<GrafcetNodeStep>(); i++)
			{
				this.MoveStep(steps.ElementAt(i), newPositions.ElementAt(i).X, newPositions.ElementAt(i).Y);
			}
			GrafcetControllerChanges.EndGrafcetTransaction(this.Pou.Elements.ToList<IGrafcetElement>(), this.Pou.Id);
		}
	}
}
