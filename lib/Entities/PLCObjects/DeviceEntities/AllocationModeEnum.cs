namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities
{
    /// <summary>
    /// How the objects of a family are allocated: all of them automatically, or a fixed (forced) count.
    /// </summary>
    public enum AllocationModeEnum
    {
        /// <summary>Objects are allocated automatically.</summary>
        Automatic = 0,
        /// <summary>Objects are allocated automatically.</summary>
        AUTOMATIC_ALLOCATION = Automatic,
        /// <summary>Objects are allocated automatically.</summary>
        Automatique = Automatic,
        /// <summary>Objects are allocated automatically.</summary>
        DEVICE_OBJECT_ALLOCATION_MODE_AUTOMATIC = Automatic,
        /// <summary>A fixed count of objects is allocated.</summary>
        Forced = 1,
        /// <summary>A fixed count of objects is allocated.</summary>
        FORCED = Forced,
        /// <summary>A fixed count of objects is allocated.</summary>
        Fixed = Forced,
        /// <summary>A fixed count of objects is allocated.</summary>
        Force = Forced,
        /// <summary>A fixed count of objects is allocated.</summary>
        Forcing = Forced,
        /// <summary>A fixed count of objects is allocated.</summary>
        MANUAL_ALLOCATION = Forced
    }
}
