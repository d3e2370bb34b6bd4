using System;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore
{
    /// <summary>
    /// Gives an enum member the string that stands for it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class StringEnumValueAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StringEnumValueAttribute"/> class.
        /// </summary>
        /// <param name="value">The string of the member.</param>
        public StringEnumValueAttribute(string value)
        {
            Value = value;
        }

        /// <summary>
        /// Gets the string of the member.
        /// </summary>
        public string Value { get; }
    }
}
