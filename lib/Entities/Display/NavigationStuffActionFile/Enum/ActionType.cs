/*
 * Numbers the kinds of action an event can run; its 24 names share 16 values, so aliases compare
 * equal.
 */
namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum
{
    /// <summary>
    /// Kind of action run by an event.
    /// </summary>
    public enum ActionType
    {
        ActionNone = 0,
        Action = 1,
        AlarmVisu = 2,
        Batch = 3,
        Call = 4,
        Change = 5,
        Command = 6,
        /// <summary>
        /// Function, PerformFunction, eFunction and function are all other names for this 7.
        /// </summary>
        FUNCTION = 7,
        Function = FUNCTION,
        /// <summary>
        /// Navigation is declared below, which C# allows; GoTo, KP_Navigation, Open and
        /// eNavigateNoReturn all equal its 12.
        /// </summary>
        GoTo = Navigation,
        KP_Instruction = 9,
        KP_Navigation = Navigation,
        Login = 11,
        Navigation = 12,
        Open = Navigation,
        PerformFunction = FUNCTION,
        SetModuleDisplayActiveDisplayPageView = 15,
        SetVariable = 16,
        Standard = 17,
        StuffKeys = 18,
        UpdateVariable = 19,
        eFunction = FUNCTION,
        eNavigateNoReturn = Navigation,
        function = FUNCTION
    }
}
