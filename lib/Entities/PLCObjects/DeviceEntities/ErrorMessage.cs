using System;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities
{
    /// <summary>
    /// A message on the hardware configuration: its level, text and origin.
    /// </summary>
    [Serializable]
    public class ErrorMessage : BaseEntity
    {
        private DeviceMessageLevel _level;
        private string _messageContent;
        private string _errorOrigin;

        /// <summary>
        /// Gets or sets the level.
        /// </summary>
        public DeviceMessageLevel Level
        {
            get { return _level; }
            set
            {
                if (_level != value)
                {
                    _level = value;
                    RaisePropertyChanged("Level");
                }
            }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public string MessageContent
        {
            get { return _messageContent; }
            set
            {
                if (!Equals(_messageContent, value))
                {
                    _messageContent = value;
                    RaisePropertyChanged("MessageContent");
                }
            }
        }

        /// <summary>
        /// Gets or sets the part the message comes from.
        /// </summary>
        public string ErrorOrigin
        {
            get { return _errorOrigin; }
            set
            {
                if (!Equals(_errorOrigin, value))
                {
                    _errorOrigin = value;
                    RaisePropertyChanged("ErrorOrigin");
                }
            }
        }
    }
}
