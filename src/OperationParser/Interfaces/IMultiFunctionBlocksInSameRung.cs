/*
 * Defines a disposable handler for a rung containing several function blocks. It reports whether
 * the rung qualifies, which addresses and bit-extraction addresses it uses, and whether a free
 * address exists. It can also hand out a free descriptor, push the temporary addresses it used,
 * force treatment and invalidate a previous evaluation.
 */
using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Interfaces
{
    public interface IMultiFunctionBlocksInSameRung : IDisposable
    {
        void ForceTreatment();
        IEnumerable<string> AddressesUsed { get; }
        IList<string> BitExtractionAddressUsed { get; }
        bool IsMultiFbInSameRung { get; }
        void InvalidatePreviousEvaluation();
        MultiFbMemoryFinderResult HasAfreeAddress();
        string GetFreeDescriptor();
        void PushTempAddressUsed();
    }
}
