/*
 * Declares a decorator that turns a display page item into key-value pairs for a report.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.ProjectComparison.DisplayDecorators
{
    internal interface IDisplayPageItemDataDecorator
    {
        IEnumerable<KeyValueData> ConvertToKeyValues();        
    }
}
