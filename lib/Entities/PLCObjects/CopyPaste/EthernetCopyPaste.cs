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
    }
}
