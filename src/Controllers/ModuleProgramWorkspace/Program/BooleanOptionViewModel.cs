/*
 * Holds a two-state choice whose enabled flag is fixed at construction, while its active flag
 * starts equal to that flag and can later be toggled, calling OnPropertyChanged when it changes.
 */
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program
{
    public class BooleanOptionViewModel : ViewModelBase
    {
        private readonly bool _isEnabled;

        private bool _isActive;

        public bool IsEnabled
        {
            get { return _isEnabled; }
        }

        public bool IsActive
        {
            get
            {                
                return _isActive;
            }
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    OnPropertyChanged("IsActive");
                }
            }
        }

        public BooleanOptionViewModel(bool isEnabled)
        {
            _isEnabled = isEnabled;
            // This goes through the setter. Because _isActive starts false, passing true makes one
            // OnPropertyChanged call and passing false makes none.
            IsActive = _isEnabled;
        }
    }
}
