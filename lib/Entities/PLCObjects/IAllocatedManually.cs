namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects
{
    /// <summary>
    /// Marks a PLC object whose address the user allocates: a program may use it only when its address
    /// exists and is allocated.
    /// </summary>
    public interface IAllocatedManually
    {
    }
}
