/*
 * Numbers the time formats the terminal shows and ties each to its display pattern through
 * StringEnumValue.
 */
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum
{
    /// <summary>
    /// Time format shown by the terminal.
    /// </summary>
    public enum TimeFormat
    {
        [StringEnumValue("")]
        NONE = 0,
        [StringEnumValue("DDD HH:MM:SS")]
        DDD_HMS = 1,
        [StringEnumValue("HH:MM:SS")]
        H24 = 2,
        /// <summary>
        /// Another name for NONE (0), with no pattern attribute of its own.
        /// </summary>
        NoneTimeFormat = NONE,
        [StringEnumValue("HH:MM AM")]
        hhmmAMPM = 3,
        [StringEnumValue("HH:MM:SS AM")]
        hhmmssAMPM = 4
    }
}
