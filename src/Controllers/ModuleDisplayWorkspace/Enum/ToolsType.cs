namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum
{
    /// <summary>
    /// This enum regroup all tools used in graphic toolbar
    /// </summary>
    public enum ToolsType
    {
        /// <summary>
        /// None is the default value, so an unset tool field means no tool is active.
        /// </summary>
        None,
        Delete,
        HorizontalLine,
        VerticalLine,
        Rectangle,
        TextBox,
        IO,
        Memory,
        Content,
        VuMeter,
        BarGraph,
        Scroll,
        Message,
        /// <summary>
        /// RenamePage and RenameBtn act on page and button names rather than drawing a shape.
        /// </summary>
        RenamePage,
        RenameBtn
    }
}
