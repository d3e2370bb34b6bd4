namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models
{
    /// <summary>
    /// Static class for holding grammar bounds
    /// </summary>
    public static class BoundsValues
    {
        /// <summary>
        /// Min value for integer
        /// </summary>
        public const int MinInt = -32768;

        /// <summary>
        /// Max value for integer&words
        /// </summary>
        public const int MaxInt = 32767;

        /// <summary>
        /// Min value for positive integer
        /// </summary>
        public const int MinPositiveInt = 0;

        /// <summary>
        /// Max value for positive integer
        /// </summary>
        public const int MaxPositiveInt = 65535;

        /// <summary>
        /// Min value for Dint
        /// </summary>
        public const int MinDInt = -2147483648;

        /// <summary>
        /// Max value for Dint&Dword
        /// </summary>
        public const int MaxDInt = 2147483647;

        /// <summary>
        /// Min value for positive DInt
        /// </summary>
        public const int MinPositiveDInt = 0;

        /// <summary>
        /// Max value for positive DInt
        /// </summary>
        public const uint MaxPositiveDInt = 4294967295;

        /// <summary>
        /// Min value for float
        /// </summary>
        public const float MinFloat = -3.402823E+38f;

        /// <summary>
        /// Max value for floar
        /// </summary>
        public const float MaxFloat = 3.402823E+38f;

        /// <summary>
        /// Max negative float
        /// </summary>
        public const float MaxNegativeFloat = -1.175494E-38f;

        /// <summary>
        /// Min positive float
        /// </summary>
        public const float MinPositiveFloat = 1.175494E-38f;
    }
}
