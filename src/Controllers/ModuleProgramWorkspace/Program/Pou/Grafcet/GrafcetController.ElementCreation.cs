/*
 * Creates and lays out Grafcet steps and transitions and builds the ladder sub-controllers that
 * edit their bodies. Inserting a step below the selected one runs inside a Grafcet transaction
 * that records the element list before and after the edit, and it rewires the links so the new
 * step takes over the selected step's outgoing link. Transition placement looks for a column on
 * the grid that no other transition on that row and no sibling branch uses. CreateController
 * builds a step or transition controller, gives each transition rung the lowest free index, and
 * adds the controller to _grafcetElementControllers.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Microsoft.Practices.ServiceLocation;

	using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
	using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
	using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
	using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
	using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
	using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
	using JaldeMex.Automation.SoMachineBasic.Entities.Program;
	using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
	using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
	using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
	using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram;


	public partial class GrafcetController : PouController
	{
		/// <summary>
		/// Inserts a new step directly under the selected step, so the chain becomes selected step,
		/// new step, then whatever the selected step used to point to.
		/// </summary>
		public void InsertStepBellowCommandExecute()
		{
			if (this.InsertStepBellowCommandCanExecute() == false)
			{
				return;
			}

			// The placeholder step at -1 coordinates is only passed to CallStartDrawAction and
			// CallEndDrawAction, which bracket the whole edit.
			GrafcetNodeStep drawStep = new GrafcetNodeStep(-1, -1, -1);
			this.CallStartDrawAction(drawStep);

			GrafcetControllerChanges.BeginGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id, LocalizationResources.GrafcetControllerChangesInsertStepBellow);
			GrafcetNodeStep step = this.AttachedGrafcetView.GetSelectedElements().First() as GrafcetNodeStep;

			// InsertCellCommandExecute may change the selected step's Row and Column, so the
			// values read first are written back and the step stays where it was.
			int row = step.Row;
			int column = step.Column;
			this.InsertCellCommandExecute(row, column);
			step.Row = row;
			step.Column = column;

			// Scans down from the row under the step until a free cell is found in the same
			// column. For example, if rows 4 and 5 are taken, the new step goes to row 6.
			int rowTemp = row + 1;
			while (!this.IsCellFree(rowTemp, column))
			{
				++rowTemp;
			}

			GrafcetNodeStep newStep = this.AddStep(rowTemp, column);
			// The element after the step must have its input switched from the old step to the new
			// one. A single-input element gets its From replaced, while a multi-input element gets
			// the old step removed from its From list and the new step added.
			if (step.To != null)
			{
				if (step.To is IGrafcetSingleInputElement)
				{
					((IGrafcetSingleInputElement)step.To).From = newStep;
				}
				else
				{
					((IGrafcetMultipleInputsElement)step.To).From.Remove(step);
					((IGrafcetMultipleInputsElement)step.To).From.Add(newStep);
				}
			}

			// step.To has to be copied to newStep before it is cleared, otherwise the link to the
			// following element would be lost.
			newStep.To = step.To;
			step.To = null;

			this.AddLinkStep(step, newStep);
			GrafcetControllerChanges.EndGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id);

			this.CallEndDrawAction(drawStep, false);
		}

		protected override void BuildPouViewModel()
		{
			this._pouViewModel = new GrafcetPouViewModel(this.Pou);
			this.PouViewModel.Renaming += this.PouViewModelOnRenaming;
			this.PouViewModel.RenamingComment += this.PouViewModelOnRenamingComment;
		}

		/// <summary>
		/// Reacts only to IsConnected changes. Monitoring restarts only when the application is
		/// connected and this POU is selected. Any other state stops monitoring.
		/// </summary>
		private void ApplicationContextOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName != "IsConnected")
			{
				return;
			}

			if (this.ApplicationContext.IsConnected && this.IsSelected)
			{
				this.UpdateMonitoredDescriptors();
			}
			else
			{
				this.StopMonitoring();
			}
		}

		private GrafcetTransition CreateTransition(int row, int column)
		{
			GrafcetTransition transition = new GrafcetTransition(row, column);
			this.UpdateTransitionLocation(transition, row, column);
			return transition;
		}

		/// <summary>
		/// Puts the transition at (row, column), or at the nearest free column on that row if the
		/// cell is taken. A column of -1 is kept as it is.
		/// </summary>
		public void UpdateTransitionLocation(GrafcetTransition transition, int row, int column)
		{
			int index = column;
			bool isOutGrid = false;
			if (index != -1)
			{
				// Collects the columns of the other transitions on this transition's row that
				// share its OR fork or OR junction. These columns are avoided like occupied cells.
				List<int> columns = new List<int>();
				GrafcetOrFork orFork = transition.From as GrafcetOrFork;
				if (orFork != null)
				{
					columns.AddRange(GrafcetHelper.FindElementsTo(orFork, GrafcetElementType.Transition, true).OfType<GrafcetTransition>().Where(t => t.Row == transition.Row && t.Id != transition.Id).Select(s => s.Column).ToList());
				}

				GrafcetOrJunction orJunction = transition.To as GrafcetOrJunction;
				if (orJunction != null)
				{
					columns.AddRange(GrafcetHelper.FindElementsFrom(orJunction, GrafcetElementType.Transition, true).OfType<GrafcetTransition>().Where(t => t.Row == transition.Row && t.Id != transition.Id).Select(s => s.Column).ToList());
				}

				if (this.Pou.Elements.OfType<GrafcetTransition>().Any(t => t.Row == row && t.Column == column && !transition.Equals(t)) || columns.Contains(column))
				{
					// si le chemin du haut ou bas est exploitable, nous l'utilisons
					bool directionTop = true;
					// When both ends are linked, counts the linked steps on each side of the
					// column. The side with more steps decides which neighbour is tried first, and
					// a tie counts as the left side.
					if (transition.To != null && transition.From != null)
					{
						var topSteps = GrafcetHelper.FindElementsTo(transition.To, GrafcetElementType.Step, true).OfType<GrafcetNodeStep>().Select(s => s.Column).ToList();
						var bottomSteps = GrafcetHelper.FindElementsFrom(transition.From, GrafcetElementType.Step, true).OfType<GrafcetNodeStep>().Select(s => s.Column).ToList();

						var steps = topSteps.Concat(bottomSteps).ToList();

						var oddStepsRight = steps.Where(c => c > column).ToList();
						var oddStepsLeft = steps.Where(c => c < column).ToList();

						directionTop = oddStepsLeft.Count() >= oddStepsRight.Count();
					}

					bool isFinished = false;
					// Each pass tries column - gap first and then column + gap, with the gap
					// growing by one step each time. For example, at column 5 with a positive gap,
					// column 4 is tried first, and if it is blocked, column 6 is taken if it is
					// free. A negative gap swaps the two sides.
					int gap = directionTop ? 1 : -1;
					while (!isFinished)
					{
						if (this.Pou.Elements.OfType<GrafcetTransition>().Any(t => t.Row == row && t.Column == column - gap && !transition.Equals(t)) ||
							column - gap < 0 || column - gap > 31 ||
							columns.Contains(column - gap))
						{
							if (!this.Pou.Elements.OfType<GrafcetTransition>().Any(t => t.Row == row && t.Column == column + gap && !transition.Equals(t)) &&
							column + gap >= 0 && column + gap <= 31 &&
							!columns.Contains(column + gap))
							{
								isFinished = true;
								index = column + gap;
							}
						}
						else
						{
							isFinished = true;
							index = column - gap;
						}

						// Columns outside 0 to 31 are off the grid. Once both candidates are off
						// the grid, the search gives up on this row.
						if ((column - gap < 0 || column - gap > 31) && (column + gap < 0 || column + gap > 31))
						{
							isOutGrid = true;
							break;
						}

						gap = directionTop ? gap + 1 : gap - 1;
					}
				}
			}

			if (isOutGrid)
			{
				// Runs the same search again one row lower.
				this.UpdateTransitionLocation(transition, row + 1, column);
			}
			else
			{
				transition.Column = index;
				transition.Row = row;
			}
		}

		/// <summary>
		/// Returns the smallest rung index, starting at 0, that no rung of any registered
		/// transition controller uses. For example, if indexes 0, 1 and 3 are used, the result is
		/// 2.
		/// </summary>
		private int GetNextTransitionIndex()
		{
			int index = 0;
			if (this._grafcetElementControllers.OfType<TransitionPouController>().Any())
			{
				bool isFinished = false;
				while (!isFinished)
				{
					if (this._grafcetElementControllers.OfType<TransitionPouController>().All(t => t.Rungs.All(r => r.Entity.RungIndex != index)))
					{
						isFinished = true;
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
		/// Builds the ladder controller for a step or transition body and registers it in
		/// _grafcetElementControllers. For any other element type it returns null.
		/// </summary>
		private StepPouController CreateController(IGrafcetElement grafcetElement, bool addDefaultRung, bool usedInReport = false, bool displaySymbolsComments = true)
		{
			IProgramWorkspaceController workspaceController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();

			GrafcetNodeStep step = grafcetElement as GrafcetNodeStep;
			if (step != null)
			{
				// The ladder column count comes from user data before the controller is built. For
				// steps, the rung indexes are also renumbered first.
				step.StepIlLadderPou.ColumnCount = UserDataHelper.RetrieveLadderColumnCount();

				step.StepIlLadderPou.UpdateRungIndexes();

				var controller = (StepPouController)PouController.Create(PouType.Step, step.StepIlLadderPou, this, usedInReport);
				controller.AttachedView = workspaceController.AttachedView;

				this._grafcetElementControllers.Add(controller);

				/* Switch of controller mode to symbol/comment */
				if (displaySymbolsComments && !this._isStaticController)
				{
					controller.DisplaySymbols = true;
					controller.DisplayComments = true;
				}

				int column = ProgramWorkspaceController.FindIlLadderPouMaxColumn(step.StepIlLadderPou);
				ProgramWorkspaceController.UpdateIlLadderPouMaxColumn(controller, column);

				return controller;
			}

			GrafcetTransition transition = grafcetElement as GrafcetTransition;
			if (transition != null)
			{
				transition.TransitionPou.ColumnCount = UserDataHelper.RetrieveLadderColumnCount();

				// A transition controller is created with PouType.Transition and handled through
				// the StepPouController type, with IsTransitionPou marking it.
				var controller = (StepPouController)PouController.Create(PouType.Transition, transition.TransitionPou, this, usedInReport);
				controller.AttachedView = workspaceController.AttachedView;
				controller.IsTransitionPou = true;

				if (addDefaultRung)
				{
					// Undo recording and undo-stack clearing are switched off while the default
					// rung is built, and their earlier values are put back at the end.
					bool previousTransactionState = ServiceLocator.Current.GetInstance<ITransactionManager>().CanClearUndoStack;
					bool previousUndoRedoState = ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable;
					ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
					ServiceLocator.Current.GetInstance<ITransactionManager>().CanClearUndoStack = false;
					// The index is computed before this controller is added to the list, so its
					// own rungs can't block an index.
					int index = this.GetNextTransitionIndex();
					controller.AddNewRung(null, 0, false, true);

					controller.SelectedRung.Entity.RungIndex = index;
					// The default name uses index + 1, so index 0 gives the name numbered 1.
					controller.SelectedRung.Entity.Name = string.Format(LocalizationResources.GrafcetTransitionDefaultName, index + 1);
					this._grafcetElementControllers.Add(controller);

					// The default rung is a normally open contact on the left and an output on the
					// right. Each element leaves the floating state right after it is placed, and
					// the neighbourhood links are refreshed from the contact.
					var contact = controller.SelectedRung.AddNewElement(new LadderProgramElement(ProgramElementTypes.ContactNO), Connections.Left, false);
					controller.SwitchFloatingState(false);

					controller.SelectedRung.AddNewElement(new LadderProgramElement(ProgramElementTypes.Output), Connections.Right, false);
					controller.SwitchFloatingState(false);

					controller.SelectedRung.LadderElements.UpdateNeighbourhood(contact);
					controller.UnselectAllLadderItems();
					ServiceLocator.Current.GetInstance<ITransactionManager>().CanClearUndoStack = previousTransactionState;
					ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = previousUndoRedoState;
				}
				else
				{
					// Without a default rung, the existing first rung is renumbered to the next
					// free index, which is again computed before this controller is registered.
					controller.Rungs.First().Entity.RungIndex = this.GetNextTransitionIndex();
					this._grafcetElementControllers.Add(controller);
				}

				/* Switch of controller mode to symbol/comment */
				if (displaySymbolsComments && !this._isStaticController)
				{
					controller.DisplaySymbols = true;
					controller.DisplayComments = true;
				}

				int column = ProgramWorkspaceController.FindIlLadderPouMaxColumn(transition.TransitionPou);
				ProgramWorkspaceController.UpdateIlLadderPouMaxColumn(controller, column);

				return controller;
			}

			return null;
		}
	}
}
