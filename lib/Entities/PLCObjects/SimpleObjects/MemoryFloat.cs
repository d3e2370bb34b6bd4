using System;
using System.Globalization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects
{
    /// <summary>
    /// A memory float (%MF); its value is known while monitoring.
    /// </summary>
    [Serializable]
    public class MemoryFloat : MemoryObject
    {
        private float? _value;

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public float? Value
        {
            get { return _value; }
            set
            {
                if (!Equals(_value, value))
                {
                    _value = value;
                    RaisePropertyChanged("Value");
                }
            }
        }

        /// <summary>Gets the float whose 32 bits the integer text holds, as invariant text that reads back the same
        /// float; empty text stays empty.</summary>
        internal static string FloatFromBits(string bits)
        {
            if (string.IsNullOrEmpty(bits))
            {
                return bits;
            }

            float value = BitConverter.ToSingle(BitConverter.GetBytes(int.Parse(bits, NumberStyles.Integer, CultureInfo.InvariantCulture)), 0);
            return value.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
