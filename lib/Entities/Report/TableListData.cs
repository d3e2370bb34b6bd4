namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// One row of a report table: the table's columns are bound by name to the row's public properties.
    /// </summary>
    public abstract class TableListData
    {
    }
}
