/*
 * Defines the disposable engine contract that parses program instructions into
 * InstructionsParseResult values, from either an entity id or a rung controller with an
 * expression. Ladder operator, comparator, loop-or-condition and indexed UDFB init view models, IL
 * line view models and rung controllers each have matching Register and Unregister methods.
 * UpdateInstruction carries the id of an entity whose instruction changed. Rebuild and clear
 * methods act on parse state across the program, while the multi-FB members handle rungs that hold
 * several function blocks and their temporary memory addresses.
 */
using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.LadderILViewModelBase;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Interfaces;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine
{
    public interface IInstructionParserEngine : IDisposable
    {
        /// <summary>
        /// IsUpload, IsServiceSuspended and AllocationMode expose the engine's current mode to
        /// callers.
        /// </summary>
        bool IsUpload { get; }
        ProjectDescriptor ProjectDescriptor { get; }
        bool IsServiceSuspended { get; }
        AllocationModeEnum AllocationMode { get; }
        /// <summary>
        /// Each Register method below pairs with an Unregister method that takes the same argument
        /// type; the rung controller pair spells it UnRegister.
        /// </summary>
        void RegisterLadderOperatorViewModel(LadderOperatorViewModel ladderOperatorViewModel);
        void UnregisterLadderOperatorViewModel(LadderOperatorViewModel ladderOperatorViewModel);
        void RegisterLadderComparatorViewModel(LadderComparatorViewModel ladderComparatorViewModel);
        void UnregisterLadderComparatorViewModel(LadderComparatorViewModel ladderComparatorViewModel);
        void RegisterLadderLoopOrConditionsViewModel(LadderLoopOrConditionsViewModel ladderLoopOrConditionsViewModel);
        void UnregisterLadderLoopOrConditionsViewModel(LadderLoopOrConditionsViewModel ladderLoopOrConditionsViewModel);
        void RegisterLadderInitIndexedUdfbViewModel(LadderInitIndexedUdfbViewModel ladderInitIndexedUdfbViewModel);
        void UnregisterLadderInitIndexedUdfbViewModel(LadderInitIndexedUdfbViewModel ladderInitIndexedUdfbViewModel);
        void RegisterInstructionLineViewModel(InstructionLineViewModel instructionLineViewModel);
        void UnregisterInstructionLineViewModel(InstructionLineViewModel instructionLineViewModel);
        void RegisterRungController(IRungController rungController);
        void UnRegisterRungController(IRungController rungController);
        /// <summary>
        /// Subscribers receive the id of the entity whose instruction needs refreshing.
        /// </summary>
        event EventHandler<EntityIdEventArgs> UpdateInstruction;
        bool IsMemoryObjectAllowedOnline(MemoryObject memoryObject);
        void RebuildAllParsedInstruction();
        void RebuildInitTemplateFunctionBlockInstructions();
        void ClearAllDecomposition();
        IMultiFunctionBlocksInSameRung GetMultiFunctionBlocksInSameRung(Guid rungEntityId);
        /// <summary>
        /// A property despite its Get prefix; it yields the temporary memory addresses used by
        /// rungs that have multiple function blocks.
        /// </summary>
        IEnumerable<string> GetMultiFbTempMemoryAddresses { get; }
        /// <summary>
        /// useSymbol defaults to false, so callers that omit it get the non-symbol parse.
        /// </summary>
        InstructionsParseResult Run(Guid entityId, bool useSymbol = false);
        /// <summary>
        /// Overload that parses a supplied expression in a rung controller's context instead of
        /// looking an entity up by id.
        /// </summary>
        InstructionsParseResult Run(IRungController rungController, string expression);
        /// <summary>
        /// Upload-specific counterpart used when rungs come from an upload rather than from
        /// editing.
        /// </summary>
        void RegisterMultiFbRungFromUpload(Guid rungId);
        void UnregisterAllRungWithMultiFbs(Guid rungId);
        void EvaluateRangesFromUpload(bool[] values);
        void RebuildLoopOrCondLabelRelations();
        void RebuildTempMemoriesRelations();
        /// <summary>
        /// The argument maps each IL/ladder POU to its view models, and each view model to the list
        /// of user function POUs it calls.
        /// </summary>
        void ComputeMultiFbDepth(Dictionary<IlLadderPou, Dictionary<ILadderIlViewModelBase, List<UserFunctionPou>>> udfCalls);
    }
}
