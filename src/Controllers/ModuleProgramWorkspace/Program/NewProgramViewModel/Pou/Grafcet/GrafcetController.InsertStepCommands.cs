/*
 * Inserts a new Grafcet step directly above or below the single selected step and rewires that
 * step's incoming or outgoing link through the new step. Each insert runs between a start and end
 * draw action, and between a begin and end Grafcet transaction on the element list. Insertion is
 * gated by CanInsertStep. The controller also starts or stops monitoring when the connection state
 * changes, and builds positioned transitions.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Specification;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.Grafcet;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Variable;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Variable.VariableType;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.References;


namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.Grafcet
{
    public partial class GrafcetController : PouController
    {
        /// <summary>
        /// Opens a cell at the selected step, places the new step at the first free row from the
        /// selected step's original row downward, then makes it the target of the selected step's
        /// predecessor and links it to the selected step.
        /// </summary>
        public void InsertStepAboveCommandExecute()
        {                       
            if (InsertStepAboveCommandCanExecute())
            {                
                // A step at -1 coordinates is passed to both CallStartDrawAction and
                // CallEndDrawAction so the two calls form a pair.
                var startStep = new GrafcetNodeStep(-1, -1, -1);
                CallStartDrawAction(startStep);

                // Takes the element list before the edit; EndGrafcetTransaction below takes it
                // after the edit.
                GrafcetControllerChanges.BeginGrafcetTransaction(Pou.Elements.ToList(), Pou.Id, LocalizationResources.GrafcetControllerChangesInsertStepAbove);

                var selectedStep = AttachedGrafcetView.GetSelectedElements().First() as GrafcetNodeStep;
                int row = selectedStep.Row;
                int column = selectedStep.Column;
                InsertCellCommandExecute(row, column);
                
                // Walks down the column until IsCellFree is true, e.g. rows 3 and 4 occupied and
                // row 5 free puts the new step at row 5.
                while (!IsCellFree(row, column))
                {
                    row++;
                }
                var newStep = AddStep(row, column);

                // A single-output predecessor has its To replaced; a multiple-output one swaps the
                // selected step for the new step, which ends up last in its To list.
                if (selectedStep.From != null)
                {
                    if (selectedStep.From is IGrafcetSingleOutputElement)
                    {
                        (selectedStep.From as IGrafcetSingleOutputElement).To = newStep;
                    }
                    else
                    {
                        (selectedStep.From as IGrafcetMultipleOutputsElement).To.Remove(selectedStep);
                        (selectedStep.From as IGrafcetMultipleOutputsElement).To.Add(newStep);
                    }
                }
                // From is copied to the new step before being cleared on the selected step, so the
                // predecessor link moves rather than being lost.
                newStep.From = selectedStep.From;
                selectedStep.From = null;
                AddLinkStep(newStep, selectedStep);

                GrafcetControllerChanges.EndGrafcetTransaction(Pou.Elements.ToList(), Pou.Id);
                CallEndDrawAction(startStep, false);
            }
        }

        /// <summary>
        /// Requires editing to be allowed, an attached view, exactly one selected element that is a
        /// step, a step number available from GetFirstAvailableStep, and an insertable cell at that
        /// step.
        /// </summary>
        private bool CanInsertStep()
        {
            if (ApplicationContext.CanEditConfiguration == false || AttachedGrafcetView == null || AttachedGrafcetView.GetSelectedElements().Count() != 1)
            {
                return false;
            }
            var selectedStep = AttachedGrafcetView.GetSelectedElements().First() as GrafcetNodeStep;
            return GrafcetHelper.GetFirstAvailableStep(null).HasValue && 
                    selectedStep != null &&
                    InsertCellCommandCanExecute(selectedStep.Row, selectedStep.Column);
        }

        public bool InsertStepBellowCommandCanExecute()
        {                     
            return CanInsertStep();            
        }

        public void InsertStepBellowCommandExecute()
        {            
            if (InsertStepBellowCommandCanExecute())
            {
                var startStep = new GrafcetNodeStep(-1, -1, -1);
                CallStartDrawAction(startStep);

                GrafcetControllerChanges.BeginGrafcetTransaction(Pou.Elements.ToList(), Pou.Id, LocalizationResources.GrafcetControllerChangesInsertStepBellow);

                var selectedStep = AttachedGrafcetView.GetSelectedElements().First() as GrafcetNodeStep;
                int row = selectedStep.Row;
                int column = selectedStep.Column;
                InsertCellCommandExecute(row, column);

                // Resets the selected step to its position from before InsertCellCommandExecute,
                // so the new step goes under it.
                selectedStep.Row = row;
                selectedStep.Column = column;
                // Searching starts one row below, e.g. selected at row 2 with row 3 occupied gives
                // row 4.
                int newRow = row + 1;
                while (!IsCellFree(newRow, column))
                {
                    newRow = newRow + 1;
                }
                var newStep = AddStep(newRow, column);

                // Mirrors the above case for the successor: the new step replaces the selected
                // step as the successor's input.
                if (selectedStep.To != null)
                {
                    if (selectedStep.To is IGrafcetSingleInputElement)
                    {
                        (selectedStep.To as IGrafcetSingleInputElement).From = newStep;
                    }
                    else
                    {
                        (selectedStep.To as IGrafcetMultipleInputsElement).From.Remove(selectedStep);
                        (selectedStep.To as IGrafcetMultipleInputsElement).From.Add(newStep);
                    }
                }
                // The outgoing link moves to the new step before AddLinkStep joins selected to
                // new.
                newStep.To = selectedStep.To;
                selectedStep.To = null;
                AddLinkStep(selectedStep, newStep);

                GrafcetControllerChanges.EndGrafcetTransaction(Pou.Elements.ToList(), Pou.Id);
                CallEndDrawAction(startStep, false);
            }
        }        

        /// <summary>
        /// Only IsConnected changes matter: monitoring refreshes when connected and this controller
        /// is selected, otherwise it stops.
        /// </summary>
        private void ApplicationContextOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsConnected")
            {
                if (ApplicationContext.IsConnected && IsSelected)
                {
                    UpdateMonitoredDescriptors();
                }
                else
                {
                    StopMonitoring();
                }
            }
        }

        /// <summary>
        /// The transition is created at the given cell, and then UpdateTransitionLocation is
        /// applied with those same coordinates.
        /// </summary>
        private GrafcetTransition CreateTransition(int row, int column)
        {
            var transition = new GrafcetTransition(row, column);
            UpdateTransitionLocation(transition, row, column);
            return transition;
        }
    }
}
