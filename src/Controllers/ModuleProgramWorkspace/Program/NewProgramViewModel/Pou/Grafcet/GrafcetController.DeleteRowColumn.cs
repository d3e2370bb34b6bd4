/*
 * Deletes an empty row or column of a Grafcet chart by moving every step and transition past it
 * back by one cell, and decides when a row may be deleted. Each execute method first re-checks its
 * can-execute rule and finds the furthest occupied row or column beyond the cursor. It then shifts
 * elements inside a begin/end change transaction, which gets the element list before and after the
 * shift. The transaction is itself wrapped in start and end draw calls. Elements on the selected
 * row or column are not moved; the shift reuses that cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Variables;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel;
using JaldeMex.Automation.SoMachineBasic.Business.DataAccess;
using System.Windows;
using JaldeMex.Automation.SoMachineBasic.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Business.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Display.Helpers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonControls.MiniMap;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.Grafcet
{
    public partial class GrafcetController : PouController
    {
        public void DeleteColumnCommandExecute(int currentRow, int currentColumn)
        {
            if (this.DeleteColumnCommandCanExecute(currentRow, currentColumn))
            {
                // Only elements strictly to the right of the cursor column are gathered, and their
                // largest Column sets where the shift loop stops.
                List<GrafcetNodeStep> stepsToDelete = this.Pou.Elements.OfType<GrafcetNodeStep>().Where(s => s.Column > currentColumn).ToList();
                List<GrafcetTransition> transitionsToDelete = this.Pou.Elements.OfType<GrafcetTransition>().Where(s => s.Column > currentColumn).ToList();

                //calculate the number of new columns
                //the number of columns can change only when we are on the last column
                int actualCount = 0;
                if (stepsToDelete.Any())
                {
                    actualCount = stepsToDelete.Select(s => s.Column).Max();
                }

                if (transitionsToDelete.Any())
                {
                    actualCount = Math.Max(actualCount, transitionsToDelete.Select(s => s.Column).Max());
                }

                // Placeholder step with -1 coordinates, passed to both draw calls that bracket the
                // edit.
                GrafcetNodeStep stepToDraw = new GrafcetNodeStep(-1, -1, -1);

                CallStartDrawAction(stepToDraw);
                // The snapshot is taken before any Column changes, so the transaction records the
                // layout as it was before the shift.
                GrafcetControllerChanges.BeginGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id, LocalizationResources.GrafcetControllerChangesDeleteColumn);

                // Columns are walked in ascending order, so an element moved from i to i-1 is not
                // matched again when column i+1 is queried. Example: cursor column 1 with elements
                // at columns 2 and 4 gives actualCount 4, i runs 2..4, and the elements end at
                // columns 1 and 3.
                for (int i = currentColumn + 1; i != actualCount + 1; i++)
                {
                    List<GrafcetNodeStep> steps = this.Pou.Elements.OfType<GrafcetNodeStep>().Where(s => s.Column == i).ToList();

                    foreach (GrafcetNodeStep step in steps)
                    {
                        step.Column--;
                    }

                    List<GrafcetTransition> transitions = this.Pou.Elements.OfType<GrafcetTransition>().Where(s => s.Column == i).ToList();

                    foreach (GrafcetTransition transition in transitions)
                    {
                        transition.Column--;
                    }
                }

                // The second snapshot is taken after every shift, giving the transaction the new
                // layout.
                GrafcetControllerChanges.EndGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id);
                CallEndDrawAction(stepToDraw, false);
            }
        }

        public bool DeleteRowCommandCanExecute(int currentRow, int currentColumn)
        {
            // Row and column must each lie in 0..31, configuration editing must be allowed and the
            // project must not be password-locked.
            bool canExecute = ApplicationContext.CanEditConfiguration && !CurrentProject.IsPasswordLocked && (currentRow >= 0 && currentRow < 32) && (currentColumn >= 0 && currentColumn < 32);
            if (!canExecute)
            {
                return false;
            }

            List<GrafcetNodeStep> steps = this.Pou.Elements.OfType<GrafcetNodeStep>().ToList();
            List<GrafcetTransition> transitions = this.Pou.Elements.OfType<GrafcetTransition>().ToList();

            // Deletion needs at least one element below the row and none on it. This also makes
            // actualCount in DeleteRowCommandExecute larger than currentRow, so its loop ends.
            // Example: row 2 with elements on rows 3 and 5 is allowed. An element on row 2, or
            // nothing below row 2, returns false.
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
                // Elements below the cursor row; their largest Row bounds the shift loop.
                List<GrafcetNodeStep> stepsToDelete = this.Pou.Elements.OfType<GrafcetNodeStep>().Where(s => s.Row > currentRow).ToList();
                List<GrafcetTransition> transitionsToDelete = this.Pou.Elements.OfType<GrafcetTransition>().Where(s => s.Row > currentRow).ToList();

                //calculate the number of new rows
                //the number of rows can change only when we are on the last row
                int actualCount = 0;
                if (stepsToDelete.Any())
                {
                    actualCount = stepsToDelete.Select(s => s.Row).Max();
                }

                if (transitionsToDelete.Any())
                {
                    actualCount = Math.Max(actualCount, transitionsToDelete.Select(s => s.Row).Max());
                }

                GrafcetNodeStep stepToDraw = new GrafcetNodeStep(-1, -1, -1);

                CallStartDrawAction(stepToDraw);
                GrafcetControllerChanges.BeginGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id, LocalizationResources.GrafcetControllerChangesDeleteRow);

                // Same ascending walk as for columns. Example: cursor row 2 with elements on rows
                // 3 and 5 gives actualCount 5, i runs 3..5, and the elements end on rows 2 and 4.
                for (int i = currentRow + 1; i != actualCount + 1; i++)
                {
                    List<GrafcetNodeStep> steps = this.Pou.Elements.OfType<GrafcetNodeStep>().Where(s => s.Row == i).ToList();

                    foreach (GrafcetNodeStep step in steps)
                    {
                        step.Row--;
                    }

                    List<GrafcetTransition> transitions = this.Pou.Elements.OfType<GrafcetTransition>().Where(s => s.Row == i).ToList();

                    foreach (GrafcetTransition transition in transitions)
                    {
                        transition.Row--;
                    }
                }

                // Closing snapshot after all rows have moved up.
                GrafcetControllerChanges.EndGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id);
                CallEndDrawAction(stepToDraw, false);
            }
        }

        public bool InsertStepAboveCommandCanExecute()
        {
            // Inserting a step above uses the same rule as inserting a step in general.
            return this.CanInsertStep();
        }
    }
}
