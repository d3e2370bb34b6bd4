using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using System.ComponentModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto
{
    /// <summary>
    /// Common base for pulse-output function blocks; keeps an editable copy of the axis until it is
    /// saved.
    /// </summary>
    public abstract class FbPtoViewModelBase : FbConfigurationViewModelBase
    {
        #region Fields

        PtoAxis _axis;
        bool _isReadOnly;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// A null block leaves the axis at its default, but BasePto is used without a null check
        /// later on.
        /// </summary>
        protected FbPtoViewModelBase(Entities.PLCObjects.FunctionBlocks.Pto.PtoFunctionBlockBase ptoFunctionBlockBase)
            : base(ptoFunctionBlockBase)
        {
            _isReadOnly = false;

            if (ptoFunctionBlockBase != null)
            {
                _axis = ptoFunctionBlockBase.Axis.Value;
            }
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets PTO function block
        /// </summary>
        Entities.PLCObjects.FunctionBlocks.Pto.PtoFunctionBlockBase BasePto => AssociatedFunctionBlock as Entities.PLCObjects.FunctionBlocks.Pto.PtoFunctionBlockBase;

        /// <summary>
        /// Gets or sets the type
        /// </summary>
        public PtoAxis Axis
        {
            get
            {
                return _axis;
            }
            set
            {
                _axis = value;
                // Raises the model's property name, not "Axis", so bindings and validation keyed
                // to the model name see the change.
                OnPropertyChanged(BasePto.Axis.ValuePropertyName);
            }
        }

        /// <summary>
        /// Gets or sets IsReadOnly. IsReadOnly specifies whether the fb type is editable or not
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }

            set
            {
                _isReadOnly = value;
                OnCleanPropertyChanged(nameof(IsReadOnly));
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Virtualize the Pto.
        /// </summary>
        /// <returns>the virtual pto function block </returns>
        public override Entities.PLCObjects.FunctionBlocks.IFunctionBlock VirtualizeCurrentFunctionBlock()
        {
            // Works on a clone, so the stored block keeps its axis until it is saved.
            var clonedFunctionBlock = BasePto.Clone() as PtoFunctionBlockBase;

            clonedFunctionBlock.Axis.Value = Axis;

            return clonedFunctionBlock;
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

            if (e.PropertyName == BasePto.Axis.ValuePropertyName)
            {
                Axis = BasePto.Axis.Value;
            }

            base.OnModelPropertyChanged(sender, e);
        }

        /// <summary>
        /// Saves the current function block.
        /// </summary>
        public override void SaveCurrentViewModel()
        {
            if (IsValid)
            {
                BasePto.Axis.Value = _axis;

                base.SaveCurrentViewModel();
            }
        }

        /// <summary>
        /// Resets the current function block.
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            Axis = BasePto.Axis.Value;

            base.CleanCurrentViewModel();
        }

        #endregion Methods
    }
}
