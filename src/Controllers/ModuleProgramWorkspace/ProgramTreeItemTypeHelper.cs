using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using System;
using System.Diagnostics.CodeAnalysis;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// Provides utilities for converting between ProgramTreeItemType and its related entities.
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Reviewed.")]
    public static class ProgramTreeItemTypeHelper
    {
        /// <summary>
        /// Translates the specified item type to string.
        /// </summary>
        /// <param name="itemType">Type of the item.</param>
        /// <returns>Translated program title.</returns>
        public static string ToString(ProgramTreeItemType itemType)
        {
            // The string value attribute is the resource key, with the enum member name as
            // fallback.
            string key = StringEnum.GetStringValue(itemType);
            if (string.IsNullOrEmpty(key))
                key = Enum.GetName(itemType.GetType(), itemType);

            // The business resources are searched first, then the common ones.
            string strResult = LocalizationResources.ResourceManager.GetString(key,
                                                 System.Globalization.CultureInfo.CurrentUICulture) 
                                ?? JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.ResourceManager.GetString(key, System.Globalization.CultureInfo.CurrentUICulture);
            // With no translation found, the key itself is shown as the title.
            if (string.IsNullOrEmpty(strResult))
                return key;

            return strResult;
        }

        /// <summary>
        /// Try to get program program element type from tree item type.
        /// </summary>
        /// <param name="treeItemType">Tree item type</param>
        /// <param name="elementType">Program element type</param>
        /// <returns>Boolean value (true or false)</returns>
        public static bool TryGetProgramElementType(ProgramTreeItemType treeItemType, out ProgramElementTypes elementType)
        {
            // The mapping relies on both enums using identical member names; a member missing from
            // the target enum makes this return false.
            var programElementTypeName = Enum.GetName(typeof(ProgramTreeItemType), treeItemType);
            return Enum.TryParse(programElementTypeName, out elementType);
        }

        /// <summary>
        /// Try to get tree item type from program program element type.
        /// </summary>
        /// <param name="elementType">Program element type</param>
        /// <param name="treeItemType">Tree item type</param>
        /// <returns>Boolean value (true or false)</returns>
        public static bool TryGetTreeItemType(ProgramElementTypes elementType, out ProgramTreeItemType treeItemType)
        {
            // Same name-based mapping in reverse; an undefined value gives a null name, and
            // parsing then fails.
            var programElementTypeName = Enum.GetName(typeof(ProgramElementTypes), elementType);
            return Enum.TryParse(programElementTypeName, out treeItemType);
        }
    }
}
