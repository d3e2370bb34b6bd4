/*
 * Moves a Grafcet step to a new grid cell, then repositions the transitions linked to it so the
 * chart stays connected. Nothing happens unless CanMoveStep approves the move. An approved move is
 * bracketed by a draw action and by a Grafcet change transaction that receives the POU's element
 * list at its start and at its end. The step's own coordinates change first. Then the upstream
 * side is realigned (a single transition, or an or join's transitions), followed by the downstream
 * side (a single transition, an or fork, or an and junction). Every new position is applied
 * through UpdateTransitionLocation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet
{
    public partial class GrafcetController : PouController
    {
        /// <summary>
        /// A null step throws before any check. A move that CanMoveStep rejects returns silently,
        /// with no transaction or draw action started.
        /// </summary>
        public void MoveStep(GrafcetNodeStep step, int newRow, int newColumn)
        {
            if (step == null)
            {
                throw new ArgumentNullException("step");
            }

            if (CanMoveStep(step, newRow, newColumn))
            {
                // Paired with CallEndDrawAction at the end, so every location update below happens
                // inside one draw action.
                this.CallStartDrawAction(step);

                // Opens the undo/redo transaction with a copy of the current element list and the
                // localized move description; EndGrafcetTransaction must be reached to close it.
                GrafcetControllerChanges.BeginGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id, LocalizationResources.GrafcetControllerChangesMoveStep);

                // The delta must be taken before Row is overwritten, or it would always be zero.
                // For example, moving from row 4 to row 7 gives deltaY 3, which later shifts
                // downstream transitions.
                int deltaY = newRow - step.Row;
                step.Column = newColumn;
                step.Row = newRow;

                if (step.From != null)
                {
                    var transition = step.From as GrafcetTransition;
                    if(transition != null)
                    {
                        // The simple steps feeding the single upstream transition; the moved step
                        // is one of them.
                        List<GrafcetNodeStep> stepsToTransition = GrafcetHelper.FindElementsFrom(transition, GrafcetElementType.Simple, true).Cast<GrafcetNodeStep>().ToList();

                        // The transition's row is set to the lowest of its upstream steps (the
                        // largest row), so it sits on that step's row.
                        int newTransitionRow = stepsToTransition.Max(s => s.Row);
                        int newTransitionColumn = step.Column;
                        if (transition.Row >= step.Row) // The step is over the transition
                        {
                            // With one upstream step the transition simply follows that step's
                            // column.
                            if (stepsToTransition.Count() == 1)
                            {
						        newTransitionColumn = stepsToTransition.First().Column;
					        }
                            else
                            {
                                int min = (stepsToTransition.Select(s => s.Column)).Min();
                                int max = (stepsToTransition.Select(s => s.Column)).Max();
                                // Picks whichever extreme column of the upstream steps is nearer
                                // to the moved step, with ties going to the minimum. For example,
                                // a step in column 3 with upstream columns 1 to 5 gets column 1.
                                newTransitionColumn = Math.Abs(step.Column - min) <= Math.Abs(step.Column - max) ? min : max;
                            }
                        }
					    else if (stepsToTransition.Count() ==1 && stepsToTransition.First().Row >= step.Row) 
                        {
                            // Here the transition is above the new step position and its only
                            // upstream step is not above the moved step, so the column follows
                            // that upstream step; otherwise the moved step's column from above is
                            // kept.
                            newTransitionColumn = stepsToTransition.First().Column;
                        }

                        UpdateTransitionLocation(transition, newTransitionRow, newTransitionColumn);
                    }
                    else // If the From item are not a transition is an or join
                    {
                        // The transitions that feed the or join directly above the step.
                        IEnumerable<GrafcetTransition> fromTransitions = GrafcetHelper.FindElementsFrom(step.From, GrafcetElementType.Convergence, true).Cast<GrafcetTransition>();

                        // Just update the column if the step is lower than the other from steps
                        var notOverFromTransitions =  fromTransitions.Where(t => t.Row < step .Row).ToList();
                        // Realignment is skipped when those transitions sit on differing rows. It
                        // is also skipped when none lie above the step, because the distinct count
                        // is then zero.
                        if (notOverFromTransitions.Select(t => t.Row).Distinct().Count() == 1)
                        {
                            foreach (GrafcetTransition t in notOverFromTransitions)
                            {
                                // The steps before and after this transition decide its column.
                                List<GrafcetNodeStep> stepsFrom = GrafcetHelper.FindElementsFrom(t, GrafcetElementType.Simple, true).Cast<GrafcetNodeStep>().ToList();
                                List<GrafcetNodeStep> stepsTo = GrafcetHelper.FindElementsTo(t, GrafcetElementType.Simple, true).Cast<GrafcetNodeStep>().ToList();

                                //Get the column for transitions from of the step that we are moving
                                int minFromColumn = stepsFrom.Min(s => s.Column);
                                int maxFromColumn = stepsFrom.Max(s => s.Column);

                                //Get the column for transitions to the step that we are moving
                                int minToColumn = stepsTo.Min(s => s.Column);
                                int maxToColumn = stepsTo.Max(s => s.Column);

                                int transitionColumn;
                                // When every upstream column is at or right of every downstream
                                // column, the transition takes the rightmost downstream column.
                                if (minFromColumn >= maxToColumn)
                                {
                                    transitionColumn = maxToColumn;
                                }
                                else if (maxFromColumn <= minToColumn)
                                {
                                    // The mirror case: upstream columns all at or left of the
                                    // downstream range, so the leftmost downstream column is used.
                                    transitionColumn = minToColumn;
                                }
                                else
                                {
                                    // Reaching here means the two column ranges overlap, so the
                                    // intersection built below is never empty.
                                    List<int> fromColumns = new List<int>();
                                    for (int i = minFromColumn; i <= maxFromColumn; i++)
                                    {
                                        fromColumns.Add(i);
                                    }

                                    List<int> toColumns = new List<int>();
                                    for (int i = minToColumn; i <= maxToColumn; i++)
                                    {
                                        toColumns.Add(i);
                                    }

                                    List<int> commonColumns = fromColumns.Intersect(toColumns).ToList();
                                    // Integer mean of the shared columns, truncated. For example,
                                    // upstream columns 1 to 4 and downstream columns 2 to 6 share
                                    // 2, 3 and 4, giving 9 / 3 = 3.
                                    transitionColumn = commonColumns.Sum() / commonColumns.Count();
                                }

                                //Move the transition only if its possible
                                if (this.CanMoveTransition(t, t.Row, transitionColumn))
                                {
                                    // The row is unchanged; only the column is realigned.
                                    UpdateTransitionLocation(t, t.Row, transitionColumn);
                                }
                            }
                        }
                    }
                }

                /* Update the transition, just on Y axis, that the step have on the move, second time (opposite direction)
                 * with deltaY greater that 1, the step could pass over a transition and need to be updated in the transition location
                 * the transition only change for step below deltaY greater than 0 */

                if (step.To != null)
                {
                    var transition = step.To as GrafcetTransition;
                    if(transition != null)
                    {
                        //That happend when exist a step with a JumpTo action
                        int row = step.Row;
                        // By default the downstream transition is placed on the step's own row and
                        // column.
                        int column = step.Column;

                        var stepTo = transition.To as GrafcetNodeStep;

                        // If the transition leads to a step that is lower than the moved step, the
                        // transition aligns with that step's column instead.
                        if(stepTo != null && stepTo.Row > step.Row)
                        {
                            column = stepTo.Column;
                        }

                        UpdateTransitionLocation(transition, row, column);
                    }
                    else // If the To item is not a transition is an or fork
                    {
                        // The transitions hanging below the step's or fork or and junction.
                        var transitions = GrafcetHelper.FindElementsTo(step.To, GrafcetElementType.Convergence, true).Cast<GrafcetTransition>().ToList();                    
                        if(step.To is GrafcetOrFork)
                        {
                            foreach(GrafcetTransition t in transitions)
                            {
                                // Under an or fork each branch transition is shifted vertically by
                                // the same deltaY as the step, keeping its column.
                                UpdateTransitionLocation(t, t.Row + deltaY, t.Column);
                            }
                        }
                        else if(step.To is GrafcetAndJunction)
                        {
                            // A downward move of an and junction only matters when some branch
                            // transition now sits above the step.
                            if(deltaY > 0 && transitions.Any(t => step.Row > t.Row))
                            {
                                var stepsTo = new List<GrafcetNodeStep>();
                                foreach (GrafcetTransition t in transitions)
                                {
                                    stepsTo.AddRange(GrafcetHelper.FindElementsTo(t, GrafcetElementType.Simple, true).Cast<GrafcetNodeStep>().ToList());
                                }
                                // The highest step below any branch transition; the shift is
                                // clamped so transitions stay at least one row above it.
                                int minRowStep = stepsTo.Min(s => s.Row);

                                // Moves only if each transition's downstream steps are all at or
                                // below every branch transition's row, and each clamped target
                                // passes CanMoveTransition, so the branches move together or not
                                // at all.
                                if (transitions.Select(t => GrafcetHelper.FindElementsTo(t, GrafcetElementType.Simple, true).Cast<GrafcetNodeStep>().ToList()).All(transitionStepsTo => !transitionStepsTo.Any() || transitionStepsTo.All(s => transitions.All(t => s.Row >= t.Row))) &&
                                     transitions.All(t => CanMoveTransition(t, t.Row + ((deltaY > (minRowStep - t.Row - 1)) ? (minRowStep - t.Row - 1) : deltaY), t.Column)) ) 
                                {
                                    foreach(GrafcetTransition t in transitions)
                                    {
                                        // The shift is min(deltaY, minRowStep - t.Row - 1). For
                                        // example, with t.Row 5, minRowStep 7 and deltaY 4, the
                                        // shift is 1 and the transition lands on row 6.
                                        UpdateTransitionLocation(t, t.Row + ((deltaY > (minRowStep - t.Row - 1)) ? (minRowStep - t.Row - 1) : deltaY), t.Column);
                                    }
                                }
                            }
                            else if(deltaY < 0 && transitions.Any(t => step.Row < t.Row))
                            {
                                var stepsFrom = new List<GrafcetNodeStep>();
                                foreach (GrafcetTransition t in transitions)
                                {
                                    stepsFrom.AddRange(GrafcetHelper.FindElementsFrom(t, GrafcetElementType.Simple, true).Cast<GrafcetNodeStep>().ToList());
                                }
                                // The lowest upstream step of the branch transitions bounds how
                                // far an upward move may lift them.
                                int maxRowStep = stepsFrom.Max(s => s.Row);

                                // Moves only if every upstream step lies strictly above every
                                // branch transition and each clamped target is allowed.
                                if (transitions.Select(t => GrafcetHelper.FindElementsFrom(t, GrafcetElementType.Simple, true).Cast<GrafcetNodeStep>().ToList()).All(transitionStepsFrom => !transitionStepsFrom.Any() || transitionStepsFrom.All(s => transitions.All(t => s.Row < t.Row))) &&
                                     transitions.All(t => CanMoveTransition(t, t.Row + ((deltaY < (maxRowStep - t.Row)) ? (maxRowStep - t.Row) : deltaY), t.Column)) ) 
                                {
                                    foreach(GrafcetTransition t in transitions)
                                    {
                                        // The shift is max(deltaY, maxRowStep - t.Row), so no
                                        // transition rises above maxRowStep. For example, with
                                        // t.Row 8, maxRowStep 5 and deltaY -5, the shift is -3 and
                                        // the transition lands on row 5.
                                        UpdateTransitionLocation(t, t.Row + ((deltaY < (maxRowStep - t.Row)) ? (maxRowStep - t.Row) : deltaY), t.Column);
                                    }
                                }
                            }                        
                        }

                        // Column realignment runs only when all downstream transitions share one
                        // row; an empty list gives a count of zero and is skipped.
                        if(transitions.Select(t => t.Row).Distinct().Count() == 1)
                        {
                            foreach (GrafcetTransition t in transitions)
                            {
                                List<GrafcetNodeStep> stepsFrom = GrafcetHelper.FindElementsFrom(t, GrafcetElementType.Simple, true).Cast<GrafcetNodeStep>().ToList();
                                List<GrafcetNodeStep> stepsTo = GrafcetHelper.FindElementsTo(t, GrafcetElementType.Simple, true).Cast<GrafcetNodeStep>().ToList();

                                // A transition with no steps on one side is left alone, since Min
                                // and Max would throw on an empty list.
                                if (!stepsFrom.Any() || !stepsTo.Any())
                                {
                                    continue;
                                }

                                //Get the column for transitions from of the step that we are moving
                                int minFromColumn = stepsFrom.Min(s => s.Column);
                                int maxFromColumn = stepsFrom.Max(s => s.Column);

                                //Get the column for transitions to the step that we are moving
                                int minToColumn = stepsTo.Min(s => s.Column);
                                int maxToColumn = stepsTo.Max(s => s.Column);

                                int transitionColumn;
                                // Same column rule as for the upstream transitions above: take the
                                // nearer edge of the downstream range, or the mean of the overlap.
                                if (minFromColumn >= maxToColumn)
                                {
                                    transitionColumn = maxToColumn;
                                }
                                else if (maxFromColumn <= minToColumn)
                                {
                                    transitionColumn = minToColumn;
                                }
                                else
                                {
                                    List<int> fromColumns = new List<int>();
                                    for (int i = minFromColumn; i <= maxFromColumn; i++)
                                    {
                                        fromColumns.Add(i);
                                    }

                                    List<int> toColumns = new List<int>();
                                    for (int i = minToColumn; i <= maxToColumn; i++)
                                    {
                                        toColumns.Add(i);
                                    }

                                    List<int> commonColumns = fromColumns.Intersect(toColumns).ToList();
                                    // The overlap is non-empty here; the result is a truncated
                                    // integer average of the shared columns.
                                    transitionColumn = commonColumns.Sum() / commonColumns.Count();
                                }

                                //Move the transition only if its possible
                                if (this.CanMoveTransition(t, t.Row, transitionColumn))
                                {
                                    // Applied only when CanMoveTransition accepts the new column.
                                    UpdateTransitionLocation(t, t.Row, transitionColumn);
                                }
                            }
                        }                   
                    }
                }

                // Closes the draw action opened at the start for the moved step.
                this.CallEndDrawAction(step, true);

                // Closes the transaction with the element list as it stands after all location
                // updates.
                GrafcetControllerChanges.EndGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id);
            }
        }
    }
}
