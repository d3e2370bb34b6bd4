using System;
using System.Reflection;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore
{
    /// <summary>
    /// Reads the string that a <see cref="StringEnumValueAttribute"/> gives an enum member.
    /// </summary>
    public static class StringEnum
    {
        /// <summary>
        /// Gets the string of an enum member's <see cref="StringEnumValueAttribute"/>, or null when the
        /// member has none.
        /// </summary>
        /// <param name="value">The enum member.</param>
        public static string GetStringValue(this Enum value)
        {
            if (value == null)
            {
                return null;
            }
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field == null)
            {
                return null;
            }
            var attribute = (StringEnumValueAttribute)Attribute.GetCustomAttribute(field, typeof(StringEnumValueAttribute));
            return attribute == null ? null : attribute.Value;
        }
    }
}
