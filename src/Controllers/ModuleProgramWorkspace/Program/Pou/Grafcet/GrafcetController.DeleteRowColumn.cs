/*
 * Provides commands to delete a column or row and to insert a step above the selected step in a
 * Grafcet grid kept in Pou.Elements. Each execute method first reruns its can-execute check. It
 * then wraps its edits in CallStartDrawAction/CallEndDrawAction and a GrafcetControllerChanges
 * transaction, which receives the element list before and after the change. Deleting a column or
 * row moves every step and transition beyond it back by one. Inserting a step places a new step
 * and splices it between the selected step and its predecessor.
 */
using Elau.Netmanage.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.CommonUtility;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Registration.SeRegistrationService;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet
{
	public partial class GrafcetController : PouController
	{
		#region Public and protected methods

		/// <summary>
		/// Elements exactly at currentColumn are not moved. Only columns currentColumn+1 through
		/// the highest used column shift left by one, which closes the gap.
		/// </summary>
		public void DeleteColumnCommandExecute(int currentRow, int currentColumn)
		{
            if (DeleteColumnCommandCanExecute(currentRow, currentColumn))
            {
                var steps = Pou.Elements.OfType<GrafcetNodeStep>().Where(s => s.Column >= currentColumn).ToList();
                var transitions = Pou.Elements.OfType<GrafcetTransition>().Where(s => s.Column >= currentColumn).ToList();
                var maxColumn = 0;

                if (steps.Any())
                {
                    // This holds the highest column in use at or right of
                    // currentColumn. It stays 0 when nothing lies there, and the shift loop then
                    // runs until the counter wraps, so this path relies on the can-execute check.
                    maxColumn = steps.Select(s => s.Column).Max();
                }
                if (transitions.Any())
                {
                    maxColumn = Math.Max(maxColumn, transitions.Select(s => s.Column).Max());
                }

                // The step built with -1 arguments is only handed to the draw calls and is never
                // added to Pou.Elements here.
                var drawStep = new GrafcetNodeStep(-1, -1, -1);
                CallStartDrawAction(drawStep);
                // The list passed here is the state before any move, and the one passed to
                // EndGrafcetTransaction is the state after the whole shift loop.
                GrafcetControllerChanges.BeginGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id, JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.GrafcetControllerChangesDeleteColumn);
                // Columns are visited in ascending order and re-queried on each pass, so an
                // element already moved from column i to i-1 is not picked up again. Example:
                // currentColumn 2 with elements at columns 3 and 5 gives maxColumn 5, and passes
                // 3, 4 and 5 move those elements to columns 2 and 4.
                for (int i = currentColumn + 1; i != maxColumn + 1; i++)
                {
                    var movingSteps = this.Pou.Elements.OfType<GrafcetNodeStep>().Where(s => s.Column == i).ToList();
                    foreach (var step in movingSteps)
                    {
                        step.Column -= 1;
                    }
                    var movingTransitions = this.Pou.Elements.OfType<GrafcetTransition>().Where(s => s.Column == i).ToList();
                    foreach (var transition in movingTransitions)
                    {
                        transition.Column -= 1;
                    }
                }
                
                GrafcetControllerChanges.EndGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id);
                CallEndDrawAction(drawStep, false);

            }
		}

		/// <summary>
		/// Returns true only when editing is allowed, both indices lie inside the grid limits,
		/// currentRow holds no step or transition, and at least one element lies below it. Example:
		/// elements on rows 1 and 4 allow deleting row 2 or 3, but not row 4 (occupied) or row 5
		/// (nothing below).
		/// </summary>
		public bool DeleteRowCommandCanExecute(int currentRow, int currentColumn)
		{
			bool isValid = ApplicationContext.CanEditConfiguration && currentRow >= 0 && currentRow < GrafcetConstants.MaxGrafcetRow && currentColumn >= 0 && currentColumn < GrafcetConstants.MaxGrafcetColumn;
			if (!isValid)
			{
				return false;
			}

			var steps = this.Pou.Elements.OfType<GrafcetNodeStep>().ToList();
			var transitions = this.Pou.Elements.OfType<GrafcetTransition>().ToList();

			// Requiring an element below currentRow keeps maxRows in the execute method above
			// currentRow, so its shift loop reaches its end value.
			if (steps.Any(s => s.Row > currentRow) || transitions.Any(s => s.Row > currentRow))
			{
				return steps.All(s => s.Row != currentRow) && transitions.All(s => s.Row != currentRow);
			}

			return false;
		}

		public void DeleteRowCommandExecute(int currentRow, int currentColumn)
		{
			if (this.DeleteRowCommandCanExecute(currentRow, currentColumn))
			{
				var steps = this.Pou.Elements.OfType<GrafcetNodeStep>().Where(s => s.Row >= currentRow).ToList();
				var transitions = this.Pou.Elements.OfType<GrafcetTransition>().Where(s => s.Row >= currentRow).ToList();
				int maxRows = 0;

				if (steps.Any())
				{
					maxRows = steps.Select(s => s.Row).Max();
				}
				if (transitions.Any())
				{
					maxRows = Math.Max(maxRows, transitions.Select(s => s.Row).Max());
				}

				var drawStep = new GrafcetNodeStep(-1, -1, -1);
				CallStartDrawAction(drawStep);
				GrafcetControllerChanges.BeginGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id, JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.GrafcetControllerChangesDeleteRow);
				// Works like the column shift: each row from currentRow+1 to maxRows moves up by
				// one, and the per-pass re-query keeps moved elements from moving twice.
				for (int i = currentRow + 1; i != maxRows + 1; i++)
				{
					var movingSteps = this.Pou.Elements.OfType<GrafcetNodeStep>().Where(s => s.Row == i).ToList();
					foreach (var step in movingSteps)
					{
						step.Row -= 1;
					}
					var movingTransitions = this.Pou.Elements.OfType<GrafcetTransition>().Where(s => s.Row == i).ToList();
					foreach (var transition in movingTransitions)
					{
						transition.Row -= 1;
					}
				}
				GrafcetControllerChanges.EndGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id);
				CallEndDrawAction(drawStep, false);
			}
		}

		public bool InsertStepAboveCommandCanExecute()
		{
			return CanInsertStep();
		}

		public void InsertStepAboveCommandExecute()
		{
			if (InsertStepAboveCommandCanExecute())
			{
				var drawStep = new GrafcetNodeStep(-1, -1, -1);
				CallStartDrawAction(drawStep);
				GrafcetControllerChanges.BeginGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id,
					JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.GrafcetControllerChangesInsertStepAbove);

				// The can-execute check guarantees exactly one selected element and that it is a
				// step.
				var selectedStep = this.AttachedGrafcetView.GetSelectedElements().First() as GrafcetNodeStep;
				var row = selectedStep.Row;
				var column = selectedStep.Column;
				InsertCellCommandExecute(row, column);

				var availableRow = row;
				// Scans downward from the selected step's original row for the first free cell in
				// that column, and the new step goes there.
				while (!IsCellFree(availableRow, column))
				{
					availableRow++;
				}
				var newStep = AddStep(availableRow, column);

				// Redirects the predecessor's output from the selected step to the new step. A
				// single output is overwritten, while a multiple-output list swaps the entry; any
				// predecessor that is not single-output is cast as multiple-output.
				if (selectedStep.From != null)
				{
					if (selectedStep.From is IGrafcetSingleOutputElement)
					{
						((IGrafcetSingleOutputElement)selectedStep.From).To = newStep;
					}
					else
					{
						((IGrafcetMultipleOutputsElement)selectedStep.From).To.Remove(selectedStep);
						((IGrafcetMultipleOutputsElement)selectedStep.From).To.Add(newStep);
					}
				}
				// The new step takes over From before it is cleared on the selected step.
				// AddLinkStep then links the new step to the selected step, so the selected step
				// follows it.
				newStep.From = selectedStep.From;
				selectedStep.From = null;

				AddLinkStep(newStep, selectedStep);
				GrafcetControllerChanges.EndGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id);
				CallEndDrawAction(drawStep, false);
			}
		}

		private bool CanInsertStep()
		{
			if (!ApplicationContext.CanEditConfiguration || this.AttachedGrafcetView == null ||
				this.AttachedGrafcetView.GetSelectedElements().Count() != 1)
			{
				return false;
			}
			var selectedStep = this.AttachedGrafcetView.GetSelectedElements().First() as GrafcetNodeStep;
			// The && order matters here: selectedStep is null-checked before
			// InsertCellCommandCanExecute reads its Row and Column.
			return GrafcetHelper.GetFirstAvailableStep(null).HasValue && selectedStep != null
				   && InsertCellCommandCanExecute(selectedStep.Row, selectedStep.Column);
		}

		/// <summary>
		/// Uses the same checks as inserting a step above.
		/// </summary>
		public bool InsertStepBellowCommandCanExecute()
		{
            return CanInsertStep();
		}

		#endregion
	}
}
