namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// Finds the serial lines of a controller configuration.
    /// </summary>
    public static class SerialLineHelper
    {
        /// <summary>
        /// Gets the second serial line of the controller (its own, else that of a serial cartridge), null if none.
        /// </summary>
        public static SerialLineEntity GetSL2Entity(PlcEntity plcEntity)
        {
            return plcEntity != null ? plcEntity.GetSL2Entity() : null;
        }
    }
}
