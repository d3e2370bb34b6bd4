namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum
{
    /// <summary>
    /// Kind of graph drawn by a value graph.
    /// </summary>
    public enum Graph
    {
        BarGraph = 0,
        Analog = 1,
        Bar = BarGraph,
        Bargraph = BarGraph,
        Horizontal = 2,
        Logic = 3,
        VuMeter = 4
    }
}
