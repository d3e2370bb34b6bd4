using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping
{
    /// <summary>
    /// Allocation panel of a memory object grid: automatic (as many objects as the program uses)
    /// or forced to a count. Edits stay here until SaveCurrentViewModel writes them to the
    /// allocation entity.
    /// </summary>
    public class MemoryAllocationViewModel : DirtyViewModelBase
    {
        #region Fields

        private readonly ProgramTreeItemType _programTreeItemType;
        private readonly MemoryAllocationEntity _memoryAllocationEntity;
        private readonly IList<IDataConfigurationViewModel> _configurationViewModels;
        private AllocationModeEnum _allocation;
        private int _forcedCount;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an empty, disabled allocation (grids without allocation).
        /// </summary>
        public MemoryAllocationViewModel()
        {
            _programTreeItemType = ProgramTreeItemType.None;
            _configurationViewModels = new List<IDataConfigurationViewModel>();
        }

        /// <summary>
        /// Creates the allocation of the given grid over its entity and the grid's rows.
        /// </summary>
        public MemoryAllocationViewModel(ProgramTreeItemType programTreeItemType, MemoryAllocationEntity memoryAllocationEntity,
                                         IList<IDataConfigurationViewModel> configurationViewModels)
        {
            _programTreeItemType = programTreeItemType;
            _memoryAllocationEntity = memoryAllocationEntity;
            _configurationViewModels = configurationViewModels ?? new List<IDataConfigurationViewModel>();
            if (_memoryAllocationEntity != null)
            {
                _memoryAllocationEntity.PropertyChanged += OnEntityPropertyChanged;
            }

            CleanCurrentViewModel();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the allocation entity of the project (null for the empty allocation).
        /// </summary>
        public MemoryAllocationEntity MemoryAllocationEntity
        {
            get { return _memoryAllocationEntity; }
        }

        /// <summary>
        /// Gets or sets the edited allocation mode.
        /// </summary>
        public AllocationModeEnum Allocation
        {
            get { return _allocation; }
            set
            {
                if (_allocation != value)
                {
                    _allocation = value;
                    OnPropertyChanged("Allocation");
                    OnCleanPropertyChanged("ForcedCount");
                }
            }
        }

        /// <summary>
        /// Gets or sets the edited forced count.
        /// </summary>
        public int ForcedCount
        {
            get { return _forcedCount; }
            set
            {
                if (_forcedCount != value)
                {
                    _forcedCount = value;
                    OnPropertyChanged("ForcedCount");
                    OnCleanPropertyChanged("RealForcedCount");
                }
            }
        }

        /// <summary>
        /// Gets the count of objects the grid shows in forced mode: the forced count, at most Max.
        /// </summary>
        public int RealForcedCount
        {
            get { return System.Math.Max(0, System.Math.Min(_forcedCount, Max)); }
        }

        /// <summary>
        /// Gets the count of objects the controller offers (the grid's rows).
        /// </summary>
        public int Max
        {
            get { return _configurationViewModels.Count; }
        }

        /// <summary>
        /// Gets the count automatic allocation takes: up to the last object the program uses,
        /// directly or through an overlapping object.
        /// </summary>
        public int AutoAllocated
        {
            get
            {
                var used = _configurationViewModels
                    .Where(vm => vm.BaseObject != null && (vm.BaseObject.Used || IsEqUsed(vm.BaseObject)))
                    .Select(vm => vm.BaseObject.Index)
                    .ToList();
                return used.Count == 0 ? 0 : used.Max() + 1;
            }
        }

        /// <summary>
        /// Gets whether the grid has an allocation to edit (not for I/O scanner grids).
        /// </summary>
        public bool IsEnabled
        {
            get { return _memoryAllocationEntity != null && !IsIoScanner; }
        }

        /// <summary>
        /// Gets whether the grid is one of the I/O scanner grids.
        /// </summary>
        public bool IsIoScanner
        {
            get
            {
                return _programTreeItemType == ProgramTreeItemType.DigitalInputIoScanner
                       || _programTreeItemType == ProgramTreeItemType.DigitalOutputIoScanner
                       || _programTreeItemType == ProgramTreeItemType.RegisterInputIoScanner
                       || _programTreeItemType == ProgramTreeItemType.RegisterOutputIoScanner;
            }
        }

        /// <summary>
        /// Gets whether there are unsaved edits.
        /// </summary>
        public bool DeepDirty
        {
            get { return Dirty; }
        }

        /// <summary>
        /// Gets the error of the forced count.
        /// </summary>
        public override string Error
        {
            get { return this["ForcedCount"]; }
        }

        /// <summary>
        /// Gets the error of a field: in forced mode the count must keep every used object and not
        /// pass Max.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                if (columnName == "ForcedCount" && IsEnabled && _allocation == AllocationModeEnum.Forced)
                {
                    var min = AutoAllocated;
                    if (_forcedCount < min || _forcedCount > Max)
                    {
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.IntegerRangeErrorMsg, min, Max);
                    }
                }

                return string.Empty;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets whether this is the allocation of a 32-bit grid (double words, floats), which
        /// shares the word allocation and reports no error of its own.
        /// </summary>
        public bool IsDoubleWord()
        {
            return _programTreeItemType == ProgramTreeItemType.MemoryDoubleWord
                   || _programTreeItemType == ProgramTreeItemType.MemoryFloat
                   || _programTreeItemType == ProgramTreeItemType.ConstantDoubleWord
                   || _programTreeItemType == ProgramTreeItemType.ConstantMemoryFloat;
        }

        /// <summary>
        /// Writes the edits to the allocation entity.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            if (_memoryAllocationEntity != null && IsValid)
            {
                _memoryAllocationEntity.Allocation = _allocation;
                _memoryAllocationEntity.ForcedCount = _forcedCount;
                SetClean();
            }
        }

        /// <summary>
        /// Reloads the edits from the allocation entity.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            if (_memoryAllocationEntity != null)
            {
                Allocation = _memoryAllocationEntity.Allocation;
                ForcedCount = _memoryAllocationEntity.ForcedCount;
            }

            SetClean();
        }

        /// <summary>
        /// Stops following the allocation entity.
        /// </summary>
        public void UnsubscribeEvent()
        {
            if (_memoryAllocationEntity != null)
            {
                _memoryAllocationEntity.PropertyChanged -= OnEntityPropertyChanged;
            }
        }

        private static bool IsEqUsed(BasePlcObject basePlcObject)
        {
            var eqUsedSupportObject = basePlcObject as EqUsedSupportObject;
            return eqUsedSupportObject != null && eqUsedSupportObject.EqUsed;
        }

        private void OnEntityPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!Dirty)
            {
                CleanCurrentViewModel();
            }
        }

        #endregion
    }
}
