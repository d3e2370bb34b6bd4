using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonHelper
{
    /// <summary>
    /// Converts temperatures between Kelvin, degrees Celsius and degrees Fahrenheit.
    /// </summary>
    public static class TemperatureConversionHelper
    {
        private const double KelvinAtZeroCelsius = 273.15;

        /// <summary>
        /// Converts Kelvin to degrees Celsius.
        /// </summary>
        public static double ConvertKelvinToCelcius(double kelvin)
        {
            return kelvin - KelvinAtZeroCelsius;
        }

        /// <summary>
        /// Converts whole Kelvin to whole degrees Celsius (rounded).
        /// </summary>
        public static int ConvertKelvinToCelcius(int kelvin)
        {
            return (int)Math.Round(ConvertKelvinToCelcius((double)kelvin));
        }

        /// <summary>
        /// Converts Kelvin to degrees Fahrenheit.
        /// </summary>
        public static double ConvertKelvinToFahrenheit(double kelvin)
        {
            return ConvertCelciusToFahrenheit(ConvertKelvinToCelcius(kelvin));
        }

        /// <summary>
        /// Converts degrees Celsius to degrees Fahrenheit.
        /// </summary>
        public static double ConvertCelciusToFahrenheit(double celsius)
        {
            return celsius * 9.0 / 5.0 + 32.0;
        }

        /// <summary>
        /// Converts a temperature from one unit to another; a unit of None leaves the value as it is.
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
                    kelvin = temperature + KelvinAtZeroCelsius;
                    break;
                case TemperatureUnit.Fahrenheit:
                    kelvin = (temperature - 32.0) * 5.0 / 9.0 + KelvinAtZeroCelsius;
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
