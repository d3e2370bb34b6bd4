using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    /// <summary>
    /// Edits one memory float (%MF) (MemoryFloat): a nullable value copied to the model on save, after which the
    /// memory views that overlap it are refreshed.
    /// </summary>
    public class MemoryFloatViewModel : DataConfigurationViewModelBase, IFloatViewModel
    {
        #region Fields

        private readonly MemoryFloat _memoryFloat;
        private float? _value;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the editor of the given memory float (%MF).
        /// </summary>
        public MemoryFloatViewModel(MemoryFloat memoryFloat)
            : base(memoryFloat)
        {
            _memoryFloat = memoryFloat;
            if (_memoryFloat != null)
            {
                _value = _memoryFloat.Value;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the edited value.
        /// </summary>
        public float? Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Gets the value, 0 when empty.
        /// </summary>
        public float NonNullableValue
        {
            get { return _value ?? 0f; }
        }

        /// <summary>
        /// Sets the value (used when an overlapping object changes).
        /// </summary>
        public void SetFloatValue(float floatValue)
        {
            Value = floatValue;
        }

        #endregion

        #region Methods

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            if (e.PropertyName == "Value")
            {
                Value = _memoryFloat.Value;
            }

            base.OnModelPropertyChanged(sender, e);
        }

        /// <summary>
        /// Writes the value to the model and refreshes the overlapping memory views.
        /// </summary>
        public override void SaveCurrentViewModel()
        {
            if (IsValid)
            {
                _memoryFloat.Value = _value;
                MemoryManagementHelper.RefreshMemoryAfterMemoryFloatEdition(Entities.SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration, _memoryFloat.Index, false, true);
                base.SaveCurrentViewModel();
            }
        }

        /// <summary>
        /// Reloads the value from the model.
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            Value = _memoryFloat.Value;
            base.CleanCurrentViewModel();
        }

        #endregion
    }
}
