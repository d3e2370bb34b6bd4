/*
 * Picks the address computer for a project's management level: the indexed function block variant
 * when that level supports indexed function blocks, otherwise the original computer.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program.AddressComputation
{
    using Common.CommonCore.ManagementLevel;

    internal static class AddressComputerFactory
    {
        #region Methods

        public static UdfCompilatorAddressComputer BuildAddressComputer(ManagementLevel managementLevel)
        {
            if (Supports.SupportsIndexedFunctionBlocks(managementLevel)) return new IndexedFbSupportingAddressComputer();
            return new OriginalAddressComputer();
        }
        #endregion
    }
}
