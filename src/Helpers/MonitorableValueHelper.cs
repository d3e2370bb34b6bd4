using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Tools;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    /// <summary>
    /// Puts the values read from the controller into the properties of the monitored objects: the
    /// property a single object names, or the property of a function block marked with the
    /// <see cref="MonitorableAttribute"/> of the parameter.
    /// </summary>
    public static class MonitorableValueHelper
    {
        /// <summary>
        /// Gets the <see cref="MonitorableAttribute"/> of the function block property that holds the
        /// parameter named by the descriptor ("%TM0.V"), or null when there is none.
        /// </summary>
        /// <param name="plcObject">The function block.</param>
        /// <param name="descriptor">The descriptor of the parameter.</param>
        public static MonitorableAttribute GetMonitorableAttribute(object plcObject, string descriptor)
        {
            var property = FindParameterProperty(plcObject, descriptor);
            return property == null ? null : property.GetCustomAttribute<MonitorableAttribute>();
        }

        /// <summary>
        /// Sets the value of a monitored single object (the property its
        /// <see cref="IMonitorableSingleObject.MonitorableObjectPropertyName"/> names).
        /// </summary>
        /// <param name="plcObject">The object.</param>
        /// <param name="value">The value read, as text.</param>
        /// <returns>True when the property took a new value.</returns>
        public static bool SetMonitorablePropertyValue(object plcObject, string value)
        {
            var singleObject = plcObject as IMonitorableSingleObject;
            if (singleObject == null || string.IsNullOrEmpty(singleObject.MonitorableObjectPropertyName))
            {
                return false;
            }
            return SetValue(plcObject, plcObject.GetType().GetProperty(singleObject.MonitorableObjectPropertyName), value);
        }

        /// <summary>
        /// Sets the value of the parameter of a monitored function block named by the descriptor.
        /// </summary>
        /// <param name="plcObject">The function block.</param>
        /// <param name="descriptor">The descriptor of the parameter ("%TM0.V").</param>
        /// <param name="value">The value read, as text.</param>
        /// <returns>True when the property took a new value.</returns>
        public static bool SetMonitorablePropertyValue(object plcObject, string descriptor, string value)
        {
            return SetValue(plcObject, FindParameterProperty(plcObject, descriptor), value);
        }

        private static PropertyInfo FindParameterProperty(object plcObject, string descriptor)
        {
            if (plcObject == null || string.IsNullOrEmpty(descriptor))
            {
                return null;
            }
            var parameterName = descriptor.Substring(descriptor.LastIndexOf('.') + 1);
            return plcObject.GetType().GetProperties().FirstOrDefault(property =>
            {
                var attribute = property.GetCustomAttribute<MonitorableAttribute>();
                return attribute != null && string.Equals(attribute.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase);
            });
        }

        private static bool SetValue(object target, PropertyInfo property, string value)
        {
            if (property == null || !property.CanWrite)
            {
                return false;
            }
            object newValue;
            try
            {
                if (property.PropertyType == typeof(string))
                {
                    newValue = value;
                }
                else if ((Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType) == typeof(bool) && (value == "0" || value == "1"))
                {
                    // Bits come from the controller as 0 or 1.
                    newValue = value == "1";
                }
                else
                {
                    newValue = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value);
                }
            }
            catch (Exception)
            {
                // A value the property's type can't hold (such as "invalid") leaves the property as it is.
                return false;
            }
            if (Equals(property.GetValue(target, null), newValue))
            {
                return false;
            }
            property.SetValue(target, newValue, null);
            return true;
        }
    }
}
