/*
 * Inserts an empty cell in a Grafcet grid by pushing elements down one row, and decides whether a
 * column may be deleted. InsertCellCommandExecute wraps its moves in a GrafcetControllerChanges
 * transaction, itself bracketed by start and end draw actions. It takes the elements linked below
 * a step of the chosen column from GetImpactedElements and moves the steps and transitions on the
 * chosen row down by one. When a step's target cell is occupied, it calls itself first so that the
 * blocking element is pushed ahead of it. DeleteColumnCommandCanExecute only reads Pou.Elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet
{
    public partial class GrafcetController : PouController
    {
        public void InsertCellCommandExecute(int currentRow, int currentColumn)
        {
            if (InsertCellCommandCanExecute(currentRow, currentColumn))
            {
                // The same placeholder step, with every coordinate -1, is passed to both the start
                // and the end draw call, so the two calls refer to one source.
                GrafcetNodeStep ghostImpactedElementSource = new GrafcetNodeStep(-1, -1, -1);

                CallStartDrawAction(ghostImpactedElementSource);
                
                // The transaction gets a snapshot of the elements taken before any Row changes,
                // and it is closed with a second snapshot taken after the moves.
                GrafcetControllerChanges.BeginGrafcetTransaction(Pou.Elements.ToList(), Pou.Id,
                                                                 LocalizationResources.GrafcetControllerChangesInsertRow);

                // First throws InvalidOperationException when the column holds no step; otherwise
                // it picks the first step of that column in element order, whatever its row.
                GrafcetNodeStep initialStep = Pou.Elements.OfType<GrafcetNodeStep>().First(e => e.Column == currentColumn);

                List<IGrafcetElement> impactedElements = GetImpactedElements(initialStep);

                // Only steps on the chosen row decide whether anything moves; if there are none,
                // the transaction opens and closes with no change.
                List<GrafcetNodeStep> impactedElementsStepOnSelectedRow = impactedElements
                    .OfType<GrafcetNodeStep>().Where(e => e.Row == currentRow).ToList();

                if (impactedElementsStepOnSelectedRow.Any())
                {
                    int impactedRowMax =
                        impactedElementsStepOnSelectedRow.Max(s => s.Row);

                    List<GrafcetTransition> impactedTransitionOnSelectedRow = impactedElements
                        .OfType<GrafcetTransition>().Where(e => e.Row == currentRow).ToList();

                    if (impactedTransitionOnSelectedRow.Any())
                    {
                        impactedRowMax = Math.Max(impactedRowMax,
                                                  impactedTransitionOnSelectedRow.Max(s => s.Row));
                    }

                    //Check if interval is not too long
                    for (int j = currentRow + 1; j <= impactedRowMax; j++)
                    {
                        // Cuts the range at j-1 for the first row j where every selected step has
                        // a Row of at least j-1.
                        if (impactedElementsStepOnSelectedRow.All(s => s.Row + 1 >= j))
                        {
                            impactedRowMax = j - 1;
                            break;
                        }
                    }

                    // Rows are walked from impactedRowMax back up to currentRow, so a lower row is
                    // moved before the row above it lands there.
                    for (int i = impactedRowMax; i != currentRow - 1; i--)
                    {
                        foreach (GrafcetNodeStep element in impactedElements.OfType<GrafcetNodeStep>()
                            .Where(s => s.Row == i).ToList())
                        {
                            int nextRow = element.Row + 1;

                            // For example, a step at row 3, column 2 targets row 4; if cell (4,2)
                            // is taken, the recursive call first pushes that occupant to row 5,
                            // and then this step takes row 4.
                            if (!IsCellFree(nextRow, element.Column))
                            {
                                InsertCellCommandExecute(nextRow, element.Column);
                            }
                            
                            element.Row = nextRow;
                        }
                        
                        // Transitions move down without an occupancy check.
                        foreach(GrafcetTransition element in impactedElements.OfType<GrafcetTransition>().Where(s => s.Row == i).ToList())
                        {
                            element.Row = element.Row + 1;
                        }
                    }
                }

                GrafcetControllerChanges.EndGrafcetTransaction(Pou.Elements.ToList(), Pou.Id
                    );

                CallEndDrawAction(ghostImpactedElementSource, false);
            }
        }

        /// <summary>
        /// Returns the start element plus those elements linked below it that sit directly under a
        /// kept predecessor and so must move with it. An element is dropped when every kept
        /// predecessor leaves at least one empty row between them, because that gap absorbs the
        /// shift. Since All is true on an empty list, an element with no kept predecessor is
        /// dropped as well.
        /// </summary>
        private List<IGrafcetElement> GetImpactedElements(IGrafcetElement startElement)
        {
            List<IGrafcetElement> impactedElements =
                GrafcetHelper.FindAllLinkedElementsBellow(startElement, ((IGrafcetStaticElement) startElement).Row)
                    .ToList();

            // Elements are visited from the start element downward, so each one is checked
            // against its source elements already kept.
            List<IGrafcetElement> optimizedImpactedElements = new List<IGrafcetElement> { startElement };

            foreach (IGrafcetElement element in impactedElements)
            {

                if (element is GrafcetNodeStep && ((GrafcetNodeStep)element).From != null)
                {
                    List<GrafcetTransition> previousTransitions =
                        GrafcetHelper.FindElementsFrom(((GrafcetNodeStep) element).From,
                                                       GrafcetElementType.Transition, true).OfType<GrafcetTransition>().Where(optimizedImpactedElements.Contains).ToList();
                    // For example, a kept transition at row 3 and a step at row 5 give 4 < 5, so
                    // the step is skipped; with the step at row 4 the test fails and the step is
                    // kept.
                    if (previousTransitions.All((GrafcetTransition t) => t.Row + 1 < ((GrafcetNodeStep) element).Row))
                    {
                        continue;
                    }
                }

                if (element is GrafcetTransition && ((GrafcetTransition)element).From != null)
                {
                    List<GrafcetNodeStep> previousNodeSteps =
                        GrafcetHelper.FindElementsFrom(((GrafcetTransition)element).From,
                                                       GrafcetElementType.NodeStep, true).OfType<GrafcetNodeStep>().Where(optimizedImpactedElements.Contains).ToList();
                    if (previousNodeSteps.All((GrafcetNodeStep s) => s.Row + 1 < ((GrafcetTransition)element).Row))
                    {
                        continue;
                    }
                }

                // The Contains check stops an element reached along several links from being added
                // twice.
                if (!optimizedImpactedElements.Contains(element))
                {
                    optimizedImpactedElements.Add(element);
                }
            }

            //We need to be sure that the start element is in the list.
            if (!optimizedImpactedElements.Contains(startElement))
            {
                optimizedImpactedElements.Add(startElement);
            }

            return optimizedImpactedElements;
        }

        /// <summary>
        /// True only when editing is allowed, both indices lie inside the grid bounds, and the
        /// column is empty while some element lies to its right. For example, with elements in
        /// columns 0 and 3, column 1 qualifies; column 3 does not, since it is occupied and nothing
        /// lies beyond it.
        /// </summary>
        public bool DeleteColumnCommandCanExecute(int currentRow, int currentColumn)
        {
            bool canExecute = ApplicationContext.CanEditConfiguration && currentRow >= 0 && currentRow < GrafcetConstants.MaxGrafcetRow && currentColumn >= 0 && currentColumn < GrafcetConstants.MaxGrafcetColumn;

            if (!canExecute)
            {
                return false;
            }

            List<GrafcetNodeStep> elementsStep = Pou.Elements.OfType<GrafcetNodeStep>().ToList();
            List<GrafcetTransition> elementsTransition = Pou.Elements.OfType<GrafcetTransition>().ToList();

            // With nothing to the right of currentColumn, there are no elements to shift left, so
            // the method returns false.
            if (elementsStep.Any(s => s.Column > currentColumn) || elementsTransition.Any(s => s.Column > currentColumn))
            {
                return elementsStep.All(s => s.Column != currentColumn) &&
                       elementsTransition.All(s => s.Column != currentColumn);
            }
            else
            {
                return false;
            }
        }
    }
}
