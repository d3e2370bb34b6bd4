namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.MemoryManagement
{
    /// <summary>
    /// Where a memory file is kept.
    /// </summary>
    public enum LocationFileTypeEnum
    {
        /// <summary>Sdcard.</summary>
        Sdcard = 0,
        /// <summary>Sdcard.</summary>
        SDcard = Sdcard,
        /// <summary>Image.</summary>
        Image = 1
    }
}
