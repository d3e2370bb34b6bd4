using System;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    /// <summary>
    /// Describes swapping one cartridge for another, carrying the old serial-line settings over
    /// when the new cartridge also has a serial line.
    /// </summary>
    public sealed class CartridgeChanging : DeviceChanging
    {
        #region Fields

        private readonly CartridgeObject _oldCartridge;
        private readonly CartridgeObject _newCartridge;

        #endregion
        #region Constructors
        public CartridgeChanging(CartridgeObject oldCartridge, CartridgeObject newCartridge)
            : base(oldCartridge, newCartridge)
        {
            _oldCartridge = oldCartridge;
            _newCartridge = newCartridge;
            ConversionAllowed = true;
        }

        #endregion
        #region Methods

        public override void Analyze()
        {
            base.Analyze();
            // A cartridge without a serial line adds nothing to either list, so nothing is
            // reported as kept or lost for it.
            if (_oldCartridge.AdditionalSerialLineConfiguration != null)
            {   // we save configuration for serial line parameters
                // A clone is stored, so later edits to the old cartridge do not change what gets
                // carried over.
                var clonedSerialLine = _oldCartridge.AdditionalSerialLineConfiguration.Clone() as SerialLineEntity;
                if (_newCartridge.AdditionalSerialLineConfiguration != null) // we check if the new cartridge support a serial line configuration 
                    ClonedConfigurationKept.Add(clonedSerialLine); // we keep the configuration (like baud rate) if the new cartridge support a serial line
                else
                    ClonedConfigurationLost.Add(clonedSerialLine);
            }
        }

        protected override void KeepAllConfigurations()
        {
            base.KeepAllConfigurations();
            KeepSerialLineConfiguration();
        }

        private void KeepSerialLineConfiguration()
        {
            // Only the first kept serial line is used; other kept entries are left to the base
            // class.
            var serialLine = ClonedConfigurationKept.OfType<SerialLineEntity>().FirstOrDefault();
            if (serialLine != null && _newCartridge.AdditionalSerialLineConfiguration != null)
            {
                // we must check if new cartridge must keep old physical medium
                // according to cartridge catalog state
                var catalogService = ServiceLocator.Current.GetInstance<ICatalogueService>();
                var catalogCartridge = catalogService.GetCatalogueItem(_newCartridge.Reference);
                // Without a catalogue entry or default values, the old settings are loaded as they
                // are, medium included.
                if (catalogCartridge != null && catalogCartridge.DefaultSerialLineValues.Count > 0)
                {
                    // default configuration of physical medium indicate if we must keep the physical medium or if we must overide
                    var defaultPhysicalMedium = catalogCartridge.DefaultSerialLineValues.SingleOrDefault(d => d.Name.Equals("PhysicalMedium"));
                    if (defaultPhysicalMedium != null)
                    {
                        var newDefaultPhysicalMedium = PhysicalMediumValueConverter(defaultPhysicalMedium.Value);
                        // A writable default leaves the old medium in place; only a read-only
                        // default that differs from it replaces it.
                        if (defaultPhysicalMedium.Access == Access.ReadOnly && newDefaultPhysicalMedium != serialLine.PhysicalMedium)    // cartridge physicalMedium can't be changed
                        {
                            serialLine.PhysicalMedium = newDefaultPhysicalMedium;                         // we replace current cartridge physical medium by new cartridge medium                                
                        }
                    }
                }
                // Load runs after the medium fix, so the new cartridge never receives a medium its
                // catalogue forbids.
                _newCartridge.AdditionalSerialLineConfiguration.Load(serialLine);
                // Marks the loaded settings clean so the carried-over values do not appear as
                // unsaved edits.
                _newCartridge.AdditionalSerialLineConfiguration.SetDeepClean();
            }
        }

        /// <summary>
        /// Any value other than "Rs232", including null, maps to Serial.
        /// </summary>
        private PhysicalMedium PhysicalMediumValueConverter(string physicalValue)
        {

            switch (physicalValue)
            {
                case "Rs232":
                    return PhysicalMedium.Rs232;
                default:
                    return PhysicalMedium.Serial;
            }
        }

        #endregion
    }
}
