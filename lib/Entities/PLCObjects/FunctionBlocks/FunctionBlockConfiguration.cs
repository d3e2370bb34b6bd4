using System;
using System.Reflection;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Copies the configuration of a function block to another block of the same type.
    /// </summary>
    internal static class FunctionBlockConfiguration
    {
        /// <summary>
        /// Gives <paramref name="target"/> the configuration of <paramref name="source"/>: every
        /// stored, settable property but address, index, symbol and comment, taken from a copy of
        /// the source so that no list is shared. A source of another type changes nothing.
        /// </summary>
        public static void Copy(BasePlcObject target, object source)
        {
            var cloneable = source as ICloneable;
            if (target == null || cloneable == null || ReferenceEquals(target, source) || !target.GetType().IsInstanceOfType(source))
            {
                return;
            }

            object copy = cloneable.Clone();
            foreach (PropertyInfo property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || !property.CanWrite || property.GetSetMethod() == null
                    || property.GetIndexParameters().Length > 0
                    || property.IsDefined(typeof(XmlIgnoreAttribute), true)
                    || property.Name == "Address" || property.Name == "Index"
                    || property.Name == "Symbol" || property.Name == "Comment")
                {
                    continue;
                }

                property.SetValue(target, property.GetValue(copy, null), null);
            }
        }
    }
}
