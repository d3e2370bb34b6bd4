/*
 * Lists text alignment values. Several names are aliases that share one number with another
 * member.
 */
namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum
{
    /// <summary>
    /// Text alignment inside a zone.
    /// </summary>
    public enum AlignmentType
    {
        Left = 0,
        /// <summary>
        /// Center is declared further down, and C# allows that, so this equals 3. CENTER and
        /// Centered resolve to 3 the same way.
        /// </summary>
        AlignCenter = Center,
        AlignLeft = Left,
        AlignMiddle = 1,
        /// <summary>
        /// Equals 12, the same as Right.
        /// </summary>
        AlignRight = Right,
        CC = 2,
        CENTER = Center,
        Center = 3,
        CenterCenter = 4,
        CenterLeft = 5,
        CenterMiddle = 6,
        Centered = Center,
        LEFT = Left,
        LeftBottom = 7,
        LeftCenter = 8,
        LeftMiddle = 9,
        MiddleCenter = 10,
        MiddleLeft = 11,
        Right = 12,
        RightBottom = 13,
        RightMiddle = 14,
        TopDefault = 15,
        eLeftHorizontal = 16
    }
}
