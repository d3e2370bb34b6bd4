using System;
using System.Collections;
using System.Linq;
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

        /// <summary>
        /// Gets whether the configuration of <paramref name="target"/> (every stored, settable
        /// property but address, index, symbol and comment) is that of a new block of its type.
        /// </summary>
        public static bool IsDefault(BasePlcObject target)
        {
            object fresh = Activator.CreateInstance(target.GetType());
            return ConfigurationProperties(target.GetType()).All(p => SameValue(p.GetValue(target, null), p.GetValue(fresh, null), 0));
        }

        private static System.Collections.Generic.IEnumerable<PropertyInfo> ConfigurationProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                       .Where(p => p.CanRead && p.CanWrite && p.GetSetMethod() != null
                                   && p.GetIndexParameters().Length == 0
                                   && !p.IsDefined(typeof(XmlIgnoreAttribute), true)
                                   && p.Name != "Address" && p.Name != "Index"
                                   && p.Name != "Symbol" && p.Name != "Comment");
        }

        private static bool SameValue(object first, object second, int depth)
        {
            var parameter = first as IFunctionBlockParameterElement;
            if (parameter != null)
            {
                var other = second as IFunctionBlockParameterElement;
                return other != null && Equals(parameter.Value, other.Value);
            }

            if (first == null || second == null || first is string || first.GetType().IsValueType || depth > 3)
            {
                return Equals(first, second);
            }

            var firstItems = first as IEnumerable;
            var secondItems = second as IEnumerable;
            if (firstItems != null && secondItems != null)
            {
                var left = firstItems.Cast<object>().ToList();
                var right = secondItems.Cast<object>().ToList();
                return left.Count == right.Count && left.Zip(right, (a, b) => SameValue(a, b, depth + 1)).All(same => same);
            }

            return first.GetType() == second.GetType()
                   && ConfigurationProperties(first.GetType()).All(p => SameValue(p.GetValue(first, null), p.GetValue(second, null), depth + 1));
        }
    }
}
