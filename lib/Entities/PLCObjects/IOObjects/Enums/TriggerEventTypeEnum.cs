namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums
{
    /// <summary>
    /// Edge of an input that triggers an event task.
    /// </summary>
    public enum TriggerEventTypeEnum
    {
        /// <summary>No event.</summary>
        NotUsed = 0,
        /// <summary>No event.</summary>
        None = NotUsed,
        /// <summary>No event.</summary>
        NONE = NotUsed,
        /// <summary>No event.</summary>
        none = NotUsed,
        /// <summary>Rising edge.</summary>
        Rising = 1,
        /// <summary>Falling edge.</summary>
        Falling = 2,
        /// <summary>Both edges.</summary>
        Any = 3,
        /// <summary>Event from the block.</summary>
        Event = 4,
        /// <summary>Deactivation of the block.</summary>
        Deactivation = 5
    }
}
