namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.CrossReferences
{
    /// <summary>
    /// Interface for Cross References view
    /// </summary>
    public interface ICrossReferencesView
    {
        /// <summary>
        /// Show cross-references for the specified element
        /// </summary>
        /// <param name="elementToSearch">Element to search</param>
        void ShowCrossReferences(string elementToSearch);

        /// <summary>
        /// Notify incorrect symbol to user
        /// </summary>
        /// <param name="symbol">Current symbol invalid (or blank)</param>
        void NotifyIncorrectSymbol(string symbol);
    }
}
