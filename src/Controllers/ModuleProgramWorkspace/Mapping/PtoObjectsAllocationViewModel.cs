using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping
{
    /// <summary>
    /// Pto Objects Allocation view model
    /// </summary>
    public class PtoObjectsAllocationViewModel : ViewModelBase, IReleaseEvent
    {
        #region Fields

        //Current project descriptor (controller type)
        private readonly ProjectDescriptor _currentProjectDescriptor;

        // All vm of objects concerned by the pto objects allocation
        private readonly IList<IDataConfigurationViewModel> _allDataObjectsVm;

        // The type of the current unit element (program, subroutine...)
        private readonly ProgramElementTypes _programElementType;

        // Visibility of the panel
        private bool _isPtoObjectsAllocationVisible;

        // Bool to allow only one instance of OnBaseObjectPropertyChanged
        private bool _inProcess;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets the PTO objects allocation remaining.
        /// </summary>
        /// <value>
        /// The PTO objects allocation remaining.
        /// </value>
        public int PtoObjectsAllocationRemaining
        {
            get
            {
                // Order matters: the first matching category decides the pool. 86 and 40 are fixed
                // totals for the single-axis and administrative pools. Example: 30 single-axis
                // objects allocated leaves 56. The result can be negative if more are allocated
                // than the total.
                if (ManageMotionSingleAxisObjects())
                {
                    return 86 - GetAllModelObjectAllocated();
                }

                if (ManageMotionMotionTaskObjects())
                {
                    return _currentProjectDescriptor.SoftwareConfiguration.FunctionBlocks.MaxMotionPtoMotionTaskObjectsAllocated - GetAllModelObjectAllocated();
                }

                if (ManageAdministrativeObjects())
                {
                    return 40 - GetAllModelObjectAllocated();
                }

                // For other function blocks there is no shared pool, so the limit for this element
                // type minus the count for this type is shown.
                if (ManageOtherFunctionBlockObjects())
                {
                    return _currentProjectDescriptor.SoftwareConfiguration.FunctionBlocks.GetAllPtoObject(_programElementType) - GetAllModelObjectAllocated();
                }

                // Element types outside every category show 0 remaining.
                return 0;
            }
        }

        /// <summary>
        /// Gets the PTO object allocated in current grid.
        /// </summary>
        /// <value>
        /// The PTO object allocated in current grid.
        /// </value>
        public int PtoObjectAllocatedInCurrentGrid
        {
            get
            {
                return GetCurrentModelObjectAllocated();
            }
        }

        /// <summary>
        /// Gets the PTO objects allocated text.
        /// </summary>
        /// <value>
        /// The PTO objects allocated text.
        /// </value>
        public string PtoObjectsAllocatedText
        {
            get
            {
                return string.Format(LocalizationResources.AllocatedTemplate, PtoObjectAllocatedInCurrentGrid, PtoObjectsAllocationRemaining);
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether this instance is program configuration description text visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is program configuration description text visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsPtoObjectsAllocationVisible
        {
            get
            {
                return _isPtoObjectsAllocationVisible;
            }
            set
            {
                if (value != _isPtoObjectsAllocationVisible)
                {
                    _isPtoObjectsAllocationVisible = value;
                    OnPropertyChanged("IsPtoObjectsAllocationVisible");
                    // The text is refreshed together with visibility, because it is only shown
                    // while the panel is visible.
                    OnPropertyChanged("PtoObjectsAllocatedText");
                }
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        ///  Initializes a new instance of the <see cref="PtoObjectsAllocationViewModel" /> class
        /// </summary>
        /// <param name="currentProjectDescriptor">Model of the current ProjectDescriptor</param>
        /// <param name="allDataConfigurationViewModels">VM of all objects of the grids</param>
        /// <param name="selectedTreeItemType">Tree item type of selected item</param>
        public PtoObjectsAllocationViewModel(ProjectDescriptor currentProjectDescriptor, IList<IDataConfigurationViewModel> allDataConfigurationViewModels, ProgramTreeItemType selectedTreeItemType)
        {
            _currentProjectDescriptor = currentProjectDescriptor;
            _allDataObjectsVm = allDataConfigurationViewModels;
            ProgramElementTypes programElementType;
            // On failure _programElementType keeps its default value, and the category checks then
            // decide on that.
            if (ProgramTreeItemTypeHelper.TryGetProgramElementType(selectedTreeItemType, out programElementType))
            {
                _programElementType = programElementType;
            }
            SubscribeEvent();
            // Subscriptions are made before the visibility update, so changes to IsAllocated are
            // caught from the start.
            UpdateElementVizualization();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Subscribe to all objects events.
        /// </summary>
        public void SubscribeEvent()
        {
            if (_allDataObjectsVm != null)
            {
                foreach (IDataConfigurationViewModel vm in _allDataObjectsVm)
                {
                    vm.BaseObject.PropertyChanged += OnBaseObjectPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Verifies that the visibility of this element respects the rules described in the spreadsheet
        /// to display the visibility or hide of this control.
        /// 
        /// Pto and Admin should be available in software free version 24K.
        /// So Current management level does not implies the display of the pto allocation.
        /// Also, some non licenced use cases (motion prototype) force to maintain the display of information. 
        /// </summary>
        /// <returns>True means that this element should be displayed, false means not.</returns>
        private bool DisplayPtoAllocation()
        {
            // The category must match and the management level must support multi-allocation; both
            // are required to show the panel.
            return (ManageMotionSingleAxisObjects() || ManageMotionMotionTaskObjects() || ManageAdministrativeObjects() ||
                   ManageOtherFunctionBlockObjects()) && Supports.SupportsPtoMultiAllocation(_currentProjectDescriptor.ManagementLevel);
        }

        /// <summary>
        /// Manages the specific case of all the Motion Single Axis objects.
        /// All this objects use the same pool of allocation.
        /// </summary>
        /// <returns>True for the type of objects concerned, false for others</returns>
        private bool ManageMotionSingleAxisObjects()
        {
            return _currentProjectDescriptor.SoftwareConfiguration.FunctionBlocks.IsMotionSingleAxisProgramElementType(_programElementType);
        }
        /// <summary>
        /// Manages the specific case of all the Motion Motion Task objects.
        /// All this objects use the same pool of allocation.
        /// </summary>
        /// <returns>True for the type of objects concerned, false for others</returns>
        private bool ManageMotionMotionTaskObjects()
        {
            return _currentProjectDescriptor.SoftwareConfiguration.FunctionBlocks.IsMotionMotionTaskProgramElementType(_programElementType);
        }

        /// <summary>
        /// Manages the specific case of all the Administrative objects.
        /// All this objects use the same pool of allocation.
        /// </summary>
        /// <returns>True for the type of objects concerned, false for others</returns>
        private bool ManageAdministrativeObjects()
        {
            return _currentProjectDescriptor.SoftwareConfiguration.FunctionBlocks.IsAdministrativeProgramElementType(_programElementType);
        }

        /// <summary>
        /// Manages the specific case of all the other Function Block objects.
        /// </summary>
        /// <returns>True for the type of objects concerned, false for others</returns>
        private bool ManageOtherFunctionBlockObjects()
        {
            return _currentProjectDescriptor.SoftwareConfiguration.FunctionBlocks.IsOtherFunctionBlockProgramElementType(_programElementType);
        }

        /// <summary>
        /// Gets the total model object allocated.
        /// This value is related to the type of element.
        /// This value is not related to one element, but instead it display the total allocation of this type.
        /// For other cases that motion, admin, we don't use shared allocation pool, so getting the pto allocated of the current element type
        /// </summary>
        /// <returns> The total of allocated objects</returns>
        private int GetAllModelObjectAllocated()
        {
            if (ManageMotionSingleAxisObjects())
            {
                return _currentProjectDescriptor.SoftwareConfiguration.FunctionBlocks.MotionSingleAxisObjectsAllocated;
            }

            if (ManageMotionMotionTaskObjects())
            {
                return _currentProjectDescriptor.SoftwareConfiguration.FunctionBlocks.MotionMotionTaskObjectsAllocated;
            }

            if (ManageAdministrativeObjects())
            {
                return _currentProjectDescriptor.SoftwareConfiguration.FunctionBlocks.AdministrativeObjectsAllocated;
            }

            if (ManageOtherFunctionBlockObjects())
            {
                // Other function blocks have no shared pool, so the total equals the count for the
                // current type.
                return GetCurrentModelObjectAllocated();
            }

            return 0;
        }

        /// <summary>
        /// Gets the current model object allocated.
        /// This value is related to the current object instance.
        ///  *  Motion pto only increment or decrement the current counter of Motion Single Axis objects.
        ///  *  Admin only increment or decrement the current counter of Admin objects.
        /// -> umsarch_V1_0.doc with extension R1_5
        /// </summary>
        /// <returns> The total of allocated objects</returns>
        private int GetCurrentModelObjectAllocated()
        {
            return _currentProjectDescriptor.SoftwareConfiguration.FunctionBlocks.GetPtoObjectAllocated(_programElementType);
        }


        /// <summary>
        /// Changes the state of the pto allocation panel visibility.
        /// </summary>
        private void UpdateElementVizualization()
        {
            // The panel is never hidden here, only shown; hiding happens in UnsubscribeEvent.
            if (DisplayPtoAllocation())
            {
                IsPtoObjectsAllocationVisible = true;
                UpdateReadOnlyObjects();
            }
        }

        /// <summary>
        /// Sets objects used in MotionTask to ReadOnly
        /// </summary>
        private void UpdateReadOnlyObjects()
        {
            IDataConfigurationViewModel currentVm;
            foreach (MotionTaskTable currentTable in _currentProjectDescriptor.SoftwareConfiguration.MotionTaskTables)
            {
                foreach (MotionStep motionStep in currentTable.MotionSteps)
                {
                    // Every function block whose address is used as a Pto in any motion step
                    // becomes read-only in this grid. Only the first matching view model is
                    // affected.
                    if (_allDataObjectsVm.Any(vm => vm.BaseObject.Address.Equals(motionStep.Pto)))
                    {
                        currentVm = _allDataObjectsVm.First(vm => vm.BaseObject.Address.Equals(motionStep.Pto));
                        var fbPtoViewModel = currentVm as FbPtoViewModelBase;
                        if (fbPtoViewModel != null)
                        {
                            fbPtoViewModel.IsReadOnly = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribe to all objects events.
        /// </summary>
        public void UnsubscribeEvent()
        {
            if (_allDataObjectsVm != null)
            {
                foreach (IDataConfigurationViewModel vm in _allDataObjectsVm)
                {
                    vm.BaseObject.PropertyChanged -= OnBaseObjectPropertyChanged;
                }
            }

            IsPtoObjectsAllocationVisible = false;
        }

        /// <summary>
        /// Called when [pto object property changed].
        /// </summary>
        /// <param name="sender"> The sender</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnBaseObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // _inProcess blocks re-entry if refreshing the text raises IsAllocated again.
            if (e.PropertyName.Equals("IsAllocated") && !_inProcess)
            {
                _inProcess = true;
                if (DisplayPtoAllocation())
                {
                    OnPropertyChanged("PtoObjectsAllocatedText");
                }
                _inProcess = false;
            }
        }

        #endregion
    }
}
