using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.IlLadder;
using Microsoft.Practices.Prism;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.Grafcet
{
    /// <summary>
    /// Undo/redo recording for grafcet edits. Grafcet and paste transactions are kept in static
    /// fields, so only one of each can be open at a time.
    /// </summary>
    public class GrafcetControllerChanges : ControllerChanges
    {
        private static readonly IProgramWorkspaceController _programController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();
        private static readonly IProgramValidationService _programValidationService = ServiceLocator.Current.GetInstance<IProgramValidationService>();

        /// <summary>
        /// Holds the outermost grafcet transaction between Begin and End. It is null outside that
        /// window and while nested calls are only being counted.
        /// </summary>
        private static UndoRedoTransaction _grafcetModificationTransaction;
        private static ReversibleChange _grafcetModificationChange;
        /// <summary>
        /// Depth of nested Begin calls that did not open the outer change. Each nested End only
        /// decrements this, so only the outermost End commits.
        /// </summary>
        private static int _newTransactioncount = 0;

        private static UndoRedoTransaction _pasteTransitionPouContentTransaction;

        /// <summary>
        /// Begins a grafcet transaction. All modifications between a call to this method and a call to EndGrafcetTransaction will be nested in a sub-transaction of
        /// the current transaction. Do not forget to call EndGrafcetTransaction when you are done.
        /// </summary>
        /// <param name="oldGrafcetElements">The Grafcet Pou elements before the modification</param>
        /// <param name="parentGrafcetPouId">The id of the parent grafcet Pou (likely the currently selected Pou)</param>
        /// <param name="transactionName">Human readable name used for display in Undo/Redo menu entries</param>
        public static void BeginGrafcetTransaction(IList<IGrafcetElement> oldGrafcetElements, Guid parentGrafcetPouId, string transactionName)
        {
            var transaction = TransactionManager.CreateTransaction(transactionName);

            // Only a top-level transaction records the element snapshot. Nested begins join the
            // outer one, so one undo restores the state from before the outermost call.
            if (transaction.Parent == null)
            {
                _grafcetModificationTransaction = transaction;
                _grafcetModificationChange = _grafcetModificationTransaction.AddChange(
                    UndoGrafcetElementModification,
                    RedoGrafcetElementModification,
                    new Dictionary<string, object>
                    {
                        { "grafcetPouId", parentGrafcetPouId },
                        { "oldGrafcetElements", oldGrafcetElements }
                    }
                    );
            }
            else
            {
                // Every Begin that reaches this branch must be matched by an End, or the outer
                // transaction is never committed.
                _newTransactioncount++;
            }
        }


        /// <summary>
        /// Finalizes a grafcet transaction to the state given by the newGrafcetElements parameter. 
        /// </summary>
        /// <param name="newGrafcetElements">The Grafcet Pou elements to which the system will set the current Pou</param>
        /// <param name="parentGrafcetPouId">The id of the parent grafcet Pou (likely the currently selected Pou)</param>
        public static void EndGrafcetTransaction(IList<IGrafcetElement> newGrafcetElements, Guid parentGrafcetPouId)
        {
            // A count of zero means this End matches the outermost Begin. It must follow a
            // top-level Begin, because _grafcetModificationTransaction is used without a null
            // check.
            if (_newTransactioncount == 0)
            {
                if (_grafcetModificationChange != null)
                {
                    // The new elements are only known at End, so they are added to the change
                    // recorded at Begin for Redo to read.
                    _grafcetModificationChange.AddToContext(new Dictionary<string, object>
                    {
                        { "newGrafcetElements", newGrafcetElements }
                    });
                }
                // Selection forced to front of program
                _grafcetModificationTransaction.AddChange(
                    action =>
                    {
                        var pouId = action.GetFromContext<Guid>("parentGrafcetPouId");
                        if (ControllerChanges.SetCurrentPouFromId(pouId))
                        {
                            // Pumping the dispatcher a few times lets the newly selected Pou load
                            // before later changes touch it. The count of five is a fixed number
                            // of passes.
                            for (int i = 0; i < 5; i++)
                            {
                                AsyncHelper.DoEvents();
                            }
                        }
                    },
                    action =>
                    {
                        var pouId = action.GetFromContext<Guid>("parentGrafcetPouId");
                        ControllerChanges.SetCurrentPouFromId(pouId);
                    },
                new Dictionary<string, object>
                    {
                        { "parentGrafcetPouId", parentGrafcetPouId }
                    });
                // Clearing both fields after Commit lets the next top-level Begin start fresh.
                _grafcetModificationTransaction.Commit();
                _grafcetModificationTransaction = null;
                _grafcetModificationChange = null;
            }
            else
            {
                _newTransactioncount--;
            }
        }

        private static void UndoGrafcetElementModification(ReversibleChange action)
        {
            Guid grafcetPouId = action.GetFromContext<Guid>("grafcetPouId");
            // Read back as List although Begin stores an IList. This works only when callers pass
            // a List.
            List<IGrafcetElement> grafcetElements = action.GetFromContext<List<IGrafcetElement>>("oldGrafcetElements");

            var currentGrafcetController = (GrafcetController)_programController.GetPouController(grafcetPouId);

            currentGrafcetController.ReplacePouElements(grafcetElements);
            ControllerChanges.SetCurrentPouFromId(grafcetPouId);
            _programValidationService.ValidationProgram(ValidationTypes.LabelOrSubroutine | ValidationTypes.PouAndRung);
        }

        private static void RedoGrafcetElementModification(ReversibleChange action)
        {
            Guid grafcetPouId = action.GetFromContext<Guid>("grafcetPouId");
            List<IGrafcetElement> grafcetElements = action.GetFromContext<List<IGrafcetElement>>("newGrafcetElements");

            var currentGrafcetController = (GrafcetController)_programController.GetPouController(grafcetPouId);
            // The Pou is selected and the UI pumped before the elements are replaced, so the view
            // is current when the new elements arrive. Undo does this the other way round.
            if (ControllerChanges.SetCurrentPouFromId(grafcetPouId))
            {
                for (int i = 0; i < 5; i++)
                {
                    AsyncHelper.DoEvents();
                }
            }

            currentGrafcetController.ReplacePouElements(grafcetElements);
            // Validation runs after the replace so that labels and rungs are checked against the
            // restored elements.
            _programValidationService.ValidationProgram(ValidationTypes.LabelOrSubroutine | ValidationTypes.PouAndRung);
        }

        /// <summary>
        /// Called when a step initialization is set or unset in a Grafcet Pou
        /// </summary>
        /// <param name="grafcetPouId">Grafcet Pou in which the initialization is set or unset</param>
        /// <param name="stepIds">Step ids to set or unset</param>
        public static void SetOrUnsetInitStepTransaction(
            Guid grafcetPouId,
            IList<Guid> stepIds
            )
        {
            // Disposing the transaction at the end of the using block completes it; nothing is
            // committed explicitly here.
            using (var transaction = TransactionManager.CreateTransaction(LocalizationResources.GrafcetControllerChangesInitStep))
            {
                // Undo and redo do the same thing. SetOrUnsetInitSteps toggles the steps, so
                // applying it again reverses it.
                transaction.AddChange(
                action =>
                {
                    Guid pouId = action.GetFromContext<Guid>("grafcetPouId");
                    // Read back as List, so the stepIds argument must be a List at run time.
                    var stepGuids = action.GetFromContext<List<Guid>>("stepIds");
                    var grafcetController = (GrafcetController)_programController.GetPouController(pouId);
                    // First throws if a step id is no longer among the Pou's elements.
                    var steps = stepGuids.Select(grafcetStepId => (GrafcetNodeStep)grafcetController.Pou.Elements.First(e => e.Id == grafcetStepId)).ToList();

                    ControllerChanges.SetCurrentPouFromId(pouId);
                    grafcetController.SetOrUnsetInitSteps(steps);
                },
                action =>
                {
                    Guid pouId = action.GetFromContext<Guid>("grafcetPouId");
                    var stepGuids = action.GetFromContext<List<Guid>>("stepIds");
                    var grafcetController = (GrafcetController)_programController.GetPouController(pouId);
                    var steps = stepGuids.Select(grafcetStepId => (GrafcetNodeStep)grafcetController.Pou.Elements.First(e => e.Id == grafcetStepId)).ToList();

                    ControllerChanges.SetCurrentPouFromId(pouId);
                    grafcetController.SetOrUnsetInitSteps(steps);
                },
                    new Dictionary<string, object>
                {
                    { "stepIds", stepIds},
                    {"grafcetPouId", grafcetPouId }
                });
            }
        }

        /// <summary>
        /// Changes change step number transaction.
        /// </summary>
        /// <param name="step">The step for which we want to change the StepNumber.</param>
        public static void ChangeStepNumberTransaction(
            GrafcetNodeStep step, Guid stepPouid, int newStepNumber
            )
        {
            // Renumbering is reversed by storing both numbers. The old number is read from the
            // step at the time of this call.
            using (var transaction = TransactionManager.CreateTransaction(LocalizationResources.GrafcetControllerChangeStepNumber))
            {
                transaction.AddChange(
                action =>
                {
                    int oldStepNumber = action.GetFromContext<int>("oldStepNumber");
                    Guid pouId = action.GetFromContext<Guid>("pouId");
                    Guid stepId = action.GetFromContext<Guid>("stepId");
                    var grafcetController = (GrafcetController)_programController.GetPouController(pouId);
                    var currentStep = (GrafcetNodeStep)grafcetController.Pou.Elements.First(e => e.Id == stepId);

                    ControllerChanges.SetCurrentPouFromId(pouId);
                    grafcetController.ChangeStepNumber(currentStep, oldStepNumber);
                },
                action =>
                {
                    int newGrafcetStepNumber = action.GetFromContext<int>("newStepNumber");
                    Guid pouId = action.GetFromContext<Guid>("pouId");
                    Guid stepId = action.GetFromContext<Guid>("stepId");
                    var grafcetController = (GrafcetController)_programController.GetPouController(pouId);
                    var currentStep = (GrafcetNodeStep)grafcetController.Pou.Elements.First(e => e.Id == stepId);

                    ControllerChanges.SetCurrentPouFromId(pouId);
                    grafcetController.ChangeStepNumber(currentStep, newGrafcetStepNumber);
                },
                    new Dictionary<string, object>
                {
                    {"stepId", step.Id},
                    { "oldStepNumber", step.StepIlLadderPou.StepNumber},
                    { "newStepNumber", newStepNumber },
                    { "pouId", stepPouid }
                });
            }
        }


        /// <summary>
        /// Begins paste transition content.
        /// </summary>
        public static void BeginPasteTransitionContentPou()
        {
            // This opens a transaction that stays open until EndPasteTransitionPou.
            // PasteTransitionPou calls in between become one undo step.
            _pasteTransitionPouContentTransaction = TransactionManager.CreateTransaction(LocalizationResources.ReplaceTransitionRungContent);
        }

        /// <summary>
        /// Adds a modification to the current transaction that switches the content of a transition Pou to the newPouEntity.
        /// </summary>
        /// <param name="oldPouEntity">Ladder Pou entity containing the previous content</param>
        /// <param name="newPouEntity">Ladder Pou entity containing new content</param>
        public static void PasteTransitionPou(IlLadderPou oldPouEntity, IlLadderPou newPouEntity)
        {
            MethodsHelper.CheckArgument(() => oldPouEntity, () => newPouEntity);
            // Begin must have been called first; otherwise the transaction field is null.
            _pasteTransitionPouContentTransaction.AddChange(
                    UndoPasteTransitionPouContent,
                    RedoPasteTransitionPouContent,
                        new Dictionary<string, object>
                    {
                        {"oldPouEntity", oldPouEntity},
                        {"newPouEntity", newPouEntity}
                    });
        }

        /// <summary>
        /// Undo paste transition pou content.
        /// </summary>
        /// <param name="action">The reversibleChange action.</param>
        private static void UndoPasteTransitionPouContent(ReversibleChange action)
        {
            var newPou = action.GetFromContext<IlLadderPou>("newPouEntity");
            var oldPou = action.GetFromContext<IlLadderPou>("oldPouEntity");
            // The old entity's Id is used as the target. This is the Pou whose content was
            // replaced on redo.
            ReplaceTransitionPouContent(oldPou.Id, oldPou);
        }

        /// <summary>
        /// Redo paste transition pou content.
        /// </summary>
        /// <param name="action">The reversibleChange action.</param>
        private static void RedoPasteTransitionPouContent(ReversibleChange action)
        {
            var oldPou = action.GetFromContext<IlLadderPou>("oldPouEntity");
            var newPou = action.GetFromContext<IlLadderPou>("newPouEntity");
            // On redo the old entity's Id names the transition Pou to overwrite.
            ReplaceTransitionPouContent(oldPou.Id, newPou);
        }

        /// <summary>
        /// Replaces the transition Pou content.
        /// </summary>
        /// <param name="oldPouId">Id of Pou to change content</param>
        /// <param name="newTransitionPou">Ladder Pou containing the new content</param>
        internal static void ReplaceTransitionPouContent(Guid oldPouId, IlLadderPou newTransitionPou)
        {
            if (null != newTransitionPou)
            {
                // If the id does not resolve to a TransitionPouController, no content is changed,
                // but validation still runs.
                var transitionPouController = ProgramController.GetPouController(oldPouId) as TransitionPouController;
                if (transitionPouController != null)
                {
                    // The selection is switched to the transition Pou while editing, because the
                    // rung operations work on the selected controller. It is restored afterwards.
                    var oldPouController = ProgramController.SelectedPouController;

                    ProgramController.SelectedPouController = transitionPouController;

                    // Clears the existing content first, so that only the pasted rung remains.
                    transitionPouController.DeleteAllRungs(false);

                    ProgramController.SelectedPouController = transitionPouController;

                    var newPou = new IlLadderPou();
                    // Only the first rung of the source is used; First throws if the source has
                    // none.
                    var rung = newTransitionPou.RungEntities.First();
                    newPou.RungEntities.Add(rung);

                    // The column count is set from a Pou that holds only that rung before the rung
                    // is added, so the grid fits it.
                    transitionPouController.ColumnCount = ProgramWorkspaceController.FindIlLadderPouMaxColumn(newPou);
                    transitionPouController.AddNewRung(rung, 0, false);

                    ProgramController.SelectedPouController = oldPouController;
                }
                ProgramValidationService.ValidationProgram(ValidationTypes.All);
            }
        }

        /// <summary>
        /// Commits the transition Pou content paste transaction.
        /// </summary>
        public static void EndPasteTransitionPou()
        {
            // Commits every paste change added since Begin as one undo step, then clears the field
            // for the next paste.
            _pasteTransitionPouContentTransaction.Commit();
            _pasteTransitionPouContentTransaction = null;
        }
    }
}
