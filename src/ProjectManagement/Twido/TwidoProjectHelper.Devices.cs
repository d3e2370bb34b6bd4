/*
 * Rebuilds a Twido project's expansion modules and routes its software-object XML nodes to their
 * parsers. LoadDevices takes the static _tempModules list in Index order. For each module it may
 * swap the reference for a catalog TM2 or TM3 name and convert analog settings through the
 * ConvertToTm3* methods, then appends it to the PLC extension list. It then sets output fallbacks,
 * from upload masks or from defaults. Static state shared with the rest of the class
 * (_tempModules, _fromUpload, _fallBackMaskDictionnary, _report, _splitModulesIndex) must be
 * filled before LoadDevices runs, and the mask dictionary is emptied at the end of an upload load.
 * ParseSwObject handles one XML node per call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.Practices.ServiceLocation;
using Catalog = JaldeMex.Automation.SoMachineBasic.Catalog;
using Helpers = JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using CatalogServicesCatalog = JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using CatalogEntitiesCatalog = JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    public partial class TwidoProjectHelper
    {
        #region Project Loader

        /// <summary>
        /// Loads the devices.
        /// </summary>
        /// <param name="projectDescriptor">project</param>
        static void LoadDevices(ProjectDescriptor projectDescriptor, bool loadHardwareConfig, bool replaceTm2ByTm3 = false)
        {
            // When hardware loading is off, only the upload cleanup at the end runs, and the
            // existing extension list is left untouched.
            if (loadHardwareConfig)
            {
                var index = 0;
                // Extensions is rebuilt from scratch. index counts every module appended, so after
                // each append index equals the number of modules added and index - 1 is the
                // position of the one just added.
                projectDescriptor.HardwareConfiguration.Plc.Extensions.Clear();

                // Sorts by ascending Index. The comparer never returns 0, so two modules with the
                // same Index keep no defined order relative to each other.
                _tempModules.Sort((a, b) => a.Index < b.Index ? -1 : 1);
                foreach (var device in _tempModules)
                {
                    // tmTorefrence stays empty when the catalog has no matching TM2/TM3 item.
                    // originalRef stays empty unless the reference is actually replaced, and that
                    // later decides whether a warning is reported.
                    var tmTorefrence = string.Empty;
                    var originalRef = string.Empty;
                    var isSpecialDevice = IsSpecialDevice(device);

                    //tm3 reference if we need to replace ref
                    //gets catalog item corresponding to tm2 reference
                    List<Catalog.EntitiesCatalog.Device> catalogTwidoItems = ServiceLocator.Current.GetInstance<CatalogServicesCatalog.ICatalogueService>().GetCatalogueTwidoItem(device.Reference);
                    // The first catalog entry whose default name starts with "TM2" or "TM3" is
                    // taken. Either may be null when the lookup returns no such entry.
                    CatalogEntitiesCatalog.Device tm2 = catalogTwidoItems.FirstOrDefault(d => d.Informations.Name.Default.StartsWith("TM2"));
                    CatalogEntitiesCatalog.Device tm3 = catalogTwidoItems.FirstOrDefault(d => d.Informations.Name.Default.StartsWith("TM3"));

                    //get tm3 reference of tm2 reference
                    if (replaceTm2ByTm3)
                    {
                        // With replacement requested, only a TM3 name is used. Otherwise the TM2
                        // name is used, so a module already carrying its catalog TM2 name is left
                        // as is.
                        if (tm3 != null)
                            tmTorefrence = tm3.Informations.Name.Default;
                    }
                    else if (tm2 != null)
                        tmTorefrence = tm2.Informations.Name.Default;


                    //update reference
                    // do not update if it is TM2ARI8LRJ or TM2ARI8LT reference
                    if (!isSpecialDevice || !replaceTm2ByTm3)
                    {
                        // An equal name means the module already carries the target reference, so
                        // it is appended unchanged.
                        if (tmTorefrence != device.Reference)
                        {
                            // This covers the missing catalog item. tmTorefrence is then empty and
                            // differs from the reference, so the module is appended under its own
                            // reference instead of being renamed to an empty string.
                            if ((replaceTm2ByTm3 && tm3 != null) || (!replaceTm2ByTm3 && tm2 != null))
                            {
                                originalRef = device.Reference;
                                device.Reference = tmTorefrence;

                                // Conversions run after the reference is changed, so catalog
                                // lookups inside them see the new TM3 reference. The AQ2 flags
                                // mark the source modules whose type mapping differs.
                                if (replaceTm2ByTm3)
                                {
                                    if (tmTorefrence == "TM3AM6/G")
                                        ConvertToTm3Am6(device);
                                    //TM2AI8 | TM2AI8HT
                                    else if (tmTorefrence == "TM3AI8/G")
                                        ConvertToTm3Ai8(device);
                                    else if (tmTorefrence == "TM3AQ2/G")
                                        ConvertToTm3Aq2(device, originalRef == "TM2AMO1HT", originalRef == "TWDAVO2HT" || originalRef == "TM2AVO2HT");
                                    else if (tmTorefrence == "TM3TI8T/G")
                                        ConvertToTm3T8T(device);
                                }

                                // A renamed module is wrapped in a new ModuleExtensionObject
                                // loaded from it, and that wrapper is what gets added.
                                var m = new ModuleExtensionObject();
                                m.Load(device);
                                PlcHelper.AddExpansion(m, index++, 0, projectDescriptor.HardwareConfiguration.Plc.Extensions, "");
                            }
                            else
                            {
                                // Without a matching catalog item, the device object itself is
                                // added, not a wrapper.
                                PlcHelper.AddExpansion(device, index++, 0, projectDescriptor.HardwareConfiguration.Plc.Extensions, "");
                            }
                        }
                        else
                        {
                            PlcHelper.AddExpansion(device, index++, 0, projectDescriptor.HardwareConfiguration.Plc.Extensions, "");
                        }
                    }
                    //split TM2AI8LRJ/LT into two modules.
                    else
                    {
                        // The special path splits the module into two extensions placed at index
                        // and index + 1, so index advances by two.
                        LoadSpecialDevices(projectDescriptor, device, index);
                        index += 2;
                    }

                    // The mask dictionary is keyed by the 1-based position of the module just
                    // added. A negative mask means no fallback data for that module.
                    if (_fromUpload && _fallBackMaskDictionnary.ContainsKey(index) && _fallBackMaskDictionnary[index] >= 0)
                    {
                        for (var outputIndex = 0; outputIndex < projectDescriptor.HardwareConfiguration.Plc.Extensions[index - 1].DigitalOutputs.Count; outputIndex++)
                        {
                            // Bit outputIndex of the mask sets that output's fallback to true. For
                            // example, mask 5 (binary 101) on a four-output module sets outputs 0
                            // and 2 and leaves 1 and 3 unchanged.
                            var mask = _fallBackMaskDictionnary[index] >> outputIndex & 1;
                            if (mask == 1)
                            {
                                projectDescriptor.HardwareConfiguration.Plc.Extensions[index - 1].DigitalOutputs[outputIndex].FallbackValue = true;
                            }
                        }
                    }

                    // For imports that are not uploads, analog outputs get a default fallback: the
                    // minimum for unipolar ranges and the midpoint for bipolar ones. Other type
                    // names keep their value.
                    if (!_fromUpload)
                    {
                        foreach (var output in device.AnalogOutputs)
                        {
                            switch (output.Type.Name)
                            {
                                case "Type_0_10V":
                                case "Type_0_20mA":
                                case "Type_4_20mA":
                                    {
                                        output.FallbackValue = (short)output.Minimum;
                                        break;
                                    }
                                case "Type_M_10_10V":
                                case "Type_M10_10V":
                                    {
                                        // The midpoint uses integer arithmetic before the cast to
                                        // short. For example, minimum -10000 and maximum 10000
                                        // give 0, and 0 and 32767 give 16383.
                                        output.FallbackValue = (short)((output.Minimum + output.Maximum) / 2);
                                        break;
                                    }
                            }
                        }

                    }

                    //add a default message for analog TM3 modules
                    if (!_fromUpload)
                    {
                        // Both strings are non-empty only when the reference was replaced above. A
                        // warning naming the old and new references is then added once per renamed
                        // module.
                        if (tmTorefrence != null && originalRef != null && !string.IsNullOrEmpty(tmTorefrence) && !string.IsNullOrEmpty(originalRef))
                        {
                            if ((replaceTm2ByTm3 && tm3 != null) || (!replaceTm2ByTm3 && tm2 != null))
                            {
                                _report.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.ModuleConfTocheck, originalRef, tmTorefrence), true));
                            }
                        }
                    }
                }
            }
            //clear dictionary
            if (_fromUpload)
                _fallBackMaskDictionnary.Clear();
        }

        /// <summary>
        /// Converts to T8T format
        /// </summary>
        /// <param name="module">The module.</param>
        private static void ConvertToTm3T8T(DeviceObject module)
        {
            //changes some values default
            foreach (AnalogIO analogInput in module.AnalogInputs)
            {
                // This is fetched inside the loop, once per analog input, using the module's
                // current reference, which the caller has already set to the TM3 name.
                CatalogServicesCatalog.ICatalogueService cataServ = ServiceLocator.Current.GetInstance<CatalogServicesCatalog.ICatalogueService>();
                CatalogEntitiesCatalog.Device catalogItem = cataServ.GetCatalogueItem(module.Reference);

                //type ohm
                if (analogInput.Type.Name.Contains("NTC"))
                {
                    // An NTC input measured as resistance switches to the first catalog input type
                    // whose name contains "Type_OHM". If the catalog item or type is missing, the
                    // input keeps its type.
                    if (analogInput.Scope.Name.Contains("Resistance"))
                    {
                        //sets type ohm
                        if (catalogItem != null)
                        {
                            Common.CommonCore.DynamiqueEnumType type = catalogItem.SupportedInputTypes.FirstOrDefault(t => t.Name.Contains("Type_OHM"));
                            if (type != null)
                            {
                                analogInput.Type = type;
                            }
                        }
                    }
                    else if (analogInput.ChartCalculation)
                    {
                        // A chart-based NTC input only has T1, T2 and T converted. T is treated as
                        // hundredths: it is scaled by 0.01 before conversion and rounded back to
                        // an int.
                        analogInput.T1 = TemperatureConversionHelper.ConvertKelvinToCelcius(analogInput.T1);
                        analogInput.T2 = TemperatureConversionHelper.ConvertKelvinToCelcius(analogInput.T2);
                        analogInput.T = (int)Math.Round(TemperatureConversionHelper.ConvertKelvinToCelcius(((double)analogInput.T) * 0.01));
                    }
                    else
                    {
                        // Otherwise T gets the same conversion, and R1, R2, T1 and T2 are
                        // overwritten with fixed values.
                        analogInput.T = (int)Math.Round(TemperatureConversionHelper.ConvertKelvinToCelcius(((double)analogInput.T) * 0.01)); ;
                        analogInput.R1 = 8700;
                        analogInput.R2 = 200;
                        analogInput.T1 = 234.15;
                        analogInput.T2 = 311.15;
                    }
                }
                else if (analogInput.Type.Name.Contains("PTC"))
                {
                    if (catalogItem != null)
                    {
                        // A PTC input takes the first catalog scope whose name contains
                        // "Scope_Threshold" when one exists. Its type is kept.
                        Common.CommonCore.DynamiqueEnumType scope = catalogItem.SupportedInputScopes.FirstOrDefault(s => s.Name.Contains("Scope_Threshold"));
                        if (scope != null)
                        {
                            analogInput.Scope = scope;
                        }
                    }
                    //maintain ohm use
                }
            }

        }

        /// <summary>
        /// Converts to TM3 AQ2 module
        /// </summary>
        /// <param name="module">The module.</param>
        private static void ConvertToTm3Aq2(DeviceObject module, bool fromAmo1ht, bool fromAvo2ht)
        {
            foreach (AnalogIO analogOutput in module.AnalogOutputs)
            {
                // This first val is overwritten at the end and is not used.
                int type = analogOutput.Type.Value;
                int scope = analogOutput.Scope.Value;
                int val = type + scope;

                // Every test reads the original Type.Value and Scope.Value, not the locals, so the
                // rules do not chain. An original 0 becomes 1, or stays 0 for the AMO1HT source.
                // An original 1 becomes 3. Other values pass through.
                if (analogOutput.Type.Value == 0
                         && !fromAmo1ht)
                {
                    type = 1;
                }

                if (analogOutput.Type.Value == 0)
                {
                    if (fromAmo1ht)
                        type = 0;
                }
                if (analogOutput.Type.Value == 1)
                {
                    type = 3;
                }

                // The AVO2HT source overrides every type rule above with 1.
                if (fromAvo2ht)
                {
                    type = 1;
                }

                // Scope 0 maps to 16 and 240 to 32. Any other scope value is kept.
                if (analogOutput.Scope.Value == 0)
                    scope = 16;
                if (analogOutput.Scope.Value == 240)
                    scope = 32;
                // The combined code is type plus scope. For example, original type 1 and scope 240
                // from an unflagged source give 3 + 32 = 35.
                val = type + scope;
                var output = module.OutputModule == null ? string.Empty : module.OutputModule.Name;
                // Passes false for an output channel, the output module name (or an empty string
                // when there is none), and the channel's current minimum and maximum.
                Helpers.AnalogHelper.SetAnalogIoConfigurationFromTwido(analogOutput, module.Reference, output, false, val,
                                                                       analogOutput.Minimum, analogOutput.Maximum);

            }
        }

        /// <summary>
        /// Converts to TM3 Ai8 module
        /// </summary>
        /// <param name="module">The module.</param>
        private static void ConvertToTm3Ai8(DeviceObject module)
        {
            foreach (AnalogIO analogInput in module.AnalogInputs)
            {
                // Follows the same type-plus-scope scheme as the output conversion, but with input
                // codes.
                int type = analogInput.Type.Value;
                int scope = analogInput.Scope.Value;
                int val = type + scope;

                //TM2AMI2LT
                if (analogInput.Type.Value == 15)
                {
                    type = 31;
                }
                // An original type 15 becomes 31 and 1 becomes 2. Both checks read the original
                // value, so the rules do not chain.
                if (analogInput.Type.Value == 1)
                {
                    type = 2;
                }
                // Scope 16 or 0 maps to 32, and 240 maps to 128. Other scopes are kept.
                if (analogInput.Scope.Value == 16
                    || analogInput.Scope.Value == 0)
                    scope = 32;
                if (analogInput.Scope.Value == 240)
                    scope = 128;
                // For example, type 1 with scope 0 gives 2 + 32 = 34.
                val = type + scope;

                // No module name is looked up here. An empty string is always passed, whereas the
                // other conversions pass the module's input or output name.
                var output = string.Empty;
                // Passes true for input channels, where the output conversions pass false.
                Helpers.AnalogHelper.SetAnalogIoConfigurationFromTwido(analogInput, module.Reference, output, true, val,
                                                                       analogInput.Minimum, analogInput.Maximum);
            }
        }

        /// <summary>
        /// Converts to TM3 Am6 module
        /// </summary>
        /// <param name="module">The module.</param>
        private static void ConvertToTm3Am6(DeviceObject module)
        {
            // Inputs follow the AI8 mapping, except that an original type 2 becomes 0 and type 1
            // is left unchanged.
            foreach (AnalogIO analogInput in module.AnalogInputs)
            {
                int type = analogInput.Type.Value;
                int scope = analogInput.Scope.Value;
                int val = type + scope;

                //TM2AMI2LT
                if (analogInput.Type.Value == 15)
                {
                    type = 31;
                }
                if (analogInput.Type.Value == 2)
                {
                    //we use volt instead
                    type = 0;
                }
                if (analogInput.Scope.Value == 16
                    || analogInput.Scope.Value == 0)
                    scope = 32;
                if (analogInput.Scope.Value == 240)
                    scope = 128;
                // For example, type 15 with scope 240 gives 31 + 128 = 159.
                val = type + scope;

                // Passes the input module name, or an empty string when there is none.
                var input = module.InputModule == null ? string.Empty : module.InputModule.Name;
                Helpers.AnalogHelper.SetAnalogIoConfigurationFromTwido(analogInput, module.Reference, input, true, val,
                                                                       analogInput.Minimum, analogInput.Maximum);
            }

            // Outputs follow the AQ2 mapping without its source flags: an original type 1 becomes
            // 3, scope 0 becomes 16 and scope 240 becomes 32.
            foreach (AnalogIO analogOutput in module.AnalogOutputs)
            {
                int type = analogOutput.Type.Value;
                int scope = analogOutput.Scope.Value;
                int val = type + scope;

                if (analogOutput.Type.Value == 1)
                {
                    type = 3;
                }

                if (analogOutput.Scope.Value == 0)
                    scope = 16;
                if (analogOutput.Scope.Value == 240)
                    scope = 32;
                // For example, type 1 with scope 0 gives 3 + 16 = 19.
                val = type + scope;
                var output = module.OutputModule == null ? string.Empty : module.OutputModule.Name;
                Helpers.AnalogHelper.SetAnalogIoConfigurationFromTwido(analogOutput, module.Reference, output, false, val,
                                                                       analogOutput.Minimum, analogOutput.Maximum);
            }
        }

        /// <summary>
        /// Loads special device for TM2AI8LRJ and TM2AI8LT
        /// change TM2AI8LRJ to TM3TI4/G 
        /// </summary>
        /// <param name="projectDescriptor">The project descriptor.</param>
        /// <param name="module">The module.</param>
        /// <param name="index">The index.</param>
        static void LoadSpecialDevices(ProjectDescriptor projectDescriptor, ModuleExtensionObject module, int index)
        {
            // Splits one module into two four-input TM3TI4/G extensions, each wrapped in its own
            // new ModuleExtensionObject.
            var tempExpansion = new ModuleExtensionObject();
            var tempExpansion2 = new ModuleExtensionObject();

            //changes reference to TM3TI4
            module.Reference = "TM3TI4/G";
            // The reference is set before cloning so both halves carry it. The clone still holds
            // every input at this point.
            var tempExpansion3 = (ModuleExtensionObject)module.Clone();

            //changes the analog inputs of first module
            module.AnalogInputs.RemoveAt(4);
            // Removing position 4 four times keeps original inputs 0–3 on the first half. This
            // needs at least eight analog inputs, or RemoveAt runs past the end.
            module.AnalogInputs.RemoveAt(4);
            module.AnalogInputs.RemoveAt(4);
            module.AnalogInputs.RemoveAt(4);
            module.InputNb = 4;


            //change the analog inputs of second TM3TI4 module.
            tempExpansion3.AnalogInputs.RemoveAt(0);
            // Removing position 0 four times leaves original inputs 4–7 on the second half.
            tempExpansion3.AnalogInputs.RemoveAt(0);
            tempExpansion3.AnalogInputs.RemoveAt(0);
            tempExpansion3.AnalogInputs.RemoveAt(0);
            tempExpansion3.InputNb = 4;

            //loads the first module.
            tempExpansion.Load(module);
            //loads the second module.
            tempExpansion2.Load(tempExpansion3);

            //add expansion to the same index
            PlcHelper.AddExpansion(tempExpansion, index, 0, projectDescriptor.HardwareConfiguration.Plc.Extensions, "");
            // The second half goes at index + 1, and the caller then advances past both positions.
            // The split list records index minus earlier splits plus one. For example, a first
            // split at index 2 records 3, and a second split at index 5 records 5.
            PlcHelper.AddExpansion(tempExpansion2, index + 1, 0, projectDescriptor.HardwareConfiguration.Plc.Extensions, "");

            //keeps reference of separation of devices
            _splitModulesIndex.Add((index - _splitModulesIndex.Count) + 1);
        }

        /// <summary>
        /// we need equivalent catalog to support special cases
        /// </summary>
        /// <param name="module">The module.</param>
        /// <returns></returns>
        private static bool IsSpecialDevice(DeviceObject module)
        {
            return false;
        }

        #endregion

        #region enhancment feature

        /// <summary>
        /// Dispatches one software-object node. Project-defined function block types take priority
        /// over the fixed element names, and ioScannerIndex carries scanner numbering between
        /// calls.
        /// </summary>
        static void ParseSwObject(FileInfo projectFileInfo, ProjectDescriptor projectDescriptor, XmlNode node, ref int ioScannerIndex)
        {
            // A null node has nothing to parse.
            if (node == null)
            {
                return;
            }

            // A node whose name equals the FbTypeId of any function block already in the software
            // configuration is parsed generically, even if that name also appears in the switch
            // below.
            if (projectDescriptor.SoftwareConfiguration.FunctionBlocks.Any(item => node.Name == item.FbTypeId))
            {
                ParseGenericFunctionBlock(projectDescriptor, node);
            }
            else
            {
                // Element names not listed here are skipped without any report message.
                switch (node.Name)
                {
                    case "Timer":
                        ParseTimer(projectDescriptor, node);
                        break;
                    case "Counter":
                        ParseCounter(projectDescriptor, node);
                        break;
                    case "FastCounter":
                        ParseFastCounter(projectDescriptor, node);
                        break;
                    case "LifoFifo":
                        ParseRegister(projectDescriptor, node);
                        break;
                    case "Drum":
                        ParseDrum(projectDescriptor, node);
                        break;
                    case "ScheduleBlk":
                        ParseScheduleBlock(projectDescriptor, node);
                        break;
                    case "PID":
                        ParsePid(projectDescriptor, node);
                        break;
                    case "PLS":
                        ParsePwmPls(projectDescriptor, node);
                        break;
                    case "PtoObject":
                        ParsePto(projectDescriptor, node);
                        break;
                    case "FrequencyGenerator":
                        ParseFrequencyGenerator(projectDescriptor, node);
                        break;
                    case "SendRecvSms":
                        ParseSmsFunctionBlock(projectDescriptor, node);
                        break;
                    case "MotionTaskTable":
                        ParseMotionTaskTable(projectDescriptor, node);
                        break;
                    case "BaseDigInput":
                        ParseBaseDigitalInputs(projectDescriptor, node);
                        break;
                    case "BaseDigOutput":
                        ParseBaseDigitalOutputs(projectDescriptor, node);
                        break;
                    case "VFastCounter":
                        ParseVeryFastCounter(projectDescriptor, node);
                        break;
                    case "HighSpeedCounter":
                        ParseHighSpeedCounter(projectDescriptor, node);
                        break;
                    case "Events":
                        ParseEventsOfSwObjList(projectDescriptor, node);
                        break;
                    case "EtherPort":
                        ParseEthernet(projectDescriptor, node);
                        break;
                    case "Ethernet":
                        ParseEthernetModbus(projectDescriptor, node);
                        break;
                    case "CommObj":
                        {
                            var serialsConfigurationReader = new Configurations.Serial.TwidoSerialsConfigurationReader();

                            Configurations.Serial.Builders.FromTwidoSerialsConfigurationBuilder builder;
                            // Uploads and TwidoSoft projects use the TwidoSoft builder, and all
                            // other projects use the TwidoSuite builder. Both receive the shared
                            // report and the serial-line flags.
                            if (_fromUpload || _isTwidoSoftProject)
                            {
                                builder = new Configurations.Serial.Builders.FromTwidoSoftSerialsConfigurationBuilder(
                                    projectFileInfo, projectDescriptor, _fromUpload, _report, _hasMasterSerialLine,
                                    _containsNOZ, _containsNAC, _containsNAC232);
                            }
                            else
                            {
                                builder = new Configurations.Serial.Builders.FromTwidoSuiteSerialsConfigurationBuilder(
                                    projectFileInfo, projectDescriptor, _fromUpload, _report, _hasMasterSerialLine,
                                    _containsNOZ, _containsNAC, _containsNAC232);
                            }

                            // Initialize must come before Configure, which does the reading
                            // through the chosen builder.
                            serialsConfigurationReader.Initialize(builder);
                            serialsConfigurationReader.Configure();
                        }
                        break;
                    case "CanMasterCfg":
                        // CANopen and AS-i master configurations are not converted; they only
                        // produce an informational report message.
                        _report.Add(new ReportMessage(DeviceMessageLevel.Information, string.Format(LocalizationResources.CANOpenDetected), true));
                        break;
                    case "AsiMasterCfg":
                        _report.Add(new ReportMessage(DeviceMessageLevel.Information, string.Format(LocalizationResources.ASIDetected), true));
                        break;
                    case "EthIp":
                        // Ethernet/IP and Modbus mapping nodes are parsed into the CPU's existing
                        // Ethernet configuration objects, so that configuration must already
                        // exist.
                        ParseEthernetIpAdaptor(projectDescriptor.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.EthernetIpEntity, node);
                        break;
                    case "ModbusMapping":
                        ParseModbusMapping(projectDescriptor.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.ModbusTcpSlave, node);
                        break;
                    case "ModbusIoScanManager":
                        // ioScannerIndex is passed by reference, so scanner numbering continues
                        // across successive scan-manager nodes.
                        ParseModbusIoScanner(projectDescriptor.HardwareConfiguration.Plc, node, ref ioScannerIndex);
                        break;
                    case "Rtc":
                        //variables linked to project
                        ParseRtcFunctionBlock(projectDescriptor, node);
                        break;
                    case "DataLog":
                        ParseDatalogFunctionBlock(projectDescriptor, node);
                        break;
                }
            }
        }
        #endregion
    }
}
