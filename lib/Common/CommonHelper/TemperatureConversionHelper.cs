using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonHelper
{
    /// <summary>
    /// Conversions between temperature units.
    /// </summary>
    public static class TemperatureConversionHelper
    {
        private const double KelvinOffset = 273.15;

        /// <summary>
        /// Converts a temperature in kelvin to degrees Celsius (298.15 K gives 25 °C).
        /// </summary>
        public static double ConvertKelvinToCelcius(double kelvin)
        {
            return kelvin - KelvinOffset;
        }

        /// <summary>
        /// Converts a temperature in kelvin to degrees Fahrenheit (273.15 K gives 32 °F).
        /// </summary>
        public static double ConvertKelvinToFahrenheit(double kelvin)
        {
            return ConvertCelciusToFahrenheit(ConvertKelvinToCelcius(kelvin));
        }

        /// <summary>
        /// Converts a temperature in degrees Celsius to degrees Fahrenheit (100 °C gives 212 °F).
        /// </summary>
        public static double ConvertCelciusToFahrenheit(double celsius)
        {
            return (celsius * 9.0 / 5.0) + 32.0;
        }

        /// <summary>
        /// Converts a temperature from one unit to another; <see cref="TemperatureUnit.None"/> leaves
        /// the value as it is.
        /// </summary>
        public static double ConvertTemperature(double temperature, TemperatureUnit fromUnit, TemperatureUnit toUnit)
        {
            if (fromUnit == toUnit || fromUnit == TemperatureUnit.None || toUnit == TemperatureUnit.None)
            {
                return temperature;
            }

            double kelvin;
            switch (fromUnit)
            {
                case TemperatureUnit.Celsius:
                    kelvin = temperature + KelvinOffset;
                    break;
                case TemperatureUnit.Fahrenheit:
                    kelvin = ((temperature - 32.0) * 5.0 / 9.0) + KelvinOffset;
                    break;
                default:
                    kelvin = temperature;
                    break;
            }

            switch (toUnit)
            {
                case TemperatureUnit.Celsius:
                    return ConvertKelvinToCelcius(kelvin);
                case TemperatureUnit.Fahrenheit:
                    return ConvertKelvinToFahrenheit(kelvin);
                default:
                    return kelvin;
            }
        }
    }
}
