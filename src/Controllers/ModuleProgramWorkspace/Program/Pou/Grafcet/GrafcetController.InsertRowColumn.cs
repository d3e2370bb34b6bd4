using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet
{
    /// <summary>
    /// This class contains controller implementation
    /// </summary>
    public partial class GrafcetController : PouController
    {
        /// <summary>
        /// Insert a column after the specified column at the specified row.
        /// </summary>
        /// <param name="currentRow">The specified row</param>
        /// <param name="currentColumn">The specified column </param>
        public void InsertColumnCommandExecute(int currentRow, int currentColumn)
        {
            // The guard repeats the can-execute check, so a direct call cannot shift elements
            // outside the grid or without edit rights.
            if (InsertColumnCommandCanExecute(currentRow, currentColumn))
            {
                // get the list of all visited steps
                List<GrafcetNodeStep> stepLst = Pou.Elements.OfType<GrafcetNodeStep>().Where(el => el.Visited).ToList();
                // get the list of all visited transitions
                List<GrafcetTransition> transLst = Pou.Elements.OfType<GrafcetTransition>().Where(el => el.Visited).ToList();
                // if one visited step exist
                if (stepLst.Any())
                {
                    // max position found for steps
                    int columnMax = stepLst.Max(s => s.Column);
                    // if at least one visited transition exist
                    if (transLst.Any())
                    {
                        // get the maximum between the max position found for steps and the max position found for transitions
                        columnMax = Math.Max(columnMax, transLst.Max(s => s.Column));
                    }

                    // calling the draw mode method
                    GrafcetNodeStep dummyStep = new GrafcetNodeStep(-1,-1,-1);
                    // The start and end draw actions use a placeholder step at (-1,-1,-1) that
                    // never joins the program, so that the shift is framed like a normal drawing
                    // action.
                    CallStartDrawAction(dummyStep);

                    // start a transaction
                    GrafcetControllerChanges.BeginGrafcetTransaction(Pou.Elements.ToList(), Pou.Id, LocalizationResources.GrafcetControllerChangesInsertColumn);
                    // start translate all visited steps to the right, starting from the max position
                    for (int i = columnMax; i != currentColumn - 1; i--)
                    {
                        // take all visited steps at index i
                        List<GrafcetNodeStep> steps = Pou.Elements.OfType<GrafcetNodeStep>().Where(el => el.Visited && el.Column == (i)).ToList();
                        // for each visited step found
                        foreach (GrafcetNodeStep step in steps)
                        {
                            // translate the position of the step to the right
                            step.Column++;

                        }
                        // take all visited transitions at index i
                        List<GrafcetTransition> transitions = Pou.Elements.OfType<GrafcetTransition>().Where(el => el.Visited && el.Column == (i)).ToList();
                        foreach (GrafcetTransition transition in transitions)
                        {
                            // translate the position of the transitions to the right
                            transition.Column++;
                        } 
                    }

                    // end the transaction
                    GrafcetControllerChanges.EndGrafcetTransaction(Pou.Elements.ToList(), Pou.Id);
                    // The second argument is false, so the placeholder step is not added as a real
                    // element.
                    CallEndDrawAction(dummyStep, false);
                }
            }
        }
        /// <summary>
        /// InsertRowCommand call backs IsEnbaled
        /// </summary>
        /// 
        /// <param name="currentRow">the currentRow where the insertion will be proceed</param>
        /// <param name="currentColumn">the currentColumn where the insertion will be proceed</param>
        /// 
        /// <returns> true if a row can be inserted at the given position</returns>
        public bool InsertRowCommandCanExecute(int currentRow, int currentColumn)
        {
            // Row and column must each lie in 0..31, the bounds of the 32×32 grid, and editing
            // must be allowed by the application context.
            bool canExecute = ApplicationContext.CanEditConfiguration && currentRow >= 0 && currentRow < GrafcetConstants.MaxGrafcetRow && currentColumn >= 0 && currentColumn < GrafcetConstants.MaxGrafcetColumn;
            return canExecute && CanInsertRow();
        }
        private bool CanInsertRow()
        {
            List<IGrafcetElement> allImpactedElements = GetAllImpactedElements();
            // Every row shifts down by one, so the insertion is refused as soon as any step or
            // transition already sits on the last row (31); shifting it would push it to row 32,
            // outside the grid.
            return allImpactedElements.OfType<GrafcetNodeStep>().All(e => e.Row < 31) &&
                   allImpactedElements.OfType<GrafcetTransition>().All(e => e.Row < 31);
        }

        /// <summary>
        /// InsertRowCommand call backs Action
        /// </summary>
        /// 
        /// <param name="currentRow">the currentRow where the insertion will be proceed</param>
        /// <param name="currentColumn">the currentColumn where the insertion will be proceed</param>
        public void InsertRowCommandExecute(int currentRow, int currentColumn)
        {
            if (InsertRowCommandCanExecute(currentRow, currentColumn))
            {
                // calling the draw start action method (with a fake rubber band element)
                GrafcetNodeStep dummyStep = new GrafcetNodeStep(-1, -1, -1);
                CallStartDrawAction(dummyStep);

                GrafcetControllerChanges.BeginGrafcetTransaction(Pou.Elements.ToList(), Pou.Id, LocalizationResources.GrafcetControllerChangesInsertRow);

                  // All elements are considered, not only the visited ones. Every step and
                  // transition at or below currentRow moves down one row.
                  List<IGrafcetElement> allImpactedElements = GetAllImpactedElements();

                // Elements are moved bottom-up so that each shift lands on a row that has already
                // been vacated.
                foreach (GrafcetNodeStep step in allImpactedElements.OfType<GrafcetNodeStep>().Where(n => n.Row >= currentRow).OrderByDescending(s => s.Row))
                  {
                      step.Row += 1;
                  }

                foreach (GrafcetTransition transition in allImpactedElements.OfType<GrafcetTransition>().Where(n => n.Row >= currentRow).OrderByDescending(t => t.Row))
                  {
                      transition.Row += 1;
                  }


                GrafcetControllerChanges.EndGrafcetTransaction(Pou.Elements.ToList(), Pou.Id);

                CallEndDrawAction(dummyStep, false);
            }
        }

        private List<IGrafcetElement> GetAllImpactedElements()
        {
            return Pou.Elements.ToList();
        }
        /// <summary>
        /// InsertCellCommand call backs IsEnbaled
        /// </summary>
        /// 
        /// <param name="currentRow">the currentRow where the insertion will be proceed</param>
        /// <param name="currentColumn">the currentColumn where the insertion will be proceed</param>
        /// 
        /// <returns> true if a cell can be inserted at the given position</returns>
        public bool InsertCellCommandCanExecute(int currentRow, int currentColumn)
        {
            bool canExecute = ApplicationContext.CanEditConfiguration && currentRow >= 0 && currentRow < GrafcetConstants.MaxGrafcetRow && currentColumn >= 0 && currentColumn < GrafcetConstants.MaxGrafcetColumn;
            // A cell insertion is offered when either a whole row can be shifted or the narrower
            // cell shift fits; the row check is tried first.
            return canExecute && (CanInsertRow() || CanInsertCell(currentRow, currentColumn));
        }

        private bool CanInsertCell(int currentRow, int currentColumn)
        {
            // With no steps at all there is nothing to push aside, so the cell insertion is
            // refused.
            if (!Pou.Elements.OfType<GrafcetNodeStep>().Any())
            {
                return false;
            }

            // If no step sits exactly at the given row and column, the cell insertion is
            // refused.
            GrafcetNodeStep srcNode = Pou.Elements.OfType<GrafcetNodeStep>().FirstOrDefault(node => node.Row == currentRow && node.Column == currentColumn);
            if (srcNode == null)
            {
                return false;
            }
            List<IGrafcetElement> impactedElements = GetImpactedElements(srcNode);

            if (impactedElements.Any())
            {
                // The step at the insertion cell itself is left out here, so rowMax comes only
                // from the other steps in the same column; if there are none, no shift is needed
                // and the method returns true.
                List<GrafcetNodeStep> stepLst = impactedElements.OfType<GrafcetNodeStep>().Where(el => el.Column == currentColumn && el.Row != currentRow).ToList();
                // if at least one step exist
                if (stepLst.Any())
                {
                    // max position found for steps
                    int rowMax = stepLst.Max(s => s.Row);
                    List<GrafcetTransition> transLst = impactedElements.OfType<GrafcetTransition>().Where(el => el.Column == currentColumn).ToList();
                    // if at least one transition exist
                    if (transLst.Any())
                    {
                        int maxTransPos = transLst.Max(s => s.Row);
                        // get the maximum between the max position found for steps and the max position found for transitions
                        rowMax = Math.Max(rowMax, maxTransPos);
                    }

                    // This trims rowMax to the end of the unbroken run of steps below the
                    // insertion row. For example, with steps at rows 4, 5 and 7 below row 3, the
                    // scan stops at row 6 and rowMax becomes 5, since row 6 is already a gap.
                    for (int i = currentRow + 1; i <= rowMax; ++i)
                    {
                        if (stepLst.All(s => s.Row != i))
                        {
                            rowMax = i - 1;
                            break;
                        }
                    }

                    // The loop walks from the bottom of the run up to the insertion row. Each step
                    // that would move must stay inside the grid, and must land on a free cell or
                    // on a cell that can in turn be shifted. This check calls itself recursively
                    // for the occupant of that cell.
                    for (int i = rowMax; i != currentRow - 1; i--)
                    {
                        foreach (GrafcetNodeStep step in impactedElements.OfType<GrafcetNodeStep>().Where(el => el.Row == (i)).ToList())
                        {
                            int newStepPosition = step.Row + 1;
                            if (newStepPosition >= GrafcetConstants.MaxGrafcetRow)
                            {
                                return false;
                            }
                            if (!IsCellFree(newStepPosition, step.Column) && !CanInsertCell(newStepPosition, step.Column))
                                return false;
                        }
                    }
                }
            }
            return true;
        }

    }
}
