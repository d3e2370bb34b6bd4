/*
 * Validates the IF/THEN/ELSE/ENDIF and FOR/ENDFOR elements placed on IL/ladder rungs and the
 * program-wide label count, reporting each problem through the debug message service. It pulls
 * index relations from the loops-and-conditions index service, grouped by POU and then by rung,
 * and ignores elements whose view model is floating. For each POU, a per-element pass checks the
 * rung type, FOR on a first rung, index uniqueness, missing partners and nesting. A per-index pass
 * then checks the relative placement of the parts of each structure not already reported. After
 * all POUs, explicit rung labels, branching grafcet transitions and loop/condition elements are
 * added up and compared with the label limit.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    public partial class ProgramValidationService : IProgramValidationService
    {
        /// <summary>
        /// Checks the ladders loops and conditions elements consistence.
        /// </summary>
        public void CheckIlLadderStructuredRungsConsistency()
        {
            // When validation is off, the run is deferred rather than dropped: the flag records
            // that a pass is still owed, and it is reset below as soon as a real pass starts.
            if (DisableValidation || UserSuspendValidation)
            {
                _needToValidateLater = true;
                return;
            }
            _needToValidateLater = false;


            // Old loop and condition messages are cleared before the early return below, so a
            // program with no relations also ends with no stale messages from this check.
            _debugMessageService.ClearLoopsAndConditionsMessages();
            // The index service is resolved through the service locator on every call rather than
            // held in a field.
            var relationService = ServiceLocator.Current.GetInstance<ILoopsAndConditionsIndexService>();

            var pouRelations = relationService.GetRelations();
            // With no relations the method stops here, so the label count at the end is also
            // skipped in that case.
            if (!pouRelations.Any())
            {
                return;
            }
            var rungsRelations = pouRelations.SelectMany(pouRelation => pouRelation.GetRelations());
            var loopsAndConditionsRelation = rungsRelations.SelectMany(rungRelation => rungRelation.GetRelations());
            // Elements with no view model are kept; only those whose view model reports IsFloating
            // are dropped. This program-wide set feeds the uniqueness check and the label count,
            // while the per-POU set below feeds the partner lookups.
            var loopsAndConditionsNotComments = loopsAndConditionsRelation.Where(relation => relation.LadderLoopOrConditionsViewModel == null || !relation.LadderLoopOrConditionsViewModel.IsFloating);
            bool reported;
            // These variables are scratch slots shared by every pass below; loopCondRelation in
            // particular is reassigned in the structure passes to hold the element a message is
            // attached to.
            IlLadderIndexRelations loopCondRelation, ifRelation, endifRelation, forRelation, endforRelation, structureIf, structureThen, structureEndIf;
            string messageErrorText;
            foreach (IlLadderPouControllerIndexRelations pouRelation in pouRelations)
            {
                var rungRelations = pouRelation.GetRelations();
                // Works as a stack of open IF and FOR elements for this POU, so nesting is judged
                // by the order in which rungs and their elements are enumerated.
                var conditionsNesting = new List<IlLadderIndexRelations>();
                var loopCondRelationsByPou = rungRelations.SelectMany(r => r.GetRelations()).Where(rel => rel.LadderLoopOrConditionsViewModel == null || !rel.LadderLoopOrConditionsViewModel.IsFloating);

                // Indexes whose structure got a message in the per-element pass; the per-index
                // passes after the rung loop skip these so one broken structure is not reported
                // twice.
                var reportedIfIndexes = new List<int>();
		        var reportedForIndexes = new List<int>();
                foreach (var rungRelation in rungRelations)
                {
                    var rungController = rungRelation.RungController;
                    var loopAndConditions = rungRelation.GetRelations().Where(relation => relation.LadderLoopOrConditionsViewModel == null || !relation.LadderLoopOrConditionsViewModel.IsFloating);
                    if (loopAndConditions.Any())
                    {
                        // A rung holding any loop or condition element must not also carry a label
                        // type; the message goes on the rung's first such element only.
                        if (!string.IsNullOrEmpty(rungController.LabelType))
                        {
                            AddLoopConditionMessage(loopAndConditions.First(), rungController, LocalizationResources.LoopCondRungTypeError);
                        }
                    }

                    // Check inconsistency first rung
                    if (rungController.IsFirstRungOfPou) // if it' a subroutine or a user defined function we check that there is no "for"
                    {
                        // Only one message is added per rung, on its first element, even when that
                        // rung holds several FORs.
                        if (loopAndConditions.Any(l => l.InstructionType == InstructionType.For))
                        {
                            AddLoopConditionMessage(loopAndConditions.First(), rungController, LocalizationResources.ForBlockRestrictionInFirstRungOfSubroutineOrUdf);
                        }
                    }

                    foreach (var loopCondRelationByRung in loopAndConditions)
                    {
                        loopCondRelation = loopCondRelationByRung;
                        // Each AddLoopConditionMessage call below overwrites reported, so after
                        // the checks it holds the result of the last message attempted for this
                        // element.
                        reported = false;

                        // Check unicity of index for all elements except "Then"
                        if (loopCondRelation.InstructionType != InstructionType.Then)
                        {
                            // The search covers every POU, not just this one, and excludes the
                            // element itself by reference, so two ENDIF elements with index 3 in
                            // different POUs are both flagged.
                            if (loopsAndConditionsNotComments.Any(rel => rel != loopCondRelation && rel.InstructionType == loopCondRelation.InstructionType && rel.Index == loopCondRelation.Index))
                            {
                                reported = AddLoopConditionMessage(loopCondRelation, rungController, LocalizationResources.LoopCondIndexUnicityError);
                            }
                        }

                        // Partners are looked up only inside this POU with the same index: IF
                        // needs ENDIF, ELSE needs both IF and ENDIF, ENDIF needs IF, FOR needs
                        // ENDFOR and ENDFOR needs FOR. THEN has no case here.
                        switch (loopCondRelation.InstructionType)
                        {
                            case InstructionType.If:
                                endifRelation = loopCondRelationsByPou.FirstOrDefault(rel => rel.InstructionType == InstructionType.EndIf && rel.Index == loopCondRelation.Index);
                                if (endifRelation == null)
                                {
                                    // The missing partner is named by keyword plus index, so an IF
                                    // with index 4 and no ENDIF names ENDIF4.
                                    reported = AddLoopConditionMessage(loopCondRelation, rungController, string.Format(LocalizationResources.MissingLoopCondElement, "ENDIF" + loopCondRelation.Index));
                                }
                                break;
                            case InstructionType.Else:
                                ifRelation = loopCondRelationsByPou.FirstOrDefault(rel => rel.InstructionType == InstructionType.If && rel.Index == loopCondRelation.Index);
                                endifRelation = loopCondRelationsByPou.FirstOrDefault(rel => rel.InstructionType == InstructionType.EndIf && rel.Index == loopCondRelation.Index);
                                if (ifRelation == null || endifRelation == null)
                                {
                                    reported = AddLoopConditionMessage(loopCondRelation, rungController, string.Format(LocalizationResources.MissingLoopCondElement, String.Join(" and/or ", new[] { "IF" + loopCondRelation.Index, "ENDIF" + loopCondRelation.Index })));
                                }
                                break;
                            case InstructionType.EndIf:
                                ifRelation = loopCondRelationsByPou.FirstOrDefault(rel => rel.InstructionType == InstructionType.If && rel.Index == loopCondRelation.Index);
                                if (ifRelation == null)
                                {
                                    reported = AddLoopConditionMessage(loopCondRelation, rungController, string.Format(LocalizationResources.MissingLoopCondElement, "IF" + loopCondRelation.Index));
                                }
                                break;
                            case InstructionType.For:
                                endforRelation = loopCondRelationsByPou.FirstOrDefault(rel => rel.InstructionType == InstructionType.EndFor && rel.Index == loopCondRelation.Index);
                                if (endforRelation == null)
                                {
                                    reported = AddLoopConditionMessage(loopCondRelation, rungController, string.Format(LocalizationResources.MissingLoopCondElement, "ENDFOR" + loopCondRelation.Index));
                                }
                                break;
                            case InstructionType.EndFor:
                                forRelation = loopCondRelationsByPou.FirstOrDefault(rel => rel.InstructionType == InstructionType.For && rel.Index == loopCondRelation.Index);
                                if (forRelation == null)
                                {
                                    reported = AddLoopConditionMessage(loopCondRelation, rungController, string.Format(LocalizationResources.MissingLoopCondElement, "FOR" + loopCondRelation.Index));
                                }
                                break;
                        }

                        #region nesting verification
                        if (loopCondRelation.InstructionType == InstructionType.If || loopCondRelation.InstructionType == InstructionType.For)
                        {
                            conditionsNesting.Add(loopCondRelation);
                        }
                        else if (conditionsNesting.Any())
                        {
                            // A closing or splitting element is compared with the innermost open
                            // block; such elements seen while the stack is empty get no nesting
                            // check and rely on the partner checks above.
                            if (loopCondRelation.InstructionType == InstructionType.Else || loopCondRelation.InstructionType == InstructionType.EndIf || loopCondRelation.InstructionType == InstructionType.EndFor)
                            {
                                var lastOpenIfOrFor = conditionsNesting.Last();
                                if (loopCondRelation.InstructionType == InstructionType.Else)
                                {
                                    // ELSE fails only when the innermost open block is an IF with
                                    // another index; under an open FOR it passes, and ELSE never
                                    // pops the stack.
                                    if (lastOpenIfOrFor.InstructionType == InstructionType.If && lastOpenIfOrFor.Index != loopCondRelation.Index)
                                    {
                                        messageErrorText = string.Format(LocalizationResources.InvalidNestedLoopCond, "ENDIF" + lastOpenIfOrFor.Index, "ELSE" + loopCondRelation.Index);
                                        reported = AddLoopConditionMessage(loopCondRelation, rungController, messageErrorText);
                                    }
                                }
                                else if ((loopCondRelation.InstructionType == InstructionType.EndIf && lastOpenIfOrFor.InstructionType == InstructionType.If && lastOpenIfOrFor.Index == loopCondRelation.Index) ||
                                    (loopCondRelation.InstructionType == InstructionType.EndFor && lastOpenIfOrFor.InstructionType == InstructionType.For && lastOpenIfOrFor.Index == loopCondRelation.Index))
                                {
                                    // Only a closer matching the innermost open block in both kind
                                    // and index pops it.
                                    conditionsNesting.Remove(lastOpenIfOrFor);
                                }
                                else
                                {
                                    // A mismatch leaves the open block on the stack. Example: IF1,
                                    // FOR2, ENDIF1 formats the message with ENDFOR2 and ENDIF1,
                                    // and FOR2 stays open for the elements that follow.
                                    messageErrorText = string.Format(LocalizationResources.InvalidNestedLoopCond, (lastOpenIfOrFor.InstructionType == InstructionType.If ? "ENDIF" : "ENDFOR") + lastOpenIfOrFor.Index, (loopCondRelation.InstructionType == InstructionType.EndIf ? "ENDIF" : "ENDFOR") + loopCondRelation.Index);
                                    reported = AddLoopConditionMessage(loopCondRelation, rungController, messageErrorText);
                                }
                            }
                        }
                        #endregion

                        // Only an element whose own checks produced a message marks its structure;
                        // the rung-type and first-rung errors above never set reported.
                        if (reported)
                        {
                            if (loopCondRelation.IsIfThenElseEndifStructure)
                            {
                                if (!reportedIfIndexes.Contains(loopCondRelation.Index))
                                {
                                    reportedIfIndexes.Add(loopCondRelation.Index);
                                }
                            }
                            else if (loopCondRelation.IsForEndforStructure && !reportedForIndexes.Contains(loopCondRelation.Index))
                            {
                                reportedForIndexes.Add(loopCondRelation.Index);
                            }
                        }
                    }
                }

                // check for each if if structure is correct with different rungs
                #region if then else endif structure path
                var allIf = loopCondRelationsByPou.Where(l => l.IsIfThenElseEndifStructure).Select(l => l.Index).Except(reportedIfIndexes).OrderBy(i => i);
                // Except yields each unreported index once, and the indexes are visited in
                // ascending order.
                foreach (var index in allIf)
                {
                    var ifelem = loopCondRelationsByPou.Where(l => l.Index == index && l.InstructionType == InstructionType.If);
                    var thenelem = loopCondRelationsByPou.Where(l => l.Index == index && l.InstructionType == InstructionType.Then);
                    var elseelem = loopCondRelationsByPou.Where(l => l.Index == index && l.InstructionType == InstructionType.Else);
                    var endifelem = loopCondRelationsByPou.Where(l => l.Index == index && l.InstructionType == InstructionType.EndIf);

                    // Any other combination of counts is skipped here without a message.
                    if (ifelem.Count() == 1 && thenelem.Count() == 1 && endifelem.Count() == 1 && elseelem.Count() <= 1) // check that we have one if, one then and one endif and zero or one else in the structure
                    {
                        structureIf = ifelem.Single();
                        structureThen = thenelem.Single();
                        structureEndIf = endifelem.Single();
                        var structureElse = elseelem.SingleOrDefault();
                        // Uses the overloaded > of IlLadderIndexRelations; a true result is
                        // reported as the first element having to come after the second. The
                        // checked chain is IF before THEN, then THEN before ELSE before ENDIF, or
                        // THEN before ENDIF when there is no ELSE; IF and ENDIF are never compared
                        // directly.
                        if (structureIf > structureThen)
                        {
                            loopCondRelation = structureThen;
                            messageErrorText = string.Format("{0} must be placed after {1}", loopCondRelation.ToString(), structureIf.ToString());
                            // The rung comes from the element's own view model, because
                            // rungController from the rung loop does not refer to this element
                            // here.
                            AddLoopConditionMessage(loopCondRelation, loopCondRelation.LadderIlViewModelBase.ParentRung, messageErrorText);
                        }
                        if (structureElse != null)
                        {
                            if (structureThen > structureElse)
                            {
                                loopCondRelation = structureElse;
                                messageErrorText = string.Format("{0} must be placed after {1}", loopCondRelation.ToString(), structureThen.ToString());
                                // Both ELSE checks run independently, so one structure can get two
                                // messages in this pass.
                                AddLoopConditionMessage(loopCondRelation, loopCondRelation.LadderIlViewModelBase.ParentRung, messageErrorText);
                            }
                            if (structureElse > structureEndIf)
                            {
                                loopCondRelation = structureEndIf;
                                messageErrorText = string.Format("{0} must be placed after {1}", loopCondRelation.ToString(), structureElse.ToString());
                                AddLoopConditionMessage(loopCondRelation, loopCondRelation.LadderIlViewModelBase.ParentRung, messageErrorText);
                            }
                        }
                        else if (structureThen > structureEndIf)
                        {
                            loopCondRelation = structureEndIf;
                            messageErrorText = string.Format("{0} must be placed after {1}", loopCondRelation.ToString(), structureThen.ToString());
                            AddLoopConditionMessage(loopCondRelation, loopCondRelation.LadderIlViewModelBase.ParentRung, messageErrorText);
                        }
                    }
                }
                #endregion

                // check for each for if structure is correct with different rungs
                #region for endfor structure path
                var allFor = loopCondRelationsByPou.Where(l => l.IsForEndforStructure).Select(l => l.Index).Except(reportedForIndexes).OrderBy(i => i);
                // Works like the IF pass, but only the FOR and ENDFOR pair is compared.
                foreach(var index in allFor)
                {
                    // SingleOrDefault throws if this POU holds two FORs or two ENDFORs with one
                    // index. Such duplicates are already flagged in the per-element pass, which
                    // puts the index in reportedForIndexes before this query runs.
                    forRelation = loopCondRelationsByPou.SingleOrDefault(l => l.Index == index && l.InstructionType == InstructionType.For);
                    endforRelation = loopCondRelationsByPou.SingleOrDefault(l => l.Index == index && l.InstructionType == InstructionType.EndFor);
                    // Only an ENDFOR placed before its FOR is reported; if either element is
                    // absent, this pass adds no message.
                    if(forRelation != null && endforRelation != null && forRelation > endforRelation)
                    {
                        loopCondRelation = endforRelation;
                        messageErrorText = string.Format("{0} must be placed after {1}", loopCondRelation.ToString(), forRelation.ToString());
                        AddLoopConditionMessage(loopCondRelation, loopCondRelation.LadderIlViewModelBase.ParentRung, messageErrorText);
                    }
                }
                #endregion

            }

            #region labels count for il ladder pou
            // Counts over every IL/ladder POU controller: each rung whose label type is %L and
            // whose LabelIndex is non-empty counts as one label.
            var labelsFromExplicitRungsLabels = ProgramController.PouControllers
                .OfType<IlLadderController>()
                .SelectMany(pou => pou.Rungs)
                .Where(rung => string.Equals(rung.LabelType, "%L") && !string.IsNullOrEmpty(rung.LabelIndex)).Count();
            // Grafcet controllers without a POU are skipped; each transition of the others is
            // examined on its own.
            var labelsFromGrafcets = ProgramController.PouControllers
                .OfType<GrafcetController>()
                .Where(grafcet => grafcet.Pou != null)
                .SelectMany(grafcet => grafcet.Pou.GetElementsOfType<GrafcetTransition>())
                .Sum(transition => 
                {
                    // Collects the steps reachable from the transition; sorting by step number
                    // does not change the count used below.
                    var targetSteps = GrafcetHelper.FindElementsFrom(transition, GrafcetElementType.NodeStep, true).OfType<GrafcetNodeStep>().OrderBy(s => s.StepIlLadderPou.StepNumber).ToList();
                    // A transition leading to more than one step adds exactly one label, so a
                    // transition feeding three steps adds 1, not 3.
                    if (targetSteps.Count > 1)
                    {
                        return 1; //the nop instruction in the ladder
                    }
                    return 0;
                });
            // Every non-floating loop or condition element across the program other than IF and
            // THEN counts as one label, so a full IF/THEN/ELSE/ENDIF uses two and a FOR/ENDFOR
            // uses two.
            var labelsFromIlLadderOperatorsPous = loopsAndConditionsNotComments.Where(relation => relation.InstructionType != InstructionType.If && relation.InstructionType != InstructionType.Then);
            // Example: 10 explicit labels, 2 branching transitions and one IF/THEN/ELSE/ENDIF plus
            // one FOR/ENDFOR (4 labels) give 16; the comparison is strict, so a total equal to the
            // limit passes.
            if (labelsFromIlLadderOperatorsPous.Count() + labelsFromExplicitRungsLabels + labelsFromGrafcets > PlcObjectLimitationConstants.AllLabelsLimitation)
            {
                var messageError = string.Format(LocalizationResources.TooManyLabelsError, PlcObjectLimitationConstants.AllLabelsLimitation);
                // The message is an error under the LoopsAndConditionsLabels source with location
                // "0", since the excess is not tied to any single element.
                var errorMessage = new DebugMessageViewModel(new DebugMessageViewModelBase(messageError, "0", MessageLevel.Error, MessageSource.LoopsAndConditionsLabels, false));
                _debugMessageService.AddMessage(errorMessage);
            }

            #endregion
        }
    }
}
