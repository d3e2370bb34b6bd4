using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// A row of a control table display page: the variable it shows, whether the terminal may write it,
    /// and the texts shown for its on and off states.
    /// </summary>
    public class CtrlTableItemData : TableListData
    {
        /// <summary>
        /// Creates the row.
        /// </summary>
        /// <param name="variable">The variable shown (its address).</param>
        /// <param name="hasWriteAccess">True when the terminal may write the variable.</param>
        /// <param name="textOn">The text shown when the variable is on.</param>
        /// <param name="textOff">The text shown when the variable is off.</param>
        public CtrlTableItemData(string variable, bool hasWriteAccess, string textOn, string textOff)
        {
            Variable = variable;
            HasWriteAccess = hasWriteAccess;
            TextOn = textOn;
            TextOff = textOff;
        }

        /// <summary>Gets the variable shown.</summary>
        public string Variable { get; private set; }

        /// <summary>Gets a value indicating whether the terminal may write the variable.</summary>
        public bool HasWriteAccess { get; private set; }

        /// <summary>Gets the write access as printed (yes or no).</summary>
        public string WriteAccess
        {
            get { return HasWriteAccess ? LocalizationResources.Yes : LocalizationResources.No; }
        }

        /// <summary>Gets the text shown when the variable is on.</summary>
        public string TextOn { get; private set; }

        /// <summary>Gets the text shown when the variable is off.</summary>
        public string TextOff { get; private set; }
    }
}
