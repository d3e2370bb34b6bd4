/*
 * Turns PLC software objects into header/text rows grouped by program tree item type and stores
 * them in a SoftwareObjectsConfiguration. The generic overload chooses columns from the format
 * options that KReport returns for the item type, passes them through FormatsFilter, and reads
 * each column's value by reflection. The other overloads build fixed rows for a serial-line IO
 * scanner, schedule blocks and drums. Each overload first adds an empty list under its item type,
 * then appends one ConfigurationObjectContext per object, keyed by that object's Index, or by -1
 * for the scanner.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Business.Services.ProjectComparison;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.Configuration
{
    internal partial class ConfigurationExtractor : IConfigurationExtractor
    {
        /// <summary>
        /// For each object, each filtered format option is matched to a property of the object's
        /// runtime type whose name equals PropertyName. That property's value becomes one row, with
        /// the option's Header as its key. An option with no matching property, or a property whose
        /// value is null, adds no row, so rows for different objects of the same type can differ in
        /// length.
        /// </summary>
        private static void BuildSoftwareTextConfiguration<T>(SoftwareObjectsConfiguration configurationText, ProgramTreeItemType programTreeItemType, IEnumerable<T> plcObjects)
            where T : BasePlcObject
        {
            // The list is registered before the loop, so the item type is present even when
            // plcObjects is empty.
            configurationText.Add(programTreeItemType, new List<ConfigurationObjectContext>());
            foreach (T plcObject in plcObjects)
            {
                // Options are fetched and filtered again for every object. The list handed to
                // FormatsFilter is the one iterated next, so whatever the filter leaves in it
                // decides which columns appear.
                List<CellFormatOptions> formats = KReport.GetSoftwareFormatOptions(programTreeItemType);
                FormatsFilter(formats, programTreeItemType);
                var newformat = new List<ConfigurationDatas>();
                foreach (CellFormatOptions format in formats)
                {
                    // GetProperties returns public properties, including those declared on
                    // subclasses of T. The name match is exact and case-sensitive, and if several
                    // properties share a name, FirstOrDefault takes the first one returned.
                    PropertyInfo property = plcObject.GetType().GetProperties().FirstOrDefault(p => p.Name == format.PropertyName);
                    if (property != null)
                    {
                        string key = format.Header;
                        // GetGetMethod returns the public getter, which is invoked with no
                        // arguments because these are parameterless properties.
                        object value = property.GetGetMethod().Invoke(plcObject, null);
                        if (value != null)
                        {
                            // The branches compare the declared property type exactly, not by
                            // assignability. A bool? property therefore skips this branch and ends
                            // in the ToString fallback, which gives "True" or "False" instead of
                            // the localized Yes or No.
                            if (property.PropertyType == typeof(bool))
                            {
                                newformat.Add(new ConfigurationDatas(key, (bool)value ? LocalizationResources.Yes : LocalizationResources.No));
                            }
                            else if (property.PropertyType == typeof(DynamiqueEnumType))
                            {
                                // The Name of a DynamiqueEnumType is formatted with the invariant
                                // culture, so the UI culture does not affect the text.
                                newformat.Add(new ConfigurationDatas(key, ((DynamiqueEnumType)value).Name.ToString(CultureInfo.InvariantCulture)));
                            }
                            else if (property.PropertyType == typeof(FbParameterElementBase<int>))
                            {
                                // Wrapped int and short parameters print their Value with the
                                // invariant culture. For example, -1500 always appears as "-1500",
                                // whatever the current culture's number symbols are.
                                newformat.Add(new ConfigurationDatas(key, ((FbParameterElementBase<int>)value).Value.ToString(CultureInfo.InvariantCulture)));
                            }
                            else if (property.PropertyType == typeof(FbParameterElementBase<short>))
                            {
                                newformat.Add(new ConfigurationDatas(key, ((FbParameterElementBase<short>)value).Value.ToString(CultureInfo.InvariantCulture)));
                            }
                            else if (property.PropertyType == typeof(FbParameterElementBase<PtoAxis>))
                            {
                                // Each FbParameterElementBase<T> with a different T is a distinct
                                // closed type, so each needs its own branch and cast. In this
                                // branch and the ones below, the wrapped Value is turned into text
                                // by GetLocalizedStringValue rather than ToString.
                                newformat.Add(new ConfigurationDatas(key, GetLocalizedStringValue(((FbParameterElementBase<PtoAxis>)value).Value)));
                            }
                            else if (property.PropertyType == typeof(FbParameterElementBase<FBComLinkParameterEnums>))
                            {
                                newformat.Add(new ConfigurationDatas(key, GetLocalizedStringValue(((FbParameterElementBase<FBComLinkParameterEnums>)value).Value)));
                            }
                            else if (property.PropertyType == typeof(FbParameterElementBase<FBComObjTypeParameterEnums>))
                            {
                                newformat.Add(new ConfigurationDatas(key, GetLocalizedStringValue(((FbParameterElementBase<FBComObjTypeParameterEnums>)value).Value)));
                            }
                            else if (property.PropertyType == typeof(FbParameterElementBase<BufferMode>))
                            {
                                newformat.Add(new ConfigurationDatas(key, GetLocalizedStringValue(((FbParameterElementBase<BufferMode>)value).Value)));
                            }
                            else if (property.PropertyType == typeof(FbParameterElementBase<HomeMode>))
                            {
                                newformat.Add(new ConfigurationDatas(key, GetLocalizedStringValue(((FbParameterElementBase<HomeMode>)value).Value)));
                            }
                            else if (property.PropertyType == typeof(FbParameterElementBase<Direction>))
                            {
                                newformat.Add(new ConfigurationDatas(key, GetLocalizedStringValue(((FbParameterElementBase<Direction>)value).Value)));
                            }
                            else if (property.PropertyType == typeof(FbParameterElementBase<PtoMotionTaskTable>))
                            {
                                newformat.Add(new ConfigurationDatas(key, GetLocalizedStringValue(((FbParameterElementBase<PtoMotionTaskTable>)value).Value)));
                            }
                            else if (property.PropertyType == typeof(FbParameterElementBase<PtoParameter>))
                            {
                                newformat.Add(new ConfigurationDatas(key, GetLocalizedStringValue(((FbParameterElementBase<PtoParameter>)value).Value)));
                            }
                            else if (property.PropertyType == typeof(FbParameterElementBase<AxisState>))
                            {
                                newformat.Add(new ConfigurationDatas(key, GetLocalizedStringValue(((FbParameterElementBase<AxisState>)value).Value)));
                            }
                            else if (property.PropertyType == typeof(FbParameterElementBase<ErrorId>))
                            {
                                newformat.Add(new ConfigurationDatas(key, GetLocalizedStringValue(((FbParameterElementBase<ErrorId>)value).Value)));
                            }
                            else if (property.PropertyType == typeof(FbParameterElementBase<RtcErrorId>))
                            {
                                newformat.Add(new ConfigurationDatas(key, GetLocalizedStringValue(((FbParameterElementBase<RtcErrorId>)value).Value)));
                            }
                            else if (property.PropertyType == typeof(FbParameterElementBase<DriveAxis>))
                            {
                                newformat.Add(new ConfigurationDatas(key, GetLocalizedStringValue(((FbParameterElementBase<DriveAxis>)value).Value)));
                            }
                            else if (property.PropertyType == typeof(FbParameterElementBase<DriveErrorId>))
                            {
                                newformat.Add(new ConfigurationDatas(key, GetLocalizedStringValue(((FbParameterElementBase<DriveErrorId>)value).Value)));
                            }
                            else if (property.PropertyType == typeof(FbParameterElementBase<DriveAxisErrorId>))
                            {
                                newformat.Add(new ConfigurationDatas(key, GetLocalizedStringValue(((FbParameterElementBase<DriveAxisErrorId>)value).Value)));
                            }
                            else if (property.PropertyType.IsEnum)
                            {
                                newformat.Add(new ConfigurationDatas(key, GetLocalizedStringValue((Enum)value)));
                            }
                            else
                            {
                                // All remaining types use their own ToString. Unlike the int and
                                // short branches, this does not force the invariant culture.
                                newformat.Add(new ConfigurationDatas(key, value.ToString()));
                            }
                        }
                    }
                }
                // One context is added per object, even when every option was skipped and
                // newformat is empty.
                configurationText[programTreeItemType].Add(new ConfigurationObjectContext(plcObject.Index, newformat));
            }
        }

        /// <summary>
        /// Describes the scanner as a single context rather than one per device. Each device status
        /// register adds a row with its Address, followed by a row for every input status register
        /// whose address begins with that device's address text.
        /// </summary>
        private static void BuildSoftwareTextConfiguration(SoftwareObjectsConfiguration configurationText, ProgramTreeItemType programTreeItemType, SerialLineIoScannerEntity ioScannerEntity)
        {
            configurationText.Add(programTreeItemType, new List<ConfigurationObjectContext>());
            var newformat = new List<ConfigurationDatas>();
            foreach (RegisterIoScannerStatus registerIoScannerStatus in ioScannerEntity.RegisterDeviceStatusIoScanner)
            {
                newformat.Add(new ConfigurationDatas(LocalizationResources.Address, registerIoScannerStatus.Address));
                // The match is a prefix test on the address strings. Inputs therefore follow the
                // device rows they match, in the order the inputs are stored.
                newformat.AddRange(ioScannerEntity.RegisterInputsStatusIoScanner.Where(r => r.Address.StartsWith(registerIoScannerStatus.Address)).Select(ds => new ConfigurationDatas(LocalizationResources.Address, ds.Address)));
            }
            // Index -1 stands for the whole scanner because it is not tied to one object's Index.
            // Every row shares the Address header, so rows can be told apart only by their order.
            configurationText[programTreeItemType].Add(new ConfigurationObjectContext(-1, newformat));
        }

        /// <summary>
        /// Only blocks with Configured set produce a context. The item type is still registered
        /// with an empty list when none are configured.
        /// </summary>
        private static void BuildSoftwareTextConfiguration(SoftwareObjectsConfiguration configurationText, ProgramTreeItemType programTreeItemType, IEnumerable<ScheduleBlock> scheduleBlocks)
        {
            configurationText.Add(programTreeItemType, new List<ConfigurationObjectContext>());
            foreach (ScheduleBlock sch in scheduleBlocks.Where(sch => sch.Configured))
            {
                // The ten rows always come in this order: output bit, start time, end time, then
                // Monday to Sunday as Yes or No.
                var newformat = new List<ConfigurationDatas>
                {
                    new ConfigurationDatas(LocalizationResources.headerOutputBit, sch.OutputBit),
                    new ConfigurationDatas(LocalizationResources.headerStartTime, sch.StartDate.ToString("dd MMMM HH:mm")),
                    new ConfigurationDatas(LocalizationResources.headerEndTime, sch.EndDate.ToString("dd MMMM HH:mm")),
                    new ConfigurationDatas(LocalizationResources.headerMonday, sch.Monday ? LocalizationResources.Yes : LocalizationResources.No),
                    new ConfigurationDatas(LocalizationResources.headerTuesday, sch.Tuesday ? LocalizationResources.Yes : LocalizationResources.No),
                    new ConfigurationDatas(LocalizationResources.headerWednesday, sch.Wednesday ? LocalizationResources.Yes : LocalizationResources.No),
                    new ConfigurationDatas(LocalizationResources.headerThursday, sch.Thursday ? LocalizationResources.Yes : LocalizationResources.No),
                    new ConfigurationDatas(LocalizationResources.headerFriday, sch.Friday ? LocalizationResources.Yes : LocalizationResources.No),
                    new ConfigurationDatas(LocalizationResources.headerSaturday, sch.Saturday ? LocalizationResources.Yes : LocalizationResources.No),
                    new ConfigurationDatas(LocalizationResources.headerSunday, sch.Sunday ? LocalizationResources.Yes : LocalizationResources.No)
                };
                configurationText[programTreeItemType].Add(new ConfigurationObjectContext(sch.Index, newformat));
            }
        }

        /// <summary>
        /// Each drum starts with a registers row holding its Address. Then, for every bit with
        /// outputs, it gets a bit row followed by one Yes/No row per step.
        /// </summary>
        private static void BuildSoftwareTextConfiguration(SoftwareObjectsConfiguration configurationText, ProgramTreeItemType programTreeItemType, IEnumerable<Drum> drums)
        {
            configurationText.Add(programTreeItemType, new List<ConfigurationObjectContext>());
            foreach (Drum drum in drums)
            {
                var newformat = new List<ConfigurationDatas>
                {
                    new ConfigurationDatas(LocalizationResources.lblDrumRegisters, drum.Address)
                };
                // Bits whose Outputs is null or empty are skipped entirely, together with all of
                // their steps.
                foreach (var drumBit in drum.Bits.Where(b => !string.IsNullOrEmpty(b.Outputs)))
                {
                    // The bit label uses the bit's stored Index, formatted as the lblBit text, a
                    // space, then the number.
                    newformat.Add(new ConfigurationDatas(string.Format("{0} {1}", LocalizationResources.lblBit, drumBit.Index), drumBit.Outputs));
                    // Step labels use the step's zero-based position in Steps, not any stored
                    // index. The first step of every bit is therefore labelled with the lblStep
                    // text followed by " 0", and the numbering restarts for each bit.
                    newformat.AddRange(drumBit.Steps.Select((t, i) => new ConfigurationDatas(string.Format("{0} {1}", LocalizationResources.lblStep, i), t.Used ? LocalizationResources.Yes : LocalizationResources.No)));
                }
                // The drum's context is keyed by drum.Index and is added even when no bit had
                // outputs, leaving only the registers row.
                configurationText[programTreeItemType].Add(new ConfigurationObjectContext(drum.Index, newformat));
            }
        }
    }
}
