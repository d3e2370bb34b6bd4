/*
 * Internal builder contract that joins instruction strings into one expression, either for ladder
 * or not, formats IL texts by instruction type, and exposes the temporary addresses it used.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Interfaces
{
    interface IBuilder
    {
        /// <summary>
        /// plcObjects is optional and defaults to null when omitted.
        /// </summary>
        string BuildExpression(List<string> allInstructions, bool isForLadder, PlcObjects plcObjects = null);
        string BuildFormattedExpression(List<ILText> texts, InstructionType instructionType);
        IEnumerable<string> TempAddresses { get; }
    }
}
