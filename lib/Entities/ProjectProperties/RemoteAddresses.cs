using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties
{
    /// <summary>
    /// IP addresses of remote controllers the project connects to.
    /// </summary>
    [Serializable]
    public class RemoteAddresses : BaseEntity
    {
        private ObservableCollection<string> _ipAddresses;

        /// <summary>
        /// Creates an empty list.
        /// </summary>
        public RemoteAddresses()
        {
            IpAddresses = new ObservableCollection<string>();
        }

        /// <summary>
        /// Gets or sets the addresses; a change in the list raises PropertyChanged("IpAddresses").
        /// </summary>
        public ObservableCollection<string> IpAddresses
        {
            get { return _ipAddresses; }
            set
            {
                if (_ipAddresses != null)
                {
                    _ipAddresses.CollectionChanged -= OnIpAddressesChanged;
                }

                _ipAddresses = value ?? new ObservableCollection<string>();
                _ipAddresses.CollectionChanged += OnIpAddressesChanged;
                RaisePropertyChanged("IpAddresses");
            }
        }

        private void OnIpAddressesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("IpAddresses");
        }
    }
}
