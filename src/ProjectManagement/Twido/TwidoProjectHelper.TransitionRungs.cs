/*
 * Rebuilds GRAFCET chart links and transition conditions from a set of transition rungs. For each
 * rung it picks a source step and a target step that are close in column, and has a
 * GrafcetController link them. It then wires any further deactivated steps into the resulting
 * transition and links the transition out to any further activated steps. Where an AND operator
 * and an OR operator sit back to back around the new transition, it reorders them. It also moves
 * the transition to the rung's row and column and refills the transition's ladder rung, folding
 * MULTIOP blocks into single expressions. The transaction manager and program validation are
 * switched off for the whole pass and switched back after the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Upload;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Entities;
using static JaldeMex.Automation.SoMachineBasic.Entities.HardwareConfiguration;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    public partial class TwidoProjectHelper
    {
        /// <summary>
        /// Each rung's StepsDeactivation and StepsActivation lists can be emptied in place as their
        /// steps get linked, so callers should not expect them intact afterwards. Every step number
        /// in those lists must match a step node in grafcetPou, because the lookups use First and
        /// throw when nothing matches.
        /// </summary>
        private static void TransitionRungManagement(IEnumerable<GrafcetTransitionRung> andTransitionRung, GrafcetPou grafcetPou, IMultiOperandInstructionsUpload multiOperandInstructionsUpload, IInstructionValidatorManager instructionValidatorManager)
        {
            // All step-number lookups below search this collection, matching on
            // StepIlLadderPou.StepNumber.
            var allStepNodes = grafcetPou.GetElementsOfType<GrafcetNodeStep>();

            // The current transaction setting is saved here so it can be put back after the loop,
            // once every rung has been processed.
            var transitionRungCurrentState = ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable;
            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;

            // Validation stays suppressed while the chart is being rewired. It is set back to
            // false after the loop rather than to a saved value.
            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;

            // A single controller is shared by every rung. Its event subscription is released by
            // UnsubscribeEvent after the loop.
            var grafcetController = new GrafcetController(grafcetPou, true);

            foreach (var transitionRung in andTransitionRung)
            {
                // This is set only when a transition is found between the chosen source and target
                // steps. Everything after the linking stage depends on it being non-null.
                GrafcetTransition linkTransition = null;
                // The default pair is the rung's own step as the source and the step of the first
                // activation number as the target. The branches below may replace either one with
                // a candidate that is closer in column.
                var startStepNode = transitionRung.GrafcetNodeStep;
                var startStepNodeInTransitionRung = allStepNodes.First(s => (s.StepIlLadderPou.StepNumber == transitionRung.StepsActivation.First()));

                // When there are deactivated steps and more than one activated step, both ends are
                // chosen around a reference column derived from the two column ranges.
                if (transitionRung.StepsDeactivation.Any() && transitionRung.StepsActivation.Count > 1)
                {
                    var deactivationStepsColumn = transitionRung.StepsDeactivation.Select(stepNumber => allStepNodes.First(s => s.StepIlLadderPou.StepNumber == stepNumber)).Select(stepDeactivated => stepDeactivated.Column).ToList();
                    var activationStepsColumn = transitionRung.StepsActivation.Select(stepNumber => allStepNodes.First(s => s.StepIlLadderPou.StepNumber == stepNumber)).Select(stepActivated => stepActivated.Column).ToList();

                    var TransitionMinCol = deactivationStepsColumn.Min();
                    var TransitionMaxCol = deactivationStepsColumn.Max();
                    var StepMinCol = activationStepsColumn.Min();
                    var StepMaxCol = activationStepsColumn.Max();

                    int transitionRefColumn;
                    // If every deactivation column is at or to the right of every activation
                    // column, the leftmost deactivation column is used. The next branch mirrors
                    // this, using the rightmost deactivation column when all deactivations lie to
                    // the left.
                    if (TransitionMinCol >= StepMaxCol)
                    {
                        transitionRefColumn = TransitionMinCol;
                    }
                    else if (TransitionMaxCol <= StepMinCol)
                    {
                        transitionRefColumn = TransitionMaxCol;
                    }
                    else
                    {
                        // When the ranges overlap, the reference is the integer mean of the shared
                        // columns. Example: deactivation columns {1,3} and activation columns
                        // {2,4,5} give ranges 1..3 and 2..5, which share {2,3}; the sum 5 divided
                        // by 2 gives 2.
                        var stepColumnList = new List<int>();
                        for (var i = TransitionMinCol; i <= TransitionMaxCol; i++)
                        {
                            stepColumnList.Add(i);
                        }
                        var transitionColumnList = new List<int>();
                        for (var i = StepMinCol; i <= StepMaxCol; i++)
                        {
                            transitionColumnList.Add(i);
                        }
                        var possibleTransitionColumns = stepColumnList.Intersect(transitionColumnList).ToList();

                        transitionRefColumn = possibleTransitionColumns.Sum() / possibleTransitionColumns.Count;
                    }

                    // In each list, the column nearest the reference wins, and the strict
                    // comparison keeps the earlier entry on a tie. With reference 2, deactivation
                    // columns 1 and 3 are both 1 away, so column 1 stays; activation column 2 is 0
                    // away and is chosen.
                    var startStepColumn = deactivationStepsColumn.First();
                    var endStepColumn = activationStepsColumn.First();
                    foreach (var d in deactivationStepsColumn)
                    {
                        if ((Math.Abs(transitionRefColumn - d)) < (Math.Abs(transitionRefColumn - startStepColumn)))
                            startStepColumn = d;
                    }

                    foreach (var p in activationStepsColumn)
                    {
                        if ((Math.Abs(transitionRefColumn - p)) < (Math.Abs(transitionRefColumn - endStepColumn)))
                            endStepColumn = p;
                    }

                    // Chosen columns are mapped back to nodes by taking the first listed step with
                    // that column. If two steps share a column, the one earlier in the list is
                    // used.
                    startStepNode = transitionRung.StepsDeactivation.Select(stepNumber => allStepNodes.First(s => s.StepIlLadderPou.StepNumber == stepNumber)).FirstOrDefault(s => s.Column == startStepColumn);

                    startStepNodeInTransitionRung = transitionRung.StepsActivation.Select(stepNumber => allStepNodes.First(s => s.StepIlLadderPou.StepNumber == stepNumber)).FirstOrDefault(s => s.Column == endStepColumn);
                }
                else
                {
                    // With deactivated steps and a single activation, the source becomes whichever
                    // deactivated step is closest in column to the fixed target. The rung's own
                    // step stays the source if none is strictly closer.
                    if (transitionRung.StepsDeactivation.Any())
                    {
                        foreach (var stepNumber in transitionRung.StepsDeactivation)
                        {
                            var stepDeactivation = allStepNodes.First(s => s.StepIlLadderPou.StepNumber == stepNumber);
                            if (Math.Abs(startStepNodeInTransitionRung.Column - stepDeactivation.Column) < Math.Abs(startStepNodeInTransitionRung.Column - startStepNode.Column))
                                startStepNode = stepDeactivation;
                        }
                    }
                    else if (transitionRung.StepsActivation.Count > 1)
                    {
                        // With no deactivations and several activated steps, the target becomes
                        // the activated step closest in column to the fixed source. Ties keep the
                        // current choice.
                        foreach (var stepNumber in transitionRung.StepsActivation)
                        {
                            var step = allStepNodes.First(s => s.StepIlLadderPou.StepNumber == stepNumber);
                            if (Math.Abs(startStepNode.Column - step.Column) < Math.Abs(startStepNode.Column - startStepNodeInTransitionRung.Column))
                                startStepNodeInTransitionRung = step;
                        }
                    }
                }

                // lastStepNode and nextStepNode record what sits just before and just after the
                // transition, so the reordering cases below can tell which pattern applies.
                IGrafcetElement lastStepNode;
                if (transitionRung.StepsDeactivation.Any())
                {
                    // If CanLinkStep refuses, the deactivation list is left untouched and
                    // linkTransition stays null for now.
                    if (grafcetController.CanLinkStep(startStepNode, startStepNodeInTransitionRung))
                    {
                        grafcetController.AddLinkStep(startStepNode, startStepNodeInTransitionRung);

                        // The transition the controller inserted is taken to be the first one
                        // found by both searches, the one from the source step and the one from
                        // the target step.
                        var lastTransitionFrom = GrafcetHelper.FindElementsTo(startStepNode, GrafcetElementType.Transition, true).OfType<GrafcetTransition>();
                        var firstTransitionTo = GrafcetHelper.FindElementsFrom(startStepNodeInTransitionRung, GrafcetElementType.Transition, true).OfType<GrafcetTransition>();
                        // We check if a transition was add between the 2 step for example simple divergence or convergence
                        linkTransition = lastTransitionFrom.Intersect(firstTransitionTo).FirstOrDefault();

                        // The loop drains StepsDeactivation front to back, removing each number
                        // before attempting its link, so it ends even when CanLink refuses. The
                        // source step itself may be in this list; CanLink decides whether its
                        // second link is made.
                        while (transitionRung.StepsDeactivation.Any())
                        {
                            var stepNode = allStepNodes.First(s => s.StepIlLadderPou.StepNumber == transitionRung.StepsDeactivation.First());

                            transitionRung.StepsDeactivation.RemoveAt(0);

                            //must make the first step with the last transition
                            if (grafcetController.CanLink(stepNode, linkTransition))
                            {
                                grafcetController.AddLinkStep(stepNode, linkTransition);
                            }
                        }
                    }

                    //In case of transition rung with diverg and conver
                    lastStepNode = GrafcetHelper.GetOperatorsLinkedTo(startStepNode).OfType<GrafcetAndJunction>().FirstOrDefault();
                }
                else
                {
                    // With no deactivations, the transition leaves the source step directly.
                    lastStepNode = startStepNode;
                }

                IGrafcetElement nextStepNode;
                if (transitionRung.StepsActivation.Count > 1)
                {
                    // A transition already produced by the deactivation stage is reused. Otherwise
                    // the two steps are linked here first and the new transition is located the
                    // same way.
                    if (linkTransition != null || grafcetController.CanLinkStep(startStepNode, startStepNodeInTransitionRung))
                    {
                        if (linkTransition == null)
                        {
                            grafcetController.AddLinkStep(startStepNode, startStepNodeInTransitionRung);

                            var lastTransitionFrom = GrafcetHelper.FindElementsTo(startStepNode, GrafcetElementType.Transition, true).OfType<GrafcetTransition>();

                            var firstTransitionTo = GrafcetHelper.FindElementsFrom(startStepNodeInTransitionRung, GrafcetElementType.Transition, true).OfType<GrafcetTransition>();
                            // We check if a transition was add between the 2 step for example simple divergence or convergence
                            linkTransition = lastTransitionFrom.Intersect(firstTransitionTo).FirstOrDefault();
                        }

                        // StepsActivation is drained the same way, linking the transition to each
                        // activated step the controller allows. The target step is also in this
                        // list.
                        while (transitionRung.StepsActivation.Any())
                        {
                            var stepNode = allStepNodes.First(s => s.StepIlLadderPou.StepNumber == transitionRung.StepsActivation.First());

                            transitionRung.StepsActivation.RemoveAt(0);

                            //must make the link last transition to the first step
                            if (grafcetController.CanLinkTransition(linkTransition, stepNode))
                            {
                                grafcetController.AddLinkTransition(linkTransition, stepNode);
                            }
                        }
                    }

                    // An AND divergence out of the target stands for the group of activated steps.
                    // If none exists this is null, and neither target-side reordering case
                    // applies.
                    nextStepNode = GrafcetHelper.GetOperatorsLinkedFrom(startStepNodeInTransitionRung).OfType<GrafcetAndFork>().FirstOrDefault();
                }
                else
                {
                    // With a single activation, a link is made only if the deactivation stage did
                    // not already produce a transition.
                    if (linkTransition == null && grafcetController.CanLinkStep(startStepNode, startStepNodeInTransitionRung))
                    {
                        grafcetController.AddLinkStep(startStepNode, startStepNodeInTransitionRung);
                        var lastTransitionFrom = GrafcetHelper.FindElementsTo(startStepNode, GrafcetElementType.Transition, true).OfType<GrafcetTransition>();
                        var firstTransitionTo = GrafcetHelper.FindElementsFrom(startStepNodeInTransitionRung, GrafcetElementType.Transition, true).OfType<GrafcetTransition>();
                        // We check if a transition was add between the 2 step for example simple divergence or convergence
                        linkTransition = lastTransitionFrom.Intersect(firstTransitionTo).FirstOrDefault();
                    }

                    nextStepNode = startStepNodeInTransitionRung;
                }

                // Without a transition the rung is skipped entirely: no position change, no
                // reordering and no instructions.
                if (linkTransition != null)
                {

                    linkTransition.Row = transitionRung.Row;
                    linkTransition.Column = transitionRung.Column;

                    // Source step case: when the step's AND convergence leads straight into its OR
                    // divergence, the order is swapped. The step then feeds the OR divergence,
                    // which branches to the AND convergence instead of to the other transition.
                    // The AND convergence then feeds that other transition.
                    if (lastStepNode is GrafcetNodeStep)
                    {
                        var andConvergence = GrafcetHelper.GetOperatorsLinkedTo(startStepNode).OfType<GrafcetAndJunction>().FirstOrDefault();
                        var orDivergence = GrafcetHelper.GetOperatorsLinkedTo(startStepNode).OfType<GrafcetOrFork>().FirstOrDefault();

                        if (andConvergence != null && orDivergence != null && andConvergence.To != null && andConvergence.To == orDivergence)
                        {
                            var otherTransitionInCandidateList = GrafcetHelper.FindElementsTo(orDivergence, GrafcetElementType.Transition, true).OfType<GrafcetTransition>().FirstOrDefault(t => t.Id != linkTransition.Id);
                            var fromStateFromCandidate = (GrafcetNodeStep)lastStepNode;

                            fromStateFromCandidate.To = orDivergence;
                            orDivergence.From = fromStateFromCandidate;

                            orDivergence.To.Remove(otherTransitionInCandidateList);
                            orDivergence.To.Add(andConvergence);
                            andConvergence.From.Remove(fromStateFromCandidate);
                            andConvergence.From.Add(orDivergence);
                            andConvergence.To = otherTransitionInCandidateList;

                            otherTransitionInCandidateList.From = andConvergence;
                        }
                    }

                    // AND junction case, the reverse pattern: when the OR divergence branches into
                    // the AND convergence, the step that fed the OR divergence is moved onto the
                    // AND convergence. The AND convergence then feeds the OR divergence, whose
                    // branch to the junction is replaced by the other transition.
                    if (lastStepNode is GrafcetAndJunction)
                    {
                        var andConvergence = GrafcetHelper.GetOperatorsLinkedTo(startStepNode).OfType<GrafcetAndJunction>().FirstOrDefault();
                        var orDivergence = GrafcetHelper.GetOperatorsLinkedTo(startStepNode).OfType<GrafcetOrFork>().FirstOrDefault();

                        if (andConvergence != null && orDivergence != null && orDivergence.To != null && orDivergence.To.Contains(andConvergence))
                        {
                            var otherTransitionInCandidateList = GrafcetHelper.FindElementsTo(andConvergence, GrafcetElementType.Transition, true).OfType<GrafcetTransition>().FirstOrDefault(t => t.Id != linkTransition.Id);
                            var fromStateFromCandidate = (GrafcetNodeStep)orDivergence.From;

                            fromStateFromCandidate.To = andConvergence;
                            andConvergence.From.Remove(orDivergence);
                            andConvergence.From.Add(fromStateFromCandidate);
                            andConvergence.To = orDivergence;
                            orDivergence.From = andConvergence;
                            orDivergence.To.Remove(andConvergence);
                            orDivergence.To.Add(otherTransitionInCandidateList);

                            otherTransitionInCandidateList.From = orDivergence;
                        }
                    }

                    // Mirror case on the target side: when the target's OR convergence leads into
                    // its AND divergence, the other transition is routed into the AND divergence.
                    // That divergence then branches to the OR convergence, which alone feeds the
                    // target step.
                    if (nextStepNode is GrafcetNodeStep)
                    {
                        var orConvergence = GrafcetHelper.GetOperatorsLinkedFrom(startStepNodeInTransitionRung).OfType<GrafcetOrJunction>().FirstOrDefault();
                        var andDivergence = GrafcetHelper.GetOperatorsLinkedFrom(startStepNodeInTransitionRung).OfType<GrafcetAndFork>().FirstOrDefault();

                        if (orConvergence != null && andDivergence != null && orConvergence.To != null && orConvergence.To == andDivergence)
                        {
                            var otherTransitionInCandidateList = GrafcetHelper.FindElementsFrom(orConvergence, GrafcetElementType.Transition, true).OfType<GrafcetTransition>().FirstOrDefault(t => t.Id != linkTransition.Id);
                            var toStateFromCandidate = (GrafcetNodeStep)nextStepNode;

                            otherTransitionInCandidateList.To = andDivergence;
                            andDivergence.From = otherTransitionInCandidateList;
                            andDivergence.To.Remove(toStateFromCandidate);
                            andDivergence.To.Add(orConvergence);
                            orConvergence.From.Remove(otherTransitionInCandidateList);
                            orConvergence.From.Add(andDivergence);
                            orConvergence.To = toStateFromCandidate;

                            toStateFromCandidate.From = orConvergence;
                        }
                    }

                    // Reverse case on the target side: when the AND divergence branches into the
                    // OR convergence, the other transition feeds the OR convergence. The OR
                    // convergence then feeds the AND divergence, whose branch to it is replaced by
                    // the step the convergence used to lead to.
                    if (nextStepNode is GrafcetAndFork)
                    {
                        var orConvergence = GrafcetHelper.GetOperatorsLinkedFrom(startStepNodeInTransitionRung).OfType<GrafcetOrJunction>().FirstOrDefault();
                        var andDivergence = GrafcetHelper.GetOperatorsLinkedFrom(startStepNodeInTransitionRung).OfType<GrafcetAndFork>().FirstOrDefault();

                        if (orConvergence != null && andDivergence != null && andDivergence.To != null && andDivergence.To.Contains(orConvergence))
                        {
                            var otherTransitionInCandidateList = GrafcetHelper.FindElementsFrom(andDivergence, GrafcetElementType.Transition, true).OfType<GrafcetTransition>().FirstOrDefault(t => t.Id != linkTransition.Id);
                            var toStateFromCandidate = (GrafcetNodeStep)orConvergence.To;

                            otherTransitionInCandidateList.To = orConvergence;
                            orConvergence.From.Remove(andDivergence);
                            orConvergence.From.Add(otherTransitionInCandidateList);
                            orConvergence.To = andDivergence;
                            andDivergence.From = orConvergence;
                            andDivergence.To.Remove(orConvergence);
                            andDivergence.To.Add(toStateFromCandidate);

                            toStateFromCandidate.From = andDivergence;
                        }
                    }

                    // The transition's first ladder rung is cleared and given an empty name before
                    // being refilled, so no earlier instruction lines remain.
                    var ladderPou = linkTransition.TransitionPou.RungEntities.First();

                    ladderPou.IsLadderSelected = false;
                    ladderPou.InstructionLines.Clear();

                    ladderPou.Name = string.Empty;

                    bool multiFb = false;

                    // MULTIOP lines open and close a block, and lines in between are buffered
                    // instead of added. Example: LD A, MULTIOP, X, Y, MULTIOP, ST B adds LD A,
                    // then one expression built from [MULTIOP, X, Y, MULTIOP], then ST B.
                    var waitMultiop = false;
                    var multiopInstructions = new List<string>();
                    List<string> tempAddresses;

                    foreach (var rungInstruction in transitionRung.RungInstructions)
                    {
                        var isTemAddressNeeded = false;
                        tempAddresses = new List<string>();
                        var formattedInstruction = rungInstruction;

                        if (formattedInstruction.StartsWith("MULTIOP", StringComparison.Ordinal))
                        {
                            // An empty buffer means this MULTIOP opens a block. Otherwise it
                            // closes one, and waitMultiop falls back to false.
                            waitMultiop = multiopInstructions.Count == 0;
                            multiopInstructions.Add("MULTIOP");

                            if (waitMultiop)
                            {
                                continue;
                            }

                            //parse the MultiOp expression
                            var exprBuilder = new Builder(instructionValidatorManager, false);
                            // The buffered block, markers included, becomes one instruction. The
                            // builder's temporary addresses are kept for registration once the
                            // line is added.
                            formattedInstruction = exprBuilder.BuildExpression(multiopInstructions, false, null);
                            multiopInstructions.Clear();

                            tempAddresses.AddRange(exprBuilder.TempAddresses);
                            isTemAddressNeeded = true;
                        }
                        else if (waitMultiop)
                        {
                            multiopInstructions.Add(formattedInstruction);
                            continue;
                        }

                        // MULTIFB toggles a flag, and the rung is registered on each marker that
                        // turns the flag on, so a pair of markers registers it once. The check
                        // uses the raw instruction, not the built expression.
                        if (rungInstruction.Equals("MULTIFB", StringComparison.Ordinal))
                        {
                            multiFb = !multiFb;
                            if (multiFb)
                            {
                                multiOperandInstructionsUpload.RegisterRungWithMultiFunctionBlocks(ladderPou.Id);
                            }
                        }

                        // Temporary addresses are registered only when a line was actually
                        // returned for the instruction.
                        var instructionLine = AddRungInstruction(ladderPou, FormatInstruction(formattedInstruction), -1);
                        if (isTemAddressNeeded && instructionLine != null)
                        {
                            multiOperandInstructionsUpload.RegisterTempAddressForMastAndFreePou(tempAddresses);
                        }
                    }
                }
            }

            // After the loop, the controller's subscription is released and the transaction
            // setting is returned to the value saved at the start.
            grafcetController.UnsubscribeEvent();
            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = transitionRungCurrentState;

            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = false;
        }
    }
}
