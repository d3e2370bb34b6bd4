using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonHelper
{
    /// <summary>
    /// Questions about the members of loosely typed objects.
    /// </summary>
    public static class ReflectionHelper
    {
        /// <summary>
        /// True when the object has a property of the given name: a key of a dynamic object (ExpandoObject) or a public property.
        /// </summary>
        public static bool IsPropertyExist(object item, string name)
        {
            if (item == null)
            {
                return false;
            }
            var dictionary = item as IDictionary<string, object>;
            if (dictionary != null)
            {
                return dictionary.ContainsKey(name);
            }
            return item.GetType().GetProperty(name) != null;
        }
    }
}
