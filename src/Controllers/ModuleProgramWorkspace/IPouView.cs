using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// Program editor view with confirmation dialogs and focus queries.
    /// </summary>
    public interface IPouView : ICommonView
    {
        /// <summary>
        /// Inform the program view that it should confirm increase of column count for conversion 
        /// </summary>
        /// <param name="minColumn">The minimum column count needed to display correctly</param>
        /// <returns>True if the user accept increase of column false otherwise</returns>
        bool ConfirmIncreaseColumnCountForConversion(int minColumn);

        /// <summary>
        /// Tells whether this view has focus for the given copy type, so copy and paste go to the
        /// focused view.
        /// </summary>
        bool HasFocus(CopyType copyType);
    }
}
