/*
 * Manages the POU list of the MAST section: it adds and deletes Grafcet POUs, deletes IL/Ladder
 * mast POUs, copies selected POUs to the clipboard and checks whether clipboard content can be
 * pasted. Adding and deleting Grafcet POUs are wrapped in Begin/End notifications to the program
 * tree. During the change, project validation is switched off through the service-located
 * IProgramValidationService, then the earlier flag is restored and validation runs once. PouIndex
 * is kept one higher than the POU's position in MastPous, and copied controllers are ordered by
 * that position before being written to the clipboard as XML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramTree;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;


namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// Implementation of <see cref="IProgramWorkspaceController"/>.
    /// </summary>
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController, INotifyPropertyChanged
    {
        /// <summary>
        /// Add GrafcetPou.
        /// If index is &lt; 0, GrafcetPou is added to the end of collection.
        /// </summary>
        /// <param name="grafcetPou">Grafcet pou.</param>
        /// <param name="index">Insertion index.</param>
        /// <returns>Grafcet pou.</returns>
        public GrafcetPou AddGrafcetPou(GrafcetPou grafcetPou, int index = -1)
        {
            // With no index, the new POU follows the highest existing Grafcet PouIndex, e.g.
            // Grafcets with PouIndex 3 and 4 give 5, inserted at list position 4; with no Grafcet
            // yet, the configuration supplies the next index. An explicit index 2 gives PouIndex 3
            // and insertion at position 2.
            var pouIndex = index < 0 ?
                               (CurrentProject.SoftwareConfiguration.MastPous.OfType<GrafcetPou>().Any() ? CurrentProject.SoftwareConfiguration.MastPous.OfType<GrafcetPou>().Max(e => e.PouIndex) + 1 : CurrentProject.SoftwareConfiguration.GetNextPouIndex()) :
                               index + 1;

            // A null argument is replaced by a new SFC POU with the localized default name, and
            // that instance is what the method returns.
            grafcetPou = grafcetPou ?? new GrafcetPou { LanguageType = LanguageType.Sfc, Name = LocalizationResources.DefaultGrafcetName };
            grafcetPou.UpdatePouIndex(pouIndex);

            // Notify tree for adding pou
            ProgramTreeControllerChanges.BeginAddGrafcetPou();

            // The current flag is saved so that a caller who had already disabled validation still
            // has it disabled after the restore below.
            var currentState = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;

            // Insert
            if (index < 0)
            {
                // Always insert before fictive referenced pou (last one)
                if (pouIndex > 0)
                {
                    // Position pouIndex - 1 follows from PouIndex being one-based relative to the
                    // list.
                    CurrentProject.SoftwareConfiguration.MastPous.Insert(pouIndex - 1, grafcetPou);
                }
                else
                {
                    // A computed index below 1 cannot give a valid list position.
                    throw new InvalidOperationException("Pou index cannot be < 1");
                }
            }
            else
            {
                CurrentProject.SoftwareConfiguration.MastPous.Insert(index, grafcetPou);
            }

            // Notify tree for adding pou
            ProgramTreeControllerChanges.AddGrafcetPou(grafcetPou, index);

            // The controller for the new POU is fetched after insertion, and each of its element
            // controllers is set to show comments and symbols.
            GrafcetController controller = GetPouController(grafcetPou);
            foreach (IlLadderController elementController in controller.GrafcetElementControllers)
            {
                elementController.DisplayComments = true;
                elementController.DisplaySymbols = true;
            }

            // Main validation runs once after the flag is restored, then every Grafcet controller
            // of the new POU is validated, instead of validating after each step of the insertion.
            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = currentState;
            ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
            controller.ValidateAllGrafcetController();

            // endNotify tree for adding pou
            ProgramTreeControllerChanges.EndAddGrafcetPou();
            return grafcetPou;
        }


        /// <summary>
        /// Deletes the grafcet pou.
        /// </summary>
        /// <param name="grafcetPou">Grafcet pou.</param>
        public void DeleteGrafcetPou(GrafcetPou grafcetPou)
        {
            // A null POU is rejected before any tree notification is sent.
            if (grafcetPou == null)
            {
                throw new ArgumentNullException("grafcetPou");
            }

            // Notify Messageview for removing pou
            ProgramTreeControllerChanges.BeginRemoveGrafcetPou();

            // Remove all pou messages from message view 
            _debugMessageService.ClearGrafcetMessages(grafcetPou, MessageSource.All);

            // Notify trees for removing pou
            ProgramTreeControllerChanges.RemoveGrafcetPou(grafcetPou);

            // Disable validation on whole project
            // Rationale: we don't need to validate when clearing steps - there is a tone of validation (on lot of pous) which could lead to big delay
            bool validationDisabled = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
            // The previous flag value is kept in validationDisabled and written back after the POU
            // has left MastPous.
            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;

            GrafcetController controller = GetPouController(grafcetPou);

            // Deletes all steps and transitions
            foreach (GrafcetNodeStep step in grafcetPou.Elements.OfType<GrafcetNodeStep>().OrderBy(e => e.StepIlLadderPou.StepNumber).Reverse().ToList())
            {
                // Steps are read from a ToList snapshot in descending StepNumber order, so
                // RemoveStep can change Elements without breaking the enumeration.
                controller.RemoveStep(step);
            }

            // After all steps are removed, no element of any kind may remain; a leftover element
            // is treated as unsupported.
            if (controller.Pou.Elements.Count > 0)
            {
                throw new NotSupportedException("Grafcet elements collection should be empty");
            }

            // The POU leaves MastPous only after its elements are gone.
            CurrentProject.SoftwareConfiguration.MastPous.Remove(grafcetPou);

            // Restore project validation
            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = validationDisabled;

            // Messages for this POU are cleared a second time, now that it is out of MastPous,
            // before the Grafcet controllers are validated again.
            _debugMessageService.ClearGrafcetMessages(grafcetPou, MessageSource.All);
        
            _programValidationService.ValidateAllGrafcetController();

            // Notify MessageView for removing pou messages
            ProgramTreeControllerChanges.EndRemoveGrafcetPou();
        }

        /// <summary>
        /// Deletes the mast pou.
        /// </summary>
        /// <param name="pou">The pou.</param>
        public void DeleteMastPou(ProgramOrganizationUnits pou)
        {
            // Only POUs that pass IsMastPou can be deleted here.
            if (!pou.IsMastPou())
            {
                throw new InvalidOperationException("The pou isn't a Mast Pou.");
            }

            // The POU is handled as IlLadderPou, and its controller decides whether anything is
            // removed.
            var ilPou = pou as IlLadderPou;
            IlLadderController controller = this.GetPouController(ilPou);
            // Without a controller, the method does nothing and the POU stays in MastPous.
            if (controller != null)
            {
                // Notify Treeview to remove pou
                ProgramTreeControllerChanges.RemoveMastPou(ilPou);

                // Get transaction manager state
                var tManager = ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable;

                // Disable transaction
                ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;

                // DeleteAllRungs only if TransactionManager is disable.
                controller.DeleteAllRungs(false);

                // Restore transaction state
                ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = tManager;

                // The POU is removed from the list after its rungs are deleted and the transaction
                // state is restored.
                CurrentProject.SoftwareConfiguration.MastPous.Remove(ilPou);
            }
        }
        #region CopyPaste

        /// <summary>
        /// Copies the selected mast pous.
        /// </summary>
        public void CopySelectedMastPous()
        {
            // With no selection, or an empty one, nothing is written to the clipboard.
            if (this.SelectedPouControllers != null)
            {
                if (this.SelectedPouControllers.Any())
                {
                    // The kind of the selected POU controller decides the branch, and OfType below
                    // then drops selected controllers of the other kind.
                    if (this.SelectedPouController.IsGrafcetPou)
                    {
                        // Subroutines and controllers without a POU are left out of the copy.
                        var pouControllers = this.SelectedPouControllers.Where(p => p.Pou != null && !(p.Pou is Subroutine));
                        // Ordering by position in MastPous gives project order, whatever order the
                        // POUs were selected in.
                        var grafcetControllers = pouControllers.OrderBy(p => CurrentProject.SoftwareConfiguration.MastPous.IndexOf(p.Pou)).OfType<GrafcetController>().ToList();

                        if (grafcetControllers.Any())
                        {
                            ClipboardHelper.SetXmlDataToClipboard(CopyPasteHelper.ExtractMastGrafcetPouCopyPaste(this.CurrentProject, grafcetControllers), null);
                        }
                    }
                    else
                    {
                        // Same filter as the Grafcet branch: no subroutines and no missing POUs.
                        var pouControllers = this.SelectedPouControllers.Where(p => p.Pou != null && !(p.Pou is Subroutine));
                        var ilLadderControllers = pouControllers.OrderBy(p => CurrentProject.SoftwareConfiguration.MastPous.IndexOf(p.Pou)).OfType<IlLadderController>().ToList();

                        if (ilLadderControllers.Any())
                        {
                            // The IL/Ladder selection is written as XML, with no second argument.
                            ClipboardHelper.SetXmlDataToClipboard(CopyPasteHelper.ExtractMastIlLadderPouCopyPaste(this.CurrentProject, ilLadderControllers), null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks if we can paste grafcet or IL/Ladder copy paste
        /// </summary>
        /// <returns></returns>
        private bool CanPasteToMastPou()
        {
            // The clipboard type decides below whether Grafcet POUs are read.
            var copyPasteDataType = ClipboardHelper.GetClipboardType();

            var ilLadderPous = this.GetClipboardIlLadderPous();

            var grafcetPous = new List<GrafcetPou>();

            // Grafcet POUs are read only when the clipboard holds a MastGrafcetPouCopyPaste.
            if (copyPasteDataType == typeof(MastGrafcetPouCopyPaste))
            {
                var mstGrfPouCopPst = ClipboardHelper.GetXmlDataFromClipboard<MastGrafcetPouCopyPaste>();
                grafcetPous.AddRange(mstGrfPouCopPst.GrafcetPous);
            }

            // An empty clipboard, or one holding neither kind, cannot be pasted.
            if (!ilLadderPous.Any() && !grafcetPous.Any())
            {
                return false;
            }
             
            // A rising/falling error blocks the paste only when a view is attached to show it;
            // with no view, checking continues.
            string textError = GetRisingFallingPasteError(ilLadderPous);
                
            if (!string.IsNullOrEmpty(textError) && this.AttachedView != null)
            {
                this.AttachedView.Display(
                    textError,
                    LocalizationResources.Error,
                    InformationLevel.Error);

                return false;
            }
            
            // The IL/Ladder POUs inside each copied Grafcet get the same rising/falling check.
            textError = GetRisingFallingPasteError(grafcetPous.SelectMany(g => g.GetAllIlLadderPous));
                
            if (!string.IsNullOrEmpty(textError) && this.AttachedView != null)
            {
                this.AttachedView.Display(
                    textError,
                    LocalizationResources.Error,
                    InformationLevel.Error);

                return false;
            }
            
            // Reached only when there is content and no shown error blocked it.
            return true;
        }
        #endregion
    }
}
