namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace
{
    /// <summary>
    /// Resize handles of an element in the designer: the four corners, clockwise from the top-left
    /// (see DisplayGraphicsBaseViewModel.ResizeObjet), then the handles a scroll panel adds.
    /// </summary>
    public enum HandleNum
    {
        TopLeft = 1,
        TopRight = 2,
        BottomRight = 3,
        BottomLeft = 4,
        Middle = 5,
        Bottom = 6
    }
}
