/*
 * Numbers the roles a KP_Attribute gives its data object, 0 to 26, with one value per name.
 */
namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum
{
    /// <summary>
    /// Role of an attribute of a display object.
    /// </summary>
    public enum KP_AttributeTypeEnum
    {
        /// <summary>
        /// Value (0) is the role of an attribute made by the empty constructor and is not VALUE
        /// (23); names that differ only in case are separate members.
        /// </summary>
        Value = 0,
        AlarmSummary = 1,
        BUFFER = 2,
        ChoosenData = 3,
        CurrentDateTimeValue = 4,
        DisplayAdditionalData = 5,
        DisplayIndex = 6,
        DisplayKey = 7,
        DisplayText = 8,
        EOL = 9,
        Image = 10,
        Key = 11,
        LABEL = 12,
        MAX = 13,
        MIN = 14,
        Name = 15,
        Next_Button = 16,
        OnAction = 17,
        Reference = 18,
        Scale = 19,
        Text = 20,
        Text2 = 21,
        UNIT = 22,
        VALUE = 23,
        Vertical = 24,
        Visibility = 25,
        Zone = 26
    }
}
