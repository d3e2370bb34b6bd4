using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.Grafcet;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.Program
{
    /// <summary>
    /// Class containing the pou controller changes menthod
    /// </summary>
    public class ProgramControllerChanges : ControllerChanges
    {
        #region fields

        /// <summary>
        /// Program Controller
        /// </summary>
        private static IProgramWorkspaceController _programController;

        #endregion fields

        #region constructor

        /// <summary>
        /// Initializes the program controller
        /// </summary>
        static ProgramControllerChanges()
        {
            // The controller is resolved only once, when the type is first used, so the service
            // locator must already be configured at that point.
            _programController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();
        }

        #endregion constructor

        #region RenamePou

        /// <summary>
        /// Rename a pou
        /// </summary>
        /// <param name="pouEntity">Pou entity</param>
        /// <param name="previousName">previous name</param>
        /// <param name="futureName">future name</param>
        /// <param name="isFreePou">True if is a free pou</param>
        public static void RenamePou(ProgramOrganizationUnits pouEntity, string previousName, string futureName, bool isFreePou)
        {
            MethodsHelper.CheckArgument(() => pouEntity);

            string description;

            // A grafcet step pou takes the step wording even when isFreePou is true.
            if (pouEntity is GrafcetStepPou)
            {
                description = LocalizationResources.ProgramControllerChangesRenameGrafcetStepPou;
            }
            else if (isFreePou)
            {
                description = LocalizationResources.ProgramControllerChangesRenameFreePou;
            }
            else
            {
                description = LocalizationResources.ProgramControllerChangesRenamePou;
            }

            // create a new transaction
            using (UndoRedoTransaction transaction = TransactionManager.CreateTransaction(description))
            {
                // The entity and both names are kept in the change context, so undo and redo
                // replay this rename from these values rather than from the pou's state at that
                // later time.
                transaction.AddChange(UndoRenamePou, RedoRenamePou, new Dictionary<string, object>
                                                                        {
                                                                            { "pouEntity", pouEntity },
                                                                            { "previousName", previousName },
                                                                            { "futureName", futureName }
                                                                        });
            }
        }

        /// <summary>
        /// Undo the renaming of a pou
        /// </summary>
        /// <param name="action">The action containing information about the renaming</param>
        private static void UndoRenamePou(ReversibleChange action)
        {
            ProgramControllerChanges.RenamePouAction(action.GetFromContext<ProgramOrganizationUnits>("pouEntity"), action.GetFromContext<string>("previousName"));
        }

        /// <summary>
        /// Redo the renaming of a pou
        /// </summary>
        /// <param name="action">The action containing information about the renaming</param>
        private static void RedoRenamePou(ReversibleChange action)
        {
            ProgramControllerChanges.RenamePouAction(action.GetFromContext<ProgramOrganizationUnits>("pouEntity"), action.GetFromContext<string>("futureName"));
        }

        /// <summary>
        /// Add,redo or undo the renaming of a pou
        /// </summary>
        /// <param name="pouEntity">Pou entity</param>
        /// <param name="name">name</param>
        private static void RenamePouAction(ProgramOrganizationUnits pouEntity, string name)
        {
            var currentPouId = pouEntity.Id;

            // The current selection is remembered so it can be restored after the rename. When
            // nothing is selected, the renamed pou's own id is used, so that pou stays selected
            // afterwards.
            if (_programController.SelectedPouController != null)
            {
                // first Get the selected pou
                currentPouId = _programController.SelectedPouController.Pou.Id;
            }

            // select the pou to rename
            ControllerChanges.SetCurrentPouFromId(pouEntity.Id);

            // Recording is switched off so that setting Name while replaying does not create a new
            // undo entry. It is switched back on before the earlier selection is restored.
            TransactionManager.IsEnable = false;

            // This relies on SetCurrentPouFromId having made the pou with pouEntity.Id the
            // selected one. The name is written through the selected controller's pou, not through
            // pouEntity itself.
            _programController.SelectedPouController.Pou.Name = name;
            TransactionManager.IsEnable = true;

            // select the previous currentPouId
            ControllerChanges.SetCurrentPouFromId(currentPouId);
        }

        #endregion RenamePou

        #region ChangePouComment

        /// <summary>
        /// Change the comment of a pou
        /// </summary>
        /// <param name="pouEntity">Pou entity</param>
        /// <param name="previousComment">previous comment</param>
        /// <param name="futureComment">future comment</param>
        /// <param name="isFreePou">True if is a free pou</param>
        public static void ChangePouComment(ProgramOrganizationUnits pouEntity, string previousComment, string futureComment, bool isFreePou)
        {
            MethodsHelper.CheckArgument(() => pouEntity);

            string description = isFreePou ? LocalizationResources.ProgramControllerChangesChangeFreePouComment : LocalizationResources.ProgramControllerChangesChangePouComment;

            // create a new transaction
            using (UndoRedoTransaction transaction = TransactionManager.CreateTransaction(description))
            {
                // Both comments are stored so that undo and redo can set either value directly.
                transaction.AddChange(UndoChangePouComment, RedoChangePouComment, new Dictionary<string, object>
                                                                                      {
                                                                                          { "pouEntity", pouEntity },
                                                                                          { "previousComment", previousComment },
                                                                                          { "futureComment", futureComment }
                                                                                      });
            }
        }

        /// <summary>
        /// Undo the comment change of a pou
        /// </summary>
        /// <param name="action">The action containing information about the comment chnage</param>
        private static void UndoChangePouComment(ReversibleChange action)
        {
            ProgramControllerChanges.ChangePouComentAction(action.GetFromContext<ProgramOrganizationUnits>("pouEntity"), action.GetFromContext<string>("previousComment"));
        }

        /// <summary>
        /// Redo the comment change of a pou
        /// </summary>
        /// <param name="action">The action containing information about the comment chnage</param>
        private static void RedoChangePouComment(ReversibleChange action)
        {
            ProgramControllerChanges.ChangePouComentAction(action.GetFromContext<ProgramOrganizationUnits>("pouEntity"), action.GetFromContext<string>("futureComment"));
        }

        /// <summary>
        /// Add,redo or undo the change of comment of a pou
        /// </summary>
        /// <param name="pouEntity">Pou entity</param>
        /// <param name="comment">comment</param>
        private static void ChangePouComentAction(ProgramOrganizationUnits pouEntity, string comment)
        {
            ControllerChanges.SetCurrentPouFromId(pouEntity.Id);

            // Recording is disabled so that setting Comment during undo or redo is not captured as
            // another change. Unlike a rename, the commented pou stays selected afterwards.
            TransactionManager.IsEnable = false;

            _programController.SelectedPouController.Pou.Comment = comment;

            TransactionManager.IsEnable = true;
        }

        #endregion ChangePouComment

        #region ChangeSubroutineNumber

        private static UndoRedoTransaction _changeSubroutineNumberTransaction;
        private static IEnumerable<System.Tuple<System.Guid, System.Guid>> _listLadderEntityUndo;

        /// <summary>
        /// Begin a change suboutine number
        /// </summary>
        /// <param name="listLadderEntityUndo">IList of LadderEntityEntity</param>
        public static void BeginChangeSubroutineNumber(IEnumerable<Tuple<System.Guid, System.Guid>> listLadderEntityUndo)
        {
            // The rung and ladder element id pairs are held here until ChangeSubroutineNumber
            // stores them in the change context. Item1 is a rung id and Item2 is a ladder element
            // id inside that rung.
            _listLadderEntityUndo = listLadderEntityUndo;
            _changeSubroutineNumberTransaction = TransactionManager.CreateTransaction(LocalizationResources.ProgramControllerChangesChangeSubroutineNumber);
        }

        /// <summary>
        /// Change the number of a subroutine
        /// </summary>
        /// <param name="pouEntity">Pou entity</param>
        /// <param name="previousNumber">previous number</param>
        /// <param name="futureNumber">future number</param>
        public static void ChangeSubroutineNumber(ProgramOrganizationUnits pouEntity, int previousNumber, int futureNumber)
        {
            MethodsHelper.CheckArgument(() => pouEntity);

            _changeSubroutineNumberTransaction.AddChange
                (UndoChangeSubroutineNumber, RedoChangeSubroutineNumber, new Dictionary<string, object>
                                                                             {
                                                                                 { "pouEntity", pouEntity },
                                                                                 { "previousNumber", previousNumber },
                                                                                 { "futureNumber", futureNumber },
                                                                                 { "listLadderEntityUndo", _listLadderEntityUndo }
                                                                             });
            // The transaction is committed right away and the shared fields are cleared, so a
            // Begin call must come before every ChangeSubroutineNumber call. Calling it twice
            // without a new Begin dereferences a null transaction.
            _changeSubroutineNumberTransaction.Commit();
            _changeSubroutineNumberTransaction = null;

            _listLadderEntityUndo = null;
        }

        /// <summary>
        /// Abort changing the subroutine number
        /// </summary>
        public static void AbordChangeSubroutineNumber()
        {
            // Either Abort or ChangeSubroutineNumber must end a transaction opened by
            // BeginChangeSubroutineNumber. Both leave the shared fields null for the next Begin.
            _changeSubroutineNumberTransaction.Abort();
            _changeSubroutineNumberTransaction = null;
            _listLadderEntityUndo = null;
        }

        /// <summary>
        /// Undo the change subroutine number
        /// </summary>
        /// <param name="action">The action containing information about the subroutine number change</param>
        private static void UndoChangeSubroutineNumber(ReversibleChange action)
        {
            // Undo hands the number pair over as (previous, future), so
            // ChangeSubroutineNumberAction receives previousNumber as newNumber and futureNumber
            // as oldNumber.
            ProgramControllerChanges.ChangeSubroutineNumberAction(action.GetFromContext<ProgramOrganizationUnits>("pouEntity"), action.GetFromContext<int>("previousNumber"), action.GetFromContext<int>("futureNumber"), action.GetFromContext<IEnumerable<Tuple<System.Guid, System.Guid>>>("listLadderEntityUndo"));
        }

        /// <summary>
        /// Redo the change subroutine number
        /// </summary>
        /// <param name="action">The action containing information about the subroutine number change</param>
        private static void RedoChangeSubroutineNumber(ReversibleChange action)
        {
            // Redo passes a null list, so the CALL and JUMP descriptors are touched only on undo;
            // redo renumbers the subroutine alone.
            ProgramControllerChanges.ChangeSubroutineNumberAction(action.GetFromContext<ProgramOrganizationUnits>("pouEntity"), action.GetFromContext<int>("futureNumber"), action.GetFromContext<int>("previousNumber"), null);
        }

        /// <summary>
        /// Add,redo or undo the change number of subroutine
        /// </summary>
        /// <param name="pouEntity">Pou entity</param>
        /// <param name="newNumber">new number</param>
        /// <param name="oldNumber">old number</param>
        /// <param name="listLadderEntity">List of LadderEntityEntity</param>
        private static void ChangeSubroutineNumberAction(ProgramOrganizationUnits pouEntity, int newNumber, int oldNumber, IEnumerable<Tuple<System.Guid, System.Guid>> listLadderEntity)
        {
            // Recording stays disabled for the whole replay, which covers the number change, every
            // descriptor update and the validation run. It is re-enabled only at the end.
            ControllerChanges.TransactionManager.IsEnable = false;

            // Only a Subroutine has a number to reset. For other pou types, only the listed jump
            // and call descriptors are updated.
            if (pouEntity is Subroutine)
            {
                // select the subroutine
                ControllerChanges.SetCurrentPouFromId(pouEntity.Id);

                var subroutine = _programController.SelectedPouController.Pou as Subroutine;
                if (subroutine != null)
                {
                    subroutine.Number = newNumber;
                }
            }

            // we update all the CALL and JUMP instruction that are linked to this subroutine
            if (listLadderEntity != null)
            {
                foreach (var tuple in listLadderEntity)
                {
                    // we update the rung
                    var rungEntityId = tuple.Item1;
                    var ladderEntityId = tuple.Item2;

                    // Each referenced rung is made current before its elements are searched, and
                    // the rung controller that is returned is the one whose elements are
                    // inspected.
                    var rungController = ControllerChanges.SetCurrentRungFromId(rungEntityId);

                    // A matching id that is not a jump or call view model is skipped, as is an
                    // element that can no longer be found.
                    var oldLadderJumpOrCallViewModel =
                        rungController.LadderElements.FirstOrDefault(ladder => (ladder.Entity.Id == ladderEntityId)
                                                                               && (ladder is LadderJumpOrCallViewModel));

                    if (oldLadderJumpOrCallViewModel != null)
                    {
                        var ladderJumpOrCallViewModel = oldLadderJumpOrCallViewModel as LadderJumpOrCallViewModel;
                        // The descriptor is rebuilt from oldNumber, which is the number this
                        // replay moves away from. Undo passes futureNumber there, so with a change
                        // from 3 to 5, undo sets the subroutine back to 3 and writes "SR5" into
                        // the listed jump or call elements.
                        ladderJumpOrCallViewModel.Descriptor = "SR" + oldNumber;
                    }
                }
            }

            // launch all validators
            ServiceLocator.Current.GetInstance<IProgramValidationService>().ValidationProgram(ValidationTypes.LabelOrSubroutine);

            ControllerChanges.TransactionManager.IsEnable = true;
        }

        #endregion ChangeSubroutineNumber

        #region ChangeColumnCount

        private static UndoRedoTransaction _changeColumnCountTransaction;

        /// <summary>
        /// Begin a change Column Count
        /// </summary>
        /// <param name="columnCountBefore">Column count before</param>
        /// <param name="columnCountAfter">Column count after</param>
        public static void BeginChangeColumnCount(int columnCountBefore, int columnCountAfter)
        {
            string description;
            // The wording says "decrease" only when the count actually goes down; an equal count
            // uses the increase text.
            if (columnCountBefore > columnCountAfter)
            {
                description = string.Format(LocalizationResources.ProgramWorkspaceControllerChangesDecreaseColumnsAllPous, columnCountBefore, columnCountAfter);
            }
            else
            {
                description = string.Format(LocalizationResources.ProgramWorkspaceControllerChangesIncreaseColumnsAllPous, columnCountBefore, columnCountAfter);
            }

            _changeColumnCountTransaction = TransactionManager.CreateTransaction(description);
        }

        /// <summary>
        /// End a change Column Count
        /// </summary>
        /// <param name="listPouEntityBefore">List of PouEntity before with previous and futur column number</param>
        /// <param name="listPouEntityAfter">List of PouEntity after with previous and futur column number</param>
        /// <param name="settingsColumnCountBefore">Settings column count before</param>
        /// <param name="settingsColumnCountAfter">Settings column count after</param>
        /// <param name="pouColumnCountBefore">POU column count before</param>
        /// <param name="selectedPouIdBefore">Id of the POU selected before the change column count</param>
        /// <param name="selectedPouIdAfter">Id of the POU selected after the change column count</param>
        public static void EndChangeColumnCount(Dictionary<ProgramOrganizationUnits, Tuple<int, int>> listPouEntityBefore, Dictionary<ProgramOrganizationUnits, Tuple<int, int>> listPouEntityAfter, int settingsColumnCountBefore, int settingsColumnCountAfter, int pouColumnCountBefore, System.Guid? selectedPouIdBefore, System.Guid? selectedPouIdAfter)
        {
            // This must follow BeginChangeColumnCount, which creates the transaction; here the
            // change is committed and the field cleared.
            _changeColumnCountTransaction.AddChange
                (UndoChangeColumnCountAction, RedoChangeColumnCountAction, new Dictionary<string, object>
                                                                             {
                                                                                 { "listPouEntityBefore", listPouEntityBefore },
                                                                                 { "listPouEntityAfter", listPouEntityAfter },
                                                                                 { "settingsColumnCountBefore", settingsColumnCountBefore },
                                                                                 { "settingsColumnCountAfter", settingsColumnCountAfter },
                                                                                 { "pouColumnCountBefore", pouColumnCountBefore },
                                                                                 { "selectedPouIdBefore", selectedPouIdBefore },
                                                                                 { "selectedPouIdAfter", selectedPouIdAfter }
                                                                             });
            _changeColumnCountTransaction.Commit();
            _changeColumnCountTransaction = null;
        }

        /// <summary>
        /// Undo the change ColumnCount
        /// </summary>
        /// <param name="action">The action containing information about the column count change</param>
        private static void UndoChangeColumnCountAction(ReversibleChange action)
        {
            // Only undo supplies pouColumnCountBefore, letting the selected pou return to a column
            // count that differs from the settings value.
            ProgramControllerChanges.ChangeColumnNumberAction(action.GetFromContext<Dictionary<ProgramOrganizationUnits, Tuple<int, int>>>("listPouEntityBefore"), action.GetFromContext<int>("settingsColumnCountBefore"), action.GetFromContext<System.Guid?>("selectedPouIdBefore"), action.GetFromContext<int>("pouColumnCountBefore"));
        }

        /// <summary>
        /// Redo the change ColumnCount
        /// </summary>
        /// <param name="action">The action containing information about the column count change</param>
        private static void RedoChangeColumnCountAction(ReversibleChange action)
        {
            ProgramControllerChanges.ChangeColumnNumberAction(action.GetFromContext<Dictionary<ProgramOrganizationUnits, Tuple<int, int>>>("listPouEntityAfter"), action.GetFromContext<int>("settingsColumnCountAfter"), action.GetFromContext<System.Guid?>("selectedPouIdAfter"));
        }

        /// <summary>
        /// Add,redo or undo the change column number
        /// </summary>
        /// <param name="listPouToAdd">List of PouEntity with previous and futur column number</param>
        /// <param name="newSettingsColumnCount">New settings column number</param>
        /// <param name="selectedPouId">Pou entity id to select</param>
        /// <param name="newPouColumnCount">New pou column count</param>
        private static void ChangeColumnNumberAction(Dictionary<ProgramOrganizationUnits, Tuple<int, int>> listPouToAdd, int newSettingsColumnCount, System.Guid? selectedPouId, int newPouColumnCount = -1)
        {
            // The settings value is stored before the pous are reloaded.
            UserDataHelper.StoreLadderColumnCount(newSettingsColumnCount);
            ControllerChanges.ProgramController.ReloadPous(listPouToAdd);
            if (selectedPouId.HasValue)
            {
                ControllerChanges.SetCurrentPouFromId(selectedPouId.Value);

                // After reselecting, when no rung is selected, the first rung is selected if one
                // exists. The cast assumes the selected pou controller is an IlLadderController.
                if (_programController.GetSelectedRungController() == null)
                {
                    RungController rung = ((IlLadderController)_programController.SelectedPouController).Rungs.FirstOrDefault();
                    if (rung != null)
                    {
                        ControllerChanges.SetCurrentRungFromId(rung.Entity.Id);
                    }
                }

                // Only undo passes a pou column count; redo leaves it at -1, so this step runs
                // only on undo. Example: settings restored to 8 but the selected pou had 10
                // columns, so it is widened by 10 - 8 = 2 without recording a new change.
                if (newPouColumnCount != -1 && newPouColumnCount != newSettingsColumnCount)
                {
                    var selectedController = ControllerChanges.ProgramController.GetPouController(selectedPouId.Value) as IlLadderController;
                    if (selectedController != null)
                    {
                        // The false argument is passed through to UpdateColumnCount along with the
                        // column difference.
                        selectedController.UpdateColumnCount(newPouColumnCount - newSettingsColumnCount, false);
                    }
                }
            }
        }

        #endregion ChangeColumnCount
    }
}
