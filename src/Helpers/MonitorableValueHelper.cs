using System;
using System.Linq;
using System.Reflection;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Tools;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    /// <summary>
    /// Puts the values read from the controller into the properties of the monitored objects: the
    /// property a single object names, or the property of a function block marked with the
    /// <see cref="MonitorableAttribute"/> of the parameter; quietly, as
    /// <see cref="BasePlcObject.SetValueRead"/> sets them (no write back, project left unchanged).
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
        /// <see cref="IMonitorableSingleObject.MonitorableObjectPropertyName"/> names) through its
        /// <see cref="BasePlcObject.SetMonitorablePropertyValue"/>, which a kind may override.
        /// </summary>
        /// <param name="plcObject">The object.</param>
        /// <param name="value">The value read, as text.</param>
        /// <returns>True when the property took a new value.</returns>
        public static bool SetMonitorablePropertyValue(object plcObject, string value)
        {
            var singleObject = plcObject as BasePlcObject;
            return singleObject is IMonitorableSingleObject && singleObject.SetMonitorablePropertyValue(value);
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
            var functionBlock = plcObject as BasePlcObject;
            return functionBlock != null && functionBlock.SetValueRead(FindParameterProperty(plcObject, descriptor), value);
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
    }
}
