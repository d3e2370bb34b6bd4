using System;
using JaldeMex.Automation.SoMachineBasic.LanguageModel;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Tools
{
    /// <summary>
    /// Marks the property of a monitored function block that holds the value of one of its parameters
    /// read from the controller.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class MonitorableAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorableAttribute"/> class.
        /// </summary>
        /// <param name="parameterName">The name of the parameter (the part after the dot of its descriptor, "V" in "%TM0.V").</param>
        /// <param name="typeClass">The type of the parameter.</param>
        public MonitorableAttribute(string parameterName, TypeClass typeClass)
        {
            ParameterName = parameterName;
            TypeClass = typeClass;
        }

        /// <summary>
        /// Gets the name of the parameter.
        /// </summary>
        public string ParameterName { get; private set; }

        /// <summary>
        /// Gets the type of the parameter.
        /// </summary>
        public TypeClass TypeClass { get; private set; }
    }
}
