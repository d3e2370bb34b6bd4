/*
 * Shifts Grafcet steps and transitions to open an empty column, row or cell in the chart grid, and
 * decides whether a row or cell insertion is allowed. The grid is 32 by 32, so rows and columns
 * run from 0 to 31, and any shift that would reach 32 is refused. Each execute method first checks
 * its CanExecute method. It then starts a draw action on a placeholder step and changes
 * coordinates between BeginGrafcetTransaction and EndGrafcetTransaction, passing the element list
 * before and after. Finally it ends the draw action. CanInsertCell walks the run of steps in one
 * column and recurses into the cell below each one.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonUtility;
using JaldeMex.Automation.SoMachineBasic.Common.CommonUtility.Localization;
using JaldeMex.Automation.SoMachineBasic.Common.CommonUtility.Workspaces;
using JaldeMex.Automation.SoMachineBasic.Common.CommonUtility.Workspaces.SavableCompositeViewModel;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.IO;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.FunctionBlockView;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.FunctionBlockView.StatusType;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.LadderView;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Project;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Types.Blocks;
using JaldeMex.Automation.SoMachineBasic.Entities.Utility;
using JaldeMex.Automation.SoMachineBasic.Entities.Utility.PouRules;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.Grafcet
{
    public partial class GrafcetController : PouController
    {
        #region IGrafcetElements

        /// <summary>
        /// Moves each step and transition at or right of currentColumn one column to the right. The
        /// candidate lists are built before the permission check and serve only to find the
        /// rightmost occupied column. If no step lies at or right of currentColumn, nothing moves,
        /// even when transitions are there.
        /// </summary>
        public void InsertColumnCommandExecute(int currentRow, int currentColumn)
        {
            var currentRowNodes = Pou.Elements.OfType<GrafcetNodeStep>().Where(n => (n.Column >= currentColumn)).ToList();
            var currentRowTransitions = Pou.Elements.OfType<GrafcetTransition>().Where(t => (t.Column >= currentColumn)).ToList();

            if (!InsertColumnCommandCanExecute(currentRow, currentColumn)) return;

            if (currentRowNodes.Any())
            {
                // Rightmost occupied column, taken over both steps and transitions, so the shift
                // starts from the last column that holds anything.
                var nodeMaxColumn = currentRowNodes.Select(s => s.Column).Max();
                if (currentRowTransitions.Any()) nodeMaxColumn = Math.Max(nodeMaxColumn, currentRowTransitions.Select(s => s.Column).Max());
                // Placeholder step with -1 coordinates, used only as the argument to the draw
                // actions around the change.
                var fakeElement = new GrafcetNodeStep(-1, -1, -1);
                CallStartDrawAction(fakeElement);

                GrafcetControllerChanges.BeginGrafcetTransaction(Pou.Elements.ToList(), Pou.Id, LocalizationResources.GrafcetControllerChangesInsertColumn);

                //from impactedColumn to currentRow Column insert empty column
                for (int i = nodeMaxColumn; i != currentColumn - 1; i--)
                {
                    // Columns go from the rightmost down to currentColumn, so an element moved
                    // from i to i+1 is never picked up again; going left to right would push it on
                    // each pass. Example: max column 5 and currentColumn 3 give i = 5, 4, 3, and
                    // every element in those columns ends one column further right.
                    foreach (GrafcetNodeStep node in Pou.Elements.OfType<GrafcetNodeStep>().Where(n => n.Column == i).ToList())
                        node.Column++;

                    foreach (GrafcetTransition transition in Pou.Elements.OfType<GrafcetTransition>().Where(e => e.Column == i).ToList())
                        transition.Column++;
                }

                GrafcetControllerChanges.EndGrafcetTransaction(Pou.Elements.ToList(), Pou.Id);

                //ensure render is done
                CallEndDrawAction(fakeElement, false);
            }
        }

        /// <summary>
        /// Allowed only with edit rights, an unlocked project, a cursor inside 0..31 both ways, and
        /// room for every element to move down one row.
        /// </summary>
        public bool InsertRowCommandCanExecute(int currentRow, int currentColumn)
        {
            bool result = ApplicationContext.CanEditConfiguration 
                && CurrentProject.IsPasswordLocked == false 
                && currentRow >= 0 && currentRow < 32 
                && currentColumn >= 0 && currentColumn < 32;
            return result && CanInsertRow();
        }

        private bool CanInsertRow()
        {
            var impactedElements = GetAllImpactedElements();
            // Every element in the POU is checked, not only those at or below the cursor, so any
            // step or transition already on row 31 blocks the insert because it would land on row
            // 32. With no elements, All yields true.
            return impactedElements.OfType<GrafcetNodeStep>().All(e => e.Row < 31)
                    && impactedElements.OfType<GrafcetTransition>().All(e => e.Row < 31);
        }

        /// <summary>
        /// Moves each step and transition on row currentRow or below down one row, leaving
        /// currentRow empty.
        /// </summary>
        public void InsertRowCommandExecute(int currentRow, int currentColumn)
        {
            if (!InsertRowCommandCanExecute(currentRow, currentColumn)) return;

            var fakeElement = new GrafcetNodeStep(-1, -1, -1);
            CallStartDrawAction(fakeElement);

            GrafcetControllerChanges.BeginGrafcetTransaction(Pou.Elements.ToList(), Pou.Id, LocalizationResources.GrafcetControllerChangesInsertRow);

            List<IGrafcetElement> impactedElements = GetAllImpactedElements();

            // OrderByDescending buffers its source when enumeration starts, so incrementing Row
            // inside the loops doesn't change which elements are visited, and each qualifying
            // element moves exactly once.
            var orderedImpactedNodes = impactedElements.OfType<GrafcetNodeStep>().Where(n => n.Row >= currentRow).OrderByDescending(s => s.Row);
            var orderedImpactedTransitions = impactedElements.OfType<GrafcetTransition>().Where(n => n.Row >= currentRow).OrderByDescending(t => t.Row);

            foreach (var s in orderedImpactedNodes)
                s.Row++;
            foreach (var t in orderedImpactedTransitions)
                t.Row++;
            GrafcetControllerChanges.EndGrafcetTransaction(Pou.Elements.ToList(), Pou.Id);

            //ensure render is done
            CallEndDrawAction(fakeElement, false);
        }

        private List<IGrafcetElement> GetAllImpactedElements()
        {
            // ToList returns a separate list, so callers can filter it while elements of
            // Pou.Elements are being changed.
            List<IGrafcetElement> impactedElements = Pou.Elements.ToList();
            return impactedElements;
        }

        /// <summary>
        /// Same bounds as row insertion. A cell is insertable if either a whole row can be inserted
        /// or the column-local check passes.
        /// </summary>
        public bool InsertCellCommandCanExecute(int currentRow, int currentColumn)
        {
            bool result = ApplicationContext.CanEditConfiguration 
                && CurrentProject.IsPasswordLocked == false
                && currentRow >= 0 && currentRow < 32
                && currentColumn >= 0 && currentColumn < 32;
            return result && (CanInsertRow() || CanInsertCell(currentRow, currentColumn));
        }


        /// <summary>
        /// Checks whether the steps in currentColumn from currentRow down to the first gap can each
        /// move down one row without leaving the grid or landing on an occupied cell that can't
        /// itself open up.
        /// </summary>
        private bool CanInsertCell(int currentRow, int currentColumn)
        {
            // A POU with no steps at all never allows a cell insert through this check.
            if (!Pou.Elements.OfType<GrafcetNodeStep>().Any())
                return false;

            // With no step in currentColumn, the column-local check fails.
            var impactedElement = Pou.Elements.OfType<GrafcetNodeStep>().FirstOrDefault(n => n.Column == currentColumn); //we have to check the impact of inserting a cell in its current column
            if (impactedElement == null)
                return false;
            // If GetImpactedElements returns nothing, the method falls through to true.
            var impactedElements = GetImpactedElements(impactedElement);
            if (impactedElements.Any()) //there are elements after cell to grow
            {
                var impactedNodes = impactedElements.OfType<GrafcetNodeStep>().Where(n => n.Column == currentColumn).ToList(); //at current Column
                if (impactedNodes.Any())//first element after cell exist
                {
                    int impactedRow = impactedNodes.Max(n => n.Row); //get the max node row that could be impacted
                    var impactedTransitions = impactedElements.OfType<GrafcetTransition>().Where(t => t.Column == currentColumn).ToList();
                    if (impactedTransitions.Any()) impactedRow = Math.Max(impactedRow, impactedTransitions.Max(t => t.Row)); //get the max impacted row between nodes and transitions

                    //search the limit row for the grow
                    for (int i = currentRow + 1; i <= impactedRow; i++)
                    {
                        if (impactedNodes.All(n => n.Row != i)) //no node in this row, limit check should be done
                        {
                            // Example: steps at rows 2, 3, 4 and 6 with currentRow 2 stop the scan
                            // at i = 5, so impactedRow becomes 4 and only rows 4 down to 2 are
                            // tested; the gap at row 5 absorbs the shift, so the step at row 6 is
                            // not tested.
                            impactedRow = i - 1;
                            break;
                        }
                    }

                    //from impactedRow to currentRow insert empty cell
                    for (int j = impactedRow; j != currentRow - 1; j--)
                    {
                        var currentColumnNodes = impactedElements.OfType<GrafcetNodeStep>().Where(n => n.Row == j && n.Column == currentColumn).ToList(); //all elements in grow direction to test
                        foreach (var node in currentColumnNodes)
                        {
                            // A step on row 31 can't move down. Otherwise the cell below must be
                            // free, or must itself pass this check through recursion in the same
                            // column.
                            int nextRow = node.Row + 1;
                            if (nextRow >= 32) return false;
                            if (!IsCellFree(nextRow, node.Column) && !CanInsertCell(nextRow, node.Column)) return false;
                        }
                    }
                }
            }
            // Also reached when no impacted step lies in currentColumn.
            return true;
        }

        #endregion
    }
}
