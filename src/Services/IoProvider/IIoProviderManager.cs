/*
 * Declares the registry of IO providers: all providers, one looked up by type, the assigned IOs
 * that use a discrete IO address, and a usage refresh.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.IoProvider
{
    public interface IIoProviderManager
    {
        IIoProvider[] AllIoProviders();

        IIoProvider GetIoProvider(Type type);

        IEnumerable<AssignedIo> GetDiscretIoUsingAddress(string ioAddress);

        /// <summary>
        /// Marks the assigned IOs as UI.
        /// </summary>
        void UpdateIoUsage();
    }
}
