/*
 * Turns pulse generator, project and display data into lists of key/value entries, grouped under
 * hardware tree item, program tree item or display report type keys. Each builder first registers
 * an empty list under its key, then appends one ConfigurationObjectContext per object. That
 * context is keyed by the object's position or index, or by -1 when the section holds a single set
 * of values. Property values come from report data, mostly through ReportRepositoryBase, and
 * usually only their KeyValueData entries are kept. Passwords enter the lists only through
 * Convert, which turns each into a checksum string, and the FormatsFilter overloads remove or
 * reorder report column formats.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.Configuration
{

    using System.Collections.Generic;
    using System.Linq;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
    using JaldeMex.Automation.SoMachineBasic.Business.Services.ProjectComparison;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;

    using ModuleDisplayWorkspace = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace;
    using ModuleProgramWorkspace = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;

    internal partial class ConfigurationExtractor : IConfigurationExtractor
    {
        #region Private Methods

        /// <summary>
        /// Build hardware text configuration
        /// </summary>
        /// <param name="configurationText">Configuration text</param>
        /// <param name="hardwareTreeItemType">Hardware tree item type</param>
        /// <param name="pulseTrainOutputs">Pulse train outputs</param>
        /// <param name="plcEntity">PLC entity</param>
        private static void BuildHardwareTextConfiguration(
            DeviceObjectsConfiguration configurationText,
            ConfigurationViewType hardwareTreeItemType,
            IEnumerable<PulseTrainOutput> pulseTrainOutputs,
            PlcEntity plcEntity)
        {
            // The empty list is registered before the loop so the indexer at the end of each
            // iteration finds it; with no pulse train outputs the key still maps to an empty list.
            configurationText.Add(hardwareTreeItemType, new List<ConfigurationObjectContext>());

            var repository = new ReportRepositoryBase();
            foreach (var pulseTrainOutput in pulseTrainOutputs)
            {
                var pulseTrainData = repository.GetPulseGeneratorData(pulseTrainOutput, plcEntity);

                // Only KeyValueData entries of the general properties become entries, and other
                // data kinds are dropped. The result is a mutable list so input and output entries
                // can be appended after it.
                var pulseTrainDatas = pulseTrainData.GetGeneralProperties().OfType<
                    JaldeMex.Automation.SoMachineBasic.Entities.Report.KeyValueData>().
                    Select(
                        keyValueData =>
                        new Services.ProjectComparison.ConfigurationDatas(keyValueData.Key, keyValueData.Value)).
                    ToList();

                // Each input adds two entries under the same name, address first and then type, so
                // the list can hold repeated keys and its order carries the pairing. For example,
                // an input named A at address X of type T yields (A, X) and then (A, T).
                foreach (var ptoIo in pulseTrainData.Inputs)
                {
                    pulseTrainDatas.Add(new ConfigurationDatas(ptoIo.Name, ptoIo.Address));
                    pulseTrainDatas.Add(new ConfigurationDatas(ptoIo.Name, ptoIo.Type));
                }

                // Outputs follow all inputs and are paired the same way.
                foreach (var ptoIo in pulseTrainData.Outputs)
                {
                    pulseTrainDatas.Add(new ConfigurationDatas(ptoIo.Name, ptoIo.Address));
                    pulseTrainDatas.Add(new ConfigurationDatas(ptoIo.Name, ptoIo.Type));
                }

                // The index comes from the BasePlcObject base, so each pulse train output must be
                // one or the cast throws InvalidCastException.
                configurationText[hardwareTreeItemType].Add(new ConfigurationObjectContext(((BasePlcObject)pulseTrainOutput).Index, pulseTrainDatas));
            }
        }

        /// <summary>
        /// Compute a checksum of the salted hash of a password
        /// </summary>
        /// <param name="active">Active value</param>
        /// <param name="str">Password</param>
        /// <returns>Checksum text, or an empty string when inactive or not set</returns>
        private static string Convert(bool active, System.Security.SecureString str)
        {
            // The password is decoded, hashed with EncryptSha256Salted, encoded as UTF-8 and
            // reduced to a CRC-16 whose number is returned as text, so only that checksum reaches
            // the configuration. When protection is inactive or the password is not set, the empty
            // string is returned and nothing is decoded.
            return active && JaldeMex.Automation.SoMachineBasic.Common.CommonHelper.SStringHelper.IsSet(
                str) ? JaldeMex.Automation.SoMachineBasic.Common.CommonUtility.FileVerification.CrcCalculator.ComputeCrc16(
                    System.Text.Encoding.UTF8.GetBytes(
                        JaldeMex.Automation.SoMachineBasic.Common.CommonUtility.Cryptography.EncryptionHelper.EncryptSha256Salted(
                            JaldeMex.Automation.SoMachineBasic.Common.CommonHelper.SStringHelper.Decode(str)))).ToString() : 
                            string.Empty;
        }

        /// <summary>
        /// Build global properties configuration
        /// </summary>
        /// <param name="configurationText">Configuration text</param>
        /// <param name="projectDescriptor">Project descriptor</param>
        private static void BuildGlobalPropertiesConfiguration(
            SoftwareObjectsConfiguration configurationText,
            Entities.ProjectDescriptor projectDescriptor)
        {
            // Management level and CPU behavior are wrapped in ReportBehaviorData to reuse its
            // ToValues list, and only the KeyValueData entries of that list are kept.
            var globalProperties = new JaldeMex.Automation.SoMachineBasic.Entities.Report.ReportBehaviorData(
                projectDescriptor.ManagementLevel,
                projectDescriptor.SoftwareConfiguration.CpuBehavior);

            var globalPropertieDatas = globalProperties.ToValues().OfType<
                JaldeMex.Automation.SoMachineBasic.Entities.Report.KeyValueData>().
                Select(
                    tableListData =>
                    new ConfigurationDatas(tableListData.Key, tableListData.Value)).
                ToList();
            
            // Protection entries follow in a fixed order: each flag as localized Yes or No, then
            // its password checksum. Application protection pairs with the read password, download
            // protection with the write password, and project protection with the modification
            // password.
            globalPropertieDatas.Add(
                new ConfigurationDatas(
                    JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.ApplicationProtectionTitle,
                    projectDescriptor.GlobalProperties.ApplicationProtection.Active
                        ? JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.Yes
                        : JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.No));
            // When application protection is off, Convert yields an empty string, so a disabled or
            // unset password still appears as an entry with an empty value rather than being left
            // out.
            var untraobjectPassword = Convert(
                projectDescriptor.GlobalProperties.ApplicationProtection.Active,
                projectDescriptor.GlobalProperties.ApplicationProtection.Password);
            // A null or empty result is stored as string.Empty.
            var encodeReadPassword = string.IsNullOrEmpty(untraobjectPassword) ? string.Empty : untraobjectPassword;
            globalPropertieDatas.Add(
                new ConfigurationDatas(
                    JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.lblReadPassword,
                    encodeReadPassword));
            globalPropertieDatas.Add(
                new ConfigurationDatas(
                    JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.ProtectDownloadTitle,
                    projectDescriptor.GlobalProperties.ApplicationProtection.DownloadActive
                        ? JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.Yes
                        : JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.No));
            var encodeDownloadPassword = Convert(
                projectDescriptor.GlobalProperties.ApplicationProtection.DownloadActive,
                projectDescriptor.GlobalProperties.ApplicationProtection.DownloadPassword);
            globalPropertieDatas.Add(
                new ConfigurationDatas(
                    JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.lblWritePassword,
                    encodeDownloadPassword));
            globalPropertieDatas.Add(
                new ConfigurationDatas(
                    JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.ProjectProtectionTitle,
                    projectDescriptor.GlobalProperties.ProjectProtection.Active
                        ? JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.Yes
                        : JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.No));
            var untraobjectModificationPassword = Convert(projectDescriptor.GlobalProperties.ProjectProtection.Active, projectDescriptor.GlobalProperties.ProjectProtection.Password);
            var encodeModificationPassword = string.IsNullOrEmpty(untraobjectModificationPassword) ? string.Empty : untraobjectModificationPassword;
            globalPropertieDatas.Add(
                new ConfigurationDatas(
                    JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.lblModificationPassword,
                    encodeModificationPassword));

            // All global entries form one object with index -1 under CpuBehavior, since they are a
            // single set of values rather than indexed items.
            configurationText.Add(
                ModuleProgramWorkspace.Mapping.ProgramTreeItemType.CpuBehavior,
                new List<ConfigurationObjectContext>());
            configurationText[ModuleProgramWorkspace.Mapping.ProgramTreeItemType.CpuBehavior].Add(
                new ConfigurationObjectContext(-1, globalPropertieDatas));
        }

        /// <summary>
        /// Build mast task configuration
        /// </summary>
        /// <param name="configurationText">Configuration text</param>
        /// <param name="mastTaskConfiguration">Mast task configuration</param>
        private static void BuildMasterTaskConfiguration(
            SoftwareObjectsConfiguration configurationText,
            JaldeMex.Automation.SoMachineBasic.Entities.Program.MastTaskConfiguration mastTaskConfiguration)
        {
            // The period is written with the invariant culture so its text does not depend on the
            // user's locale. In free-wheeling mode the period is shown as "-". For example,
            // periodic mode with a period of 20 gives (ScanMode, Periodic) and (Period, "20").
            configurationText.Add(
                ModuleProgramWorkspace.Mapping.ProgramTreeItemType.TaskMast,
                new List<ConfigurationObjectContext>());
            configurationText[ModuleProgramWorkspace.Mapping.ProgramTreeItemType.TaskMast].Add(
                new ConfigurationObjectContext(
                    -1,
                    new List<ConfigurationDatas>
                        {
                            new ConfigurationDatas(
                                JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.ScanMode,
                                mastTaskConfiguration.UsePeriodScanMode
                                    ? JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.Periodic
                                    : JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.FreeWheeling),
                            new ConfigurationDatas(
                                JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.Period,
                                mastTaskConfiguration.UsePeriodScanMode
                                    ? mastTaskConfiguration.PeriodScan.ToString(System.Globalization.CultureInfo.InvariantCulture)
                                    : "-")
                        }));
        }

        /// <summary>
        /// Build fast task configuration
        /// </summary>
        /// <param name="configurationText">Configuration text</param>
        /// <param name="fastTaskConfiguration">Fast task configuration</param>
        private void BuildFaskTaskConfiguration(
            SoftwareObjectsConfiguration configurationText,
            JaldeMex.Automation.SoMachineBasic.Entities.Program.FastTaskConfiguration fastTaskConfiguration)
        {
            // The fast task holds a single entry, its period in invariant-culture text, under
            // index -1.
            configurationText.Add(
                ModuleProgramWorkspace.Mapping.ProgramTreeItemType.TaskFast,
                new List<ConfigurationObjectContext>());
            configurationText[ModuleProgramWorkspace.Mapping.ProgramTreeItemType.TaskFast].Add(
                new ConfigurationObjectContext(
                    -1,
                    new List<ConfigurationDatas>
                        {
                            new ConfigurationDatas(
                                JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.Period,
                                fastTaskConfiguration.Period.ToString(System.Globalization.CultureInfo.InvariantCulture))
                        }));
        }

        /// <summary>
        /// Build display configuration
        /// </summary>
        /// <param name="displayConfiguration">Display configuration</param>
        /// <param name="projectDescriptor">Project descriptor</param>
        private static void BuildDisplayConfiguration(
            DisplayObjectsConfiguration displayConfiguration,
            Entities.ProjectDescriptor projectDescriptor)
        {
            // All four report keys are registered before the null check. A project without display
            // configuration therefore still yields the four keys, each with an empty list.
            displayConfiguration.Add(
                ModuleDisplayWorkspace.Enum.DisplayReportType.GeneralProperties,
                new List<ConfigurationObjectContext>());
            displayConfiguration.Add(
                ModuleDisplayWorkspace.Enum.DisplayReportType.Pages,
                new List<ConfigurationObjectContext>());
            displayConfiguration.Add(
                ModuleDisplayWorkspace.Enum.DisplayReportType.Alarms,
                new List<ConfigurationObjectContext>());
            displayConfiguration.Add(
                ModuleDisplayWorkspace.Enum.DisplayReportType.Labels,
                new List<ConfigurationObjectContext>());

            if (projectDescriptor.DisplayConfiguration != null)
            {
                // Each display section is read from the repository and appended by its own
                // builder; those builders index into the lists registered above.
                var repository = new ReportRepositoryBase();

                var displayGeneralProperties = repository.GetDisplayGeneralProperties(projectDescriptor);
                BuildGeneralPropertiesConf(displayGeneralProperties, displayConfiguration);

                var displayPages = repository.GetDisplayPages(projectDescriptor);
                BuildPagesConf(displayPages, displayConfiguration);

                var displayAlarms = repository.GetDisplayAlarms(projectDescriptor);
                BuildAlarmsConf(displayAlarms, displayConfiguration);

                var displayLabels = repository.GetDisplayLabels(projectDescriptor);
                BuildLabelsConf(displayLabels, displayConfiguration);
            }
        }

        /// <summary>
        /// Build general properties configuration
        /// </summary>
        /// <param name="displayGeneralProperties">General properties</param>
        /// <param name="displayConfiguration">Display configuration</param>
        private static void BuildGeneralPropertiesConf(
            Entities.Report.ReportDisplayGeneralPropertiesData displayGeneralProperties,
            DisplayObjectsConfiguration displayConfiguration)
        {
            var configurationDatasList = new List<ConfigurationDatas>();
            // Only KeyValueData values are kept, and other values from ToValues are skipped;
            // together they form one object with index -1.
            foreach (var tableListData in displayGeneralProperties.ToValues())
            {
                var keyValueData = tableListData as JaldeMex.Automation.SoMachineBasic.Entities.Report.KeyValueData;
                if (keyValueData != null)
                {
                    configurationDatasList.Add(new ConfigurationDatas(keyValueData.Key, keyValueData.Value));
                }
            }

            displayConfiguration[ModuleDisplayWorkspace.Enum.DisplayReportType.GeneralProperties].Add(
                new ConfigurationObjectContext(-1, configurationDatasList));
        }

        /// <summary>
        /// Build pages configuration
        /// </summary>
        /// <param name="pagesProperties">Pages properties</param>
        /// <param name="displayConfiguration">Display configuration</param>
        private static void BuildPagesConf(
            JaldeMex.Automation.SoMachineBasic.Entities.Report.ReportDisplayPagesData pagesProperties,
            DisplayObjectsConfiguration displayConfiguration)
        {
            // The position in the Pages list becomes the object index, so the first page is 0 and
            // pages are told apart by order.
            for (var ind = 0; ind < pagesProperties.Pages.Count; ind++)
            {
                var pageData = pagesProperties.Pages[ind];
                var configurationDatasList = new List<ConfigurationDatas>();

                // Double bar graph pages get their own decorator, and every other page uses the
                // base decorator. Both supply the page info and the per-item entries read below.
                var decoratedPageData =
                    pageData is JaldeMex.Automation.SoMachineBasic.Entities.Report.ReportDisplayPageDoubleBarGraphData
                        ? new Services.ProjectComparison.DisplayDecorators.DisplayDoubleBarGraphPageDataDecorator(
                            pageData as
                            JaldeMex.Automation.SoMachineBasic.Entities.Report.
                                ReportDisplayPageDoubleBarGraphData) :
                            new Services.ProjectComparison.DisplayDecorators.DisplayPageDataDecoratorBase(pageData);
                // Page-level entries come first, followed by the entries of each page item in
                // turn, all flattened into one list for the page.
                foreach (
                    var keyValueData in
                    decoratedPageData.
                        PreparePageInfoForProjectCompare())
                {
                    configurationDatasList.Add(
                        new ConfigurationDatas(keyValueData.Key, keyValueData.Value));
                }

                foreach (var pageData1 in decoratedPageData.PreparePageItemsForProjectCompare())
                {
                    foreach (var keyValueData in
                        pageData1)
                    {
                        configurationDatasList.Add(
                        new ConfigurationDatas(keyValueData.Key, keyValueData.Value));
                    }
                }

                displayConfiguration[ModuleDisplayWorkspace.Enum.DisplayReportType.Pages].Add(
                    new ConfigurationObjectContext(ind, configurationDatasList));
            }
        }

        private static void BuildAlarmsConf(
            JaldeMex.Automation.SoMachineBasic.Entities.Report.ReportDisplayAlarmsData alarmsProperties,
            DisplayObjectsConfiguration displayConfiguration)
        {
            // As with pages, each alarm is keyed by its position in the list, and only its
            // KeyValueData values are kept.
            for (var ind = 0; ind < alarmsProperties.Alarms.Count; ind++)
            {
                var alarmData = alarmsProperties.Alarms[ind];
                var configurationDatasList = new List<ConfigurationDatas>();
                foreach (var tableListData in alarmData.ToValues())
                {
                    var keyValueData =
                        tableListData as JaldeMex.Automation.SoMachineBasic.Entities.Report.KeyValueData;
                    if (keyValueData != null)
                    {
                        configurationDatasList.Add(new ConfigurationDatas(keyValueData.Key, keyValueData.Value));
                    }
                }

                displayConfiguration[ModuleDisplayWorkspace.Enum.DisplayReportType.Alarms].Add(
                    new ConfigurationObjectContext(ind, configurationDatasList));
            }
        }

        private static void BuildLabelsConf(
            JaldeMex.Automation.SoMachineBasic.Entities.Report.ReportDisplayLabelsData labelsProperties,
            DisplayObjectsConfiguration displayConfiguration)
        {
            // When no label data is given, the Labels key keeps its empty list. Otherwise all
            // non-null labels form one object with index -1.
            if (labelsProperties != null)
            {
                var configurationDatasList = new List<ConfigurationDatas>();
                foreach (var keyValueData in labelsProperties.GetLabels())
                {
                    if (keyValueData != null)
                    {
                        configurationDatasList.Add(new ConfigurationDatas(keyValueData.Key, keyValueData.Value));
                    }
                }

                displayConfiguration[ModuleDisplayWorkspace.Enum.DisplayReportType.Labels].Add(
                    new ConfigurationObjectContext(-1, configurationDatasList));
            }
        }

        /// <summary>
        /// Channel is excluded only for IO scanner input and output register types; it is appended
        /// to the list taken from KReport.BasePlcObjectFormat, and the common filter is then
        /// applied.
        /// </summary>
        private static void FormatsFilter(
            IList<CellFormatOptions> cellFormat,
            ModuleProgramWorkspace.Mapping.ProgramTreeItemType type)
        {
            var listToExclude = KReport.BasePlcObjectFormat;
            if (type == ModuleProgramWorkspace.Mapping.ProgramTreeItemType.RegisterInputIoScanner
                || type == ModuleProgramWorkspace.Mapping.ProgramTreeItemType.RegisterOutputIoScanner)
            {
                listToExclude.Add(new CellFormatOptions { PropertyName = "Channel" });
            }

            FormatsFilter(cellFormat, listToExclude);
        }

        /// <summary>
        /// Applies the common filter with the base exclusion list alone.
        /// </summary>
        private static void FormatsFilter(IList<CellFormatOptions> cellFormat)
        {
            FormatsFilter(cellFormat, KReport.BasePlcObjectFormat);
        }

        private static void FormatsFilter(IList<CellFormatOptions> cellFormat, List<CellFormatOptions> listToExclude)
        {
            // EquUsed and IsUsed are appended to the exclusion list that is passed in, so both
            // other overloads drop these columns too.
            listToExclude.Add(new CellFormatOptions { PropertyName = "EquUsed" });
            listToExclude.Add(new CellFormatOptions { PropertyName = "IsUsed" });

            foreach (var formatOptions in listToExclude)
            {
                // For each exclusion only the first format with a matching property name is
                // handled, and names not present in cellFormat are skipped.
                var reportCellFormatOption = cellFormat.FirstOrDefault(c => c.PropertyName == formatOptions.PropertyName);

                if (reportCellFormatOption == null)
                {
                    continue;
                }

                // An Address entry is moved to the front instead of removed. For example, [Name,
                // Address, Channel] with Address and Channel excluded becomes [Address, Name] in
                // either loop order.
                if (reportCellFormatOption.PropertyName == "Address")
                {
                    cellFormat.RemoveAt(cellFormat.IndexOf(reportCellFormatOption));
                    cellFormat.Insert(0, reportCellFormatOption);
                }
                else
                {
                    cellFormat.Remove(reportCellFormatOption);
                }
            }
        }

        #endregion
    }
}
