using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Clipboard;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.Grafcet
{
	/// <summary>
	/// this class is the Grafcet pou controller.
	/// </summary>
	public partial class GrafcetController : PouController
	{
		/// <summary>
		/// Set or unset init sep
		/// </summary>
		/// <param name="grafcetNodeSteps">list of steps</param>
		public void SetOrUnsetInitSteps(IList<GrafcetNodeStep> grafcetNodeSteps)
		{
			if (grafcetNodeSteps == null)
			{
				throw new ArgumentNullException("grafcetNodeSteps");
			}

			foreach (GrafcetNodeStep grafcetNodeStep in grafcetNodeSteps)
			{
				// Each selected step flips its own flag, so a mixed selection ends up inverted
				// element by element rather than set to one value.
				grafcetNodeStep.IsInitialStep = !grafcetNodeStep.IsInitialStep;
			}

			ValidateGrafcetController();

			// Only the ids are recorded, and the toggle is applied before recording.
			GrafcetControllerChanges.SetOrUnsetInitStepTransaction(Pou.Id,
				grafcetNodeSteps.Select(e => e.Id).ToList());
		}

		/// <summary>
		/// Change step number action
		/// </summary>
		/// <param name="step">The selected step</param>
		/// <param name="newStepNumber">The new step number</param>
		public void ChangeStepNumber(GrafcetNodeStep step, int newStepNumber)
		{
			// Nothing happens when the number is unchanged, so no transaction is recorded and no
			// usage is touched.
			if (step.StepIlLadderPou.StepNumber != newStepNumber)
			{
				// The transaction is recorded while the step still holds its old number, before
				// any usage is changed.
				GrafcetControllerChanges.ChangeStepNumberTransaction(step, Pou.Id, newStepNumber);
				
				// remove step usage in Plc Library step list
				GrafcetStep stepToRemove = GrafcetHelper.GetStep(step.StepIlLadderPou.StepNumber);
				
				// The old number may have no library entry; in that case only the new definition
				// is added.
				if (stepToRemove != null)
				{
					stepToRemove.RemoveDefinition(step.StepIlLadderPou);
					
					//Refresh usages
					DescriptorUsageHelper.UpdateGrafcetStepUsage(step, stepToRemove.Address, false);
				}

				// add step usage in Plc Library step list
				step.StepIlLadderPou.StepNumber = newStepNumber;
				// The number is assigned before the lookup, so the definition added below carries
				// the new number.
				GrafcetStep stepToAdd = GrafcetHelper.GetStep(newStepNumber);
				
				if (stepToAdd != null)
				{
					stepToAdd.AddDefinition(step.StepIlLadderPou);
					
					//Update usages
					DescriptorUsageHelper.UpdateGrafcetStepUsage(step, stepToAdd.Address, true);
				}

				//Revalidate pou and all project
				ValidateProgram();
				// Other chart controllers are revalidated too, since step numbers are shared
				// through the library step list.
				ValidateAllGrafcetController();
			}
		}

		/// <summary>
		/// Navigate to object command can execute.
		/// </summary>
		/// <returns>if goes to POU associated with transition or step can be executed</returns>
		public bool NavigateToObjectCommandCanExecute()
		{
			if (AttachedGrafcetView != null)
			{
				IList<IGrafcetElement> selectedElements = AttachedGrafcetView.GetSelectedElements();

				// Navigation needs exactly one selected element; an empty or multiple selection
				// disables it.
				if (selectedElements.Count() == 1)
				{
					if (selectedElements.First().ElementType == GrafcetElementType.Step ||
						selectedElements.First().ElementType == GrafcetElementType.Transition)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Navigate to object command execute.
		/// </summary>
		public void NavigateToObjectCommandExecute()
		{
			if (NavigateToObjectCommandCanExecute())
			{
				IList<IGrafcetElement> selectedElements = AttachedGrafcetView.GetSelectedElements();

				if (selectedElements.Count() == 1)
				{
					IGrafcetElement element = selectedElements.First();

					//select new pou controller
					IProgramWorkspaceController programWorkspaceController =
						ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();

					if (element.ElementType == GrafcetElementType.Step)
					{
						// For steps the controller is selected even when the cast gives null,
						// unlike the transition case.
						IlLadderController newPouController = programWorkspaceController.GetPouController(
							((GrafcetNodeStep)element).StepIlLadderPou) as IlLadderController;
						programWorkspaceController.SelectedPouController = newPouController;
					}
					else if (element.ElementType == GrafcetElementType.Transition)
					{
						IlLadderController newPouController = programWorkspaceController.GetPouController(
							((GrafcetTransition)element).TransitionPou) as IlLadderController;

						if (newPouController != null)
						{
							// A transition is opened on its first rung, so its controller must
							// have at least one rung.
							newPouController.SelectedRung = newPouController.Rungs.First();
							programWorkspaceController.SelectedPouController = newPouController;

						}
					}
				}
			}
		}

		/// <summary>
		/// Copy transition command can be executed
		/// </summary>
		/// <returns>return true if can be executed, false if can't</returns>
		public bool CopyTransitionRungContentCommandCanExecute()
		{
			bool canExecute = ApplicationContext.CanEditConfiguration && !CurrentProject.IsPasswordLocked &&
				AttachedGrafcetView != null &&
				AttachedGrafcetView.GetSelectedElements().Count() == 1 &&
				AttachedGrafcetView.GetSelectedElements().All(e => e is GrafcetTransition);
			return canExecute;
		}

		/// <summary>
		/// Copy transition command execute
		/// </summary>
		public void CopyTransitionRungContentCommandExecute()
		{
			if (CopyTransitionRungContentCommandCanExecute())
			{
				//Copy transition rung to clipboard
				IlLadderPou transitionPou = AttachedGrafcetView.GetSelectedElements().OfType<GrafcetTransition>().First().TransitionPou;

				TransitionPouController ilLadderControllerOfTransition =
					ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().GetPouController(transitionPou.Id)
					as TransitionPouController;

				if (ilLadderControllerOfTransition != null)
				{
					// Only the first rung of the transition is copied.
					ClipboardHelper<RungEntity>.SetXmlDataToClipboard(
						transitionPou.RungEntities.First());
				}
			}
		}

		/// <summary>
		/// Replace transition command can be executed.
		/// </summary>
		/// <returns>true if replace transition command can be executed</returns>
		public bool ReplaceTransitionRungContentCommandCanExecute()
		{
			bool canExecute = ApplicationContext.CanEditConfiguration && !CurrentProject.IsPasswordLocked &&
				AttachedGrafcetView != null &&
				AttachedGrafcetView.GetSelectedElements().Count() == 1 &&
				AttachedGrafcetView.GetSelectedElements().All(e => e is GrafcetTransition);

			if (!canExecute)
			{
				return false;
			}

			// An empty clipboard, or one without rung data, yields null and disables the command.
			RungEntity rungFromClipboard = ClipboardHelper<RungEntity>.GetXmlDataFromClipboard();

			if (rungFromClipboard == null)
			{
				return false;
			}

			// A rung is accepted as transition content only if it has an ENDT instruction line or,
			// failing that, an EndT ladder element.
			if (!rungFromClipboard.InstructionLines.Any(il => il.InstructionLine.Equals("ENDT")))
			{
				return rungFromClipboard.LadderElements.Any(l => l.ElementType == ProgramElementTypes.EndT);
			}

			return true;
		}

		/// <summary>
		/// Replace transition command execute.
		/// </summary>
		public void ReplaceTransitionRungContentCommandExecute()
		{
			if (ReplaceTransitionRungContentCommandCanExecute())
			{
				IlLadderPou transitionPou = AttachedGrafcetView.GetSelectedElements().OfType<GrafcetTransition>().First().TransitionPou;

				TransitionPouController ilLadderControllerOfTransition =
					ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().GetPouController(transitionPou.Id)
					as TransitionPouController;

				if (ilLadderControllerOfTransition != null)
				{
					//Disable undo manager because this action is a follow of paste transition pou
					bool isTransactionActive = ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable;
					// The paste runs as one grouped change; the previous enabled state of the
					// transaction manager is captured first so it can be restored after each
					// internal edit.
					GrafcetControllerChanges.BeginPasteTransitionContentPou();

					//Keep transition rung 
					IlLadderPou oldTransitionPou = new IlLadderPou(transitionPou, transitionPou.Id);

					int rungIndex = oldTransitionPou.RungEntities.First().RungIndex;
					string rungName = oldTransitionPou.RungEntities.First().Name;

					//Delete transition rung
					IProgramWorkspaceController programWorkspaceController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();
					programWorkspaceController.SelectedPouController = ilLadderControllerOfTransition;
					// Recording is switched off only around the delete and the add, so those
					// internal edits are not recorded as separate undo steps; PasteTransitionPou
					// records the whole replacement instead.
					ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
					ilLadderControllerOfTransition.DeleteAllRungs(false);
					ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = isTransactionActive;
					// to force the update of the document :
					programWorkspaceController.SelectedPouController = ilLadderControllerOfTransition;

					//Check maximum column index of rung about to paste
					IlLadderPou newIlLadderPou = new IlLadderPou();
					// The clipboard is read again to get a new rung instance rather than the one
					// read by the can-execute check.
					RungEntity newRung = ClipboardHelper<RungEntity>.GetXmlDataFromClipboard();
					newIlLadderPou.RungEntities.Add(newRung);

					// The column count is sized to the pasted rung before it is added, so the rung
					// fits the editor grid.
					ilLadderControllerOfTransition.ColumnCount = ProgramWorkspaceController.FindIlLadderPouMaxColumn(newIlLadderPou);

					//Add previous transition rung
					//Disable undo manager because this action is a follow of paste transition pou	
					
					ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;

					// The pasted rung takes the index and name of the rung it replaces, so the
					// transition keeps its rung identity.
					newRung.RungIndex = rungIndex;
					newRung.Name = rungName;
					ilLadderControllerOfTransition.AddNewRung(newRung, 0, false);
					
					ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = isTransactionActive;
					ValidateProgram();

					GrafcetControllerChanges.PasteTransitionPou(oldTransitionPou, ilLadderControllerOfTransition.Pou);
					
					// Selection goes back to this chart editor before the grouped change is
					// closed.
					programWorkspaceController.SelectedPouController = this;
					GrafcetControllerChanges.EndPasteTransitionPou();
				}
			}
		}

		/// <summary>
		/// Insert column command can be executed
		/// </summary>
		/// <param name="currentRow">the current row</param>
		/// <param name="currentColumn">the current column</param>
		/// <returns>return true if it's possible to execute insert a column into grafcet pou, false otherwise</returns>
		public bool InsertColumnCommandCanExecute(int currentRow, int currentColumn)
		{
			// Only cells 0 to 31 in both directions are accepted; the same bound of 32 limits how
			// far elements can be shifted right.
			bool canExecute = ApplicationContext.CanEditConfiguration && !CurrentProject.IsPasswordLocked &&
				currentRow >= 0 && currentRow < 32 && currentColumn >= 0 && currentColumn < 32;

			if (!canExecute)
			{
				return false;
			}

			//Find all steps with column >= current column.
			var stepsToReplace = Pou.Elements.OfType<GrafcetNodeStep>().Where(s => s.Column >= currentColumn).ToList();

			//Find all transitions with column >= current column
			var transitionToReplace = Pou.Elements.OfType<GrafcetTransition>().Where(s => s.Column >= currentColumn).ToList();

			//Find maximum column of all Grafcet elements
			if (stepsToReplace.Any())
			{
				// Only elements at or right of the current column move, so only their maximum
				// matters. Example: current column 3 and the rightmost step at column 30 gives 31,
				// which is still below 32, so the insert is allowed; a step at column 31 would
				// give 32 and block it.
				int maxColumn = stepsToReplace.Select(s => s.Column).Max();

				if (transitionToReplace.Any())
				{
					maxColumn = System.Math.Max(maxColumn, transitionToReplace.Select(s => s.Column).Max());
				}

				//Check if Grafcet editor can insert column
				return (maxColumn + 1 < 32);
			}

			// When no step sits at or right of the current column the insert is refused, even if
			// transitions do.
			return false;
		}
	}
}
