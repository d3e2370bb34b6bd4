/*
 * Chooses which workspace view to show for the currently selected program tree item and passes
 * that choice, together with the caller's section id, to DisplayView. The choice rests only on
 * SelectedProgramTreeItemType, read at call time, so that selection must be updated before this
 * method is called. Item types with a registered view-model factory and a known program element
 * type go straight to the Mapping view. Every other type is sorted by a switch into a dedicated
 * view, the shared Mapping view, or None.
 */
using System.ComponentModel;
using System.Windows;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace {
    /// <summary>
    /// Implementation of the controller associated with the module program workspace.
    /// </summary>
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController, INotifyPropertyChanged {

        /// <summary>
        /// Sets which view should be shown in the program workspace.
        /// </summary>
        /// <param name="sectionId">The section id.</param>
        public void UpdateDisplayedView(string sectionId) {
            // The factory is looked up in the FbConfigurationViewModelManager singleton by the
            // selected tree item type. A null result means no factory is registered for that type.
            var viewModelFactory = FbConfigurationViewModelManager.Instance.GetFactory(SelectedProgramTreeItemType);
            ProgramElementTypes elementType;

            // check if there is a registered factory and we need it
            if ( viewModelFactory != null && ProgramTreeItemTypeHelper.TryGetProgramElementType(SelectedProgramTreeItemType, out elementType) ) {
                DisplayView(WorkspaceViewType.Mapping, sectionId);
                // Returning here ensures DisplayView is called only once for this selection, and
                // the switch below never runs.
                return;
            }

            // Most cases map a tree item type to the view of the same name. UserFunctionPou,
            // UserFunctionBlockPou and ElementPropertiesReference map to differently named views.
            switch ( SelectedProgramTreeItemType ) {
            case ProgramTreeItemType.Debug:
                DisplayView(WorkspaceViewType.Debug, sectionId);
                break;
            case ProgramTreeItemType.WatchList:
                DisplayView(WorkspaceViewType.WatchList, sectionId);
                break;
            case ProgramTreeItemType.TaskFast:
                DisplayView(WorkspaceViewType.TaskFast, sectionId);
                break;
            case ProgramTreeItemType.CrossReferences:
                DisplayView(WorkspaceViewType.CrossReferences, sectionId);
                break;
            case ProgramTreeItemType.TaskMast:
                DisplayView(WorkspaceViewType.TaskMast, sectionId);
                break;
            case ProgramTreeItemType.CpuBehavior:
                DisplayView(WorkspaceViewType.CpuBehavior, sectionId);
                break;
            case ProgramTreeItemType.Symbols:
                DisplayView(WorkspaceViewType.Symbols, sectionId);
                break;
            case ProgramTreeItemType.MemoryConsumption:
                DisplayView(WorkspaceViewType.MemoryConsumption, sectionId);
                break;
            case ProgramTreeItemType.UserFunctionPou:
                DisplayView(WorkspaceViewType.UserFunction, sectionId);
                break;
            case ProgramTreeItemType.UserFunctionBlockPou:
                DisplayView(WorkspaceViewType.UserFunctionBlock, sectionId);
                break;
            case ProgramTreeItemType.ElementPropertiesReference:
                DisplayView(WorkspaceViewType.ElementProperties, sectionId);
                break;
            // This group of memory, I/O, function-block and status item types all share the
            // Mapping view, the same target as the factory shortcut above.
            case ProgramTreeItemType.MemoryBit:
            case ProgramTreeItemType.MemoryWord:
            case ProgramTreeItemType.ConstantWord:
            case ProgramTreeItemType.Timer:
            case ProgramTreeItemType.Counter:
            case ProgramTreeItemType.FastCounter:
            case ProgramTreeItemType.Register:
            case ProgramTreeItemType.Drum:
            case ProgramTreeItemType.ShiftBitRegister:
            case ProgramTreeItemType.Msg:
            case ProgramTreeItemType.StepCounter:
            case ProgramTreeItemType.AnalogInput:
            case ProgramTreeItemType.AnalogOutput:
            case ProgramTreeItemType.DigitalInput:
            case ProgramTreeItemType.InputAssembly:
            case ProgramTreeItemType.OutputAssembly:
            case ProgramTreeItemType.InputRegister:
            case ProgramTreeItemType.HoldingRegister:
            case ProgramTreeItemType.DigitalOutput:
            case ProgramTreeItemType.DigitalInputIoScanner:
            case ProgramTreeItemType.DigitalOutputIoScanner:
            case ProgramTreeItemType.RegisterInputIoScanner:
            case ProgramTreeItemType.RegisterOutputIoScanner:
            case ProgramTreeItemType.HighSpeedCounter:
            case ProgramTreeItemType.PulseTrainOutput:
            case ProgramTreeItemType.ScheduleBlock:
            case ProgramTreeItemType.PID:
            case ProgramTreeItemType.SystemBit:
            case ProgramTreeItemType.SystemWord:
            case ProgramTreeItemType.GrafcetStep:
            case ProgramTreeItemType.MotionTaskTables:
            case ProgramTreeItemType.InputStatus:
            case ProgramTreeItemType.OutputStatus:
            case ProgramTreeItemType.IoScannerStatus:
            case ProgramTreeItemType.Drive:
            case ProgramTreeItemType.UserDefineFunctionBlock:
                DisplayView(WorkspaceViewType.Mapping, sectionId);
                break;
            // Any type not listed above gets WorkspaceViewType.None. DisplayView is still called
            // exactly once, with the section id passed through unchanged.
            default:
                DisplayView(WorkspaceViewType.None, sectionId);
                break;
            }
        }
    }
}
