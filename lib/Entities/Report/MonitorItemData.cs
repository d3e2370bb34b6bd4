using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// A row of a monitor display page: the text shown beside the variable, the variable, whether the
    /// terminal may write it and whether its value is shown in hexadecimal.
    /// </summary>
    public class MonitorItemData : TableListData
    {
        /// <summary>
        /// Creates the row.
        /// </summary>
        /// <param name="text">The text shown beside the variable.</param>
        /// <param name="variable">The variable shown (its address).</param>
        /// <param name="hasWriteAccess">True when the terminal may write the variable.</param>
        /// <param name="isHexadecimal">True when the value is shown in hexadecimal.</param>
        public MonitorItemData(string text, string variable, bool hasWriteAccess, bool isHexadecimal)
        {
            Text = text;
            Variable = variable;
            HasWriteAccess = hasWriteAccess;
            IsHexadecimal = isHexadecimal;
        }

        /// <summary>Gets the text shown beside the variable.</summary>
        public string Text { get; private set; }

        /// <summary>Gets the variable shown.</summary>
        public string Variable { get; private set; }

        /// <summary>Gets a value indicating whether the terminal may write the variable.</summary>
        public bool HasWriteAccess { get; private set; }

        /// <summary>Gets the write access as printed (yes or no).</summary>
        public string WriteAccess
        {
            get { return HasWriteAccess ? LocalizationResources.Yes : LocalizationResources.No; }
        }

        /// <summary>Gets a value indicating whether the value is shown in hexadecimal.</summary>
        public bool IsHexadecimal { get; private set; }

        /// <summary>Gets the hexadecimal display as printed (yes or no).</summary>
        public string HexFlag
        {
            get { return IsHexadecimal ? LocalizationResources.Yes : LocalizationResources.No; }
        }
    }
}
