/*
 * Numbers the date formats the terminal shows and ties each to its pattern text through
 * StringEnumValue.
 */
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum
{
    /// <summary>
    /// Date format shown by the terminal.
    /// </summary>
    public enum DateFormat
    {
        [StringEnumValue("")]
        NONE = 0,
        [StringEnumValue("DD/MM/YY")]
        DMY = 1,
        [StringEnumValue("MM/DD/YY")]
        MDY = 2,
        /// <summary>
        /// Another name for NONE (0), with no pattern attribute of its own.
        /// </summary>
        NoneDateFormat = NONE,
        [StringEnumValue("YY/MM/DD")]
        YMD = 3,
        [StringEnumValue("YYYY/MM/DD")]
        YYYYMMDD = 4
    }
}
