using System;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction
{
    /// <summary>
    /// A user function object holding a 32-bit float.
    /// </summary>
    [Serializable]
    public class UserFunctionFloatObject : UserFunctionObject
    {
        private float? _value;

        /// <summary>
        /// Gets or sets the value (known while monitoring; not saved with the project).
        /// </summary>
        [XmlIgnore]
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

        /// <summary>Compiled type: 32-bit float.</summary>
        public override UserFunctionObjectCompiledType CompiledType
        {
            get { return UserFunctionObjectCompiledType.Float; }
        }

        /// <summary>
        /// Sets the monitored value from the controller's text, the float's 32 bits as integer text; returns whether
        /// the value changed.
        /// </summary>
        public override bool SetMonitorablePropertyValue(string value)
        {
            return base.SetMonitorablePropertyValue(MemoryFloat.FloatFromBits(value));
        }
    }
}
