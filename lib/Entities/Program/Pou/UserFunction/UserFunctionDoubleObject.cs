using System;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction
{
    /// <summary>
    /// A user function object holding a 32-bit double word.
    /// </summary>
    [Serializable]
    public class UserFunctionDoubleObject : UserFunctionObject
    {
        private int? _value;

        /// <summary>
        /// Gets or sets the value (known while monitoring; not saved with the project).
        /// </summary>
        [XmlIgnore]
        public int? Value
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

        /// <summary>Compiled type: 32-bit double word.</summary>
        public override UserFunctionObjectCompiledType CompiledType
        {
            get { return UserFunctionObjectCompiledType.DoubleWord; }
        }
    }
}
