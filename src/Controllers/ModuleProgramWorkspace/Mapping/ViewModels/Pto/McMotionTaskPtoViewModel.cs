/*
 * Edits a motion-task PTO function block: its axis, handled by the base class, plus the motion
 * task table and the start and end steps. Edits are held in fields and validated through
 * IDataErrorInfo, which requires both steps to lie between 1 and 16 with the start not after the
 * end. SaveCurrentViewModel copies the edits into the model only when they are valid. Model
 * changes come back through OnModelPropertyChanged, CleanCurrentViewModel discards edits by
 * reloading from the model, and VirtualizeCurrentFunctionBlock builds a clone holding the edited
 * values without touching the model.
 */
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using System.ComponentModel;
using System.Threading.Tasks;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto
{
    public class McMotionTaskPtoViewModel : FbPtoViewModelBase, IDataErrorInfo
    {
        #region Fields

        PtoMotionTaskTable _table;
        int _startStep;
        int _endStep;

        #endregion Fields

        #region Constructor

        public McMotionTaskPtoViewModel(Entities.PLCObjects.FunctionBlocks.Pto.McMotionTaskPto mcMotionTaskPto)
            : base(mcMotionTaskPto)
        {
            // With a null block the fields keep their defaults, so steps of 0 fail the 1 to 16
            // range check.
            if (mcMotionTaskPto != null)
            {
                _table = mcMotionTaskPto.Table.Value;
                _startStep = mcMotionTaskPto.StartStep.Value;
                _endStep = mcMotionTaskPto.EndStep.Value;
            }
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets PTO McMotionTask function block properties.
        /// </summary>
        Entities.PLCObjects.FunctionBlocks.Pto.McMotionTaskPto McMotionTaskPto =>
                    (Entities.PLCObjects.FunctionBlocks.Pto.McMotionTaskPto)AssociatedFunctionBlock;

        /// <summary>
        /// Gets or sets the Table
        /// </summary>
        public Entities.PLCObjects.FunctionBlocks.Pto.PtoMotionTaskTable Table
        {
            get
            {
                return _table;
            }
            set
            {
                if (_table != value)
                {
                    _table = value;
                    // Change notifications carry the model's value property name rather than this
                    // view model's property name.
                    OnPropertyChanged(McMotionTaskPto.Table.ValuePropertyName);
                }
            }
        }

        /// <summary>
        /// Gets or sets StartStep
        /// </summary>
        public int StartStep
        {
            get
            {
                return _startStep;
            }
            set
            {
                if (_startStep != value)
                {
                    _startStep = value;

                    // Both step notifications are raised because each step's validity depends on
                    // the other. Raising only StartStep would leave a stale EndStep error after
                    // the pair is corrected.
                    OnPropertyChanged(McMotionTaskPto.StartStep.ValuePropertyName);
                    OnPropertyChanged(McMotionTaskPto.EndStep.ValuePropertyName);
                }
            }
        }
        /// <summary>
        /// Gets or sets EndStep
        /// </summary>
        public int EndStep
        {
            get
            {
                return _endStep;
            }
            set
            {
                if (_endStep != value)
                {
                    _endStep = value;

                    // Same pair of notifications as in StartStep, for the same cross-dependency.
                    OnPropertyChanged(McMotionTaskPto.StartStep.ValuePropertyName);
                    OnPropertyChanged(McMotionTaskPto.EndStep.ValuePropertyName);
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Virtualize the motion task.
        /// </summary>
        /// <returns>the virtual task </returns>
        public override Entities.PLCObjects.FunctionBlocks.IFunctionBlock VirtualizeCurrentFunctionBlock()
        {
            // The base clone already carries the edited axis. This adds the table and steps to the
            // clone and leaves the associated model unchanged.
            var clonedMotionTaskFunctionBlock = base.VirtualizeCurrentFunctionBlock() as Entities.PLCObjects.FunctionBlocks.Pto.McMotionTaskPto;

            clonedMotionTaskFunctionBlock.Table.Value = Table;
            clonedMotionTaskFunctionBlock.StartStep.Value = StartStep;
            clonedMotionTaskFunctionBlock.EndStep.Value = EndStep;

            return clonedMotionTaskFunctionBlock;
        }

        /// <summary>
        /// Represents the method called on a associatedFunctionBlock property change model.
        /// </summary>
        /// <param name="sender"> object instance that throw the event. </param>
        /// <param name="e"> event data.</param>
        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            // The setters ignore equal values, so refreshing from the model only raises a
            // notification when an edited value actually differs.
            if (e.PropertyName == McMotionTaskPto.Table.ValuePropertyName)
            {
                Table = McMotionTaskPto.Table.Value;
            }
            else if (e.PropertyName == McMotionTaskPto.StartStep.ValuePropertyName)
            {
                StartStep = McMotionTaskPto.StartStep.Value;
            }
            else if (e.PropertyName == McMotionTaskPto.EndStep.ValuePropertyName)
            {
                EndStep = McMotionTaskPto.EndStep.Value;
            }

            base.OnModelPropertyChanged(sender, e);
        }

        /// <summary>
        /// Gets if the current View Model fields are valid
        /// </summary>
        public override bool IsValid => base.IsValid && string.IsNullOrEmpty(Error);

        /// <summary>
        /// Saves the current Task.
        /// </summary>
        public override void SaveCurrentViewModel()
        {
            // Nothing is written unless both step checks and the base rules pass.
            if (IsValid)
            {
                McMotionTaskPto.Table.Value = _table;
                McMotionTaskPto.StartStep.Value = _startStep;
                McMotionTaskPto.EndStep.Value = _endStep;

                base.SaveCurrentViewModel();
            }
        }

        /// <summary>
        /// Resets the current Task.
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            // Reloading through the setters raises notifications, so both step errors are
            // re-evaluated against the model's values.
            Table = McMotionTaskPto.Table.Value;
            StartStep = McMotionTaskPto.StartStep.Value;
            EndStep = McMotionTaskPto.EndStep.Value;

            base.CleanCurrentViewModel();
        }

        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "StartStep":
                        // The step range is 1 to 16 inclusive, and a range error is reported ahead
                        // of the ordering error.
                        if (StartStep < 1 || StartStep > 16)
                        {
                            return string.Format(
                                LocalizationResources.OutOfRangeParameterValueError1,
                                LocalizationResources.StartStep,
                                1,
                                null,
                                16,
                                null);
                        }

                        // Equal steps are allowed. With StartStep 5 and EndStep 3, both columns
                        // report the ordering message, so the error shows on either field.
                        if (StartStep > EndStep)
                        {
                            return LocalizationResources.motionTaskStartStepShouldBeLowerThanEndStep;
                        }

                        break;

                    case "EndStep":
                        if (EndStep < 1 || EndStep > 16)
                        {
                            return string.Format(
                                LocalizationResources.OutOfRangeParameterValueError1,
                                LocalizationResources.EndStep,
                                1,
                                null,
                                16,
                                null);
                        }

                        if (StartStep > EndStep)
                        {
                            return LocalizationResources.motionTaskStartStepShouldBeLowerThanEndStep;
                        }

                        break;
                }
                // Other columns, and steps that pass their checks, fall through to the base
                // checks.
                return base[columnName];
            }
        }
        /// <summary>
        /// Gets errors info.
        /// </summary>
        public override string Error
        {
            get
            {
                // With StartStep 5 and EndStep 3 the ordering message appears twice in this text.
                // IsValid only tests whether the text is empty.
                return
                        base.Error +
                        this["StartStep"] +
                        this["EndStep"];
            }
        }
        #endregion Methods
    }
}
