namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects
{
    /// <summary>
    /// Unit of a temperature channel.
    /// </summary>
    public enum TemperatureUnit
    {
        /// <summary>No unit.</summary>
        None = 0,
        /// <summary>Degrees Celsius.</summary>
        Celsius = 1,
        /// <summary>Degrees Fahrenheit.</summary>
        Fahrenheit = 2,
        /// <summary>Kelvin.</summary>
        Kelvin = 3
    }
}
