/*
 * Adds to an instruction parser calls that clear earlier temporary addresses and the current
 * decomposition.
 */
using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Interfaces
{
    public interface IMultiOperandInstructionParser : IInstructionParser, IDisposable
    {
        void ClearPreviousTempAddress();
        void ClearDecomposition();
    }
}
