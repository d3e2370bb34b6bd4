/*
 * Decides which hardware tree commands are available for the selected tree item, and carries out
 * renaming. It owns one HardwareTreeViewModel, created in the constructor. Every predicate reads
 * that view model's SelectedItem together with ApplicationContext.CanEditConfiguration, and
 * returns false when editing is not allowed or nothing is selected. Rename, remove, copy and paste
 * each accept a different set of item types. Paste also requires the clipboard to hold the copy
 * type that matches the selected item.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleHardwareTree.HardwareTreeEntities;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleHardwareTree.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.CopyPaste;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleHardwareTree
{
    public class ModuleHardwareTreeController : BaseController<IModuleEditorView>
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so the exposed view model is the
        /// same object for the controller's whole lifetime.
        /// </summary>
        private readonly HardwareTreeViewModel _hardwareTreeViewModel;

        public HardwareTreeViewModel HardwareTreeViewModel
        {
            get { return _hardwareTreeViewModel; }
        }

        #region ctor

        public ModuleHardwareTreeController()
        {
            _hardwareTreeViewModel = new HardwareTreeViewModel();
        }

        #endregion

        #region Actions

        /// <summary>
        /// Cartridges and extensions can be renamed whenever editing is allowed, but the CPU only
        /// when the application was not launched by an external application. Other types, such as
        /// Ethernet or serial line, give false.
        /// </summary>
        protected bool RenameDeviceCanExecute()
        {
            if (ApplicationContext.CanEditConfiguration && HardwareTreeViewModel.SelectedItem != null &&
                                                         ((HardwareTreeViewModel.SelectedItem.Type == ModuleHardwareTreeItemType.Cartridge1 ||
                                                           HardwareTreeViewModel.SelectedItem.Type == ModuleHardwareTreeItemType.Cartridge2) ||
                                                          (HardwareTreeViewModel.SelectedItem.Type == ModuleHardwareTreeItemType.Cpu && !SoMachineBasicContext.Instance.ApplicationContext.IsLaunchedByExternalApplication) ||
                                                          HardwareTreeViewModel.SelectedItem.Type == ModuleHardwareTreeItemType.Extension))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only sets the selected item's RenamingMode flag. SelectedItem is dereferenced without a
        /// null check, so this must run only when RenameDeviceCanExecute holds.
        /// </summary>
        protected void RenameDeviceExecute()
        {
            _hardwareTreeViewModel.SelectedItem.RenamingMode = true;
        }

        /// <summary>
        /// Unlike rename, this never accepts the CPU: only cartridges and extensions qualify.
        /// </summary>
        protected bool RemoveDeviceCanExecute()
        {
            return ApplicationContext.CanEditConfiguration && HardwareTreeViewModel.SelectedItem != null &&
                                                               (HardwareTreeViewModel.SelectedItem.Type == ModuleHardwareTreeItemType.Cartridge1 ||
                                                                HardwareTreeViewModel.SelectedItem.Type == ModuleHardwareTreeItemType.Cartridge2 ||
                                                                HardwareTreeViewModel.SelectedItem.Type == ModuleHardwareTreeItemType.Extension);
        }

        /// <summary>
        /// Only Ethernet and serial line items can be copied.
        /// </summary>
        protected bool CopyConfigurationCanExecute()
        {
            return ApplicationContext.CanEditConfiguration && HardwareTreeViewModel.SelectedItem != null &&
                                                               (HardwareTreeViewModel.SelectedItem.Type == ModuleHardwareTreeItemType.Ethernet ||
                                                                HardwareTreeViewModel.SelectedItem.Type == ModuleHardwareTreeItemType.SerialLine);
        }

        /// <summary>
        /// Paste is type-matched: an Ethernet item accepts only EthernetCopyPaste clipboard
        /// content, and a serial line item accepts only SerialLineCopyPaste. For example, content
        /// copied from a serial line cannot be pasted onto an Ethernet item.
        /// </summary>
        protected bool PasteConfigurationCanExecute()
        {
            return ApplicationContext.CanEditConfiguration && HardwareTreeViewModel.SelectedItem != null &&
                                                               ((HardwareTreeViewModel.SelectedItem.Type == ModuleHardwareTreeItemType.Ethernet && Helpers.ClipboardHelper.GetClipboardType() == typeof(EthernetCopyPaste)) ||
                                                                (HardwareTreeViewModel.SelectedItem.Type == ModuleHardwareTreeItemType.SerialLine && Helpers.ClipboardHelper.GetClipboardType() == typeof(SerialLineCopyPaste)));
        }

        #endregion
    }
}
