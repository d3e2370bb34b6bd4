using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.CopyPaste
{
    /// <summary>
    /// An Ethernet port configuration on the clipboard.
    /// </summary>
    [Serializable]
    public class EthernetCopyPaste : BaseEntity
    {
        private EthernetEntity _ethernetEntity;
        private string _reference;

        /// <summary>
        /// Gets or sets the Ethernet configuration.
        /// </summary>
        public EthernetEntity EthernetEntity
        {
            get { return _ethernetEntity; }
            set
            {
                if (!Equals(_ethernetEntity, value))
                {
                    _ethernetEntity = value;
                    RaisePropertyChanged("EthernetEntity");
                }
            }
        }

        /// <summary>
        /// Gets or sets the catalogue reference of the device the configuration was copied from.
        /// </summary>
        public string Reference
        {
            get { return _reference; }
            set
            {
                if (_reference != value)
                {
                    _reference = value;
                    RaisePropertyChanged("Reference");
                }
            }
        }
    }
}
