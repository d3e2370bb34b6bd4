/*
 * Applies catalogue defaults to the analog channels of a device. Each channel gets a type, a scope
 * and a minimum/maximum range taken from the catalogue entry's configuration mapping, which runs
 * module to channel type to scope. The Twido import overloads first decode raw numeric codes into
 * the device's supported types and scopes. They then check those against the chosen module and
 * fall back to the module's default type, or the type's default scope, when the imported value is
 * unknown. SetDeviceAnalogMode picks the input and output modules and resets every analog channel
 * through SetDeviceMode.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    public class AnalogHelper
    {
        /// <summary>
        /// A null mode selects the first module in the mapping; otherwise the module is looked up
        /// by the mode's name. Every channel then gets the module's default type and that type's
        /// default scope and range, overwriting earlier values. Single throws unless exactly one
        /// entry carries each default name.
        /// </summary>
        public static void SetDeviceMode(IEnumerable<AnalogIO> analogIos, Device catalogDevice, DynamiqueEnumType mode)
        {
            ModuleType moduleType;
            if (mode == null)
            {
                moduleType = catalogDevice.ConfigurationMapping.Modules.Values.First();
            }
            else
            {
                moduleType = catalogDevice.ConfigurationMapping.Modules[mode.Name];
            }
            ChannelType type = moduleType.Types.Single(t => t.Key == moduleType.DefaultTypeName).Value;
            Scope scope = type.Scopes.Single(s => s.Key == type.DefaultScopeName).Value;

            foreach (AnalogIO analogIo in analogIos)
            {
                analogIo.Type = type.ValueType;
                analogIo.Scope = scope.ValueScope;
                analogIo.Maximum = scope.DefaultMaximum;
                analogIo.Minimum = scope.DefaultMinimum;
            }
        }

        public static void SetAnalogIoConfiguration(AnalogIO analogIo, List<DynamiqueEnumType> scopes, List<DynamiqueEnumType> types, int value, int min, int max)
        {
            // value packs two codes: the low four bits select the type, and bits 4 to 7, kept
            // unshifted, select the scope. For example, 0x23 gives type value 3 and scope value
            // 0x20 (32). Find returns null when nothing matches, and the callers then replace the
            // null with catalogue defaults. min and max are copied unchanged.
            var analogIoType = types.Find(t => t.Value == (value & 0xF));
            analogIo.Type = analogIoType;
            var analogIoScope = scopes.Find(s => s.Value == (value & 0xF0));
            analogIo.Scope = analogIoScope;
            analogIo.Maximum = max;
            analogIo.Minimum = min;
        }

        public static void SetAnalogIoConfigurationFromTwido(AnalogIO io, string reference, string modeName, bool isInput, int value, int min, int max)
        {
            ICatalogueService catalogueService = ServiceLocator.Current.GetInstance<ICatalogueService>();
            Device catalogueDevice = catalogueService.GetCatalogueItem(reference);

            // A reference missing from the catalogue leaves io untouched.
            if (catalogueDevice != null)
            {
                //Set default values 
                if (isInput)
                {
                    SetAnalogIoConfiguration(io, catalogueDevice.SupportedInputScopes, catalogueDevice.SupportedInputTypes, value, min, max);
                }
                else
                {
                    SetAnalogIoConfiguration(io, catalogueDevice.SupportedOutputScopes, catalogueDevice.SupportedOutputTypes, value, min, max);
                }

                // Without a mapping that has modules, the decoded type, scope and range are kept
                // as they are.
                if (catalogueDevice.ConfigurationMapping != null && catalogueDevice.ConfigurationMapping.Modules.Any())
                {

                    ModuleType module;
                    // An explicit mode name selects the module; otherwise the default input or
                    // output module is used, depending on direction.
                    if (!(string.IsNullOrEmpty(modeName)))
                    {
                        module = catalogueDevice.ConfigurationMapping.Modules[modeName];
                    }
                    else
                    {
                        if (isInput)
                        {
                            module = catalogueDevice.ConfigurationMapping.Modules[catalogueDevice.ConfigurationMapping.DefaultInputModuleName];
                        }
                        else
                        {
                            module = catalogueDevice.ConfigurationMapping.Modules[catalogueDevice.ConfigurationMapping.DefaultOutputModuleName];
                        }
                    }

                    // We check if analog type exist in catalog .Some old project type can be incorrect that's why we need to check the existence of type in catalog. If not we set type default value of
                    // module from catalog .Special case for TM2ARI8HT device because in old project it contains one incorrect scope value.
                    if (io.Type != null && io.Type.Name != null && module.Types.ContainsKey(io.Type.Name))
                    {
                        // We check if analog scope exist in catalog .Some old project scope can be incorrect that's why we need to check the existence of type in catalog. If not we set type default value of
                        // type from catalog
                        ChannelType type = module.Types[io.Type.Name];
                        if (io.Scope != null && io.Scope.Name != null && type.Scopes.ContainsKey(io.Scope.Name))
                        {
                            Scope scope = type.Scopes[io.Scope.Name];
                            // The imported range is replaced by the scope's defaults when the
                            // scope's range is not changeable, except for the TM2ARI8HT reference,
                            // which keeps its imported range.
                            if (!scope.Changeable && reference != "TM2ARI8HT")
                            {
                                io.Maximum = scope.DefaultMaximum;
                                io.Minimum = scope.DefaultMinimum;
                            }
                        }
                        else
                        {
                            // The scope is unknown for this type, so the type's default scope and
                            // its range are used.
                            Scope scope = type.Scopes[type.DefaultScopeName];
                            io.Scope = scope.ValueScope;
                            io.Maximum = scope.DefaultMaximum;
                            io.Minimum = scope.DefaultMinimum;
                        }
                    }
                    else
                    {
                        // The type is null or unknown, so the module's default type, scope and
                        // range replace everything imported.
                        ChannelType type = module.Types[module.DefaultTypeName];
                        io.Type = type.ValueType;
                        Scope scope = type.Scopes[type.DefaultScopeName];
                        io.Scope = scope.ValueScope;
                        io.Maximum = scope.DefaultMaximum;
                        io.Minimum = scope.DefaultMinimum;
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as the packed-value overload, but type and scope arrive as separate codes, and
        /// the module is always the default input or output module because no mode name is given.
        /// </summary>
        public static void SetAnalogIoConfigurationFromTwido(AnalogIO io, string reference, bool isInput, int typeValue, int scopeValue, int min, int max)
        {
            ICatalogueService catalogueService = ServiceLocator.Current.GetInstance<ICatalogueService>();
            Device catalogueDevice = catalogueService.GetCatalogueItem(reference);

            if (catalogueDevice != null)
            {

                if (isInput)
                {
                    // SetAnalogIoConfiguration masks typeValue for the type and also derives a
                    // scope from its upper bits; that scope is immediately replaced by the one
                    // whose Value equals scopeValue.
                    SetAnalogIoConfiguration(io, catalogueDevice.SupportedInputScopes, catalogueDevice.SupportedInputTypes, typeValue, min, max);
                    io.Scope = catalogueDevice.SupportedInputScopes.Find(s => s.Value == scopeValue);
                }
                else
                {
                    SetAnalogIoConfiguration(io, catalogueDevice.SupportedOutputScopes, catalogueDevice.SupportedOutputTypes, typeValue, min, max);
                    io.Scope = catalogueDevice.SupportedOutputScopes.Find(s => s.Value == scopeValue);
                }

                if (catalogueDevice.ConfigurationMapping != null && catalogueDevice.ConfigurationMapping.Modules.Any())
                {
                    ModuleType module;
                    if (isInput)
                    {
                        module = catalogueDevice.ConfigurationMapping.Modules[catalogueDevice.ConfigurationMapping.DefaultInputModuleName];
                    }
                    else
                    {
                        module = catalogueDevice.ConfigurationMapping.Modules[catalogueDevice.ConfigurationMapping.DefaultOutputModuleName];
                    }

                    // We check if analog type exist in catalog .Some old project type can be incorrect that's why we need to check the existence of type in catalog. If not we set type default value of
                    // module from catalog 
                    if (io.Type != null && io.Type.Name != null && module.Types.ContainsKey(io.Type.Name))
                    {
                        // The channel type is matched on its numeric value against the whole
                        // typeValue, not on the io type's name.
                        var channelType = module.Types.FirstOrDefault(t => t.Value.Value == typeValue);
                        if (channelType.Value.Scopes.Any(s => s.Value.Value == scopeValue))
                        {
                            var scope = channelType.Value.Scopes.FirstOrDefault(s => s.Value.Value == scopeValue);

                            io.Scope = scope.Value.ValueScope;

                            // Input channels get one more check when the special-module operation
                            // settings define both paramF2 and paramSC, and the io type in the
                            // default input module has a scope named by paramF2. A channel whose
                            // scope equals the paramSC scope, and whose min and max equal that
                            // paramF2 scope's Minimum and Maximum, is relabelled as the paramF2
                            // scope. For example, if that scope spans 0 to 1000 and the import
                            // carries min 0 and max 1000 with the paramSC scope, io.Scope becomes
                            // the paramF2 scope.
                            if (isInput && catalogueDevice.ConfForSpecialModule.OperationModeSetting.Parameters.ContainsKey("paramF2") && catalogueDevice.ConfForSpecialModule.OperationModeSetting.Parameters.ContainsKey("paramSC")
                                && catalogueDevice.ConfigurationMapping.Modules[catalogueDevice.ConfigurationMapping.DefaultInputModuleName].Types[io.Type.Name].Scopes.ContainsKey(catalogueDevice.ConfForSpecialModule.OperationModeSetting.Parameters["paramF2"]))
                            {
                                DynamiqueEnumType currentScope = catalogueDevice.SupportedInputScopes.Find(s => s.Name == catalogueDevice.ConfForSpecialModule.OperationModeSetting.Parameters["paramSC"]);
                                int currentMin = catalogueDevice.ConfigurationMapping.Modules[catalogueDevice.ConfigurationMapping.DefaultInputModuleName].Types[io.Type.Name].Scopes[catalogueDevice.ConfForSpecialModule.OperationModeSetting.Parameters["paramF2"]].Minimum;
                                int currentMax = catalogueDevice.ConfigurationMapping.Modules[catalogueDevice.ConfigurationMapping.DefaultInputModuleName].Types[io.Type.Name].Scopes[catalogueDevice.ConfForSpecialModule.OperationModeSetting.Parameters["paramF2"]].Maximum;
                                if ((currentScope.Value == io.Scope.Value) && (min == currentMin) && (max == currentMax))
                                {
                                    io.Scope = catalogueDevice.SupportedInputScopes.Find(s => s.Name == catalogueDevice.ConfForSpecialModule.OperationModeSetting.Parameters["paramF2"]);
                                }
                            }
                            // The Changeable test uses the scope matched by scopeValue, even when
                            // io.Scope was relabelled just above.
                            if (!scope.Value.Changeable)
                            {
                                io.Maximum = scope.Value.DefaultMaximum;
                                io.Minimum = scope.Value.DefaultMinimum;
                            }
                        }
                        else
                        {
                            // The io type name is known, but scopeValue matches no scope of this
                            // channel type, so the type's default scope and range are applied.
                            Scope scope = channelType.Value.Scopes[channelType.Value.DefaultScopeName];
                            io.Scope = scope.ValueScope;
                            io.Maximum = scope.DefaultMaximum;
                            io.Minimum = scope.DefaultMinimum;
                        }
                    }
                    else
                    {
                        // Same full fallback as in the other overload: the module's default type,
                        // scope and range.
                        ChannelType type = module.Types[module.DefaultTypeName];
                        io.Type = type.ValueType;
                        Scope scope = type.Scopes[type.DefaultScopeName];
                        io.Scope = scope.ValueScope;
                        io.Maximum = scope.DefaultMaximum;
                        io.Minimum = scope.DefaultMinimum;
                    }
                }
            }
        }


        /// <summary>
        /// The device is looked up by its reference; one missing from the catalogue or without
        /// mapped modules is left unchanged.
        /// </summary>
        public static void SetDeviceAnalogMode(DeviceObject device, int modeValue)
        {
            ICatalogueService catalogueService = ServiceLocator.Current.GetInstance<ICatalogueService>();
            Device catalogueDevice = catalogueService.GetCatalogueItem(device.Reference);

            if (catalogueDevice != null && catalogueDevice.ConfigurationMapping != null && catalogueDevice.ConfigurationMapping.Modules.Any())
            {
                DynamiqueEnumType mode = catalogueDevice.ConfigurationMapping.Modules[catalogueDevice.ConfigurationMapping.DefaultInputModuleName].ValueModule;
                // The input mode starts as the default input module's value and is replaced by the
                // supported mode whose Value equals modeValue; SingleOrDefault throws if several
                // modes share that value. The chosen name must be a module key, because
                // SetDeviceMode looks the module up by name.
                DynamiqueEnumType registeredMode = catalogueDevice.SupportedModes.SingleOrDefault(m => m.Value == modeValue);

                if (registeredMode != null)
                {
                    mode = registeredMode;
                }

                device.InputModule = mode;
                // The output module is always the mapping's default, whatever modeValue is.
                device.OutputModule = catalogueDevice.ConfigurationMapping.Modules[catalogueDevice.ConfigurationMapping.DefaultOutputModuleName].ValueModule;

                // Every analog input and output is reset to its module's default type, scope and
                // range, discarding previous channel settings.
                SetDeviceMode(device.AnalogInputs, catalogueDevice, device.InputModule);
                SetDeviceMode(device.AnalogOutputs, catalogueDevice, device.OutputModule);
            }
        }
    }
}
