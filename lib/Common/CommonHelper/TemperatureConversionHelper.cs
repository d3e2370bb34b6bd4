namespace JaldeMex.Automation.SoMachineBasic.Common.CommonHelper
{
    /// <summary>
    /// Conversions between temperature units.
    /// </summary>
    public static class TemperatureConversionHelper
    {
        /// <summary>
        /// Converts a temperature in kelvin to degrees Celsius (298.15 K gives 25 °C).
        /// </summary>
        public static double ConvertKelvinToCelcius(double kelvin)
        {
            return kelvin - 273.15;
        }
    }
}
