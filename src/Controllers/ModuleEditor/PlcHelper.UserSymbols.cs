/*
 * Collects the system bits and then the system words of a project whose symbol or comment the user
 * has changed, keyed by address. Where the device prenames an address, an entry counts as changed
 * only if it differs from that prenaming. Otherwise it counts as changed only if it differs from
 * its own default.
 */
using System.Collections.Generic;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    public static partial class PlcHelper
    {
        #region fields

        /// <summary>
        /// Resolved through ServiceLocator.Current when the static fields initialize, so a locator
        /// must be configured before PlcHelper is first used.
        /// </summary>
        static readonly ICatalogueService CatalogueService = ServiceLocator.Current.GetInstance<ICatalogueService>();
        static readonly ICliCatalogService CliCatalogService = ServiceLocator.Current.GetInstance<ICliCatalogService>();
        static readonly ISettingsService SettingsService = ServiceLocator.Current.GetInstance<ISettingsService>();

        #endregion

        public static Dictionary<string, SymbolObject> GetUserSymbolsAndComment(ProjectDescriptor descriptor, Device device)
        {
            // Bits and words go into one dictionary, so Add throws if any address repeats, whether
            // within one list or across both.
            Dictionary<string, SymbolObject> symbols = new Dictionary<string, SymbolObject>();
            foreach (MemoryBit systemBit in descriptor.SoftwareConfiguration.SystemBits)
            {
                // A device prenaming takes precedence: for a prenamed address the default check is
                // never made. For example, a bit whose symbol matches its prenaming but not its
                // default is left out.
                if (device.SystemBitPrenaming.ContainsKey(systemBit.Address))
                {
                    if (!device.SystemBitPrenaming[systemBit.Address].AreSymbolAndCommentEquals(systemBit.Symbol, systemBit.Comment))
                    {
                        symbols.Add(systemBit.Address, new SymbolObject
                        {
                            Symbol = systemBit.Symbol,
                            Comment = systemBit.Comment
                        });
                    }
                }
                else if (!systemBit.AreSymbolAndCommentByDefault())
                {
                    symbols.Add(systemBit.Address, new SymbolObject
                    {
                        Symbol = systemBit.Symbol,
                        Comment = systemBit.Comment
                    });
                }
            }

            // Words follow the same two rules as bits, checked against the device's word
            // prenamings instead.
            foreach (SystemWord systemWord in descriptor.SoftwareConfiguration.SystemWords)
            {
                if (device.SystemWordPrenaming.ContainsKey(systemWord.Address))
                {
                    if (!device.SystemWordPrenaming[systemWord.Address].AreSymbolAndCommentEquals(systemWord.Symbol, systemWord.Comment))
                    {
                        symbols.Add(systemWord.Address, new SymbolObject
                        {
                            Symbol = systemWord.Symbol,
                            Comment = systemWord.Comment
                        });
                    }
                }

                else if (!systemWord.AreSymbolAndCommentByDefault())
                {
                    symbols.Add(systemWord.Address, new SymbolObject
                    {
                        Symbol = systemWord.Symbol,
                        Comment = systemWord.Comment
                    });
                }
            }
            // Empty when nothing was renamed or commented, which callers can treat as no user
            // symbols.
            return symbols;
        }
    }
}
