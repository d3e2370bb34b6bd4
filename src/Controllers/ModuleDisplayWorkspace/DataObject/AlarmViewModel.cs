using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject
{
    /// <summary>
    /// An alarm of the alarms page: the bit that raises it and its message (a text, or the mnemonic
    /// of a user label, saved with the prefix "C#").
    /// </summary>
    public class AlarmViewModel
    {
        /// <summary>
        /// Gets or sets the message (as read from the model, a label keeps its "C#" prefix).
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the bit watched.
        /// </summary>
        public DisplayDataObjectViewModel BitVariable { get; set; }

        /// <summary>
        /// Reads an alarm of the model; null when it has no bit of a known kind.
        /// </summary>
        public static AlarmViewModel LoadFromModel(KP_Alarm model)
        {
            if (model == null || model.Bit == null)
            {
                return null;
            }

            DisplayDataObjectViewModel bit;
            if (model.Bit is MemoryValue)
            {
                bit = new MemoryBitVariableViewModel();
            }
            else if (model.Bit is IoValue)
            {
                bit = new IOBitVariableViewModel();
            }
            else
            {
                return null;
            }
            bit.LoadFromModel(model.Bit);
            return new AlarmViewModel { Message = model.Message ?? string.Empty, BitVariable = bit };
        }

        /// <summary>
        /// Builds the alarm of the model; a label message gets the "C#" prefix. Null when the bit
        /// gives no data object.
        /// </summary>
        public KP_Alarm SaveToModel(bool isLabel)
        {
            if (BitVariable == null)
            {
                return null;
            }
            var bit = BitVariable.SaveToModel() as KP_DataObject;
            if (bit == null)
            {
                return null;
            }
            return new KP_Alarm
            {
                Bit = bit,
                Message = isLabel ? LabelTextViewModel.UserLabelPrefix + Message : Message
            };
        }
    }
}
