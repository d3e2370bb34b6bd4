using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile
{
    /// <summary>
    /// An alarm of the display: the bit that raises it and its message (a text, or "C#" followed
    /// by the mnemonic of a user label).
    /// </summary>
    [Serializable]
    public class KP_Alarm
    {
        /// <summary>
        /// Gets or sets the bit watched.
        /// </summary>
        public KP_DataObject Bit { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        public string Message { get; set; }
    }
}
