/*
 * Command handlers for a Grafcet editor's controller: toggling initial steps, renumbering a step,
 * jumping from a selected step or transition to its ladder program, copying or replacing a
 * transition's rung through the clipboard, and deciding whether a column can be inserted. Most
 * commands come as a CanExecute/Execute pair, and Execute re-checks CanExecute before acting on
 * the one element selected in the attached view. Edits record undo data through
 * GrafcetControllerChanges and then re-run validation. The rung replacement turns the transaction
 * manager off around its delete and add steps, so its change is recorded only as one paste between
 * Begin and End calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet
{
    /// <summary>
    /// Grafcet controller
    /// </summary>
    public partial class GrafcetController : PouController
    {
        #region Commands

        #region SetOrUnsetInitSteps

        /// <summary>
        /// Flips IsInitialStep for each listed step on its own, so a mixed selection swaps each
        /// step's state, and a step listed twice is flipped twice and ends unchanged.
        /// </summary>
        public void SetOrUnsetInitSteps(IList<GrafcetNodeStep> grafcetNodeSteps)
        {
            if (grafcetNodeSteps == null)
            {
                throw new ArgumentNullException("grafcetNodeSteps");
            }
            foreach (GrafcetNodeStep step in grafcetNodeSteps)
            {
                step.IsInitialStep = !step.IsInitialStep;
            }
            // Validation runs after every flip and before the transaction is recorded; the
            // transaction receives only the step ids, not their new states.
            ValidateGrafcetController();
            GrafcetControllerChanges.SetOrUnsetInitStepTransaction(Pou.Id, grafcetNodeSteps.Select(e => e.Id).ToList());
        }

        #endregion

        #region ChangeStepNumberCommand
        /// <summary>
        /// Renumbering moves the step's ladder POU from the GrafcetStep object of the old number to
        /// that of the new one. For example, going from 3 to 5 removes the definition from step 3
        /// and clears that address's usage, then adds it to step 5 and marks that usage. Setting
        /// the same number returns at once and records nothing.
        /// </summary>
        public void ChangeStepNumber(GrafcetNodeStep step, int newStepNumber)
        {
            // There is no null check, so step and its StepIlLadderPou must both be set.
            if (step.StepIlLadderPou.StepNumber == newStepNumber)
                return;

            // The transaction is recorded while the step still holds its old number.
            GrafcetControllerChanges.ChangeStepNumberTransaction(step, Pou.Id, newStepNumber);

            // This lookup must use the old number, so it has to come before the assignment below;
            // a number with no matching GrafcetStep object skips the detach.
            Entities.PLCObjects.SimpleObjects.GrafcetStep currentAssociatedStep = GrafcetHelper.GetStep(step.StepIlLadderPou.StepNumber);
            if (currentAssociatedStep != null)
            {
                currentAssociatedStep.RemoveDefinition(step.StepIlLadderPou);
                DescriptorUsageHelper.UpdateGrafcetStepUsage(step, currentAssociatedStep.Address, false);
            }

            step.StepIlLadderPou.StepNumber = newStepNumber;

            // A new number with no matching GrafcetStep object leaves the step attached to
            // nothing, but the number is still changed.
            Entities.PLCObjects.SimpleObjects.GrafcetStep newAssociatedStep = GrafcetHelper.GetStep(newStepNumber);
            if (newAssociatedStep != null)
            {
                newAssociatedStep.AddDefinition(step.StepIlLadderPou);
                DescriptorUsageHelper.UpdateGrafcetStepUsage(step, newAssociatedStep.Address, true);
            }

            // Validates the whole program and every Grafcet controller, not only this one.
            ValidateProgram();
            ValidateAllGrafcetController();
        }
        #endregion

        #region NavigateToObjectCommand
        /// <summary>
        /// Enabled only with an attached view, outside popup mode, and with exactly one selected
        /// element that is a step or a transition.
        /// </summary>
        public bool NavigateToObjectCommandCanExecute()
        {
            if (AttachedGrafcetView != null && !_popupMode)
            {
                IList<IGrafcetElement> selectedElements = AttachedGrafcetView.GetSelectedElements();
                if (selectedElements.Count() == 1)
                {
                    if (selectedElements.First().ElementType == GrafcetElementType.Step
                        || selectedElements.First().ElementType == GrafcetElementType.Transition)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void NavigateToObjectCommandExecute()
        {
            if (NavigateToObjectCommandCanExecute())
            {
                IList<IGrafcetElement> selectedElements = AttachedGrafcetView.GetSelectedElements();

                if (selectedElements.Count() == 1)
                {
                    IGrafcetElement element = selectedElements.First();
                    IProgramWorkspaceController programWorkspaceController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();
                    if (element.ElementType == GrafcetElementType.Step)
                    {
                        // For a step, the ladder controller found for its POU becomes the selected
                        // controller without a null check.
                        IlLadderController ladderController = programWorkspaceController.GetPouController(((GrafcetNodeStep)element).StepIlLadderPou) as IlLadderController;
                        programWorkspaceController.SelectedPouController = ladderController;
                    }
                    else if (element.ElementType == GrafcetElementType.Transition)
                    {
                        IlLadderController ladderController = programWorkspaceController.GetPouController(((GrafcetTransition)element).TransitionPou) as IlLadderController;
                        if (ladderController != null)
                        {
                            // For a transition, its first rung is selected before switching to it;
                            // First throws if the transition has no rungs.
                            ladderController.SelectedRung = ladderController.Rungs.First();
                            programWorkspaceController.SelectedPouController = ladderController;
                        }
                    }
                }
            }
        }
        #endregion

        #region CopyTransitionRungContentCommand
        /// <summary>
        /// Enabled when the configuration can be edited and the view has exactly one selected
        /// element, which is a transition.
        /// </summary>
        public bool CopyTransitionRungContentCommandCanExecute()
        {
            return ApplicationContext.CanEditConfiguration && AttachedGrafcetView != null
                && AttachedGrafcetView.GetSelectedElements().Count() == 1
                && AttachedGrafcetView.GetSelectedElements().All(e => e is GrafcetTransition);
        }

        public void CopyTransitionRungContentCommandExecute()
        {
            if (CopyTransitionRungContentCommandCanExecute())
            {
                IlLadderPou ladder = AttachedGrafcetView.GetSelectedElements().OfType<GrafcetTransition>().First().TransitionPou;
                TransitionPouController ladderController =
                    ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().GetPouController(ladder.Id) as TransitionPouController;

                if (ladderController != null)
                {
                    // Only the transition POU's first rung goes to the clipboard as XML; the
                    // controller lookup only decides whether the copy happens.
                    ClipboardHelper.SetXmlDataToClipboard(ladder.RungEntities.First());
                }
            }
        }
        #endregion

        #region ReplaceTransitionRungContentCommand
        public bool ReplaceTransitionRungContentCommandCanExecute()
        {
            // The same single-transition selection rule as the copy command, checked first so the
            // clipboard is read only when it applies.
            bool enable = ApplicationContext.CanEditConfiguration
                                                                   && AttachedGrafcetView != null
                                                                   && AttachedGrafcetView.GetSelectedElements().Count() == 1
                                                                   && AttachedGrafcetView.GetSelectedElements().All(e => e is GrafcetTransition);
            if (!enable)
                return false;

            RungEntity clipboardData = ClipboardHelper.GetXmlDataFromClipboard<RungEntity>();
            if (clipboardData == null)
                return false;

            // A pasted rung is accepted only if it has an instruction line exactly equal to "ENDT"
            // or a coil among its ladder elements.
            if (clipboardData.InstructionLines.Any(il => il.InstructionLine.Equals("ENDT"))
                || clipboardData.LadderElements.Any(l => l.ElementType == ProgramElementTypes.Coil))
                return true;
            return false;
        }

        public void ReplaceTransitionRungContentCommandExecute()
        {
            if (ReplaceTransitionRungContentCommandCanExecute())
            {
                IlLadderPou ladder = AttachedGrafcetView.GetSelectedElements().OfType<GrafcetTransition>().First().TransitionPou;
                TransitionPouController ladderController =
                    ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().GetPouController(ladder.Id) as TransitionPouController;

                if (ladderController != null)
                {
                    // The current IsEnable state is saved so each disable below restores it
                    // instead of forcing it on.
                    bool transactionEnable = ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable;

                    GrafcetControllerChanges.BeginPasteTransitionContentPou();

                    // A copy of the transition POU taken before its rungs are deleted serves as
                    // the undo state and supplies the rung index and name to reuse.
                    IlLadderPou undoRungEntitesTransitionPou = new IlLadderPou(ladder, ladder.Id);
                    // First throws if the transition currently has no rung.
                    int rungLocation = undoRungEntitesTransitionPou.RungEntities.First().RungIndex; //save  Rung position
                    string rungName = undoRungEntitesTransitionPou.RungEntities.First().Name; //save  Rung name

                    IProgramWorkspaceController programWorkspaceController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();
                    programWorkspaceController.SelectedPouController = ladderController;

                    // The delete is done with transactions off so it is not recorded on its own;
                    // the paste transaction below stands for the whole replacement.
                    ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
                    ladderController.DeleteAllRungs(false);
                    ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = transactionEnable;

                    programWorkspaceController.SelectedPouController = ladderController;

                    // This throwaway POU holds the pasted rung only to compute the column count
                    // for the ladder controller.
                    IlLadderPou pastePou = new IlLadderPou();
                    RungEntity pasteRung = ClipboardHelper.GetCloneXmlDataFromClipboard<RungEntity>();
                    pastePou.RungEntities.Add(pasteRung);

                    // Set column count to paste pou
                    ladderController.ColumnCount = ProgramWorkspaceController.FindIlLadderPouMaxColumn(pastePou);

                    // The add is also done with transactions off, and the pasted rung takes the
                    // old rung's index and name before it is inserted at position 0.
                    ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
                    //restore saved rung location
                    pasteRung.RungIndex = rungLocation;
                    pasteRung.Name = rungName;
                    ladderController.AddNewRung(pasteRung, 0, false, false);
                    ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = transactionEnable;

                    ValidateProgram();

                    // The old copy and the new POU are recorded together, then selection returns
                    // to this Grafcet controller before the transaction ends.
                    GrafcetControllerChanges.PasteTransitionPou(undoRungEntitesTransitionPou, ladderController.Pou);
                    programWorkspaceController.SelectedPouController = this;

                    GrafcetControllerChanges.EndPasteTransitionPou();
                }
            }
        }
        #endregion

        #region InsertColumnCommand
        /// <summary>
        /// Enabled when the configuration can be edited, the cell lies inside the Grafcet bounds,
        /// and the farthest step or transition at or right of the column still fits after a shift
        /// by one. For example, if that farthest column is MaxGrafcetColumn minus 2 the insert is
        /// allowed, but at MaxGrafcetColumn minus 1 it is refused.
        /// </summary>
        public bool InsertColumnCommandCanExecute(int currentRow, int currentColumn)
        {
            bool enableInsertColumn = ApplicationContext.CanEditConfiguration
                                      && currentRow >= 0 && currentRow < GrafcetConstants.MaxGrafcetRow
                                      && currentColumn >= 0 && currentColumn < GrafcetConstants.MaxGrafcetColumn;
            if (!enableInsertColumn)
                return false;

            List<GrafcetNodeStep> allStepsAfterCurrentColumn = Pou.Elements.OfType<GrafcetNodeStep>().Where(s => s.Column >= currentColumn).ToList();
            List<GrafcetTransition> allTransitionAfterCurrentColumn = Pou.Elements.OfType<GrafcetTransition>().Where(s => s.Column >= currentColumn).ToList();

            // With no step at or right of the column the result is false, even if transitions lie
            // there; transitions only raise the maximum when steps exist.
            if (allStepsAfterCurrentColumn.Any())
            {
                int maxColumnUsed = allStepsAfterCurrentColumn.Max(s => s.Column);
                if (allTransitionAfterCurrentColumn.Any())
                {
                    maxColumnUsed = Math.Max(maxColumnUsed, allTransitionAfterCurrentColumn.Max(s => s.Column));
                }

                // we are limited by Grafcet size
                return (maxColumnUsed + 1 < GrafcetConstants.MaxGrafcetColumn);
            }

            return false;
        }
        #endregion

        #endregion
    }
}
