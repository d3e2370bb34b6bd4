/*
 * View model for one slice entry. It keeps a position Index, fixed at construction, and two
 * bindable values, Reference and HardwareId, which tell listeners of changes through
 * OnPropertyChanged from ViewModelBase. Reset clears the entry by setting HardwareId to 255 and
 * Reference to null.
 */
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel
{
    public class ConnectedSliceViewModel : ViewModelBase
    {
        #region Properties
        /// <summary>
        /// A value identifying the slice position in the configuration (0..8)
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// Holds slice reference
        /// </summary>
        private string _reference;
        public string Reference
        {
            get { return _reference; }
            set
            {
                _reference = value;
                // Raised on every assignment, even when the new value equals the old one.
                OnPropertyChanged("Reference");
            }
        }

        public ConnectedSliceViewModel(int index)
        {
            Index = index;
        }
        #endregion

        #region Membres
                
        private ushort _hardwareId;
        public ushort HardwareId
        {
            get { return _hardwareId; }
            set
            {
                // HardwareId, unlike Reference, only notifies when the value changes. So a second
                // Reset raises no HardwareId notification, though Reference still notifies.
                if (_hardwareId != value)
                {
                    _hardwareId = value;
                    OnPropertyChanged("HardwareId");
                }
            }
        }
        #endregion

        /// <summary>
        /// Resets the current <see cref="ConnectedSliceViewModel"/>.
        /// </summary>
        public void Reset()
        {
            HardwareId = 255;
            Reference = null;
        }
    }
}
