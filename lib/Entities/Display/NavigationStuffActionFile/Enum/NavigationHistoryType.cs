/*
 * Numbers how a navigation treats the page history, 0 to 35, with one value per name and no
 * aliases.
 */
namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum
{
    /// <summary>
    /// How a navigation changes the page history.
    /// </summary>
    public enum NavigationHistoryType
    {
        /// <summary>
        /// None (0) is the default and differs from NONE (21); likewise BACK (3) differs from Back
        /// (4), so compare by value, never by name with case ignored.
        /// </summary>
        None = 0,
        Add = 1,
        AddHistory = 2,
        BACK = 3,
        Back = 4,
        BackHistory = 5,
        BackReturnLastPage = 6,
        Backward = 7,
        BlockHistory = 8,
        Clear = 9,
        CloseAndGoOnTopPage = 10,
        Current = 11,
        CurrentPageInHistory = 12,
        DELETE_ALL = 13,
        Delete = 14,
        FilterHistory = 15,
        GoEditPage = 16,
        GoPrevious = 17,
        Initial = 18,
        Keep = 19,
        MoveBack = 20,
        NONE = 21,
        NewHistory = 22,
        NoHistory = 23,
        Pop = 24,
        Previous = 25,
        PreviousHistory = 26,
        RESET = 27,
        Remove = 28,
        RemovePreviousEntry = 29,
        Replace = 30,
        Rrl = 31,
        Standard = 32,
        StoreHistory = 33,
        Top = 34,
        Without = 35
    }
}
