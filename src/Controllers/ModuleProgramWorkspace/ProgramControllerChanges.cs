/*
 * Records undoable edits to program organization units in the shared undo/redo transaction
 * manager: POU renames, POU comment changes, subroutine renumbering and ladder column count
 * changes. Each public entry point opens a transaction with a localized name and adds one change
 * whose context dictionary holds the values needed to go both ways. The private Undo/Redo handlers
 * read that context back and call a shared action method. Those action methods make the target POU
 * current through SetCurrentPouFromId and switch TransactionManager.IsEnable off while they write,
 * so replaying an edit does not record a new change. Renumbering and column changes span two
 * calls: a Begin method parks an open transaction in a static field, and a later call adds the
 * change and commits it.
 */
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    public class ProgramControllerChanges : ControllerChanges
    {
        /// <summary>
        /// Resolved once in the static constructor and used by every action to reach the currently
        /// selected POU and rung controllers.
        /// </summary>
        private static IProgramWorkspaceController _programController;
        /// <summary>
        /// Open only between BeginChangeSubroutineNumber and the matching ChangeSubroutineNumber or
        /// AbordChangeSubroutineNumber, which both set it back to null.
        /// </summary>
        private static UndoRedoTransaction _changeSubroutineNumberTransaction;
        /// <summary>
        /// Rung id and ladder element id pairs captured at Begin and copied into the change
        /// context, so the undo handler can rewrite those jump or call elements later.
        /// </summary>
        private static IEnumerable<Tuple<Guid, Guid>> _listLadderEntityUndo;

        /// <summary>
        /// Open only between BeginChangeColumnCount and EndChangeColumnCount, which sets it back to
        /// null.
        /// </summary>
        private static UndoRedoTransaction _changeColumnCountTransaction;

        /// <summary>
        /// Runs before the first use of any member, so the service locator must already be able to
        /// supply IProgramWorkspaceController by then.
        /// </summary>
        static ProgramControllerChanges()
        {
            _programController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();
        }

        public static void RenamePou(ProgramOrganizationUnits pouEntity, string previousName, string futureName, bool isFreePou)
        {
            MethodsHelper.CheckArgument(() => pouEntity);
            string messageProgram;
            // The type checks come before isFreePou, so a Grafcet step or user function POU gets
            // its own undo label even when it is flagged as free.
            if (pouEntity is GrafcetStepPou)
                messageProgram = LocalizationResources.ProgramControllerChangesRenameGrafcetStepPou;
            else if (pouEntity is UserFunctionPou)
                messageProgram = LocalizationResources.ProgramControllerChangesRenameUserFunctionPou;
            else if (isFreePou)
                messageProgram = LocalizationResources.ProgramControllerChangesRenameFreePou;
            else
                messageProgram = LocalizationResources.ProgramControllerChangesRenamePou;

            using (var undoRedoTransaction = TransactionManager.CreateTransaction(messageProgram))
            {
                // Only the POU reference and the two names are stored; undo applies previousName
                // and redo applies futureName, both through RenamePouAction.
                undoRedoTransaction.AddChange(UndoRenamePou, RedoRenamePou,
                    new Dictionary<string, object>
                    {
                        {"pouEntity", pouEntity},
                        {"previousName", previousName},
                        {"futureName", futureName}
                    });
            }
        }

        private static void UndoRenamePou(ReversibleChange action)
        {
            RenamePouAction(action.GetFromContext<ProgramOrganizationUnits>("pouEntity"), action.GetFromContext<string>("previousName"));
        }

        private static void RedoRenamePou(ReversibleChange action)
        {
            RenamePouAction(action.GetFromContext<ProgramOrganizationUnits>("pouEntity"), action.GetFromContext<string>("futureName"));
        }

        private static void RenamePouAction(ProgramOrganizationUnits pouEntity, string name)
        {
            // Remembers which POU was selected before the switch, falling back to the renamed
            // POU's own id when nothing is selected, so the selection can be put back afterwards.
            var selectedPouEntityId = pouEntity.Id;

            if (_programController.SelectedPouController != null)
                selectedPouEntityId = _programController.SelectedPouController.Pou.Id;

            ControllerChanges.SetCurrentPouFromId(pouEntity.Id);
            
            // The name is written through the selected controller's view model, so the POU has to
            // be made current first; disabling the manager keeps this replayed write from being
            // recorded as a new rename.
            TransactionManager.IsEnable = false;
            _programController.SelectedPouController.PouViewModel.Name = name;
            TransactionManager.IsEnable = true;

            // Restores the selection saved at the start, so undo or redo of a rename does not move
            // the user to another POU.
            ControllerChanges.SetCurrentPouFromId(selectedPouEntityId);
        }

        public static void ChangePouComment(ProgramOrganizationUnits pouEntity, string previousComment, string futureComment, bool isFreePou)
        {
            MethodsHelper.CheckArgument(() => pouEntity);
            string messageProgram;

            // Only the free flag chooses the label here; the POU type is not consulted.
            if (isFreePou)
                messageProgram = LocalizationResources.ProgramControllerChangesChangeFreePouComment;
            else
                messageProgram = LocalizationResources.ProgramControllerChangesChangePouComment;
            using (var undoRedoTransaction = TransactionManager.CreateTransaction(messageProgram))
            {
                undoRedoTransaction.AddChange(UndoChangePouComment, RedoChangePouComment,
                    new Dictionary<string, object>
                    {
                        {"pouEntity", pouEntity},
                        {"previousComment", previousComment},
                        {"futureComment", futureComment}
                    });
            }

        }

        private static void UndoChangePouComment(ReversibleChange action)
        {
            ChangePouComentAction(action.GetFromContext<ProgramOrganizationUnits>("pouEntity"), action.GetFromContext<string>("previousComment"));
        }

        private static void RedoChangePouComment(ReversibleChange action)
        {
            ChangePouComentAction(action.GetFromContext<ProgramOrganizationUnits>("pouEntity"), action.GetFromContext<string>("futureComment"));
        }

        private static void ChangePouComentAction(ProgramOrganizationUnits pouEntity, string comment)
        {
            // Unlike RenamePouAction, the previous selection is not restored, so the edited POU
            // stays selected after undo or redo.
            ControllerChanges.SetCurrentPouFromId(pouEntity.Id);
            TransactionManager.IsEnable = false;
            _programController.SelectedPouController.Pou.Comment = comment;
            TransactionManager.IsEnable = true;
        }
        /// <summary>
        /// Must be called before ChangeSubroutineNumber or AbordChangeSubroutineNumber, because
        /// both use the transaction stored here.
        /// </summary>
        public static void BeginChangeSubroutineNumber(IEnumerable<Tuple<Guid, Guid>> listLadderEntityUndo)
        {
            _listLadderEntityUndo = listLadderEntityUndo;
            _changeSubroutineNumberTransaction =
                        TransactionManager.CreateTransaction(LocalizationResources.ProgramControllerChangesChangeSubroutineNumber);
        }

        public static void ChangeSubroutineNumber(ProgramOrganizationUnits pouEntity, int previousNumber, int futureNumber)
        {
            MethodsHelper.CheckArgument(() => pouEntity);
            // The pair list captured at Begin goes into the context so the undo handler can reach
            // it after the static field is cleared.
            _changeSubroutineNumberTransaction.AddChange(UndoChangeSubroutineNumber, RedoChangeSubroutineNumber,
                new Dictionary<string, object>
                {
                    {"pouEntity", pouEntity},
                    {"previousNumber", previousNumber},
                    {"futureNumber", futureNumber},
                    {"listLadderEntityUndo", _listLadderEntityUndo}
                });
            // Commits the open transaction with this single change, then clears both static fields
            // so each Begin pairs with one completion.
            _changeSubroutineNumberTransaction.Commit();
            _changeSubroutineNumberTransaction = null;
            _listLadderEntityUndo = null;
        }

        public static void AbordChangeSubroutineNumber()
        {
            // Drops the open transaction and clears the captured pairs without recording anything.
            _changeSubroutineNumberTransaction.Abort();
            _changeSubroutineNumberTransaction = null;
            _listLadderEntityUndo = null;
        }

        private static void UndoChangeSubroutineNumber(ReversibleChange action)
        {
            // Undo passes previousNumber as the new number, futureNumber as the old one, and the
            // stored pairs.
            ChangeSubroutineNumberAction(action.GetFromContext<ProgramOrganizationUnits>("pouEntity"), action.GetFromContext<int>("previousNumber"), action.GetFromContext<int>("futureNumber"), action.GetFromContext<IEnumerable<Tuple<Guid, Guid>>>("listLadderEntityUndo"));
        }

        private static void RedoChangeSubroutineNumber(ReversibleChange action)
        {
            // Redo passes the numbers the other way round and no pair list, so replaying forward
            // only renumbers the subroutine and revalidates, without touching jump or call
            // descriptors.
            ChangeSubroutineNumberAction(action.GetFromContext<ProgramOrganizationUnits>("pouEntity"), action.GetFromContext<int>("futureNumber"), action.GetFromContext<int>("previousNumber"));
        }

        /// <summary>
        /// Applies a subroutine number, optionally rewrites the descriptors of listed jump or call
        /// elements, and revalidates, all with recording switched off.
        /// </summary>
        private static void ChangeSubroutineNumberAction(ProgramOrganizationUnits pouEntity, int newNumber, int oldNumber, IEnumerable<Tuple<Guid, Guid>> listLadderEntity = null)
        {
            TransactionManager.IsEnable = false;
            // Only Subroutine POUs carry a number; for other POU types only the descriptor rewrite
            // and validation run.
            if (pouEntity is Subroutine)
            {
                ControllerChanges.SetCurrentPouFromId(pouEntity.Id);
                var tmpPou = _programController.SelectedPouController.Pou as Subroutine;
                if (tmpPou != null) tmpPou.Number = newNumber;
            }

            if (listLadderEntity != null)
                foreach (var item in listLadderEntity)
                {
                    // SetCurrentRungFromId selects the rung as a side effect; a missing rung, or
                    // an element that is not a jump or call, is skipped.
                    var rung = ControllerChanges.SetCurrentRungFromId(item.Item1);
                    var ladder = rung != null ? rung.LadderElements.FirstOrDefault(ladder1 => ladder1.Entity.Id == item.Item2 && ladder1 is LadderJumpOrCallViewModel) : null;
                    if (ladder != null)
                        ((LadderJumpOrCallViewModel)ladder).Descriptor = "SR" + oldNumber;
                }

            // Revalidates labels and subroutine references after the number and descriptors
            // change, while recording is still off.
            ServiceLocator.Current.GetInstance<IProgramValidationService>().ValidationProgram(ValidationTypes.LabelOrSubroutine);

            TransactionManager.IsEnable = true;
        }

        public static void BeginChangeColumnCount(int columnCountBefore, int columnCountAfter)
        {
            // Strictly fewer columns selects the decrease label and equal or more selects the
            // increase label, e.g. 8 to 6 decreases while 6 to 8 or 6 to 6 increases; both counts
            // are passed as format arguments.
            var transactionName = columnCountBefore > columnCountAfter
                                          ? string.Format(
                                              LocalizationResources.
                                                  ProgramWorkspaceControllerChangesDecreaseColumnsAllPous,
                                              columnCountBefore,
                                              columnCountAfter)
                                          : string.Format(
                                              LocalizationResources.
                                                  ProgramWorkspaceControllerChangesIncreaseColumnsAllPous,
                                              columnCountBefore,
                                              columnCountAfter);
            _changeColumnCountTransaction = TransactionManager.CreateTransaction(transactionName);
        }

        public static void EndChangeColumnCount(Dictionary<ProgramOrganizationUnits, Tuple<int, int>> listPouEntityBefore, Dictionary<ProgramOrganizationUnits, Tuple<int, int>> listPouEntityAfter, int settingsColumnCountBefore, int settingsColumnCountAfter, int pouColumnCountBefore, Guid? selectedPouIdBefore, Guid? selectedPouIdAfter)
        {
            // Must follow BeginChangeColumnCount. Both POU dictionaries, both settings counts and
            // both selected ids are stored, but only the before side of the POU's own column count
            // is kept.
            _changeColumnCountTransaction.AddChange(
                UndoChangeColumnCountAction,
                RedoChangeColumnCountAction,
                new Dictionary<string, object>
                        {
                            {"listPouEntityBefore", listPouEntityBefore},
                            {"listPouEntityAfter", listPouEntityAfter},
                            {"settingsColumnCountBefore", settingsColumnCountBefore},
                            {"settingsColumnCountAfter", settingsColumnCountAfter},
                            {"pouColumnCountBefore", pouColumnCountBefore},
                            {"selectedPouIdBefore", selectedPouIdBefore},
                            {"selectedPouIdAfter", selectedPouIdAfter}
                        });
            // Committing and clearing the field closes the pair opened by BeginChangeColumnCount.
            _changeColumnCountTransaction.Commit();

            _changeColumnCountTransaction = null;
        }

        private static void UndoChangeColumnCountAction(ReversibleChange action)
        {
            // Undo passes pouColumnCountBefore so the selected POU's own column count can be
            // restored.
            ChangeColumnNumberAction(
                action.GetFromContext<Dictionary<ProgramOrganizationUnits, Tuple<int, int>>>("listPouEntityBefore"),
                action.GetFromContext<int>("settingsColumnCountBefore"),
                action.GetFromContext<Guid?>("selectedPouIdBefore"),
                action.GetFromContext<int>("pouColumnCountBefore"));
        }

        private static void RedoChangeColumnCountAction(ReversibleChange action)
        {
            // Redo omits the POU column count, leaving the -1 default that skips the per-POU
            // adjustment.
            ChangeColumnNumberAction(
                action.GetFromContext<Dictionary<ProgramOrganizationUnits, Tuple<int, int>>>("listPouEntityAfter"),
                action.GetFromContext<int>("settingsColumnCountAfter"),
                action.GetFromContext<Guid?>("selectedPouIdAfter"));
        }

        /// <summary>
        /// Stores the global ladder column count, rebuilds the POUs from the given dictionary, then
        /// reselects the given POU and adjusts its column count when needed.
        /// </summary>
        private static void ChangeColumnNumberAction(Dictionary<ProgramOrganizationUnits, Tuple<int, int>> listPouToAdd, int newSettingsColumnCount, Guid? selectedPouId, int newPouColumnCount = -1)
        {
            UserDataHelper.StoreLadderColumnCount(newSettingsColumnCount);
            ProgramController.ReloadPous(listPouToAdd);

            if (selectedPouId != null)
            {
                ControllerChanges.SetCurrentPouFromId(selectedPouId.Value);
                // After the reload, if no rung is selected in the reselected POU, its first rung
                // is selected; the cast assumes the selected POU controller is an
                // IlLadderController.
                if (_programController.GetSelectedRungController() == null)
                {
                    var firstRung = ((IlLadderController)_programController.SelectedPouController).Rungs.FirstOrDefault();
                    if (firstRung != null)
                        ControllerChanges.SetCurrentRungFromId(firstRung.Entity.Id);
                }

                // Applies only the difference from the settings count, e.g. settings 10 and POU
                // count 12 call UpdateColumnCount(2, false); a zero difference or the -1 sentinel
                // skips it.
                if (newPouColumnCount != -1 && newPouColumnCount != newSettingsColumnCount)
                {
                    var ilLadderController = ProgramController.GetPouController((Guid)selectedPouId) as IlLadderController;

                    if (ilLadderController != null)
                        ilLadderController.UpdateColumnCount((newPouColumnCount - newSettingsColumnCount), false);
                }
            }
        }
    }
}
