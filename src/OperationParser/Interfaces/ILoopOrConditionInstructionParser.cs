/*
 * Adds to an instruction parser a flag telling whether it handled the expression.
 */
using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Interfaces
{
    public interface ILoopOrConditionInstructionParser : IInstructionParser, IDisposable
    {
        bool HasHandledExpression { get; }
    }
}
