/*
 * Edits the parameters of a homing PTO function block. The constructor copies the block's mode,
 * position, direction, velocities, ramps, jerk ratio and offset into private fields, and the
 * setters change only those fields. SaveCurrentViewModel writes the fields back to the block, but
 * only when validation passes. OnModelPropertyChanged mirrors changes made on the block into the
 * fields, and CleanCurrentViewModel throws edits away by reloading from the block. Mode validation
 * checks Z-phase support against the management level and against the PTO output configured for
 * the selected axis. UnsubscribeEvent drops the self-subscription made in the constructor.
 */
using System;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using Supports = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports;


namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto
{
    public class McHomePtoViewModel : FbPtoViewModelBase
    {
        /// <summary>
        /// Home modes offered for selection. The list is built once in the constructor from the CPU
        /// reference, so a later hardware change does not rebuild it.
        /// </summary>
        private readonly Array _homeModes;

        #region Fields

        /// <summary>
        /// Edit buffer for the block's values. These keep their type defaults when the constructor
        /// receives a null block, and only SaveCurrentViewModel copies them back to the block.
        /// </summary>
        private HomeMode mode;  
        private int position;  
        private Direction direction;   
        private int highVelocity;   
        private int lowVelocity;   
        private int acceleration;  
        private int deceleration;   
        private int jerkRatio;   
        private int offset;

        #endregion

        public McHomePtoViewModel(McHomePto mcHomePto)
            : base(mcHomePto)
        {
            // Listens to its own change notices so that an Axis change can refresh the Mode
            // validation, which reads Axis. UnsubscribeEvent removes this handler.
            PropertyChanged += OnPropertyChanged;

            // Every HomeMode value is offered when CatalogHelper.IsXintuCpu accepts the CPU
            // reference; otherwise HomeMode.Z is filtered out. CurrentProject and its hardware
            // configuration must already be set at construction.
            _homeModes = CatalogHelper.IsXintuCpu(CurrentProject.HardwareConfiguration.Plc.Cpu.Reference)
                ? Enum.GetValues(typeof(HomeMode)).Cast<HomeMode>().ToArray()
                : Enum.GetValues(typeof(HomeMode)).Cast<HomeMode>().Where(s => s != HomeMode.Z).ToArray();

            // With a null block the fields keep their defaults.
            if (mcHomePto != null)
            {
                mode = McHomePto.Mode.Value;
                position = McHomePto.Position.Value;
                direction = McHomePto.Direction.Value;
                highVelocity = McHomePto.HighVelocity.Value;
                lowVelocity = McHomePto.LowVelocity.Value;
                acceleration = McHomePto.Acceleration.Value;
                deceleration = McHomePto.Deceleration.Value;
                jerkRatio = McHomePto.JerkRatio.Value;
                offset = McHomePto.Offset.Value;
            }
        }

        /// <summary>
        /// Axis arrives under its plain name. Mode's property name is passed to
        /// OnCleanPropertyChanged because the Mode error text in the indexer depends on Axis.
        /// </summary>
        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Axis") OnCleanPropertyChanged(McHomePto.Mode.ValuePropertyName);
        }

        /// <summary>
        /// Typed view of the base's associated block. It yields null when that block is not a
        /// McHomePto, and the setters and overrides below dereference it.
        /// </summary>
        private McHomePto McHomePto
        {
            get { return AssociatedFunctionBlock as McHomePto; }
        }

        #region Properties

        public Array HomeModes
        {
            get
            {
                return _homeModes;
            }
        }

        public HomeMode Mode
        {
            get
            {
                return mode;
            }
            // Each setter stores only the local field. It raises the notice under the model's
            // property name, the same name OnModelPropertyChanged matches on, rather than the C#
            // property name.
            set
            {
                mode = value;
                OnPropertyChanged(McHomePto.Mode.ValuePropertyName);
            }
        }

        public int Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
                OnPropertyChanged(McHomePto.Position.ValuePropertyName);
            }
        }

        public Direction Direction
        {
            get
            {
                return direction;
            }
            set
            {
                direction = value;
                OnPropertyChanged(McHomePto.Direction.ValuePropertyName);
            }
        }

        public int HighVelocity
        {
            get
            {
                return highVelocity;
            }
            set
            {
                highVelocity = value;
                OnPropertyChanged(McHomePto.HighVelocity.ValuePropertyName);
            }
        }

        public int LowVelocity
        {
            get
            {
                return lowVelocity;
            }
            set
            {
                lowVelocity = value;
                OnPropertyChanged(McHomePto.LowVelocity.ValuePropertyName);
            }
        }

        public int Acceleration
        {
            get
            {
                return acceleration;
            }
            set
            {
                acceleration = value;
                OnPropertyChanged(McHomePto.Acceleration.ValuePropertyName);
            }
        }

        public int Deceleration
        {
            get
            {
                return deceleration;
            }
            set
            {
                deceleration = value;
                OnPropertyChanged(McHomePto.Deceleration.ValuePropertyName);
            }
        }

        public int JerkRatio
        {
            get
            {
                return jerkRatio;
            }
            set
            {
                jerkRatio = value;
                OnPropertyChanged(McHomePto.JerkRatio.ValuePropertyName);
            }
        }

        public int Offset
        {
            get
            {
                return offset;
            }
            set
            {
                offset = value;
                OnPropertyChanged(McHomePto.Offset.ValuePropertyName);
            }
        }

        /// <summary>
        /// Re-read from the project's management level on every access. It is the same check the
        /// Mode validation uses.
        /// </summary>
        public bool IsZPhaseEnabled
        {
            get { return Supports.SupportsZPhase(CurrentProject.ManagementLevel); }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Takes the block produced by the base and writes the current edits into it without
        /// consulting IsValid, so the result carries unsaved values that may not pass validation.
        /// </summary>
        public override JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.IFunctionBlock VirtualizeCurrentFunctionBlock()
        {
            var mcHomePto = base.VirtualizeCurrentFunctionBlock() as McHomePto;
            mcHomePto.Mode.Value = Mode;
            mcHomePto.Position.Value = Position;
            mcHomePto.Direction.Value = Direction;
            mcHomePto.HighVelocity.Value = HighVelocity;
            mcHomePto.LowVelocity.Value = LowVelocity;
            mcHomePto.Acceleration.Value = Acceleration;
            mcHomePto.Deceleration.Value = Deceleration;
            mcHomePto.JerkRatio.Value = JerkRatio;
            mcHomePto.Offset.Value = Offset;
            return mcHomePto;
        }

        /// <summary>
        /// Copies a changed model value back through the matching setter, which also raises the
        /// view-model notice. The base handler runs last. A null argument returns at once and skips
        /// the base call as well.
        /// </summary>
        protected override void OnModelPropertyChanged(object theSender, System.ComponentModel.PropertyChangedEventArgs theEventArgs)
        {
            if (theEventArgs == null) return;

            if (theEventArgs.PropertyName == McHomePto.Mode.ValuePropertyName)
                Mode = McHomePto.Mode.Value;

            if (theEventArgs.PropertyName == McHomePto.Position.ValuePropertyName)
                Position = McHomePto.Position.Value;

            if (theEventArgs.PropertyName == McHomePto.Direction.ValuePropertyName)
                Direction = McHomePto.Direction.Value;

            if (theEventArgs.PropertyName == McHomePto.HighVelocity.ValuePropertyName)
                HighVelocity = McHomePto.HighVelocity.Value;

            if (theEventArgs.PropertyName == McHomePto.LowVelocity.ValuePropertyName)
                LowVelocity = McHomePto.LowVelocity.Value;

            if (theEventArgs.PropertyName == McHomePto.Acceleration.ValuePropertyName)
                Acceleration = McHomePto.Acceleration.Value;

            if (theEventArgs.PropertyName == McHomePto.Deceleration.ValuePropertyName)
                Deceleration = McHomePto.Deceleration.Value;

            if (theEventArgs.PropertyName == McHomePto.JerkRatio.ValuePropertyName)
                JerkRatio = McHomePto.JerkRatio.Value;

            if (theEventArgs.PropertyName == McHomePto.Offset.ValuePropertyName)
                Offset = McHomePto.Offset.Value;

            base.OnModelPropertyChanged(theSender, theEventArgs);
        }

        /// <summary>
        /// When validation fails, nothing is written and the base save is skipped, so the edits
        /// stay pending. Otherwise all nine fields are written to the block before the base save
        /// runs.
        /// </summary>
        public override void SaveCurrentViewModel()
        {
            if (IsValid)
            {
                McHomePto.Mode.Value = mode;
                McHomePto.Position.Value = position;
                McHomePto.Direction.Value = direction;
                McHomePto.HighVelocity.Value = highVelocity;
                McHomePto.LowVelocity.Value = lowVelocity;
                McHomePto.Acceleration.Value = acceleration;
                McHomePto.Deceleration.Value = deceleration;
                McHomePto.JerkRatio.Value = jerkRatio;
                McHomePto.Offset.Value = offset;
                base.SaveCurrentViewModel();
            }
        }

        /// <summary>
        /// Reloads every value from the block through the setters, which discards edits and raises
        /// a notice for each one, then lets the base clean up.
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            Mode = McHomePto.Mode.Value;
            Position = McHomePto.Position.Value;
            Direction = McHomePto.Direction.Value;
            HighVelocity = McHomePto.HighVelocity.Value;
            LowVelocity = McHomePto.LowVelocity.Value;
            Acceleration = McHomePto.Acceleration.Value;
            Deceleration = McHomePto.Deceleration.Value;
            JerkRatio = McHomePto.JerkRatio.Value;
            Offset = McHomePto.Offset.Value;
            base.CleanCurrentViewModel();
        }

        #endregion

        #region IDataErrorInfo

        /// <summary>
        /// Valid only when the base is valid and the combined Error text, meaning base errors plus
        /// the Mode error, is empty.
        /// </summary>
        public override bool IsValid
        {
            get { return base.IsValid && string.IsNullOrEmpty(this.Error); }
        }

        public override string Error
        {
            get { return base.Error + this["Mode"]; }
        }

        /// <summary>
        /// Only "Mode" gets extra checks here. Every column, including Mode when no rule fires,
        /// falls back to the base indexer.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Mode":
                        // Only HomeMode.Z is checked. Example: Z is selected, the management level
                        // supports Z phase, and Axis maps to a configured Pto output whose
                        // ZPhaseInputEnable is false, so the message names that output's address.
                        // When no output matches, no error comes from here.
                        if (mode == HomeMode.Z)
                        {                            
                            // Management-level support is checked first, so its tooltip takes
                            // precedence over the per-output check.
                            if(false == Supports.SupportsZPhase(CurrentProject.ManagementLevel))
                            {
                                return LocalizationResources.ZPhaseTooltip;
                            }

                            if(Axis != PtoAxis.Undefined)
                            {
                                var stringValue = StringEnum.GetStringValue(Axis);
                                // Matches the axis's string value against each output's Address,
                                // among outputs that are configured and of Pto type. The first
                                // match is used.
                                var pto = CurrentProject.HardwareConfiguration.Plc.Cpu.PulseTrainOutputs.FirstOrDefault(pulse => pulse.IsConfigured && pulse.Type == Entities.PLCObjects.IOObjects.Enums.PtoTypeEnum.Pto && pulse.Address.Equals(stringValue));

                                if (pto != null && pto.PtoObject != null && !pto.PtoObject.ZPhaseInputEnable)
                                {
                                    return string.Format(LocalizationResources.NoZPhaseAvailableMessage, stringValue);
                                }
                            }
                        }
                        break;
                    default:
                        return base[columnName];
                }
                return base[columnName];
            }
        }

        #endregion

        /// <summary>
        /// Runs the base first, then removes the self-subscription added in the constructor.
        /// </summary>
        public override void UnsubscribeEvent()
        {
            base.UnsubscribeEvent();
            PropertyChanged -= OnPropertyChanged;
        }
    }
}
