/*
 * Supplies a description attribute whose text is a resource key, translated on the first read of
 * Description. It reads the static ResourceManager and Culture properties of the given resource
 * type through reflection and replaces the stored key with the string found for it.
 */
using System;
using System.Resources;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace JaldeMex.Automation.SoMachineBasic.Business.Attributes
{
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
    public sealed class LocalizableDescriptionAttribute : DescriptionAttribute
    {
        private readonly Type _resourcesType;
        /// <summary>
        /// Set on the first Description read, before the lookup, so the lookup runs at most once
        /// and later reads return the cached text in whatever culture was in force then.
        /// </summary>
        private bool _isLocalized;

        public LocalizableDescriptionAttribute(string description, Type resourcesType)
            : base(description)
        {
            _resourcesType = resourcesType;
        }

        public override String Description
        {
            get
            {
                if (!_isLocalized)
                {
                    // Non-public static properties are searched too; a value of another type
                    // becomes null through the as cast.
                    ResourceManager resourceManager = _resourcesType.InvokeMember("ResourceManager", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetProperty, null, null, new object[] { }, System.Globalization.CultureInfo.InvariantCulture) as ResourceManager;
                    System.Globalization.CultureInfo cultureInfo = _resourcesType.InvokeMember("Culture", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetProperty, null, null, new object[] { }, System.Globalization.CultureInfo.InvariantCulture) as System.Globalization.CultureInfo;

                    _isLocalized = true;
                    if (resourceManager != null)
                    {
                        // Without a resource manager, the key itself stays as the description.
                        DescriptionValue = resourceManager.GetString(DescriptionValue, cultureInfo);
                    }
                }
                return DescriptionValue;
            }
        } 
    }
}
