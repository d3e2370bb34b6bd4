/*
 * Defines a disposable parser for a single instruction that reports its instruction type, POU type
 * and rung controller. Run returns an InstructionsParseResult, and IsRunning reports whether a run
 * is in progress.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;
using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Interfaces
{
    public interface IInstructionParser : IDisposable
    {
        bool IsRunning { get; }
        /// <summary>
        /// useSymbol defaults to false when omitted.
        /// </summary>
        InstructionsParseResult Run(bool useSymbol = false);
        InstructionType Type { get; }
        IlLadderPouType PouType { get; }
        IRungController RungController { get; }
    }
}
