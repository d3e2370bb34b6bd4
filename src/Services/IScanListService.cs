/*
 * Declares a scan-list poller: set the list of item strings, start or stop it, and receive values
 * through an event.
 */
using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services
{
    public interface IScanListService
    {
        void SetScanList(IList<string> scanList);

        void Start();

        void Stop(bool mustWait);

        event EventHandler<ScanListValuesEventArgs> ScanListValuesUpdated;
    }
}
