/*
 * Turns data logging blocks and a memory allocation setting into localized header and value text
 * rows, stored under a program tree item type in a SoftwareObjectsConfiguration. For each block,
 * it fetches the format options for that tree item type and filters them. It then reads the
 * property each option names by reflection and turns the value into text according to the
 * property's declared type. Any records with a value follow under an Address row. The memory
 * allocation overload adds a single row, and only when allocation is forced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.DataLogging;
using JaldeMex.Automation.SoMachineBasic.Business.Services.ProjectComparison;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.Configuration
{
    internal partial class ConfigurationExtractor : IConfigurationExtractor
    {

        #region SoftwareObjects configuration
        /// <summary>
        /// Builds one ConfigurationObjectContext per block, in the order dataLoggings yields them.
        /// The list for programTreeItemType is added before the loop, so an empty dataLoggings
        /// still leaves an empty list under that key.
        /// </summary>
        private static void BuildSoftwareTextConfiguration(SoftwareObjectsConfiguration configurationText, ProgramTreeItemType programTreeItemType, IEnumerable<DataLoggingBlock> dataLoggings)
        {
            // Every context built in the loop is appended to this list, which is reached later
            // through the same key.
            configurationText.Add(programTreeItemType, new List<ConfigurationObjectContext>());

            // Each block is handled on its own, and nothing carries over between iterations except
            // the shared list under programTreeItemType.
            foreach (var parameter in dataLoggings)
            {
                // A fresh list per block keeps the rows of different blocks apart; each list ends
                // up in exactly one context.
                List<ConfigurationDatas> configurationTextElements = new List<ConfigurationDatas>();

                // The format options are fetched again for every block, so each block starts from
                // an unfiltered set before FormatsFilter runs.
                var parameters = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.KReport.GetSoftwareFormatOptions(programTreeItemType);
                // No value is taken back from FormatsFilter, so any narrowing it does must happen
                // on the fetched collection itself for the loop below to see it.
                FormatsFilter(parameters);
                // Output rows follow the order of the format options, not the declaration order of
                // the block's properties.
                foreach (var format in parameters)
                {
                    // The match is an exact, case-sensitive name comparison, and only the first
                    // match is taken. A format option whose PropertyName matches no public
                    // property is skipped without a row.
                    var p = parameter.GetType().GetProperties().FirstOrDefault(property => property.Name == format.PropertyName);
                    // Without this check, an unmatched option would fail on the getter call below.
                    if (p != null)
                    {
                        // The header comes from the format option rather than the property, so the
                        // displayed label does not depend on the property name.
                        var header = format.Header;
                        // The getter is invoked with no arguments, so only non-indexed properties
                        // give a value here.
                        var value = p.GetGetMethod().Invoke(parameter, null);

                        // A null value drops the whole row, header included, rather than writing
                        // an empty value.
                        if (value != null)
                        {
                            // Each branch tests the declared property type for exact equality, not
                            // assignability, so a property typed as a subclass of one of these
                            // parameter elements reaches the final ToString branch. The specific
                            // parameter-element checks come before the plain IsEnum check. For
                            // example, a Boolean property holding true gives the row (header,
                            // Yes), and an FbParameterElementBase<int> holding 1500 gives "1500"
                            // in invariant culture.
                            if (p.PropertyType == typeof(Boolean))
                                configurationTextElements.Add(new ConfigurationDatas(header, (bool)value ? LocalizationResources.Yes : LocalizationResources.No));
                            else
                                if (p.PropertyType == typeof(FbParameterElementBase<int>))
                                    configurationTextElements.Add(new ConfigurationDatas(header, ((FbParameterElementBase<int>)value).Value.ToString(CultureInfo.InvariantCulture)));
                                else
                                    if (p.PropertyType == typeof(FbParameterElementBase<short>))
                                        configurationTextElements.Add(new ConfigurationDatas(header, ((FbParameterElementBase<short>)value).Value.ToString(CultureInfo.InvariantCulture)));
                                    else
                                        if (p.PropertyType == typeof(FbParameterElementBase<PtoAxis>))
                                            configurationTextElements.Add(new ConfigurationDatas(header, GetLocalizedStringValue((Enum)((FbParameterElementBase<PtoAxis>)value).Value)));
                                        else
                                            if (p.PropertyType == typeof(FbParameterElementBase<FBComLinkParameterEnums>))
                                                configurationTextElements.Add(new ConfigurationDatas(header, GetLocalizedStringValue((Enum)((FbParameterElementBase<FBComLinkParameterEnums>)value).Value)));
                                            else
                                                if (p.PropertyType == typeof(FbParameterElementBase<FBComObjTypeParameterEnums>))
                                                    configurationTextElements.Add(new ConfigurationDatas(header, GetLocalizedStringValue((Enum)((FbParameterElementBase<FBComObjTypeParameterEnums>)value).Value)));
                                                else
                                                    if (p.PropertyType == typeof(FbParameterElementBase<BufferMode>))
                                                        configurationTextElements.Add(new ConfigurationDatas(header, GetLocalizedStringValue((Enum)((FbParameterElementBase<BufferMode>)value).Value)));
                                                    else
                                                        if (p.PropertyType == typeof(FbParameterElementBase<HomeMode>))
                                                            configurationTextElements.Add(new ConfigurationDatas(header, GetLocalizedStringValue((Enum)((FbParameterElementBase<HomeMode>)value).Value)));
                                                        else
                                                            if (p.PropertyType == typeof(FbParameterElementBase<Direction>))
                                                                configurationTextElements.Add(new ConfigurationDatas(header, GetLocalizedStringValue((Enum)((FbParameterElementBase<Direction>)value).Value)));
                                                            else
                                                                if (p.PropertyType == typeof(FbParameterElementBase<PtoMotionTaskTable>))
                                                                    configurationTextElements.Add(new ConfigurationDatas(header, GetLocalizedStringValue((Enum)((FbParameterElementBase<PtoMotionTaskTable>)value).Value)));
                                                                else
                                                                    if (p.PropertyType == typeof(FbParameterElementBase<PtoParameter>))
                                                                        configurationTextElements.Add(new ConfigurationDatas(header, GetLocalizedStringValue((Enum)((FbParameterElementBase<PtoParameter>)value).Value)));
                                                                    else
                                                                        if (p.PropertyType == typeof(FbParameterElementBase<AxisState>))
                                                                            configurationTextElements.Add(new ConfigurationDatas(header, GetLocalizedStringValue((Enum)((FbParameterElementBase<AxisState>)value).Value)));
                                                                        else
                                                                            if (p.PropertyType == typeof(FbParameterElementBase<ErrorId>))
                                                                                configurationTextElements.Add(new ConfigurationDatas(header, GetLocalizedStringValue((Enum)((FbParameterElementBase<ErrorId>)value).Value)));
                                                                            else
                                                                              if (p.PropertyType == typeof(FbParameterElementBase<RtcErrorId>))
                                                                                  configurationTextElements.Add(new ConfigurationDatas(header, GetLocalizedStringValue((Enum)((FbParameterElementBase<RtcErrorId>)value).Value)));
                                                                              else
                                                                                  if (p.PropertyType == typeof(FbParameterElementBase<DriveAxis>))
                                                                                      configurationTextElements.Add(new ConfigurationDatas(header, GetLocalizedStringValue((Enum)((FbParameterElementBase<DriveAxis>)value).Value)));
                                                                                  else
                                                                                      if (p.PropertyType == typeof(FbParameterElementBase<DriveErrorId>))
                                                                                          configurationTextElements.Add(new ConfigurationDatas(header, GetLocalizedStringValue((Enum)((FbParameterElementBase<DriveErrorId>)value).Value)));
                                                                                      else
                                                                                          if (p.PropertyType == typeof(FbParameterElementBase<DriveAxisErrorId>))
                                                                                              configurationTextElements.Add(new ConfigurationDatas(header, GetLocalizedStringValue((Enum)((FbParameterElementBase<DriveAxisErrorId>)value).Value)));
                                                                                          else
                                                                                              if (p.PropertyType.IsEnum)
                                                                                                  configurationTextElements.Add(new ConfigurationDatas(header, GetLocalizedStringValue((Enum)(value))));
                                                                                              else
                                                                                                  configurationTextElements.Add(new ConfigurationDatas(header, value.ToString()));
                        }
                    }
                }

                // Records with a null or empty Value are ignored, and the Address header row
                // appears only if at least one record has text. For example, records indexed 0, 1
                // and 2 with values "x", "" and "y" give an Address row with an empty value, then
                // rows "0" to "x" and "2" to "y".
                if (parameter.Records.Any(m => !String.IsNullOrEmpty(m.Value)))
                {
                    // The empty value makes this row act as a section label for the record rows
                    // added next.
                    configurationTextElements.Add(new ConfigurationDatas(LocalizationResources.Address, String.Empty));
                    // Each record's Index, formatted in invariant culture, becomes the header, and
                    // its Value becomes the text. The rows keep the order in which Records
                    // enumerates them.
                    configurationTextElements.AddRange(parameter.Records.Where(m => !String.IsNullOrEmpty(m.Value)).Select(message => new ConfigurationDatas(message.Index.ToString(CultureInfo.InvariantCulture), message.Value)));
                }
                // The block's Index identifies its context, so rows can be traced back to the
                // block they came from.
                configurationText[programTreeItemType].Add(new ConfigurationObjectContext(parameter.Index, configurationTextElements));
            }
        }

        /// <summary>
        /// Describes the memory allocation setting as at most one context with a single row.
        /// </summary>
        private static void BuildSoftwareTextConfiguration(SoftwareObjectsConfiguration configurationText, ProgramTreeItemType programTreeItemType, MemoryAllocationEntity memoryAllocationEntity)
        {
            // In any mode other than Forced, nothing is added, not even an empty list under
            // programTreeItemType. This differs from the data logging overload, which always adds
            // its key.
            if (memoryAllocationEntity.Allocation == AllocationModeEnum.Forced)
            {
                // The context uses -1 as its index because it stands for the setting as a whole
                // rather than a numbered object. ForcedCount is written in invariant culture, so a
                // count of 5 gives the row (allocationLbl, "5").
                configurationText.Add(programTreeItemType, new List<ConfigurationObjectContext>(){new ConfigurationObjectContext(-1,new List<ConfigurationDatas>(){new ConfigurationDatas(LocalizationResources.allocationLbl,memoryAllocationEntity.ForcedCount.ToString(CultureInfo.InvariantCulture))})});
            }
        }
        #endregion
    }
}
