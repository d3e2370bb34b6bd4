using System;
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Tools;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects
{
    /// <summary>
    /// A memory float (%MF); its value is known while monitoring.
    /// </summary>
    [Serializable]
    public class MemoryFloat : MemoryObject, IMonitorableSingleObject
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

        /// <summary>
        /// Sets the monitored value from the controller's text, the float's 32 bits as integer text; returns whether
        /// the value changed.
        /// </summary>
        public override bool SetMonitorablePropertyValue(string value)
        {
            return base.SetMonitorablePropertyValue(FloatFromBits(value));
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
