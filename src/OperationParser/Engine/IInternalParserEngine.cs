/*
 * Exposes the project descriptor, application context, suspension flag, multi-operand ranges and
 * loop/condition index service that parsers share through the engine. Temporary addresses can be
 * queried per POU kind (fast, mast and free, UDFB, UDF) and for rungs with several function
 * blocks. Temporary memory objects are registered and unregistered separately for multi-operand
 * use, keyed by id and POU type, and for multi-FB use, keyed by id only.
 */
using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine
{
    public interface IInternalParserEngine
    {
        ProjectDescriptor ProjectDescriptor { get; }
        IApplicationContext ApplicationContext { get; }
        bool IsServiceSuspended { get; }
        MultiOperandRanges MultiOperandRanges { get; }
        /// <summary>
        /// Returns an int for the given operand type, the last memory object of that type used in
        /// the program.
        /// </summary>
        int GetLastMemoryObjectUsedInProgram(SimpleOperandType simpleOperandType);
        IEnumerable<string> GetAddressTempOfFastPou();
        IEnumerable<string> GetAddressTempOfMastAndFreePou();
        IEnumerable<string> GetAddressTempOfUdfbPou();
        IEnumerable<string> GetAddressTempOfUdfPou();
        IEnumerable<string> GetAddressesTempOfRungWithMultipleFb();
        void RegisterTempObjectForMultiOperand(MemoryObject basePlcObject, Guid id, IlLadderPouType pouType);
        void UnregisterTempObjectForMultiOperand(MemoryObject basePlcObject, Guid id, IlLadderPouType pouType);
        void RegisterTempObjectForMultiFb(MemoryObject basePlcObject, Guid id);
        void UnregisterTempObjectForMultiFb(MemoryObject basePlcObject, Guid id);
        ILoopsAndConditionsIndexService LoopsAndConditionsIndexService { get; }
    }
}
