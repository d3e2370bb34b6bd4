/*
 * Handles the IL/Ladder side of pasting program units into the workspace and keeps ladder column
 * counts in step with the pasted content. The clipboard's content type decides which copy-paste
 * container is read. PreparePasteIlLadderPouAction clones and sanitizes that container and renames
 * user functions or user function blocks whose names are rejected. It then lets the view ask the
 * user and wraps each unit in the requested type T. The column helpers measure the widest ladder
 * element and, when the stored column count is larger than a given size, add the missing columns
 * to every rung controller. GetPouController looks for a unit's controller first among the
 * top-level controllers and then inside grafcet controllers.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Microsoft.Practices.ServiceLocation;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, System.ComponentModel.IDataErrorInfo, IProgramWorkspaceController, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Get the pou controller according to pou id.
        /// </summary>
        public PouController GetPouController(Guid pouId)
        {
            // The top-level controllers are searched first, and the first one whose unit has the
            // given id wins.
            PouController pouController = _pouControllers.FirstOrDefault(c => c.Pou.Id == pouId);

            if (pouController != null)
            {
                return pouController;
            }

            // Grafcet controllers hold their own nested IlLadderControllers, so these are searched
            // only when no top-level controller matched.
            foreach (GrafcetController grafcetController in _pouControllers.OfType<GrafcetController>())
            {
                ObservableCollection<IlLadderController> ladderPous = grafcetController.GrafcetElementControllers;
                pouController = ladderPous.FirstOrDefault(c => c.Pou.Id == pouId);

                if (pouController != null)
                {
                    return pouController;
                }
            }

            // An id found nowhere throws instead of returning null, so callers must pass the id of
            // a unit that has a controller.
            throw new NotSupportedException(string.Format("Unable to find associated PouController: {0}", pouId));
        }
        /// <summary>
        /// Returns the largest column plus element width over all ladder elements, using the width
        /// ProgramElementTypeHelper.GetWidth gives for each element type, or -1 when there are no
        /// rungs or no elements. As a side effect ColumnCount is raised to at least that value and
        /// never lowered. For example, an element at column 3 with width 2 gives 5, and a
        /// ColumnCount of 4 becomes 5.
        /// </summary>
        public static int FindIlLadderPouMaxColumn(IlLadderPou pastedPou)
        {
            int ladderElementMaxIndex = -1;

            // With no rungs at all, ColumnCount is left untouched and -1 is returned.
            if (pastedPou.RungEntities.Any())
            {
                int maxColumn = pastedPou.ColumnCount;
                foreach (RungEntity rung in pastedPou.RungEntities)
                {
                    // Rungs without elements are skipped because Max on an empty sequence would
                    // throw.
                    if (rung.LadderElements.Any())
                    {
                        ladderElementMaxIndex = Math.Max(ladderElementMaxIndex,
                                                         rung.LadderElements.Max(
                                                             le =>
                                                             le.Column +
                                                             ProgramElementTypeHelper.
                                                                 GetWidth(le.ElementType)));
                        // ladderElementMaxIndex carries the running maximum across rungs, so
                        // maxColumn ends up as the larger of the original ColumnCount and the
                        // widest extent found.
                        maxColumn = Math.Max(maxColumn, ladderElementMaxIndex);
                    }
                }
                pastedPou.ColumnCount = maxColumn;
            }

            return ladderElementMaxIndex;
        }
        /// <summary>
        /// Widens every rung of the unit's controller to the column count stored in user data. The
        /// controller is found through the workspace controller resolved from the service locator.
        /// For example, a stored count of 11 and a ladderColumnSize of 8 adds 3 columns to each
        /// rung.
        /// </summary>
        public static void UpdateIlLadderPouMaxColumn(IlLadderPou pastedPou, int ladderColumnSize)
        {
            // When no rung holds any element, nothing is widened.
            var need_new_column = pastedPou.RungEntities.Any(r => r.LadderElements.Any());

            int maxColumn = UserDataHelper.RetrieveLadderColumnCount();

            // Columns are only ever added: a stored count equal to or below ladderColumnSize
            // leaves the rungs as they are.
            bool needUpdate = need_new_column && maxColumn > ladderColumnSize;
            if (needUpdate)
            {
                IlLadderController ilLadderController =
                    ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().GetPouController(pastedPou);
                foreach (RungController rungController in ilLadderController.Rungs)
                {
                    rungController.AddExtraColumn(maxColumn - ladderColumnSize);
                }
            }
        }
        /// <summary>
        /// Same rule as the overload above, but the controller is passed in directly, so no service
        /// locator lookup is needed.
        /// </summary>
        public static void UpdateIlLadderPouMaxColumn(IlLadderController ilLadderController, int ladderColumnSize)
        {
            var need_new_column = ilLadderController.Pou.RungEntities.Any(r => r.LadderElements.Any());

            int maxColumn = UserDataHelper.RetrieveLadderColumnCount();

            bool needUpdate = need_new_column && maxColumn > ladderColumnSize;
            if (needUpdate)
            {
                foreach (RungController rungController in ilLadderController.Rungs)
                {
                    rungController.AddExtraColumn(maxColumn - ladderColumnSize);
                }
            }

        }
        /// <summary>
        ///     To display or to hide the rungs informations.
        /// </summary>
        public void ShowHideRungsInformations()
        {
            // The flag is toggled for the whole workspace, even when the selected unit is not a
            // ladder unit.
            ShowRungsInformations = !ShowRungsInformations;

            // Rung heights are recomputed only when the selected unit is an IlLadderController.
            // Each rung receives true, whether it is the selected rung, and false.
            var controller = SelectedPouController as IlLadderController;
            if (controller != null)
            {
                foreach (RungController rung in controller.Rungs)
                {
                    rung.UpdateRungHeight(true,
                                          controller.SelectedRung == rung, false);
                }
            }
        }
        /// <summary>
        ///     Get the list of ProgramOrganizationUnits copy paste from the clipboard.
        /// </summary>
        private List<IlLadderPou> GetClipboardIlLadderPous()
        {
            // Reads the clipboard through GetXmlDataFromClipboard rather than the clone variant,
            // and performs no sanitizing or renaming. An unrecognised clipboard type yields an
            // empty list.
            Type celebroType = ClipboardHelper.GetClipboardType();
            var pastedPous = new List<IlLadderPou>();
            if (celebroType == typeof(FreePouCopyPaste))
            {
                pastedPous.AddRange(ClipboardHelper.GetXmlDataFromClipboard<FreePouCopyPaste>().FreePous);
            }
            else if (celebroType == typeof(EventPouCopyPaste))
            {
                pastedPous.AddRange(ClipboardHelper.GetXmlDataFromClipboard<EventPouCopyPaste>().EventPous);
            }
            else if (celebroType == typeof(PeriodicPouCopyPaste))
            {
                pastedPous.AddRange(ClipboardHelper.GetXmlDataFromClipboard<PeriodicPouCopyPaste>().PeriodicPous);
            }
            else if (celebroType == typeof(MastIlLadderPouCopyPaste))
            {
                pastedPous.AddRange(ClipboardHelper.GetXmlDataFromClipboard<MastIlLadderPouCopyPaste>().Pous);
            }
            else if (celebroType == typeof(UserFunctionPouCopyPaste))
            {
                pastedPous.AddRange(ClipboardHelper.GetXmlDataFromClipboard<UserFunctionPouCopyPaste>().UserFunctionPous);
            }
            else if (celebroType == typeof(UserFunctionBlockPouCopyPaste))
            {
                pastedPous.AddRange(ClipboardHelper.GetXmlDataFromClipboard<UserFunctionBlockPouCopyPaste>().UserFunctionBlockPous);
            }

            return pastedPous;
        }
        /// <summary>
        ///     To do correct checks and asks before paste an ProgramOrganizationUnits.
        /// </summary>
        private List<T> PreparePasteIlLadderPouAction<T>() where T : IlLadderPou
        {
            // Units are gathered under their base type whatever T is; conversion to T happens only
            // at the end.
            var pastedIlLadderPous = new List<IlLadderPou>();

            Type celebroType = ClipboardHelper.GetClipboardType();
            // Stays null when the clipboard type matches no branch; the list is then empty and the
            // user is never asked.
            ProgramCopyPaste progCopyPaste = null;
            if (celebroType == typeof(FreePouCopyPaste))
            {
                FreePouCopyPaste freePouCopyPaste = ClipboardHelper.GetCloneXmlDataFromClipboard<FreePouCopyPaste>();
                // Sanitizing happens before the units are collected, so every collected unit comes
                // from the sanitized clone.
                freePouCopyPaste.SanitizeBeforePasting();
                pastedIlLadderPous.AddRange(freePouCopyPaste.FreePous);
                progCopyPaste = freePouCopyPaste;
            }
            else if (celebroType == typeof(EventPouCopyPaste))
            {
                EventPouCopyPaste eventPouCopyPaste = ClipboardHelper.GetCloneXmlDataFromClipboard<EventPouCopyPaste>();
                eventPouCopyPaste.SanitizeBeforePasting();
                pastedIlLadderPous.AddRange(eventPouCopyPaste.EventPous);
                progCopyPaste = eventPouCopyPaste;
            }
            else if (celebroType == typeof(PeriodicPouCopyPaste))
            {
                PeriodicPouCopyPaste periodicPouCopyPaste =
                    ClipboardHelper.GetCloneXmlDataFromClipboard<PeriodicPouCopyPaste>();
                periodicPouCopyPaste.SanitizeBeforePasting();
                pastedIlLadderPous.AddRange(periodicPouCopyPaste.PeriodicPous);
                progCopyPaste = periodicPouCopyPaste;
            }
            else if (celebroType == typeof(MastIlLadderPouCopyPaste))
            {
                MastIlLadderPouCopyPaste taskFreeTaskMasterPouCopyPaste =
                    ClipboardHelper.GetCloneXmlDataFromClipboard<MastIlLadderPouCopyPaste>();
                taskFreeTaskMasterPouCopyPaste.SanitizeBeforePasting();
                pastedIlLadderPous.AddRange(taskFreeTaskMasterPouCopyPaste.Pous);
                progCopyPaste = taskFreeTaskMasterPouCopyPaste;
            }
            else if (celebroType == typeof(UserFunctionPouCopyPaste))
            {
                UserFunctionPouCopyPaste userFunctionPouCopyPaste =
                    ClipboardHelper.GetCloneXmlDataFromClipboard<UserFunctionPouCopyPaste>();
                userFunctionPouCopyPaste.SanitizeBeforePasting();

                // Handle naming
                foreach (var ufPou in userFunctionPouCopyPaste.UserFunctionPous)
                {
                    // A rejected name is replaced by the next default name. Calls are renamed
                    // throughout the container first, because ReplaceUdfCall needs the old name,
                    // which the unit still carries until the assignment below.
                    if (!IsCorrectUdfName(ufPou, ufPou.Name, userFunctionPouCopyPaste))
                    {
                        string newName = GetNextUserFunctionPouDefaultName(userFunctionPouCopyPaste);
                        userFunctionPouCopyPaste.ReplaceUdfCall(ufPou.Name, newName);
                        ufPou.Name = newName;
                    }
                }

                pastedIlLadderPous.AddRange(userFunctionPouCopyPaste.UserFunctionPous);
                progCopyPaste = userFunctionPouCopyPaste;
            }
            else if (celebroType == typeof(UserFunctionBlockPouCopyPaste))
            {
                UserFunctionBlockPouCopyPaste userFunctionBlockPouCopyPaste =
                    ClipboardHelper.GetCloneXmlDataFromClipboard<UserFunctionBlockPouCopyPaste>();
                userFunctionBlockPouCopyPaste.SanitizeBeforePasting();

                // Handle naming
                foreach (var udfbPou in userFunctionBlockPouCopyPaste.UserFunctionBlockPous)
                {
                    // Rejected function block names are handled the same way, but instances are
                    // renamed and template function block addresses must follow too.
                    if (!IsCorrectUdfbName(udfbPou, udfbPou.Name, userFunctionBlockPouCopyPaste))
                    {
                        string newName = GetNextUserFunctionBlockDefaultName(userFunctionBlockPouCopyPaste);
                        userFunctionBlockPouCopyPaste.ReplaceUdfbInstance(udfbPou.Name, newName);
                        // The old prefix is captured before Name is overwritten on the next line.
                        string oldAddressPrefix = '%' + udfbPou.Name;
                        udfbPou.Name = newName;

                        // Also update base templated fbs
                        foreach (var tfb in udfbPou.TemplateFunctionBlocks)
                        {
                            // Everything in the address up to and including the old prefix is
                            // replaced with the new one. For example, an address %UDFB_A.TON0 with
                            // UDFB_A renamed to UDFB_B becomes %UDFB_B.TON0.
                            int index = tfb.Address.IndexOf(oldAddressPrefix);
                            string prefix = tfb.Address.Substring(0, index + oldAddressPrefix.Length);
                            tfb.Address = tfb.Address.Replace(prefix, '%' + newName);
                        }
                    }
                }

                pastedIlLadderPous.AddRange(userFunctionBlockPouCopyPaste.UserFunctionBlockPous);
                progCopyPaste = userFunctionBlockPouCopyPaste;
            }

            // An empty clipboard or an unrecognised clipboard type returns this empty list.
            var pasteReadyIlLadderPous = new List<T>();
            if (pastedIlLadderPous.Any())
            {
                // True when the clipboard holds user function blocks but T is not
                // UserFunctionBlockPou, or holds user functions but T is not UserFunctionPou. This
                // tells the option view model that the paste goes into a different kind of target.
                bool pastTarget =
                    (celebroType == typeof(UserFunctionBlockPouCopyPaste) &&
                     typeof(T) != typeof(UserFunctionBlockPou)) ||
                    (celebroType == typeof(UserFunctionPouCopyPaste) && typeof(T) != typeof(UserFunctionPou));
                ProgramOptionViewModel programOptionViewModel =
                    new ProgramOptionViewModel(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>(),
                                               progCopyPaste, pastTarget);
                // The function blocks about to be pasted are registered with the view model before
                // the user is asked, so the question can take them into account.
                CopyPasteHelper.RegisterFutureUserFunctionBlocks(progCopyPaste, programOptionViewModel,
                                                                 pastedIlLadderPous.OfType<UserFunctionBlockPou>());

                // Only a Yes answer triggers RestoreProgramCopyPaste; with any other answer the
                // units are still converted and returned.
                QuestionResponses response = AttachedView.AskUserBeforePaste(programOptionViewModel);

                if (response == QuestionResponses.Yes)
                {
                    CopyPasteHelper.RestoreProgramCopyPaste(progCopyPaste, programOptionViewModel);
                }

                foreach (IlLadderPou pouFreePou in pastedIlLadderPous)
                {
                    // Each unit is wrapped through the constructor of T that takes the unit.
                    // Activator.CreateInstance throws MissingMethodException when T has no such
                    // constructor.
                    pasteReadyIlLadderPous.Add(Activator.CreateInstance(typeof(T), pouFreePou) as T);
                }
            }
            return pasteReadyIlLadderPous;
        }

        /// <summary>
        /// Method to paste a ProgramOrganizationUnits.
        /// Depending of the ProgramOrganizationUnits to be pasted, it may ask information to the user if one or more convertions need to be done.
        /// </summary>
        /// <returns>The ilLadder Pou to be pasted.</returns>
        public T PasteIlLadderPou<T>(T pastedPou, int index = -1) where T : IlLadderPou
        {
            // Forwards to the overload with an empty list of strings; the default index of -1 is
            // passed through unchanged.
            return PasteIlLadderPou(pastedPou, new List<string>(), index);
        }
    }
}
