/*
 * Maps program tree item types onto memory settings and allocation view models, and decides when
 * function block configuration can be copied or pasted. SetMemoryRepresentation and
 * GetMemoryAllocationViewModel both switch on ProgramTreeItemType. The first updates the shared
 * _memoryObjectRepresentation together with SelectedMemoryObjectType. The second reads allocation
 * data from CurrentProject's software or hardware configuration. The copy and paste methods use
 * ApplyAllCommandCanExecute and CancelAllCommandCanExecute to detect pending mapping edits, read
 * _selectedDataObjects and _allDataObjectsVm, and pass a List<BasePlcObject> through
 * ClipboardHelper as XML.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.LanguageModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace {
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController, INotifyPropertyChanged {

        /// <summary>
        /// Sets the memory representation.
        /// </summary>
        /// <param name="programTreeItemType">Type of the program tree item.</param>
        public void SetMemoryRepresentation(ProgramTreeItemType programTreeItemType) {
            // Only MemoryWord and ConstantWord are handled, and each sets the field and the
            // property to the same value so they stay in step; any other item type leaves both
            // unchanged.
            switch (programTreeItemType) {
                case ProgramTreeItemType.MemoryWord:
                    _memoryObjectRepresentation.MemoryType = MemoryTypeEnum.Words;
                    this.SelectedMemoryObjectType = MemoryTypeEnum.Words;
                    break;
                case ProgramTreeItemType.ConstantWord:
                    _memoryObjectRepresentation.MemoryType = MemoryTypeEnum.ConstantWords;
                    this.SelectedMemoryObjectType = MemoryTypeEnum.ConstantWords;
                    break;
            }

        }

        /// <summary>
        /// Gets the memory allocation view model.
        /// </summary>
        /// <param name="programTreeItemType">Type of the program tree item.</param>
        /// <param name="configurationViewModels">The configuration view models.</param>
        public MemoryAllocationViewModel GetMemoryAllocationViewModel(ProgramTreeItemType programTreeItemType, IList<IDataConfigurationViewModel> configurationViewModels) {
            // Every branch returns a new view model. Word, double word and float items share
            // MemoryWordsMemoryAllocation, and the three constant kinds share
            // ConstantWordsMemoryAllocation, so they pass their own programTreeItemType while
            // drawing on one pool.
            switch (programTreeItemType) {
                case ProgramTreeItemType.MemoryBit:
                    return new MemoryAllocationViewModel(ProgramTreeItemType.MemoryBit, CurrentProject.SoftwareConfiguration.MemoryBitsMemoryAllocation, configurationViewModels);

                case ProgramTreeItemType.MemoryWord:
                case ProgramTreeItemType.MemoryDoubleWord:
                case ProgramTreeItemType.MemoryFloat:
                    return new MemoryAllocationViewModel(programTreeItemType, CurrentProject.SoftwareConfiguration.MemoryWordsMemoryAllocation, configurationViewModels);

                case ProgramTreeItemType.ConstantWord:
                case ProgramTreeItemType.ConstantDoubleWord:
                case ProgramTreeItemType.ConstantMemoryFloat:
                    return new MemoryAllocationViewModel(programTreeItemType, CurrentProject.SoftwareConfiguration.ConstantWordsMemoryAllocation, configurationViewModels);

                case ProgramTreeItemType.Timer:
                    return new MemoryAllocationViewModel(ProgramTreeItemType.Timer, CurrentProject.SoftwareConfiguration.TimersMemoryAllocation, configurationViewModels);

                case ProgramTreeItemType.Counter:
                    return new MemoryAllocationViewModel(ProgramTreeItemType.Counter, CurrentProject.SoftwareConfiguration.CountersMemoryAllocation, configurationViewModels);

                case ProgramTreeItemType.FastCounter:
                    return new MemoryAllocationViewModel(ProgramTreeItemType.FastCounter, CurrentProject.SoftwareConfiguration.FcsMemoryAllocation, configurationViewModels);

                case ProgramTreeItemType.Drum:
                    return new MemoryAllocationViewModel(ProgramTreeItemType.Drum, CurrentProject.SoftwareConfiguration.DrumsMemoryAllocation, configurationViewModels);

                case ProgramTreeItemType.Register:
                    return new MemoryAllocationViewModel(ProgramTreeItemType.Register, CurrentProject.SoftwareConfiguration.RegistersMemoryAllocation, configurationViewModels);

                case ProgramTreeItemType.ShiftBitRegister:
                    return new MemoryAllocationViewModel(ProgramTreeItemType.ShiftBitRegister, CurrentProject.SoftwareConfiguration.SbrsMemoryAllocation, configurationViewModels);

                case ProgramTreeItemType.StepCounter:
                    return new MemoryAllocationViewModel(ProgramTreeItemType.StepCounter, CurrentProject.SoftwareConfiguration.ScsMemoryAllocation, configurationViewModels);

                case ProgramTreeItemType.ScheduleBlock:
                    return new MemoryAllocationViewModel(ProgramTreeItemType.ScheduleBlock, CurrentProject.SoftwareConfiguration.SchsMemoryAllocation, configurationViewModels);

                // Configure to max to bypass the reserve management
                case ProgramTreeItemType.DigitalInputIoScanner:
                    // The IO scanner branches create a fresh MemoryAllocationEntity on each call,
                    // with ForcedCount taken from the CPU's technical configuration; nothing is
                    // read from or written to SoftwareConfiguration.
                    return new MemoryAllocationViewModel(programTreeItemType,
                                                         new MemoryAllocationEntity
                                                         { ForcedCount = CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.ModbusIoScanDigitalInputMax },
                                                         configurationViewModels);

                case ProgramTreeItemType.DigitalOutputIoScanner:
                    return new MemoryAllocationViewModel(programTreeItemType,
                                                         new MemoryAllocationEntity
                                                         { ForcedCount = CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.ModbusIoScanDigitalOutputMax },
                                                         configurationViewModels);

                case ProgramTreeItemType.RegisterInputIoScanner:
                    return new MemoryAllocationViewModel(programTreeItemType,
                                                         new MemoryAllocationEntity
                                                         { ForcedCount = CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.ModbusIoScanRegisterInputMax },
                                                         configurationViewModels);

                case ProgramTreeItemType.RegisterOutputIoScanner:
                    return new MemoryAllocationViewModel(programTreeItemType,
                                                         new MemoryAllocationEntity
                                                         { ForcedCount = CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.ModbusIoScanRegisterOutputMax },
                                                         configurationViewModels);
                // Item types without a case, including unknown values, get a view model from the
                // parameterless constructor instead of an exception.
                default:
                    return new MemoryAllocationViewModel();
            }
        }

        #region Commands implementation

        #region Copy paste

        /// <summary>
        /// Copies the function block configuration can execute.
        /// </summary>
        public bool CopyFunctionBlockConfigurationCanExecute() {
            // Copying needs a selection and edit rights, and Apply and Cancel must be both
            // available or both unavailable. For example, Apply true and Cancel false makes both
            // sides of the final OR false, so the command is disabled.
            return _selectedDataObjects.Any() && ApplicationContext.CanEditConfiguration
                 && ((this.ApplyAllCommandCanExecute() && this.CancelAllCommandCanExecute())
                 || !this.ApplyAllCommandCanExecute() && !this.CancelAllCommandCanExecute());
        }

        /// <summary>
        /// Copies the function block configuration execute.
        /// </summary>
        public void CopyFunctionBlockConfigurationExecute() {
            // This is a deferred LINQ query, so it is enumerated again on each Contains call
            // below; it reads _selectedDataObjects as it stands at that point, after any apply or
            // cancel.
            var selectedAddress = _selectedDataObjects.Select(e => e.BaseObject.Address);
            // When mapping changes are pending, the user decides. Yes applies them and No discards
            // them. Any other answer ends the copy and leaves the clipboard unchanged.
            if (this.ApplyAllCommandCanExecute()) {
                QuestionResponses response = AttachedView.AskApplyMappingChangesBeforeCopyPaste();
                if (response == QuestionResponses.Yes) {
                    ApplyAllCommandExecute(SelectedMappingType);
                } else if (response == QuestionResponses.No) {
                    CancelAllCommandExecute(SelectedMappingType);
                } else {
                    return;
                }
            }

            // Objects are taken from the full list, matched by address, and sorted with
            // AddressComparer. The clipboard therefore follows address order, not selection order,
            // and holds only the BaseObject entities together with SearchText.
            ClipboardHelper.SetXmlDataToClipboard(_allDataObjectsVm
                          .Where(i => selectedAddress.Contains(i.BaseObject.Address))
                          .OrderBy(e => e.BaseObject.Address, AddressComparer.Instance)
                          .Select(e => e.BaseObject)
                          .ToList(), SearchText);
        }

        /// <summary>
        /// Pastes the function block configuration can execute.
        /// </summary>
        public bool PasteFunctionBlockConfigurationCanExecute() {            
            //It's only possible to paste one element at a time.
            //Then copy from one and paste on another one.
            if (this.SelectedDataObjectVm == null || _selectedDataObjects.Count > 1 ||
                !ApplicationContext.CanEditConfiguration || this.ApplyAllCommandCanExecute() || this.CancelAllCommandCanExecute()) {
                // Pasting is stricter than copying: exactly one selected item, edit rights, and no
                // pending change at all, meaning neither Apply nor Cancel can run.
                return false;
            }

            // Only clipboard content whose type is exactly List<BasePlcObject> is considered.
            // Anything else falls through to false.
            if (ClipboardHelper.GetClipboardType() == typeof(List<BasePlcObject>)) {
                var data = ClipboardHelper.GetXmlDataFromClipboard<List<BasePlcObject>>();
                // A null or empty list is refused. Only the first element's runtime type is
                // compared with the selected object's, so an object of a different concrete class
                // cannot be pasted onto it.
                if (data != null && data.Count > 0) {
                    return data.First().GetType() == this.SelectedDataObjectVm.BaseObject.GetType();
                }
            }

            // This is reached when the clipboard holds another type or an empty or null list.
            return false;
        }
        #endregion
        #endregion
    }
}
