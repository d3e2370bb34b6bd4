/*
 * Exposes dictionaries keyed by operand type, one holding the last memory object used in the
 * program and one holding temporary address strings, plus a list of temporary memory objects used.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Interfaces
{
    public interface IInternalParser
    {
       Dictionary<SimpleOperandType, MemoryObject> DictLastAddressUsedInPg { get; }
       Dictionary<SimpleOperandType, List<string>> DictTempAddress { get; }
       List<MemoryObject> AllTempAddressUsed { get; }
    }
}
