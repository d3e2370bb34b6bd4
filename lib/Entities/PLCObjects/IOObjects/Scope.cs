using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects
{
    /// <summary>
    /// A scope of an analog channel type: the range of its values and, for thermistors, the curve coefficients.
    /// </summary>
    public class Scope
    {
        /// <summary>
        /// The name of the scope in the catalogue.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The value the configuration stores for this scope.
        /// </summary>
        public DynamiqueEnumType ValueScope { get; set; }

        /// <summary>
        /// The lowest value the user may set.
        /// </summary>
        public int Minimum { get; set; }

        /// <summary>
        /// The highest value the user may set.
        /// </summary>
        public int Maximum { get; set; }

        /// <summary>
        /// The minimum given to a new channel.
        /// </summary>
        public int DefaultMinimum { get; set; }

        /// <summary>
        /// The maximum given to a new channel.
        /// </summary>
        public int DefaultMaximum { get; set; }

        /// <summary>
        /// Tells whether the user may change the minimum and maximum.
        /// </summary>
        public bool Changeable { get; set; }

        /// <summary>
        /// Thermistor curve: first temperature.
        /// </summary>
        public double T1Value { get; set; }

        /// <summary>
        /// Thermistor curve: second temperature.
        /// </summary>
        public double T2Value { get; set; }

        /// <summary>
        /// Thermistor curve: reference temperature.
        /// </summary>
        public double TValue { get; set; }

        /// <summary>
        /// Thermistor curve: resistance at the reference temperature.
        /// </summary>
        public double RValue { get; set; }

        /// <summary>
        /// Thermistor curve: resistance at the first temperature.
        /// </summary>
        public double R1Value { get; set; }

        /// <summary>
        /// Thermistor curve: resistance at the second temperature.
        /// </summary>
        public double R2Value { get; set; }

        /// <summary>
        /// Thermistor curve: the B coefficient.
        /// </summary>
        public double BValue { get; set; }

        /// <summary>
        /// Gets the number of the scope (that of <see cref="ValueScope"/>).
        /// </summary>
        public int Value
        {
            get { return ValueScope != null ? ValueScope.Value : 0; }
        }
    }
}
