namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel
{
    using Resources;

    /// <summary>USB device model.</summary>
    /// <seealso cref="T:JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel.ConnectedDeviceViewModel"/>
    public class UsbDeviceViewModel : ConnectedDeviceViewModel
    {
        /// <summary>USB alias name.</summary>
        private string name;

        /// <summary>The key.</summary>
        private string key;

        /// <summary>Gets or sets the name.</summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
                this.OnPropertyChanged("Name");
                // ExposedName is built from Name, so it is raised with it, but only when the new
                // name is not null.
                if (value != null)
                {
                    this.OnPropertyChanged("ExposedName");
                }
            }
        }

        /// <summary>Gets or sets the key.</summary>
        /// <value>The key.</value>
        public string Key
        {
            get
            {
                return this.key;
            }

            set
            {
                this.key = value;
                this.OnPropertyChanged("Key");
            }
        }

        /// <summary>Gets the name of the exposed.</summary>
        /// <value>The name of the exposed.</value>
        public string ExposedName
        {
            // The localized template receives Name as its only argument.
            get { return string.Format(LocalizationResources.UsbNameTemplate, Name); }
        }
    }
}
