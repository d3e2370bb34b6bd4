using System;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonResources.Helpers
{
    /// <summary>
    /// Gives the localized text of an enum member.
    /// </summary>
    public static class EnumLocalizationHelper
    {
        /// <summary>
        /// Gets the localized text of an enum member: the resource named by its string value (or,
        /// without one, its name), then the resource under "enum" plus that name, else the name itself.
        /// </summary>
        /// <typeparam name="T">The enum type.</typeparam>
        /// <param name="value">The enum member.</param>
        public static string GetEnumMemberLocalization<T>(T value)
        {
            var enumValue = value as Enum;
            if (enumValue == null)
            {
                return value == null ? string.Empty : value.ToString();
            }
            string name = enumValue.GetStringValue();
            if (string.IsNullOrEmpty(name))
            {
                name = enumValue.ToString();
            }
            string localized = LocalizationResources.ResourceManager.GetString(name, LocalizationResources.Culture);
            if (string.IsNullOrEmpty(localized))
            {
                localized = LocalizationResources.ResourceManager.GetString("enum" + name, LocalizationResources.Culture);
            }
            return string.IsNullOrEmpty(localized) ? name : localized;
        }
    }
}
