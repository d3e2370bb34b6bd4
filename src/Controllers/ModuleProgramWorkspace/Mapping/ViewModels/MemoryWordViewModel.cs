using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    /// <summary>
    /// Edits one memory word (%MW) (MemoryWord): a nullable value copied to the model on save, after which the
    /// memory views that overlap it are refreshed.
    /// </summary>
    public class MemoryWordViewModel : DataConfigurationViewModelBase, IWordViewModel
    {
        #region Fields

        private readonly MemoryWord _memoryWord;
        private short? _value;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the editor of the given memory word (%MW).
        /// </summary>
        public MemoryWordViewModel(MemoryWord memoryWord)
            : base(memoryWord)
        {
            _memoryWord = memoryWord;
            if (_memoryWord != null)
            {
                _value = _memoryWord.Value;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the edited value.
        /// </summary>
        public short? Value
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
                Value = _memoryWord.Value;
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
                _memoryWord.Value = _value;
                MemoryManagementHelper.RefreshMemoryAfterWordEdition(Entities.SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration, _memoryWord.Index, false, true, true);
                base.SaveCurrentViewModel();
            }
        }

        /// <summary>
        /// Reloads the value from the model.
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            Value = _memoryWord.Value;
            base.CleanCurrentViewModel();
        }

        #endregion
    }
}
