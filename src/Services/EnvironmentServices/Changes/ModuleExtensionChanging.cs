/*
 * Handles replacing one module extension with another during a device change. Analysis records the
 * old module's DIO functional mode and holdup time when the old module supports that mode and is
 * not set to NPNOrPNPSource. The record goes to the kept list when the new module also supports
 * the mode, and to the lost list otherwise. Keeping configurations then copies the kept record
 * into the new module before the base behaviour runs. Conversion is disallowed when the new
 * catalogue device is TM2.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.EnvironmentServices.Changes
{
    public sealed class ModuleExtensionChanging : DeviceChanging
    {
        private readonly ModuleExtensionObject _oldModule;
        private readonly ModuleExtensionObject _newModule;

        public ModuleExtensionChanging(ModuleExtensionObject oldExtension, ModuleExtensionObject newExtension)
            : base(oldExtension, newExtension)
        {
            _oldModule = oldExtension;
            _newModule = newExtension;
            ConversionAllowed = !CatalogHelper.IsTM2(NewCatalogDevice);
        }

        public override void Analyze()
        {
            base.Analyze();

            // A module left at NPNOrPNPSource counts as default, so nothing is recorded for it.
            if (_oldModule.SupportDioFunctionalMode &&
                !_oldModule.IsDefaultConfiguration())
            {
                ModuleExtensionObject clone = ModuleExtension.LightClone(_oldModule);
                
                if (_newModule.SupportDioFunctionalMode)
                {
                    ClonedConfigurationKept.Add(clone);
                }
                else
                {
                    ClonedConfigurationLost.Add(clone);
                }
            }
        }

        protected override void KeepAllConfigurations()
        {
            // The module settings are restored before the base keeps the remaining configurations.
            KeepModuleConfiguration();
            base.KeepAllConfigurations();
        }

        private void KeepModuleConfiguration()
        {
            // Only the first kept ModuleExtensionObject is used; with none kept, the new module is
            // left unchanged.
            ModuleExtensionObject savedModule =
                ClonedConfigurationKept.OfType<ModuleExtensionObject>().FirstOrDefault();

            if (savedModule != null)
            {
                _newModule.LightLoad(savedModule);
            }
        }
    }

    internal static class ModuleExtension
    {
        public static bool IsDefaultConfiguration(this ModuleExtensionObject module)
        {
            return module.DIOFunctionalMode == DIOFunctionalMode.NPNOrPNPSource;
        }

        /// <summary>
        /// Copies only the DIO functional mode and holdup time into a new object.
        /// </summary>
        public static ModuleExtensionObject LightClone(this ModuleExtensionObject module)
        {
            return new ModuleExtensionObject
                {
                    DIOFunctionalMode = module.DIOFunctionalMode,
                    HoldupTime = module.HoldupTime
                };
        }

        public static void LightLoad(this ModuleExtensionObject module, ModuleExtensionObject cloneModule)
        {
            // Loading does nothing when the target module lacks DIO functional mode support.
            if (module.SupportDioFunctionalMode)
            {
                module.DIOFunctionalMode = cloneModule.DIOFunctionalMode;
                module.HoldupTime = cloneModule.HoldupTime;
            }
        }
    }
}
