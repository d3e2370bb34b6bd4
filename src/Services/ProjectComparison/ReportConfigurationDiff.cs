/*
 * Holds one compared configuration property pair for a report, with its comparison status, and
 * masks password values before storing them. Both sides go through the same masking step in the
 * constructor, but only the target side is told whether the status is Replace.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.ProjectComparison
{
    public class ReportConfigurationDiff
    {
        public ConfigurationDatas ConfigurationSource { get; private set;}
        public ConfigurationDatas ConfigurationTarget { get; private set; }
        public DiffResultSpanStatus Status { get; private set; }

        public ReportConfigurationDiff(ConfigurationDatas configurationSource , ConfigurationDatas configurationTarget, DiffResultSpanStatus status)
        {
            // The source is never treated as a replacement, so a masked source password is always
            // exactly 32 asterisks.
            ConfigurationSource = TreatConfigurationDatas(configurationSource, false);
            ConfigurationTarget = TreatConfigurationDatas(configurationTarget, status == DiffResultSpanStatus.Replace);
            Status = status;
        }

        /// <summary>
        /// Returns the input object unchanged unless its property name matches one of the three
        /// password labels and its value is non-empty; in that case it returns a new object with
        /// the same name and a masked value.
        /// </summary>
        private ConfigurationDatas TreatConfigurationDatas(ConfigurationDatas datas, bool isReplace)
        {
            if (datas.ConfigurationPropertyName == JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.lblReadPassword
                || datas.ConfigurationPropertyName == JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.lblWritePassword
                || datas.ConfigurationPropertyName == JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.lblModificationPassword)
            {
                if (!string.IsNullOrEmpty(datas.ConfigurationPropertyValue))
                {
                    var newDatas = new string('*', 32);
                    // For a Replace target the mask gets a trailing space, e.g. 32 asterisks plus
                    // one space, so the masked source and target texts still differ.
                    if (isReplace)
                        newDatas += " ";

                    return new ConfigurationDatas(datas.ConfigurationPropertyName, newDatas);
                }
            }

            return datas;

        }
    }
}
