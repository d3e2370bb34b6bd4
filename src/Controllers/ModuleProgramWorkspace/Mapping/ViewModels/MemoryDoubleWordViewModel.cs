using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    /// <summary>
    /// Edits one memory double word (%MD) (MemoryDoubleWord): a nullable value copied to the model on save, after which the
    /// memory views that overlap it are refreshed.
    /// </summary>
    public class MemoryDoubleWordViewModel : DataConfigurationViewModelBase, IDoubleWordViewModel
    {
        #region Fields

        private readonly MemoryDoubleWord _memoryDoubleWord;
        private int? _value;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the editor of the given memory double word (%MD).
        /// </summary>
        public MemoryDoubleWordViewModel(MemoryDoubleWord memoryDoubleWord)
            : base(memoryDoubleWord)
        {
            _memoryDoubleWord = memoryDoubleWord;
            if (_memoryDoubleWord != null)
            {
                _value = _memoryDoubleWord.Value;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the edited value.
        /// </summary>
        public int? Value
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
        public int NonNullableValue
        {
            get { return _value ?? 0; }
        }

        /// <summary>
        /// Sets the value (used when an overlapping object changes).
        /// </summary>
        public void SetDoubleValue(int doubleValue)
        {
            Value = doubleValue;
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
                Value = _memoryDoubleWord.Value;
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
                _memoryDoubleWord.Value = _value;
                MemoryManagementHelper.RefreshMemoryAfterDoubleWordEdition(Entities.SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration, _memoryDoubleWord.Index, false, true);
                base.SaveCurrentViewModel();
            }
        }

        /// <summary>
        /// Reloads the value from the model.
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            Value = _memoryDoubleWord.Value;
            base.CleanCurrentViewModel();
        }

        #endregion
    }
}
