/*
 * Extension that picks the text shown for a display label, translating prefixed names when the
 * current project enables multilingual support.
 */
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources.Display;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using System;
using System.Diagnostics.CodeAnalysis;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils
{
    public static class DisplayExtension
    {
        internal static readonly string LabelPrefix = "X#";
        internal static readonly string UserLabelPrefix = "C#";

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Template Code")]
        public static string GetDisplayedText(this Label label)
        {
            string result = label.Name;
            // Without a display configuration, or with multilingual support off, the raw name is
            // returned unchanged.
            if (null != SoMachineBasicContext.Instance.CurrentProject.DisplayConfiguration &&
                Convert.ToBoolean(SoMachineBasicContext.Instance.CurrentProject.DisplayConfiguration.MultilingualSupport))
            {
                if (label.Name.StartsWith(LabelPrefix))
                {
                    string labelWithoutPrefix = label.Name.Substring(LabelPrefix.Length);
                    // A name like "X#Start" looks up the resource key "Start";
                    // ResourceManager.GetString gives null when the key is missing.
                    result = LocalizedDisplayLabel.ResourceManager.GetString(labelWithoutPrefix);
                }
                else if (label.Name.StartsWith(UserLabelPrefix))
                {
                    // User labels such as "C#Pump" display as "Pump"; names with neither prefix
                    // stay as they are.
                    result = label.Name.Substring(UserLabelPrefix.Length);
                }
            }

            return result;
        }
    }
}
