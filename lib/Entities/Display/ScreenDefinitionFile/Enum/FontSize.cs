/*
 * Lists font size values. Some names are aliases of others.
 */
namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum
{
    /// <summary>
    /// Font size of a zone.
    /// </summary>
    public enum FontSize
    {
        Small = 0,
        Big = 1,
        /// <summary>
        /// Takes the value 2 from Large on the next line. MEDIUM and medium likewise both equal
        /// Medium, which is 3.
        /// </summary>
        LARGE = Large,
        Large = 2,
        MEDIUM = Medium,
        Medium = 3,
        Micro = 4,
        Mid = 5,
        Mode2 = 6,
        Normal = 7,
        Same_Size_To_Label = 8,
        Size12 = 9,
        Size14 = 10,
        Size24_BY_48_49Cols = 11,
        Size27 = 12,
        SizeInput = 13,
        medium = Medium,
        regular = 14
    }
}
