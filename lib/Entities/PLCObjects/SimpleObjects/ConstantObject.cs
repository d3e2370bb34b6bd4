using System;
using System.Reflection;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects
{
    /// <summary>
    /// Base of the constants (%KW, %KD, %KF).
    /// </summary>
    [Serializable]
    public abstract class ConstantObject : EqUsedSupportObject
    {
        /// <summary>
        /// Gets the value of a property by its name (default when the object has none).
        /// </summary>
        public T GetPropertyValue<T>(string propertyName)
        {
            PropertyInfo property = GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
            if (property == null)
            {
                return default(T);
            }

            object value = property.GetValue(this, null);
            return value is T ? (T)value : (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets whether the constant changed since the project was last compiled.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool Dirty
        {
            get { return IsLocalDirty; }
        }

        /// <summary>
        /// A constant with a value is a configured constant.
        /// </summary>
        public override bool IsConfigurationByDefault()
        {
            object value = GetPropertyValue<object>("Value");
            return value == null || Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture) == 0d;
        }
    }
}
