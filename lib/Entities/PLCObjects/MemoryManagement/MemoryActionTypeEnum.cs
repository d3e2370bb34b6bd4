namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.MemoryManagement
{
    /// <summary>
    /// Action on the controller's memory or its SD card.
    /// </summary>
    public enum MemoryActionTypeEnum
    {
        /// <summary>Backup.</summary>
        Backup = 0,
        /// <summary>Restore.</summary>
        Restore = 1,
        /// <summary>CreateImage.</summary>
        CreateImage = 2,
        /// <summary>ReadImage.</summary>
        ReadImage = 3,
        /// <summary>TrashArchive.</summary>
        TrashArchive = 4
    }
}
