/*
 * Records grafcet editing operations as undo/redo changes in TransactionManager transactions,
 * keeping each change's data in a string-keyed context that its undo and redo callbacks read back.
 * Element-list edits use a Begin/End pair that snapshots the elements before and after, with a
 * static counter that folds nested Begin calls into the outermost transaction. Init-step toggles
 * and step renumbering are each wrapped in a using-scoped transaction, and transition pastes use
 * Begin, one or more PasteTransitionPou calls, then End. All state is static, so only one element
 * transaction and one paste transaction can be open at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class GrafcetControllerChanges : ControllerChanges
    {
        #region Fields

        /// <summary>
        /// Resolved once in the static constructor and shared by every replay callback to find the
        /// pou controller for an id.
        /// </summary>
        private static readonly IProgramWorkspaceController _programController;
        private static readonly IProgramValidationService _programValidationService;
        /// <summary>
        /// Outermost open element-modification transaction and its first change; both stay set
        /// between Begin and End and are cleared on commit.
        /// </summary>
        private static UndoRedoTransaction _grafcetModificationTransaction;
        private static ReversibleChange _grafcetModificationChange;
        /// <summary>
        /// Number of Begin calls made while an outer transaction was already open; End decrements
        /// it and commits only when it is zero.
        /// </summary>
        private static int _newTransactioncount;
        /// <summary>
        /// Open paste transaction, set by BeginPasteTransitionContentPou and cleared by
        /// EndPasteTransitionPou; PasteTransitionPou needs it to be set.
        /// </summary>
        private static UndoRedoTransaction _pasteTransitionPouContentTransaction;

        #endregion

        static GrafcetControllerChanges()
        {
            _newTransactioncount = 0;
            _programController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();
            _programValidationService = ServiceLocator.Current.GetInstance<IProgramValidationService>();
        }

        #region "ALL PoUS"

        #region Grafcet

        /// <summary>
        /// Snapshots the element list before a grafcet edit and must be paired with
        /// EndGrafcetTransaction. Example: an outer Begin stores the transaction with the counter
        /// at 0, a nested Begin raises it to 1, the nested End lowers it back to 0, and only the
        /// outer End commits.
        /// </summary>
        public static void BeginGrafcetTransaction(IList<IGrafcetElement> oldGrafcetElements, Guid parentGrafcetPouId, string transactionName)
        {
            UndoRedoTransaction transaction = TransactionManager.CreateTransaction(transactionName);
            // Only a top-level transaction gets the element change; a nested one just bumps the
            // counter, so its edits fall between the outer before and after snapshots.
            if (transaction.Parent == null)
            {
                _grafcetModificationTransaction = transaction;
                _grafcetModificationChange = _grafcetModificationTransaction.AddChange(
                    UndoGrafcetElementModification,
                    RedoGrafcetElementModification,
                    new Dictionary<string, object> { { "grafcetPouId", parentGrafcetPouId }, { "oldGrafcetElements", oldGrafcetElements } });
            }
            else
            {
                _newTransactioncount++;
            }
        }

        /// <summary>
        /// Completes the change started by the matching Begin by adding the after-edit element list
        /// to its context, then appends a second change that re-selects the pou, and commits.
        /// </summary>
        public static void EndGrafcetTransaction(IList<IGrafcetElement> newGrafcetElements, Guid parentGrafcetPouId)
        {
            if (_newTransactioncount == 0)
            {
                if (_grafcetModificationChange != null)
                {
                _grafcetModificationChange.AddToContext(new Dictionary<string, object> { { "newGrafcetElements", newGrafcetElements } });
                }

                // On undo this selects the pou and, when SetCurrentPouFromId returns true, pumps
                // pending UI events five times; on redo it only selects the pou. Its context key
                // is parentGrafcetPouId, separate from the grafcetPouId key of the element change.
                _grafcetModificationTransaction.AddChange(
                    (ReversibleChange action) => {
                        Guid pouId = action.GetFromContext<Guid>("parentGrafcetPouId");
                        if (SetCurrentPouFromId(pouId))
                        {
                            for (int i = 0; i < 5; i++)
                            {
                                AsyncHelper.DoEvents();
                            }
                        }
                    },
                    (ReversibleChange action) => {
                        Guid pouId = action.GetFromContext<Guid>("parentGrafcetPouId");
                        SetCurrentPouFromId(pouId);
                    },
                    new Dictionary<string, object> { { "parentGrafcetPouId", parentGrafcetPouId } }
                );

                _grafcetModificationTransaction.Commit();
                _grafcetModificationTransaction = null;
                _grafcetModificationChange = null;
            }
            else
            {
                _newTransactioncount--;
            }
        }

        /// <summary>
        /// Restores the before-edit element list into the grafcet controller, then makes that pou
        /// current and reruns the main validation so its results match the restored elements.
        /// </summary>
        private static void UndoGrafcetElementModification(ReversibleChange action)
        {
            Guid grafcetPouId = action.GetFromContext<Guid>("grafcetPouId");
            List<IGrafcetElement> oldGrafcetElements = action.GetFromContext<List<IGrafcetElement>>("oldGrafcetElements");

            GrafcetController grafcetController = (GrafcetController)_programController.GetPouController(grafcetPouId);

            grafcetController.ReplacePouElements(oldGrafcetElements);
            //to point on the right pou
            SetCurrentPouFromId(grafcetPouId);
            ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
        }

        /// <summary>
        /// Unlike undo, redo switches to the pou before replacing the elements, and when the switch
        /// returns true it pumps UI events five times between switching and replacing.
        /// </summary>
        private static void RedoGrafcetElementModification(ReversibleChange action)
        {
            Guid grafcetPouId = action.GetFromContext<Guid>("grafcetPouId");
            List<IGrafcetElement> newGrafcetElements = action.GetFromContext<List<IGrafcetElement>>("newGrafcetElements");

            GrafcetController grafcetController = (GrafcetController)_programController.GetPouController(grafcetPouId);
            if (SetCurrentPouFromId(grafcetPouId))
            {
                for (int i = 0; i < 5; i++)
                {
                    AsyncHelper.DoEvents();
                }
            }
            grafcetController.ReplacePouElements(newGrafcetElements);
            ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
        }
        #endregion
        #region Compose init steps as one transaction
        /// <summary>
        /// Records an init-step toggle on the given steps as one undoable transaction; undo and
        /// redo run the identical SetOrUnsetInitSteps call on the same steps.
        /// </summary>
        public static void SetOrUnsetInitStepTransaction(Guid grafcetPouId, IList<Guid> stepIds)
        {
            using (UndoRedoTransaction transaction = TransactionManager.CreateTransaction(LocalizationResources.GrafcetControllerChangesInitStep))
            {
                transaction.AddChange(
                    (ReversibleChange action) => {
                        Guid pouId = action.GetFromContext<Guid>("grafcetPouId");
                        List<Guid> stepsIds = action.GetFromContext<List<Guid>>("stepIds");
                        GrafcetController grafcetController = (GrafcetController)_programController.GetPouController(pouId);
                        // Steps are looked up by id at replay time rather than captured, so the
                        // lookup uses the elements the pou holds then; First throws if an id is no
                        // longer present, and the cast fails if the element is not a step.
                        List<GrafcetNodeStep> steps = stepsIds.Select(grafcetStepId => (GrafcetNodeStep)grafcetController.Pou.Elements.First(e => e.Id == grafcetStepId)).ToList();

                        //to point on the right pou
                        SetCurrentPouFromId(pouId);
                        grafcetController.SetOrUnsetInitSteps(steps);
                    },
                    (ReversibleChange action) => {
                        Guid pouId = action.GetFromContext<Guid>("grafcetPouId");
                        List<Guid> stepsIds = action.GetFromContext<List<Guid>>("stepIds");
                        GrafcetController grafcetController = (GrafcetController)_programController.GetPouController(pouId);
                        List<GrafcetNodeStep> steps = stepsIds.Select(grafcetStepId => (GrafcetNodeStep)grafcetController.Pou.Elements.First(e => e.Id == grafcetStepId)).ToList();

                        //to point on the right pou
                        SetCurrentPouFromId(pouId);
                        grafcetController.SetOrUnsetInitSteps(steps);
                    },
                    new Dictionary<string, object> { { "stepIds", stepIds }, { "grafcetPouId", grafcetPouId } }
                );
            }
        }
        #endregion
        #region Compose modif step number as a transaction

        /// <summary>
        /// Records a step renumbering; the old number is read from step.StepIlLadderPou.StepNumber
        /// at call time, so this must run before the number changes. Example: a step numbered 3 set
        /// to 7 undoes with ChangeStepNumber(step, 3) and redoes with ChangeStepNumber(step, 7).
        /// </summary>
        public static void ChangeStepNumberTransaction(GrafcetNodeStep step, Guid stepPouid, int newStepNumber)
        {
            using (UndoRedoTransaction transaction = TransactionManager.CreateTransaction(LocalizationResources.GrafcetControllerChangeStepNumber))
            {

                transaction.AddChange(
                    (ReversibleChange action) =>
                    {
                        int oldStepNumber = action.GetFromContext<int>("oldStepNumber");
                        Guid pouId = action.GetFromContext<Guid>("pouId");
                        Guid stepId = action.GetFromContext<Guid>("stepId");
                        GrafcetController grafcetController = (GrafcetController)_programController.GetPouController(pouId);
                        GrafcetNodeStep grafcetNodeStep = (GrafcetNodeStep) grafcetController.Pou.Elements.First(e => e.Id == stepId);

                         //to point on the right pou
                        SetCurrentPouFromId(pouId);

                        grafcetController.ChangeStepNumber(grafcetNodeStep, oldStepNumber);
                    },
                    (ReversibleChange action) =>
                    {
                        int targetStepNumber = action.GetFromContext<int>("newStepNumber");
                        Guid pouId = action.GetFromContext<Guid>("pouId");
                        Guid stepId = action.GetFromContext<Guid>("stepId");
                        GrafcetController grafcetController = (GrafcetController)_programController.GetPouController(pouId);
                        GrafcetNodeStep grafcetNodeStep = (GrafcetNodeStep)grafcetController.Pou.Elements.First(e => e.Id == stepId);

                        //to point on the right pou
                        SetCurrentPouFromId(pouId);

                        grafcetController.ChangeStepNumber(grafcetNodeStep, targetStepNumber);
                    },
                    new Dictionary<string, object>
                    {
                        { "stepId", step.Id },
                        { "oldStepNumber", step.StepIlLadderPou.StepNumber },
                        { "newStepNumber", newStepNumber },
                        { "pouId", stepPouid }
                    }
                );
            }
        }
        #endregion

        #region Paste TransitionPou content
        /// <summary>
        /// Opens the transaction that collects one change per PasteTransitionPou call until
        /// EndPasteTransitionPou commits it.
        /// </summary>
        public static void BeginPasteTransitionContentPou()
        {
            _pasteTransitionPouContentTransaction = TransactionManager.CreateTransaction(LocalizationResources.ReplaceTransitionRungContent);
        }

        /// <summary>
        /// Records replacing a transition pou's content; both pous go through
        /// MethodsHelper.CheckArgument before the change is added to the open paste transaction.
        /// </summary>
        public static void PasteTransitionPou(IlLadderPou oldPouEntity, IlLadderPou newPouEntity)
        {
            MethodsHelper.CheckArgument(() => oldPouEntity, () => newPouEntity);

            _pasteTransitionPouContentTransaction.AddChange(UndoPasteTransitionPouContent,
                                                              RedoPasteTransitionPouContent,
                                                              new Dictionary<string, object>
                                                              {{"oldPouEntity", oldPouEntity},
                                                               {"newPouEntity", newPouEntity}
                                                              });
        }

        /// <summary>
        /// Undo puts the old content into the pou identified by the new pou's id, and redo puts the
        /// new content into the pou identified by the old pou's id.
        /// </summary>
        private static void UndoPasteTransitionPouContent(ReversibleChange action)
        {
            ReplaceTransitionPouContent(action.GetFromContext<IlLadderPou>("newPouEntity").Id,
                                        action.GetFromContext<IlLadderPou>("oldPouEntity"));
        }

        private static void RedoPasteTransitionPouContent(ReversibleChange action)
        {
            ReplaceTransitionPouContent(action.GetFromContext<IlLadderPou>("oldPouEntity").Id,
                                        action.GetFromContext<IlLadderPou>("newPouEntity"));
        }

        /// <summary>
        /// Replaces a transition pou's rungs with the first rung of newTransitionPou, temporarily
        /// selecting that pou's controller and restoring the previous selection afterwards. A null
        /// newTransitionPou does nothing; an id that does not resolve to a TransitionPouController
        /// skips the replacement but still reruns validation.
        /// </summary>
        internal static void ReplaceTransitionPouContent(Guid oldPouId, IlLadderPou newTransitionPou)
        {
            if (newTransitionPou != null)
            {
                var transitionPouController = ProgramController.GetPouController(oldPouId) as TransitionPouController;
                if (transitionPouController != null)
                {
                    PouController selectedPouController = ProgramController.SelectedPouController;
                    ProgramController.SelectedPouController = transitionPouController;
                    transitionPouController.DeleteAllRungs(false);
                    ProgramController.SelectedPouController = transitionPouController;

                    // A throwaway pou holding only this rung lets FindIlLadderPouMaxColumn size
                    // ColumnCount from that rung alone; only the first rung is used, and First
                    // throws if the source pou has none.
                    var newPou = new IlLadderPou();
                    RungEntity newRung = newTransitionPou.RungEntities.First();

                    newPou.RungEntities.Add(newRung);

                    transitionPouController.ColumnCount = ProgramWorkspaceController.FindIlLadderPouMaxColumn(newPou);

                    transitionPouController.AddNewRung(newRung, 0);
                    ProgramController.SelectedPouController = selectedPouController;
                }
                ProgramValidationService.RunMainValidation();
            }
        }

        /// <summary>
        /// Commits every change added since BeginPasteTransitionContentPou and clears the field, so
        /// the next paste needs a new Begin.
        /// </summary>
        public static void EndPasteTransitionPou()
        {
            _pasteTransitionPouContentTransaction.Commit();
            _pasteTransitionPouContentTransaction = null;
        }
        #endregion

        #endregion
    }
}
