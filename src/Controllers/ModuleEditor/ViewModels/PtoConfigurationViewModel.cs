using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Services.IoProvider;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Extensions;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    public class PtoConfigurationViewModel : DirtyViewModelBase, IDirtyViewModel, IDataErrorInfo, IReleaseEvent
    {
        #region Private members

        /// <summary>
        /// The Pulse generator advanced view model.
        /// </summary>
        private readonly PulseGeneratorAdvancedViewModel _pulseGeneratorAdvancedVm;

        /// <summary>
        /// All the available Ios.
        /// </summary>
        private readonly IEnumerable<AssignedIo> _assignableIos;

        /// <summary>
        /// The assigned Ios.
        /// </summary>
        private readonly ObservableCollection<AssignedIo> _assignedIos;

        /// <summary>
        /// The project context.
        /// </summary>
        private readonly ISoMachineBasicContext _projectContext;

        /// <summary>
        /// The first reserved output.
        /// </summary>
        private AssignedOutput _firstReservedOutput;

        /// <summary>
        /// The second reserved output.
        /// </summary>
        private AssignedOutput _secondReservedOutput;

        /// <summary>
        /// The reference input.
        /// </summary>
        private AssignedInput _refInput;

        /// <summary>
        /// The z phase input.
        /// </summary>
        private AssignedInput _zPhaseInput;

        /// <summary>
        /// The probe input.
        /// </summary>
        private AssignedInput _probeInput;

        /// <summary>
        /// The output mode
        /// </summary>
        private PtoOutputMode _outputMode;

        /// <summary>
        /// ShowCwCcw 
        /// </summary>
        private bool _showCwCcw = true;

        /// <summary>
        /// Backlash compensation
        /// </summary>
        private string _backlashCompensation;

        /// <summary>
        /// Is Software Limits enable
        /// </summary>
        private bool _isSoftwareLimitsEnable;

        /// <summary>
        /// Software low limit
        /// </summary>
        private string _softwareLowLimit;

        /// <summary>
        /// Software high limit
        /// </summary>
        private string _softwareHighLimit;

        /// <summary>
        /// Max velocity
        /// </summary>
        private uint _maximumVelocity;

        /// <summary>
        /// Start velocity
        /// </summary>
        private uint _startVelocity;

        /// <summary>
        /// Stop velocity
        /// </summary>
        private uint _stopVelocity;

        /// <summary>
        /// Maximum acceleration
        /// </summary>
        private uint _maximumAcceleration;

        /// <summary>
        /// Maximum deceleration
        /// </summary>
        private uint _maximumDeceleration;

        /// <summary>
        /// Fast stop deceleration
        /// </summary>
        private uint _fastStopDeceleration;

        /// <summary>
        /// ZPhase Input
        /// </summary>
        private PtoRefInputType _zPhaseInputType;

        /// <summary>
        /// Reference Input
        /// </summary>
        private PtoRefInputType _refInputType; 

        /// <summary>
        /// Pto feature provider.
        /// </summary>
        private readonly PulseTrainOutputIoProvider _ptoIoProvider;
        #endregion

        #region Public properties

        /// <summary>
        /// Gets the pto object.
        /// </summary>
        private PtoObject PtoObject
        {
            get { return _pulseGeneratorAdvancedVm.PulseGenerator.PtoObject; }
        }

        /// <summary>
        /// Gets the pto index.
        /// </summary>
        public int PtoIndex
        {
            get { return _pulseGeneratorAdvancedVm.PulseGenerator.Index; }
        }

        /// <summary>
        /// Check if the assigned io list respects the deviceObject's possibilities.
        /// 
        /// For each item in the assigned io list check if it is in reserved mode and also available.
        /// A practical case: The mapping is "M241 - Relative, Encoder/Pulse train - 0", we load this mapping with 
        /// M251 - Relative, Encoder/Pulse train - 1.
        /// The mapping for pto 0 is no more valid because two hsc assigned io already added to the assignedIos are
        /// reserved and not available. Each time we will load an mapping we check if all assignedIos are valid.
        /// </summary>
        internal bool IsIoMappingValid
        {
            get
            {
                // A mapping is invalid if any io this editor reserved has since become
                // unavailable, for example after loading a mapping made for another controller.
                return !_assignedIos.Any(item => item.IsReserved && !item.IsAvailable);
            }
        }

        /// <summary>
        /// Gets all assignable Ios.
        /// </summary>
        public IEnumerable<AssignedIo> AllAssignableIo
        {
            get
            {
                // This covers inputs and outputs for the current mode; it throws like the output
                // lists for an unmanaged mode.
                return RefInputAvailable.Concat(ZPhaseInputAvailable).Concat(ProbeInputAvailable).Cast<AssignedIo>().Concat(FirstReservedOutputAvailable.Concat(SecondReservedOutputAvailable));
            }
        }

        /// <summary>
        /// Gets the available first reserved outputs.
        /// </summary>
        public IEnumerable<AssignedOutput> FirstReservedOutputAvailable
        {
            get
            {
                if (_outputMode == PtoOutputMode.PTO)
                {
                    return _assignableIos.Where(io => io.Id == "PtoPulseDirectionFirstOutput").Cast<AssignedOutput>();
                }

                if (_outputMode == PtoOutputMode.CWCCW)
                {
                    return _assignableIos.Where(io => io.Id == "PtoCwCcwFirstOutput").Cast<AssignedOutput>();
                }

                // Only PTO and CWCCW are handled; any other mode makes the list unavailable.
                throw new InvalidOperationException("output mode not managed");
            }
        }

        /// <summary>
        /// Gets or sets the first reserved output.
        /// </summary>
        public AssignedOutput FirstReservedOutput
        {
            get
            {
                return _firstReservedOutput;
            }

            set
            {
                if (_firstReservedOutput != value)
                {
                    // The old io is released before the new one is reserved so the provider never
                    // sees both held by this output at once. Setting null releases without
                    // reserving anything.
                    UnReservedIo(_firstReservedOutput);
                    _firstReservedOutput = value;
                    ReservedIo(_firstReservedOutput);
                    OnPropertyChanged("FirstReservedOutput");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether is first reserved output configurable.
        /// </summary>
        public bool IsFirstReservedOutputConfigurable
        {
            get
            {
                if (_outputMode == PtoOutputMode.PTO)
                {
                    return IsIoConfigurable("PulseDirectionFirstOutputMapping", FirstReservedOutput);
                }

                if (_outputMode == PtoOutputMode.CWCCW)
                {
                    return IsIoConfigurable("CwCcwFirstOutputMapping", FirstReservedOutput);
                }

                // Any other mode makes the output non-editable instead of throwing.
                return false;
            }
        }

        /// <summary>
        /// Gets the available second reserved outputs.
        /// </summary>
        public IEnumerable<AssignedOutput> SecondReservedOutputAvailable
        {
            get
            {
                if (_outputMode == PtoOutputMode.PTO)
                {
                    return _assignableIos.Where(io => io.Id == "PtoPulseDirectionSecondOutput").Cast<AssignedOutput>();
                }

                if (_outputMode == PtoOutputMode.CWCCW)
                {
                    return _assignableIos.Where(io => io.Id == "PtoCwCcwSecondOutput").Cast<AssignedOutput>();
                }

                throw new InvalidOperationException("output mode not managed");
            }
        }

        /// <summary>
        /// Gets or sets the second reserved output.
        /// </summary>
        public AssignedOutput SecondReservedOutput
        {
            get
            {
                return _secondReservedOutput;
            }

            set
            {
                if (_secondReservedOutput != value)
                {
                    UnReservedIo(_secondReservedOutput);
                    _secondReservedOutput = value;
                    ReservedIo(_secondReservedOutput);
                    OnPropertyChanged("SecondReservedOutput");
                    // A "NotUsed" second output means there is no direction signal, so backlash
                    // compensation is forced to "0". The dependent enable flags are refreshed for
                    // any non-empty address, including a switch back from "NotUsed".
                    if (_secondReservedOutput != null &&
                        !string.IsNullOrEmpty(_secondReservedOutput.Address))
                    {
                        if (_secondReservedOutput.Address.Equals("NotUsed"))
                        {
                            BacklashCompensation = "0";
                        }
                        OnPropertyChanged("BacklashCompensation");
                        OnPropertyChanged("BacklashCompensationDirectionEnable");
                        OnPropertyChanged("BacklashCompensationEnable");
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether is second reserved output configurable.
        /// </summary>
        public bool IsSecondReservedOutputConfigurable
        {
            get
            {
                if (_outputMode == PtoOutputMode.PTO)
                {
                    return IsIoConfigurable("PulseDirectionSecondOutputMapping", SecondReservedOutput);
                }

                if (_outputMode == PtoOutputMode.CWCCW)
                {
                    return IsIoConfigurable("CwCcwSecondOutputMapping", SecondReservedOutput);
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the available refInput.
        /// </summary>
        public IEnumerable<AssignedInput> RefInputAvailable
        {
            get
            {
                return _assignableIos.Where(io => io.Id == "PtoRefInput").Cast<AssignedInput>();
            }
        }

        /// <summary>
        /// Gets or sets the refInput.
        /// </summary>
        public AssignedInput RefInput
        {
            get
            {
                return _refInput;
            }

            set
            {
                if (_refInput != value)
                {
                    UnReservedIo(_refInput);
                    _refInput = value;
                    ReservedIo(_refInput);
                    // Without a reference input, no z phase input is allowed, so it is set to its
                    // "NotUsed" entry and its type goes back to the model default. If no "NotUsed"
                    // entry exists, the z phase input becomes null.
                    if (_refInput != null && _refInput.Address.Equals("NotUsed"))
                    {
                        ZPhaseInput = ZPhaseInputAvailable.FirstOrDefault(a => a.Address.Equals("NotUsed"));
                        ZPhaseInputType = (PtoRefInputType)PtoObject.GetDefaultValue("ZPhaseInputType");
                    }

                    OnPropertyChanged("RefInput");
                    OnPropertyChanged("IsZPhaseInputConfigurable");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether is reference input configurable.
        /// </summary>
        public bool IsRefInputConfigurable
        {
            get
            {
                return IsIoConfigurable("RefInputMapping", RefInput);
            }
        }

        /// <summary>
        /// Gets the available zPhaseInput.
        /// </summary>
        public IEnumerable<AssignedInput> ZPhaseInputAvailable
        {
            get
            {
                return _assignableIos.Where(io => io.Id == "PtoZPhaseInput").Cast<AssignedInput>();
            }
        }

        /// <summary>
        /// Gets or sets the zPhaseInput.
        /// </summary>
        public AssignedInput ZPhaseInput
        {
            get
            {
                return _zPhaseInput;
            }

            set
            {
                if (_zPhaseInput != value)
                {
                    UnReservedIo(_zPhaseInput);
                    _zPhaseInput = value;
                    ReservedIo(_zPhaseInput);
                    OnPropertyChanged("ZPhaseInput");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether is z phase input configurable.
        /// </summary>
        public bool IsZPhaseInputConfigurable
        {
            get
            {
                // The z phase input can only be edited while a real reference input is chosen; a
                // null or "NotUsed" reference disables it.
                return RefInput != null && !RefInput.Address.Equals("NotUsed")
                    && IsIoConfigurable("ZPhaseInputMapping", ZPhaseInput);
            }
        }

        /// <summary>
        /// Gets the available probeInput.
        /// </summary>
        public IEnumerable<AssignedInput> ProbeInputAvailable
        {
            get
            {
                return _assignableIos.Where(io => io.Id == "PtoProbeInput").Cast<AssignedInput>();
            }
        }

        /// <summary>
        /// Gets or sets the probeInput.
        /// </summary>
        public AssignedInput ProbeInput
        {
            get
            {
                return _probeInput;
            }

            set
            {
                if (_probeInput != value)
                {
                    UnReservedIo(_probeInput);
                    _probeInput = value;
                    ReservedIo(_probeInput);
                    OnPropertyChanged("ProbeInput");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether is probe input configurable.
        /// </summary>
        public bool IsProbeInputConfigurable
        {
            get
            {
                return IsIoConfigurable("ProbeInputMapping", ProbeInput);
            }
        }

        /// <summary>
        /// Gets or sets the OutputMode.
        /// </summary>
        public PtoOutputMode OutputMode
        {
            get { return _outputMode; }
            set
            {
                if (_outputMode != value)
                {
                    _outputMode = value;
                    // The available lists depend on the mode, so the outputs are picked again for
                    // the new mode before the UI is told to re-read those lists.
                    UpdateOutputMapping();
                    OnPropertyChanged("OutputMode");
                    OnPropertyChanged("FirstReservedOutputAvailable");
                    OnPropertyChanged("SecondReservedOutputAvailable");
                    OnPropertyChanged("IsFirstReservedOutputConfigurable");
                    OnPropertyChanged("IsSecondReservedOutputConfigurable");
                }
            }
        }

        /// <summary>
        /// Gets the visibility of the CwCcw radiobutton
        /// </summary>
        public bool ShowCwCcw
        {
            get
            {
                // The CW/CCW choice is shown only if the setter allows it and at least one CW/CCW
                // output id exists for this generator.
                if (_showCwCcw)
                    return _assignableIos.Any(io => io.Id == "PtoCwCcwFirstOutput" || io.Id == "PtoCwCcwSecondOutput");

                return false;
            }
            set
            {
                if (_showCwCcw != value)
                {
                    _showCwCcw = value;
                    OnCleanPropertyChanged("ShowCwCcw");
                }
            }
        }

        /// <summary>
        /// Get the value of Backlash compensation
        /// </summary>
        public string BacklashCompensation
        {
            get { return _backlashCompensation; }
            set {
                if (_backlashCompensation != value) {
                    _backlashCompensation = value;
                    OnPropertyChanged("BacklashCompensation"); 
                }
            }
        }

        /// <summary>
        /// Get the value of Backlash compensation enable
        /// </summary>
        public bool BacklashCompensationEnable
        {
            // Compensation needs both project support and a second output that is in use.
            get { return BacklashCompensationFunctionalLevelEnable && BacklashCompensationDirectionEnable; }
        }

        /// <summary>
        /// Get the value of Backlash compensation functional level enable
        /// </summary>
        public bool BacklashCompensationFunctionalLevelEnable
        {
            get { return JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsBacklashCompensation(_projectContext.CurrentProject.ManagementLevel); }
        }

        /// <summary>
        /// Get the value of Backlash compensation direction enable
        /// </summary>
        public bool BacklashCompensationDirectionEnable
        {
            get {                
                // not configured because not used
                if (_secondReservedOutput != null && !string.IsNullOrEmpty(_secondReservedOutput.Address)
                    &&_secondReservedOutput.Address.Equals("NotUsed"))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Get the value of Limits Enable
        /// </summary>
        public bool SoftwareLimitsEnable
        {
            get { return _isSoftwareLimitsEnable; }
            set
            {
                _isSoftwareLimitsEnable = value;
                OnPropertyChanged("SoftwareLimitsEnable");
            }
        }

        /// <summary>
        /// Get the value of Software Low Limit
        /// </summary>
        public string SoftwareLowLimit
        {
            get { return _softwareLowLimit; }
            set
            {
                _softwareLowLimit = value;
                OnPropertyChanged("SoftwareLowLimit");

            }
        }

        /// <summary>
        /// Get the value of Software High Limit
        /// </summary>
        public string SoftwareHighLimit
        {
            get { return _softwareHighLimit; }
            set
            {
                _softwareHighLimit = value;
                OnPropertyChanged("SoftwareHighLimit");
            }
        }

        /// <summary>
        /// Get the value of Max velocity
        /// </summary>
        public uint MaximumVelocity
        {
            get { return _maximumVelocity; }
            set
            {
                _maximumVelocity = value;
                OnPropertyChanged("MaximumVelocity");
                // Start and stop velocity are refreshed so that their validation reruns against
                // the new maximum.
                OnPropertyChanged("StartVelocity");
                OnPropertyChanged("StopVelocity");
            }
        }

        /// <summary>
        /// Get the value of Start velocity
        /// </summary>
        public uint StartVelocity
        {
            get { return _startVelocity; }
            set
            {
                _startVelocity = value;
                OnPropertyChanged("StartVelocity");
            }
        }

        /// <summary>
        /// Get the value of Stop velocity
        /// </summary>
        public uint StopVelocity
        {
            get { return _stopVelocity; }
            set
            {
                _stopVelocity = value;
                OnPropertyChanged("StopVelocity");
            }
        }

        /// <summary>
        /// Get the value of Maximum acceleration
        /// </summary>
        public uint MaximumAcceleration
        {
            get { return _maximumAcceleration; }
            set
            {
                _maximumAcceleration = value;
                OnPropertyChanged("MaximumAcceleration");
            }
        }

        /// <summary>
        /// Get the value of Maximum deceleration
        /// </summary>
        public uint MaximumDeceleration
        {
            get { return _maximumDeceleration; }
            set
            {
                _maximumDeceleration = value;
                OnPropertyChanged("MaximumDeceleration");
                // The fast-stop deceleration is refreshed so its validation reruns against the new
                // maximum deceleration.
                OnPropertyChanged("FastStopDeceleration");
            }
        }

        /// <summary>
        /// Get the value of Fast stop deceleration
        /// </summary>
        public uint FastStopDeceleration
        {
            get { return _fastStopDeceleration; }
            set
            {
                _fastStopDeceleration = value;
                OnPropertyChanged("FastStopDeceleration");
            }
        }

        /// <summary>
        /// Get the value of RefInput type
        /// </summary>
        public PtoRefInputType RefInputType
        {
            get { return _refInputType; }
            set
            {
                _refInputType = value;
                OnPropertyChanged("RefInputType");
            }
        }

        /// <summary>
        /// Get the value of ZPhaseInput type
        /// </summary>
        public PtoRefInputType ZPhaseInputType
        {
            get { return _zPhaseInputType; }
            set
            {
                _zPhaseInputType = value;
                OnPropertyChanged("ZPhaseInputType");
            }
        }

        /// <summary>
        /// Get the value of show ZPhaseInput type
        /// </summary>
        public bool ShowZPhaseInput
        {
            get { return ZPhaseInput != null; }
        }
        #endregion

        #region Constructors/Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PtoConfigurationViewModel"/> class.
        /// </summary>
        /// <param name="pulseGeneratorAdvancedViewModel">The PulseGenerator Advanced viewModel.</param>
        public PtoConfigurationViewModel(PulseGeneratorAdvancedViewModel pulseGeneratorAdvancedViewModel)
        {
            _pulseGeneratorAdvancedVm = pulseGeneratorAdvancedViewModel;
            _projectContext = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
            _assignedIos = new ObservableCollection<AssignedIo>();
            _assignableIos = new ObservableCollection<AssignedIo>();

            _ptoIoProvider = IoProviderManager.Instance.GetIoProvider(typeof(PulseTrainOutput)) as PulseTrainOutputIoProvider;

            //A pto was required a io provider
            if (_ptoIoProvider == null)
            {
                throw new InvalidOperationException("The ptoIoProvider can not be null");
            }

            // An empty provider map is allowed and gives no assignable ios. A non-empty map must
            // contain this generator.
            if (_ptoIoProvider.AssignableIos.Any() && !_ptoIoProvider.AssignableIos.ContainsKey(_pulseGeneratorAdvancedVm.PulseGenerator))
            {
                throw new InvalidOperationException("There is not assignable mapping for the pto provider");
            }

            var availableIos = new List<AssignedIo>();
            
            if (_ptoIoProvider.AssignableIos.Any() && _ptoIoProvider.AssignableIos[_pulseGeneratorAdvancedVm.PulseGenerator] != null)
            {
                foreach (var item in _ptoIoProvider.AssignableIos[_pulseGeneratorAdvancedVm.PulseGenerator])
                {
                    // Every assignable io is subscribed so that reservations made elsewhere sync
                    // into this view model. UnsubscribeEvent detaches these.
                    item.PropertyChanged += OnAssignedIoPropertyChanged;

                    availableIos.Add(item);
                }
            }

            // This replaces the empty collection set above, so _assignableIos is a fixed list
            // after construction.
            _assignableIos = availableIos;

            // The handlers are attached only when a PtoObject exists. UnsubscribeEvent checks the
            // same condition before detaching.
            if (_pulseGeneratorAdvancedVm.PulseGenerator.PtoObject != null)
            {
                _pulseGeneratorAdvancedVm.PulseGenerator.PtoObject.PropertyChanged += HandlerPtoObjectPropertyChanged;
                PropertyChanged += HandlerViewModelPropertyChanged;
            }
        }

        /// <summary>
        /// Called when [assigned io property changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnAssignedIoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var assignedIo = sender as AssignedIo;

            if (assignedIo != null && e.PropertyName.Equals("IsReserved"))
            {
                // The dirty flag is captured before the setters run, because each setter raises
                // OnPropertyChanged and would mark the view model dirty. A reservation change made
                // by another editor must not leave this one dirty.
                var dirty = Dirty;

                switch (assignedIo.Id)
                {
                    case "PtoCwCcwFirstOutput":
                    case "PtoPulseDirectionFirstOutput":
                        // An io reserved elsewhere becomes the current selection; when it is
                        // released the slot is cleared. Both output modes share a slot, so either
                        // id feeds the same property.
                        FirstReservedOutput = assignedIo.IsReserved ? assignedIo as AssignedOutput : null;
                        break;
                    case "PtoCwCcwSecondOutput":
                    case "PtoPulseDirectionSecondOutput":
                        SecondReservedOutput = assignedIo.IsReserved ? assignedIo as AssignedOutput : null;
                        break;
                    case "PtoRefInput":
                        RefInput = assignedIo.IsReserved ? assignedIo as AssignedInput : null;
                        break;
                    case "PtoZPhaseInput":
                        ZPhaseInput = assignedIo.IsReserved ? assignedIo as AssignedInput : null;
                        break;
                    case "PtoProbeInput":
                        ProbeInput = assignedIo.IsReserved ? assignedIo as AssignedInput : null;
                        break;
                }

                // Restores the clean state only if it was clean before, so a user's pending edits
                // are kept.
                if (!dirty)
                {
                    SetClean();
                }
            }
        }

        /// <summary>
        /// Handlers the pto object property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void HandlerPtoObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Handlers the view model property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void HandlerViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any other property change means an edit, so DeepDirty is raised. Excluding Dirty and
            // DeepDirty keeps it from looping.
            if (e.PropertyName != "Dirty" && e.PropertyName != "DeepDirty")
            {
                //// If a property change in the ViewModel, Dirty = true and Dirty is not deep so DeepDirty is true too.
                OnPropertyChanged("DeepDirty");
            }
        }

        /// <summary>
        /// Handlers the io property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void HandlerIoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var plcObject = sender as BasePlcObject;

            if (plcObject == null)
            {
                return;
            }

            // Only usage changes on a reserved io matter; they refresh IsEditable without dirtying
            // the view model.
            if (e.PropertyName == "Usages")
            {
                //// Notify all views concerned if the usages have changed, in order to update the IsEditable property in those views
                OnCleanPropertyChanged("IsEditable");
            }
        }

        /// <summary>
        /// Update Output/Input from the mapping 
        /// </summary>
        internal void UpdateIoMapping()
        {
            UpdateInputMapping();
            UpdateOutputMapping();
            // Loading the mapping passes through the setters, which mark the view model dirty, so
            // it is cleaned after the load.
            SetClean();
        }

        /// <summary>
        /// Update Input mapping from the model
        /// </summary>
        private void UpdateInputMapping()
        {
            // Clearing all three inputs first releases their reservations before the ones stored
            // in the model are looked up. An address with no match leaves the input null.
            RefInput = null;
            ZPhaseInput = null;
            ProbeInput = null;

            if (!string.IsNullOrEmpty(PtoObject.RefInput))
            {
                RefInput = RefInputAvailable.FirstOrDefault(a => a.Address.Equals(PtoObject.RefInput));
            }

            if (!string.IsNullOrEmpty(PtoObject.ZPhaseInput))
            {
                ZPhaseInput = ZPhaseInputAvailable.FirstOrDefault(a => a.Address.Equals(PtoObject.ZPhaseInput));
            }

            if (!string.IsNullOrEmpty(PtoObject.ProbeInput))
            {
                ProbeInput = ProbeInputAvailable.FirstOrDefault(a => a.Address.Equals(PtoObject.ProbeInput));
            }
        }

        /// <summary>
        /// Update Output mapping from the model
        /// </summary>
        private void UpdateOutputMapping()
        {
            //Output count contains hsc, because ascii could be used 
            int outputAddressStart = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.PtoMax * 2;

            // Clearing first releases the current reservation so its io counts as available again
            // in the selection rules below.
            FirstReservedOutput = null;

            if (!string.IsNullOrEmpty(PtoObject.OutputModeFirstOutput) 
                && FirstReservedOutputAvailable.Any(a => a.Address.Equals(PtoObject.OutputModeFirstOutput)))
            {
                //Because multiple io can correspond to OutputModeFirstOutput
                FirstReservedOutput = FirstReservedOutputAvailable.FirstOrDefault(a => a.Address.Equals(PtoObject.OutputModeFirstOutput));
            }
            else if (FirstReservedOutputAvailable.Count() == 1 || FirstReservedOutputAvailable.All(a => !a.IsAvailable))
            {
                //Is mandatory use the unique output reserved or assigned
                FirstReservedOutput = FirstReservedOutputAvailable.FirstOrDefault();
            }
            else if (FirstReservedOutputAvailable.Any(a => a.IsDefault && a.IsAvailable))
            {
                //There is an io loaded by default or a free io we use it
                FirstReservedOutput = FirstReservedOutputAvailable.First(a => a.IsDefault && a.IsAvailable);
            }
            else if (FirstReservedOutputAvailable.Any(a => a.IsAvailable && !(a.AddressIndex < outputAddressStart)))
            {
                //The first output exist affected directly 
                FirstReservedOutput = FirstReservedOutputAvailable.First(a => a.IsAvailable && !(a.AddressIndex < outputAddressStart));
            }
            else if (FirstReservedOutputAvailable.Any(a => a.IsAvailable && !(a.AddressIndex < 0)))
            {
                //There are ios from te table which are no reserved
                FirstReservedOutput = FirstReservedOutputAvailable.First(a => a.IsAvailable && !(a.AddressIndex < 0));
            }
            else
            {
                //There are no more ios, select the first one by default  
                FirstReservedOutput = FirstReservedOutputAvailable.First(a => a.IsAvailable);
            }

            // This follows the same order of rules as the first output, applied to the
            // second-output candidates.
            SecondReservedOutput = null;

            if (!string.IsNullOrEmpty(PtoObject.OutputModeSecondOutput) 
                && SecondReservedOutputAvailable.Any(a => a.Address.Equals(PtoObject.OutputModeSecondOutput)))
            {
                //Because multiple io can correspond to OutputModeSecondOutput
                SecondReservedOutput = SecondReservedOutputAvailable.FirstOrDefault(a => a.Address.Equals(PtoObject.OutputModeSecondOutput));
            }
            else if (SecondReservedOutputAvailable.Count() == 1 || SecondReservedOutputAvailable.All(a => !a.IsAvailable))
            {
                //Is mandatory use the unique output reserved or assigned
                SecondReservedOutput = SecondReservedOutputAvailable.FirstOrDefault();
            }
            else if (SecondReservedOutputAvailable.Any(a => a.IsDefault && a.IsAvailable))
            {
                //There is an io loaded by default or a free io we use it
                SecondReservedOutput = SecondReservedOutputAvailable.First(a => a.IsDefault && a.IsAvailable);
            }
            else if (SecondReservedOutputAvailable.Any(a => a.IsAvailable && !(a.AddressIndex < outputAddressStart)))
            {
                //The first output exist affected directly 
                SecondReservedOutput = SecondReservedOutputAvailable.First(a => a.IsAvailable && !(a.AddressIndex < outputAddressStart));
            }
            else if (SecondReservedOutputAvailable.Any(a => a.IsAvailable && !(a.AddressIndex < 0)))
            {
                //There are ios from te table which are no reserved
                SecondReservedOutput = SecondReservedOutputAvailable.First(a => a.IsAvailable && !(a.AddressIndex < 0));
            }
            else
            {
                //There are no more ios, select the first one by default  
                SecondReservedOutput = SecondReservedOutputAvailable.First(a => a.IsAvailable);
            }
        }
        
        /// <summary>
        /// Subscribe assignedIo propertychange event
        /// </summary>
        /// <param name="io">
        /// The io .
        /// </param>
        private void SubscribeAssignedIoPropertyChangeEvent(AssignedIo io)
        {
            var plcObject = io.GetDiscretIo();

            if (plcObject != null)
            {
                plcObject.PropertyChanged += HandlerIoPropertyChanged;
            }
        }

        /// <summary>
        /// Unsubscribe assignedIo propertychange event
        /// </summary>
        /// <param name="io">
        /// The io .
        /// </param>
        private void UnsubscribeAssignedIoPropertyChangeEvent(AssignedIo io)
        {
            var plcObject = io.GetDiscretIo();

            if (plcObject != null)
            {
                plcObject.PropertyChanged -= HandlerIoPropertyChanged;
            }
        }

        /// <summary>
        /// Reset viewModel
        /// </summary>
        internal void Reset()
        {
            FirstReservedOutput = null;
            SecondReservedOutput = null;
            RefInput = null;
            ZPhaseInput = null;
            ProbeInput = null;
            // Changing OutputMode also re-picks the outputs, so both outputs are chosen again
            // after being cleared above.
            OutputMode = (PtoOutputMode)PtoObject.GetDefaultValue("OutputMode");
            BacklashCompensation = PtoObject.GetDefaultValue("BacklashCompensation").ToString();
            SoftwareLimitsEnable = (bool)PtoObject.GetDefaultValue("SoftwareLimitsEnable");
            SoftwareLowLimit = PtoObject.GetDefaultValue("SoftwareLowLimit").ToString();
            SoftwareHighLimit = PtoObject.GetDefaultValue("SoftwareHighLimit").ToString();
            MaximumVelocity = (uint)PtoObject.GetDefaultValue("MaximumVelocity");
            StartVelocity = (uint)PtoObject.GetDefaultValue("StartVelocity");
            StopVelocity = (uint)PtoObject.GetDefaultValue("StopVelocity");
            MaximumAcceleration = (uint)PtoObject.GetDefaultValue("MaximumAcceleration");
            MaximumDeceleration = (uint)PtoObject.GetDefaultValue("MaximumDeceleration");
            FastStopDeceleration = (uint)PtoObject.GetDefaultValue("FastStopDeceleration");
            RefInputType = (PtoRefInputType)PtoObject.GetDefaultValue("RefInputType");
            ZPhaseInputType = (PtoRefInputType)PtoObject.GetDefaultValue("ZPhaseInputType");
            SoftwareLimitsEnable = (bool)PtoObject.GetDefaultValue("SoftwareLimitsEnable");
        }

        /// <summary>
        /// Initialize viewModel
        /// </summary>
        internal void InitializeViewModel()
        {
            // Fields are written directly so that no change events fire and nothing is
            // re-reserved; the io selections are left as they are.
            _outputMode = PtoObject.OutputMode;
            // The invariant culture is used so that SaveCurrentViewModel can parse the value back
            // with ushort.TryParse.
            _backlashCompensation = PtoObject.BacklashCompensation.ToString(CultureInfo.InvariantCulture);
            _isSoftwareLimitsEnable = PtoObject.SoftwareLimitsEnable;
            _softwareLowLimit = PtoObject.SoftwareLowLimit.ToString();
            _softwareHighLimit = PtoObject.SoftwareHighLimit.ToString();
            _maximumVelocity = PtoObject.MaximumVelocity;
            _startVelocity = PtoObject.StartVelocity;
            _stopVelocity = PtoObject.StopVelocity;
            _maximumAcceleration = PtoObject.MaximumAcceleration;
            _maximumDeceleration = PtoObject.MaximumDeceleration;
            _fastStopDeceleration = PtoObject.FastStopDeceleration;
            _refInputType = PtoObject.RefInputType;
            _zPhaseInputType = PtoObject.ZPhaseInputType;
            SetClean();
        }

        /// <summary>
        /// Check if the given io is configurable.
        /// </summary>
        /// <param name="propertyName">The name of the output property.</param>
        /// <param name="assignedIo">The io which can be configure output.</param>
        /// <returns>A indicator which determines whether the given io is configurable.</returns>
        private bool IsIoConfigurable(string propertyName, AssignedIo assignedIo)
        {
            var pioMapping = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.PtoIoMappingCollection;
            // Only the Pto-type mapping with this generator's index is used; with no such mapping
            // the io is never configurable.
            var mapping = pioMapping.PtoMappings.FirstOrDefault(pto => pto.Type == PtoTypeEnum.Pto && pto.Index == PtoIndex);

            if (mapping != null)
            {
                var propertyInfos = mapping.GetType().GetProperties();

                foreach (var propertyInfo in propertyInfos)
                {
                    var attribute = Attribute.GetCustomAttribute(propertyInfo, typeof(PropertyIdentifierAttribute)) as PropertyIdentifierAttribute;

                    if (attribute != null && propertyName.Equals(attribute.Identifier))
                    {
                        var propertyMapping = propertyInfo.GetValue(mapping, null) as PropertyMapping;

                        if (propertyMapping != null)
                        {
                            // Any access other than Write means the mapping does not constrain
                            // this io, so it stays configurable whatever is assigned.
                            if (propertyMapping.Access != AccessRight.Write)
                            {
                                return true;
                            }

                            var mask = new BitArray(new[] { propertyMapping.Mask });

                            // Configurable only when this io is already reserved and taken, and
                            // the mapping mask has exactly one set bit; a mask with two or more
                            // set bits means the io is shared with another object, so it is
                            // locked.
                            if (assignedIo != null && assignedIo.IsReserved && !assignedIo.IsAvailable &&
                                //only the current assignedIo should not be available. If other object use this same assignedIo (shared), this one is no more configurable 
                                 mask.GetTrueBitsPosition().Count() == 1)
                            {
                                return true;
                            }
                        }

                        // Only the first property whose identifier matches is examined; a match
                        // whose mapping fails the checks ends the search with false.
                        break;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Reserved Io
        /// </summary>
        /// <param name="assignedIo">Io</param>
        private void ReservedIo(AssignedIo assignedIo)
        {
            IoReservation(assignedIo, true);
        }

        /// <summary>
        /// UnReserved Io
        /// </summary>
        /// <param name="assignedIo">Io</param>
        private void UnReservedIo(AssignedIo assignedIo)
        {
            IoReservation(assignedIo, false);
        }

        /// <summary>
        /// Unsubscribe event if it was subscribed 
        /// </summary>
        /// <param name="assignedIo">AssignedIo</param>
        /// <param name="isReserved">IsReserved</param>
        private void IoReservation(AssignedIo assignedIo, bool isReserved)
        {
            if (assignedIo != null)
            {
                // "NotUsed" entries are neither reserved nor tracked, so the provider is never
                // called for them and they never appear in _assignedIos.
                if (assignedIo.Address.Equals("NotUsed"))
                {
                    //nothing to do not_used is not reserved or available
                    return;
                }

                if (!isReserved)
                {
                    UnsubscribeAssignedIoPropertyChangeEvent(assignedIo);
                    // Unsubscribing comes before removal, and adding comes before subscribing, so
                    // the usage handler is attached only while the io is in _assignedIos.
                    _assignedIos.Remove(assignedIo);
                }
                else
                {
                    _assignedIos.Add(assignedIo);
                    SubscribeAssignedIoPropertyChangeEvent(assignedIo);
                }

                // The provider is told last, and this may raise IsReserved on other view models
                // that share the io.
                _ptoIoProvider.ManageAssignedAndSharedIoReservation(assignedIo, isReserved);
            }
        }
        #endregion

        #region IDeepDirty Members

        /// <summary>
        /// Gets a value indicating whether current view-model is deeply modified.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is deeply Dirty; otherwise, <c>false</c>.
        /// </value>
        public bool DeepDirty
        {
            get
            {
                return Dirty;
            }
        }
        #endregion

        #region Public Method

        /// <summary>
        /// Save the current ViewModel.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            PtoObject.OutputMode = _outputMode;

            PtoObject.OutputModeFirstOutput = _firstReservedOutput != null ? _firstReservedOutput.Address : null;
            PtoObject.OutputModeSecondOutput = _secondReservedOutput != null ? _secondReservedOutput.Address : null;

            ushort backlashCompensationValue;
            // Text that does not parse as a ushort (for example "-1" or "70000") leaves the
            // model's previous value unchanged.
            if (ushort.TryParse(_backlashCompensation, out backlashCompensationValue))
            {
                PtoObject.BacklashCompensation = backlashCompensationValue;
            }

            PtoObject.SoftwareLimitsEnable = _isSoftwareLimitsEnable;
            // int.Parse throws on non-numeric or out-of-range text, so the limits must be checked
            // as valid before saving.
            PtoObject.SoftwareLowLimit = int.Parse(_softwareLowLimit);
            PtoObject.SoftwareHighLimit = int.Parse(_softwareHighLimit);
            PtoObject.MaximumVelocity = _maximumVelocity;
            PtoObject.StartVelocity = _startVelocity;
            PtoObject.StopVelocity = _stopVelocity;
            PtoObject.MaximumAcceleration = _maximumAcceleration;
            PtoObject.MaximumDeceleration = _maximumDeceleration;
            PtoObject.FastStopDeceleration = _fastStopDeceleration;
            PtoObject.RefInputType = _refInputType;
            // An input counts as enabled only when it is selected, reserved and not "NotUsed";
            // otherwise the model stores "NotUsed".
            PtoObject.RefInputEnable = _refInput != null && (_refInput.IsReserved && !_refInput.Address.Contains("NotUsed"));
            PtoObject.RefInput = PtoObject.RefInputEnable ? _refInput.Address : "NotUsed";
            PtoObject.ZPhaseInputType = _zPhaseInputType;
            PtoObject.ZPhaseInputEnable = _zPhaseInput != null && (_zPhaseInput.IsReserved && !_zPhaseInput.Address.Contains("NotUsed"));
            PtoObject.ZPhaseInput = PtoObject.ZPhaseInputEnable ? _zPhaseInput.Address : "NotUsed";
            PtoObject.ProbeInputEnable = _probeInput != null && (_probeInput.IsReserved && !_probeInput.Address.Contains("NotUsed"));
            PtoObject.ProbeInput = PtoObject.ProbeInputEnable ? _probeInput.Address : "NotUsed";
            // Reloading from the model makes the fields match what was saved and clears the dirty
            // state.
            InitializeViewModel();
        }

        /// <summary>
        /// Clean the current ViewModel.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            FirstReservedOutput = null;
            SecondReservedOutput = null;
            RefInput = null;
            ZPhaseInput = null;
            ProbeInput = null;

            // Mode is set before outputs are restored because the setter re-picks them; the stored
            // addresses then override that choice when they match.
            OutputMode = PtoObject.OutputMode;

            if (!string.IsNullOrEmpty(PtoObject.OutputModeFirstOutput))
            {
                FirstReservedOutput = FirstReservedOutputAvailable.FirstOrDefault(a => a.Address.Equals(PtoObject.OutputModeFirstOutput));
            }

            if (!string.IsNullOrEmpty(PtoObject.OutputModeSecondOutput))
            {
                SecondReservedOutput = SecondReservedOutputAvailable.FirstOrDefault(a => a.Address.Equals(PtoObject.OutputModeSecondOutput));
            }

            BacklashCompensation = PtoObject.BacklashCompensation.ToString(CultureInfo.InvariantCulture);
            SoftwareLimitsEnable = PtoObject.SoftwareLimitsEnable;
            SoftwareLowLimit = PtoObject.SoftwareLowLimit.ToString();
            SoftwareHighLimit = PtoObject.SoftwareHighLimit.ToString();
            MaximumVelocity = PtoObject.MaximumVelocity;
            StartVelocity = PtoObject.StartVelocity;
            StopVelocity = PtoObject.StopVelocity;
            MaximumAcceleration = PtoObject.MaximumAcceleration;
            MaximumDeceleration = PtoObject.MaximumDeceleration;
            FastStopDeceleration = PtoObject.FastStopDeceleration;
            RefInputType = PtoObject.RefInputType;
            if (!string.IsNullOrEmpty(PtoObject.RefInput))
            {
                RefInput = RefInputAvailable.FirstOrDefault(a => a.Address.Equals(PtoObject.RefInput));
            }

            ZPhaseInputType = PtoObject.ZPhaseInputType;
            if (!string.IsNullOrEmpty(PtoObject.ZPhaseInput))
            {
                ZPhaseInput = ZPhaseInputAvailable.FirstOrDefault(a => a.Address.Equals(PtoObject.ZPhaseInput));
            }

            if (!string.IsNullOrEmpty(PtoObject.ProbeInput))
            {
                ProbeInput = ProbeInputAvailable.FirstOrDefault(a => a.Address.Equals(PtoObject.ProbeInput));
            }

            // Restoring runs through the setters, which mark the view model dirty, so it is
            // cleaned at the end.
            SetClean();
        }    
        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// Gets a error indicator message which determines whether this instance is valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                var errors = new List<string>();
                // Validity needs both the helper's rules and every reserved io still being free to
                // this generator.
                return MappingValidationHelper.IsValidPto(this, out errors) && IsIoMappingValid;
            }
        }

        /// <summary>
        /// Gets a error indicator message which indicate differents errors found.
        /// </summary>
        public string Error
        {
            get
            {
                List<string> errors;
                if (!MappingValidationHelper.IsValidPto(this, out errors))
                {
                    // Each message is followed by a newline; an empty list still gives an empty
                    // string.
                    return errors.Aggregate(string.Empty, (current, message) => current + message + "\n");  
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the error message for the property <paramref name="columnName"/>.
        /// </summary>
        /// <param name="columnName">The name of the property whose error message to get.</param>
        /// <returns>
        /// The error message for the property. The default is an empty string ("").
        /// </returns>
        public string this[string columnName]
        {
            get
            {
                var errors = new List<string>();
                switch (columnName)
                {
                    case "BacklashCompensation":
                        MappingValidationHelper.IsValidPtoBacklashCompensation(this, out errors);
                        break;
                    case "SoftwareLowLimit":
                        MappingValidationHelper.IsValidPtoSoftwareLowLimit(this, out errors);
                        break;
                    case "SoftwareHighLimit":
                        MappingValidationHelper.IsValidPtoSoftwareHighLimit(this, out errors);
                        break;
                    case "MaximumVelocity":
                        MappingValidationHelper.IsValidPtoMaximumVelocity(this, out errors);
                        break;
                    case "StartVelocity":
                        MappingValidationHelper.IsValidPtoStartVelocity(this, out errors);
                        break;
                    case "StopVelocity":
                        MappingValidationHelper.IsValidPtoStopVelocity(this, out errors);
                        break;
                    case "MaximumAcceleration":
                        MappingValidationHelper.IsValidPtoMaximumAcceleration(this, out errors);
                        break;
                    case "MaximumDeceleration":
                        MappingValidationHelper.IsValidPtoMaximumDeceleration(this, out errors);
                        break;
                    case "FastStopDeceleration":
                        MappingValidationHelper.IsValidPtoFastStopDeceleration(this, out errors);
                        break;
                    case "FirstReservedOutput":
                        MappingValidationHelper.IsValidPtoFirstOutputMapping(this, out errors);
                        break;
                    case "SecondReservedOutput":
                        MappingValidationHelper.IsValidPtoSecoundOutputMapping(this, out errors);
                        break;
                    case "RefInput":
                        MappingValidationHelper.IsValidPtoRefInputMapping(this, out errors);
                        break;
                    case "ZPhaseInput":
                        MappingValidationHelper.IsValidPtoZPhaseInputMapping(this, out errors);
                        break;
                    case "ProbeInput":
                        MappingValidationHelper.IsValidPtoProbeInputMapping(this, out errors);
                        break;
                }

                // Only the first message is shown for a field; properties not listed return null.
                return errors.FirstOrDefault();
            }
        }

        #endregion

        #region IReleaseEvent members

        /// <summary>
        /// Unsubscribe event pulseGeneratorAdvancedVm.PulseGenerator.PtoObject
        /// </summary>
        public void UnsubscribeEvent()
        {
            if (_pulseGeneratorAdvancedVm.PulseGenerator.PtoObject != null)
            {
                // Assignable io handlers are only detached when a PtoObject exists, matching the
                // condition under which the constructor attached its other handlers.
                foreach (AssignedIo ai in _assignableIos)
                {
                    ai.PropertyChanged -= OnAssignedIoPropertyChanged;
                }
                _pulseGeneratorAdvancedVm.PulseGenerator.PtoObject.PropertyChanged -= HandlerPtoObjectPropertyChanged;
                PropertyChanged -= HandlerViewModelPropertyChanged;
            }
        }

        #endregion

    }
}
