/*
 * Inserts an empty grafcet cell by pushing the linked steps and transitions below it down one row,
 * and decides whether an empty column may be deleted. The insert command opens a draw action and a
 * change transaction around the edit. It then asks GetImpactedElements for the elements linked
 * below the step just above the cell, and shifts a block of rows down from the bottom up. When a
 * moved step lands on an occupied cell, the command calls itself to make room there first.
 * DeleteColumnCommandCanExecute only reads the current elements and changes nothing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;

using JaldeMex.Automation.SoMachineBasic.CodeGenerator;
using JaldeMex.Automation.SoMachineBasic.CodeGenerator.CodeSimulation;
using JaldeMex.Automation.SoMachineBasic.Common.CommonControls.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Common.CommonControls.Grafcet.Element;
using JaldeMex.Automation.SoMachineBasic.Common.CommonControls.Grafcet.Toolbox;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Business.Compilation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Extensions;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.FunctionBlockDetail;
using JaldeMex.Automation.SoMachineBasic.Entities.Device;
using JaldeMex.Automation.SoMachineBasic.Entities.Device.Structures;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.DataDictionary;
using JaldeMex.Automation.SoMachineBasic.Entities.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities.Means;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using JaldeMex.Automation.SoMachineBasic.ReportTool.Simulation;
using JaldeMex.Automation.SoMachineBasic.Services.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Services.ServicesCatalog.CodeGeneratorService;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.Grafcet
{
    /// <summary>
    /// Controls interaction between the grafcet Pou model and the Pou view
    /// </summary>
    // ReSharper disable once ClassTooBig
    public partial class GrafcetController : PouController
    {
        #region Edit Cell Commands

        public void InsertCellCommandExecute(int currentRow, int currentColumn)
        {
            // Nothing is touched unless InsertCellCommandCanExecute accepts the cell, so no
            // transaction or draw action is opened for a rejected cell.
            if (InsertCellCommandCanExecute(currentRow, currentColumn))
            {
                // This step has row and column -1 and is never added to the POU. It only pairs the
                // start and end draw-action calls.
                GrafcetNodeStep step = new GrafcetNodeStep(-1, -1, -1);
                CallStartDrawAction(step);

                // The element list is snapshotted before any row changes, and again at
                // EndGrafcetTransaction. This lets the whole shift, including recursive inserts,
                // be recorded under the insert-row label.
                GrafcetControllerChanges.BeginGrafcetTransaction(this.Pou.Elements.ToList(), Pou.Id, LocalizationResources.GrafcetControllerChangesInsertRow);

                // First throws if no step sits directly above the cell in the same column, so the
                // insert is anchored on an existing step.
                GrafcetNodeStep sourceStep = Pou.Elements.OfType<GrafcetNodeStep>().First(s => s.Row == currentRow - 1 && s.Column == currentColumn);
                List<IGrafcetElement> lstImpactedElements = GetImpactedElements(sourceStep);
                List<GrafcetNodeStep> elements = lstImpactedElements.OfType<GrafcetNodeStep>()
                    .Where(s => s.Row >= currentRow).ToList();
                // If no impacted step is at or below the cell, nothing moves and only an empty
                // transaction is recorded.
                if (elements.Any())
                {
                    // Look up the first free row starting from currentRow + 1
                    int rowTo = currentRow;
                    // The bound starts at the lowest impacted step or transition row at or below
                    // the cell.
                    var maxRow = elements.Max(s => s.Row);
                    List<GrafcetTransition> transitions = lstImpactedElements.OfType<GrafcetTransition>()
                        .Where(t => t.Row >= currentRow).ToList();
                    if (transitions.Any())
                    {
                        maxRow = Math.Max(maxRow, transitions.Max(s => s.Row));
                    }
                    // The bound is cut at the first row with no impacted step. Only the unbroken
                    // block is shifted, because the gap absorbs the insert. For example, with
                    // currentRow 3 and steps at rows 3, 4 and 6, row 5 is empty, so maxRow becomes
                    // 4.
                    for(int i = currentRow + 1; i <= maxRow; ++i)
                    {
                        if(elements.All(s => s.Row != i))
                        {
                            maxRow = i - 1;
                            break;
                        }
                    }

                    // Rows are walked from the bottom up, so the row below is already vacated
                    // before the row above moves into it. With maxRow 4 and currentRow 3, row 4
                    // moves to 5, then row 3 moves to 4.
                    for (int j = maxRow; j != currentRow - 1; --j)
                    {
                        foreach (GrafcetNodeStep element in lstImpactedElements.OfType<GrafcetNodeStep>().Where(i => i.Row == j).ToList())
                        {
                            rowTo = element.Row + 1;
                            // A foreign element may block the target cell. The recursive call
                            // treats this step as the source above that cell and pushes the
                            // blocking content down first.
                            if (!IsCellFree(rowTo, element.Column))
                            {
                                InsertCellCommandExecute(rowTo, element.Column);
                            }
                            element.Row = rowTo;
                        }

                        // Transitions on row j shift by one as well. Transitions below the cut-off
                        // bound keep their rows.
                        foreach (GrafcetTransition trns in lstImpactedElements.OfType<GrafcetTransition>().Where(t => t.Row == j).ToList())
                        {
                            trns.Row++;
                        }
                    }
                }
                GrafcetControllerChanges.EndGrafcetTransaction(this.Pou.Elements.ToList(), Pou.Id);


                CallEndDrawAction(step, false);
            }
        }

        /// <summary>
        /// Find all steps, transitions, jumper step that should be moved down when inserting a new empty cell
        /// </summary>
        private List<IGrafcetElement> GetImpactedElements(IGrafcetElement startElement)
        {
            // The candidates come from FindAllLinkedElementsBellow, starting at the start
            // element's row, in top-to-bottom order. Because of this order, a candidate's sources
            // are already decided when it is checked.
            List<IGrafcetElement> orderedStepAndTransitions = startElement.FindAllLinkedElementsBellow(((IGrafcetStaticElement)startElement).Row).ToList();
            // Elements are visited from the start element downward, so an element is checked
            // against its source elements already added to impactedElements.
            List<IGrafcetElement> impactedElements = new List<IGrafcetElement> { startElement };
            foreach (IGrafcetElement element in orderedStepAndTransitions)
            {
                GrafcetNodeStep step = element as GrafcetNodeStep;
                if (step != null && step.From != null)
                {
                    List<GrafcetTransition> fromTransitions = GrafcetHelper.FindElementsFrom(step.From, GrafcetElementType.Transition)
                        .OfType<GrafcetTransition>().Where(impactedElements.Contains).ToList();

                    // A step is kept only when an impacted source transition sits on the row just
                    // above it. All is true on an empty list, so a step with no impacted source is
                    // also dropped. For example, a source transition at row 4 and a step at row 7
                    // give 4 + 1 < 7, so the step is skipped.
                    if (fromTransitions.All(t => t.Row + 1 < step.Row))
                    {
                        // It's the end of the path that could be impacted
                        continue;
                    }
                }

                GrafcetTransition transition = element as GrafcetTransition;
                // The same rule applies to a transition and its source steps. Elements with no
                // From link skip both checks and are added.
                if (transition != null && transition.From != null)
                {
                    List<GrafcetNodeStep> fromSteps = GrafcetHelper.FindElementsFrom(transition.From, GrafcetElementType.Step)
                        .OfType<GrafcetNodeStep>().Where(impactedElements.Contains).ToList();

                    if (fromSteps.All(s => s.Row + 1 < transition.Row))
                    {
                        // It's the end of the path that could be impacted
                        continue;
                    }
                }

                // Duplicates from FindAllLinkedElementsBellow are added only once.
                if (!impactedElements.Contains(element))
                {
                    impactedElements.Add(element);
                }
            }

            if (!impactedElements.Contains(startElement))
            {
                impactedElements.Add(startElement);
            }

            return impactedElements;
        }


        /// <summary>
        /// Checks if the cell can be deleted
        /// </summary>
        /// <param name="currentRow">The grafcet current row</param>
        /// <param name="currentColumn">The grafcet current column</param>
        /// <returns>True if the cell can be deleted, False otherwise</returns>
        public bool DeleteColumnCommandCanExecute(int currentRow, int currentColumn)
        {
            // Cell row and column must be between 0 and 31
            if (!ApplicationContext.CanEditConfiguration || CurrentProject.IsPasswordLocked || currentRow < 0 || (currentRow >= 32) ||
                currentColumn < 0 || (currentColumn >= 32)) 
            {
                return false;
            }
            // Both element kinds are considered, because a step or a transition occupying the
            // column blocks the delete.
            List<GrafcetNodeStep> steps = this.Pou.Elements.OfType<GrafcetNodeStep>().ToList();
            List<GrafcetTransition> transitions = this.Pou.Elements.OfType<GrafcetTransition>().ToList();
            // Deleting only makes sense if something lies to the right that could shift left. With
            // nothing at a higher column, the check fails.
            bool isRightColumnNotEmpty = steps.Any(s => s.Column > currentColumn) ||
                                         transitions.Any(s => s.Column > currentColumn);
            if (!isRightColumnNotEmpty)
            {
                return false;
            }

            // The column must hold neither steps nor transitions. For example, column 2 empty with
            // a step at column 5 gives true, but a transition in column 2 gives false.
            return steps.All(s => s.Column != currentColumn) && transitions.All(s => s.Column != currentColumn);
        }
        #endregion
    }
}
