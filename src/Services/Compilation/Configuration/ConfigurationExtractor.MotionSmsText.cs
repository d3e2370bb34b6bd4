/*
 * Turns motion task tables and SMS send/receive blocks into lists of header/value text rows,
 * grouped under a program tree item type in a SoftwareObjectsConfiguration. Both overloads first
 * register an empty list for the item type, then append one ConfigurationObjectContext per object,
 * keyed by the object's Index. Row contents are pulled by reflection: each CellFormatOptions names
 * a property by PropertyName, and its Header becomes the row label. The motion overload formats
 * values through a report wrapper object, while the SMS overload picks a formatter from the
 * property's declared type.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.Configuration
{
    #region using directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using Common.CommonResources;
    using Controllers.ModuleProgramWorkspace.Mapping;
    using Controllers.ModuleReport.Utils;
    using Entities.PLCObjects.FunctionBlocks;
    using Entities.PLCObjects.FunctionBlocks.Com;
    using Entities.PLCObjects.FunctionBlocks.Drive;
    using Entities.PLCObjects.FunctionBlocks.Enums;
    using Entities.PLCObjects.FunctionBlocks.Pto;
    using Entities.Report;
    using ProjectComparison;

    #endregion

    internal partial class ConfigurationExtractor : IConfigurationExtractor
    {
        #region Methods

        /// <summary>
        /// Only configured tables are emitted, and within them only steps whose Type is not
        /// Unsupported, so a table with no supported steps still yields a context holding just the
        /// probe-window rows.
        /// </summary>
        private static void BuildSoftwareTextConfiguration(SoftwareObjectsConfiguration configurationText, ProgramTreeItemType programTreeItemType, IEnumerable<MotionTaskTable> motionTaskTables)
        {
            // The list registered here is the one later fetched by indexer and appended to at the
            // end of each table iteration, so this must run before the loop.
            configurationText.Add(programTreeItemType, new List<ConfigurationObjectContext>());
            foreach (MotionTaskTable motionTaskTable in motionTaskTables.Where(motionTable => motionTable.IsConfigured))
            {
                var datas = new List<ConfigurationDatas>();
                foreach (MotionStep motionStep in motionTaskTable.MotionSteps.Where(m => m.Type != MotionStepTypeEnum.Unsupported))
                {
                    // Each step is wrapped in ReportPtoMotionTaskStep so the same property names
                    // used by the report's motion step layout can be read here, giving one row per
                    // matching format per step, all appended to the table's single flat list.
                    var reportMotionStep = new ReportPtoMotionTaskStep(motionStep);
                    foreach (CellFormatOptions format in KReport.MotionStepFormat)
                    {
                        // Properties are matched by exact name; a format whose PropertyName has no
                        // public property on the wrapper produces no row rather than an error.
                        var pi = reportMotionStep.GetType().GetProperties().FirstOrDefault(p => p.Name == format.PropertyName);
                        if (pi != null)
                        {
                            object value = pi.GetGetMethod().Invoke(reportMotionStep, null);

                            // Null values are skipped, so the number of rows per step can vary;
                            // non-null values use their own ToString with no localization or
                            // culture handling.
                            if (value != null)
                            {
                                datas.Add(new ConfigurationDatas(format.Header, value.ToString()));
                            }
                        }
                    }
                }

                // Added once per table after all step rows, so it always closes the step list
                // regardless of how many steps were emitted.
                datas.Add(new ConfigurationDatas(LocalizationResources.lblProbeEventWindow, motionTaskTable.ProbeEventWindowOnly ? LocalizationResources.Yes : LocalizationResources.No));
                if (motionTaskTable.ProbeEventWindowOnly)
                {
                    // The range row has an empty header and sits directly under the Yes row; for
                    // FirstPosition 10 and LastPosition 20 it reads "10 - 20".
                    datas.Add(new ConfigurationDatas(string.Empty, string.Format("{0} - {1}", motionTaskTable.FirstPosition, motionTaskTable.LastPosition)));
                }

                // Each configured table becomes its own context, identified by the table's Index
                // rather than its position in the input sequence.
                configurationText[programTreeItemType].Add(new ConfigurationObjectContext(motionTaskTable.Index, datas));
            }
        }

        /// <summary>
        /// Unlike the motion overload, every instance is emitted with no configured filter, and
        /// values are converted according to their property type before being added.
        /// </summary>
        private static void BuildSoftwareTextConfiguration(SoftwareObjectsConfiguration configurationText, ProgramTreeItemType programTreeItemType, IEnumerable<SendRecvSMS> sendRecvSmss)
        {
            configurationText.Add(programTreeItemType, new List<ConfigurationObjectContext>());
            foreach (SendRecvSMS instance in sendRecvSmss)
            {
                var datas = new List<ConfigurationDatas>();
                // The format list is fetched and passed to FormatsFilter for every instance, so
                // whatever that call does to the list applies before this instance's rows are
                // built.
                List<CellFormatOptions> formats = KReport.GetSoftwareFormatOptions(programTreeItemType);
                FormatsFilter(formats);
                foreach (CellFormatOptions format in formats)
                {
                    var pi = instance.GetType().GetProperties().FirstOrDefault(p => p.Name == format.PropertyName);
                    if (pi != null)
                    {
                        string header = format.Header;
                        object value = pi.GetGetMethod().Invoke(instance, null);

                        if (value != null)
                        {
                            // The branches compare the declared property type for exact equality,
                            // not assignability, so a property typed as a subclass of one of these
                            // wrappers falls through to the IsEnum check and then to plain
                            // ToString.
                            if (pi.PropertyType == typeof(bool))
                            {
                                // Booleans become the localized Yes or No text instead of True or
                                // False.
                                datas.Add(new ConfigurationDatas(header, (bool)value ? LocalizationResources.Yes : LocalizationResources.No));
                            }
                            else if (pi.PropertyType == typeof(FbParameterElementBase<int>))
                            {
                                // Numeric wrapper values are unwrapped via Value and formatted
                                // with the invariant culture, so the text does not depend on the
                                // machine's regional settings.
                                datas.Add(new ConfigurationDatas(header, ((FbParameterElementBase<int>)value).Value.ToString(CultureInfo.InvariantCulture)));
                            }
                            else if (pi.PropertyType == typeof(FbParameterElementBase<short>))
                            {
                                datas.Add(new ConfigurationDatas(header, ((FbParameterElementBase<short>)value).Value.ToString(CultureInfo.InvariantCulture)));
                            }
                            else if (pi.PropertyType == typeof(FbParameterElementBase<PtoAxis>))
                            {
                                // Enum-valued wrappers are unwrapped and passed to
                                // GetLocalizedStringValue, the same helper used for bare enum
                                // properties below.
                                datas.Add(new ConfigurationDatas(header, GetLocalizedStringValue(((FbParameterElementBase<PtoAxis>)value).Value)));
                            }
                            else if (pi.PropertyType == typeof(FbParameterElementBase<FBComLinkParameterEnums>))
                            {
                                datas.Add(new ConfigurationDatas(header, GetLocalizedStringValue(((FbParameterElementBase<FBComLinkParameterEnums>)value).Value)));
                            }
                            else if (pi.PropertyType == typeof(FbParameterElementBase<FBComObjTypeParameterEnums>))
                            {
                                datas.Add(new ConfigurationDatas(header, GetLocalizedStringValue(((FbParameterElementBase<FBComObjTypeParameterEnums>)value).Value)));
                            }
                            else if (pi.PropertyType == typeof(FbParameterElementBase<BufferMode>))
                            {
                                datas.Add(new ConfigurationDatas(header, GetLocalizedStringValue(((FbParameterElementBase<BufferMode>)value).Value)));
                            }
                            else if (pi.PropertyType == typeof(FbParameterElementBase<HomeMode>))
                            {
                                datas.Add(new ConfigurationDatas(header, GetLocalizedStringValue(((FbParameterElementBase<HomeMode>)value).Value)));
                            }
                            else if (pi.PropertyType == typeof(FbParameterElementBase<Direction>))
                            {
                                datas.Add(new ConfigurationDatas(header, GetLocalizedStringValue(((FbParameterElementBase<Direction>)value).Value)));
                            }
                            else if (pi.PropertyType == typeof(FbParameterElementBase<PtoMotionTaskTable>))
                            {
                                datas.Add(new ConfigurationDatas(header, GetLocalizedStringValue(((FbParameterElementBase<PtoMotionTaskTable>)value).Value)));
                            }
                            else if (pi.PropertyType == typeof(FbParameterElementBase<PtoParameter>))
                            {
                                datas.Add(new ConfigurationDatas(header, GetLocalizedStringValue(((FbParameterElementBase<PtoParameter>)value).Value)));
                            }
                            else if (pi.PropertyType == typeof(FbParameterElementBase<AxisState>))
                            {
                                datas.Add(new ConfigurationDatas(header, GetLocalizedStringValue(((FbParameterElementBase<AxisState>)value).Value)));
                            }
                            else if (pi.PropertyType == typeof(FbParameterElementBase<ErrorId>))
                            {
                                datas.Add(new ConfigurationDatas(header, GetLocalizedStringValue(((FbParameterElementBase<ErrorId>)value).Value)));
                            }
                            else if (pi.PropertyType == typeof(FbParameterElementBase<RtcErrorId>))
                            {
                                datas.Add(new ConfigurationDatas(header, GetLocalizedStringValue(((FbParameterElementBase<RtcErrorId>)value).Value)));
                            }
                            else if (pi.PropertyType == typeof(FbParameterElementBase<DriveAxis>))
                            {
                                datas.Add(new ConfigurationDatas(header, GetLocalizedStringValue(((FbParameterElementBase<DriveAxis>)value).Value)));
                            }
                            else if (pi.PropertyType == typeof(FbParameterElementBase<DriveErrorId>))
                            {
                                datas.Add(new ConfigurationDatas(header, GetLocalizedStringValue(((FbParameterElementBase<DriveErrorId>)value).Value)));
                            }
                            else if (pi.PropertyType == typeof(FbParameterElementBase<DriveAxisErrorId>))
                            {
                                datas.Add(new ConfigurationDatas(header, GetLocalizedStringValue(((FbParameterElementBase<DriveAxisErrorId>)value).Value)));
                            }
                            else if (pi.PropertyType.IsEnum)
                            {
                                datas.Add(new ConfigurationDatas(header, GetLocalizedStringValue((Enum)value)));
                            }
                            else
                            {
                                // Any other non-null type is shown via its own ToString.
                                datas.Add(new ConfigurationDatas(header, value.ToString()));
                            }
                        }
                    }
                }

                // Each of the three collections becomes a section: a label row with an empty
                // value, then one row per entry with non-empty Content, labelled by the entry's
                // Index; if every entry is null or empty the label row is also omitted. For
                // Messages with index 1 "Alarm" and index 2 empty, this adds the label row and a
                // single row "1" / "Alarm".
                if (instance.Messages.Any(m => !string.IsNullOrEmpty(m.Content)))
                {
                    datas.Add(new ConfigurationDatas(LocalizationResources.tabMessages, string.Empty));
                    // Index is written with the invariant culture so the row labels are plain
                    // digits; the filter is repeated here because Any only decided whether the
                    // section appears.
                    datas.AddRange(instance.Messages.Where(m => !string.IsNullOrEmpty(m.Content)).Select(message => new ConfigurationDatas(message.Index.ToString(CultureInfo.InvariantCulture), message.Content)));
                }

                // Same section pattern as messages, appended after them so sections always follow
                // the property rows in messages, phone numbers, commands order.
                if (instance.PhoneNumbers.Any(m => !string.IsNullOrEmpty(m.Content)))
                {
                    datas.Add(new ConfigurationDatas(LocalizationResources.tabPhoneNumbers, string.Empty));
                    datas.AddRange(instance.PhoneNumbers.Where(m => !string.IsNullOrEmpty(m.Content)).Select(phoneNumber => new ConfigurationDatas(phoneNumber.Index.ToString(CultureInfo.InvariantCulture), phoneNumber.Content)));
                }

                // Commands form the last section; an instance with all three collections empty
                // contributes only its property rows.
                if (instance.Commands.Any(m => !string.IsNullOrEmpty(m.Content)))
                {
                    datas.Add(new ConfigurationDatas(LocalizationResources.tabCommands, string.Empty));
                    datas.AddRange(instance.Commands.Where(m => !string.IsNullOrEmpty(m.Content)).Select(command => new ConfigurationDatas(command.Index.ToString(CultureInfo.InvariantCulture), command.Content)));
                }

                // One context per instance, keyed by the instance's Index, appended to the list
                // registered at the start of this method.
                configurationText[programTreeItemType].Add(new ConfigurationObjectContext(instance.Index, datas));
            }
        }

        #endregion
    }
}
