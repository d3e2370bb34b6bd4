/*
 * Names the views the program workspace can show, from the debug and watch list views to the logic
 * view.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    public enum WorkspaceViewType
    {
        Debug,
        WatchList,
        Mapping,
        MemoryWord,
        ConstantWord,
        TaskFast,
        TaskMast,
        CpuBehavior,
        CrossReferences,
        Symbols,
        MemoryConsumption,
        UserFunction,
        UserFunctionBlock,
        ElementProperties,
        /// <summary>
        /// None comes second to last, so its value is 14 and Logic is 15; a default
        /// WorkspaceViewType is Debug (0), not None.
        /// </summary>
        None,

        /// <summary>
        /// The logic (program) view.
        /// </summary>
        Logic,
    }
}
