using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel
{
    /// <summary>
    /// Stores the data of the controller found on the USB port
    /// </summary>
    public class UsbCpuViewModel : LocalCpuViewModel
    {
        private string _name;
        private string _key;

        /// <summary>
        /// Constructor
        /// </summary>
        public UsbCpuViewModel()
        {
            IsUsb = true;
        }

        /// <summary>
        /// The name
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // The name and its change notification are always raised, even when the value is
                // unchanged.
                _name = value;
                OnPropertyChanged("Name");

                // ExposedName is refreshed only for non-null names; setting the name to null
                // leaves the displayed text as it was.
                if (value != null)
                {
                    OnPropertyChanged("ExposedName");
                }
            }
        }

        /// <summary>
        /// The key
        /// </summary>
        public string Key
        {
            get
            {
                return _key;
            }
            set
            {
                _key = value;
                OnPropertyChanged("Key");
            }
        }

        /// <summary>
        /// The exposed name
        /// </summary>
        public override string ExposedName
        {
            get
            {
                // The "Controller " prefix is removed after formatting, whether it came from the
                // template or from Name itself.
                return string.Format(LocalizationResources.UsbNameTemplate, Name).Replace("Controller ", "");
            }
        }
    }
}
