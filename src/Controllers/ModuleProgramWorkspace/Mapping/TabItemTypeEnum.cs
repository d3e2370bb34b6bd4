namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping
{
    /// <summary>
    /// Available tab item type in explorer
    /// </summary>
    public enum TabItemTypeEnum
    {
        /// <summary>
        /// Tools items
        /// </summary>
        Tools,

        /// <summary>
        /// Tasks item
        /// </summary>
        Task
    }
}
