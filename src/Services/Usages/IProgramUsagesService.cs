/*
 * Declares the contract for tracking which addresses and descriptors a program uses, fed by ladder
 * and instruction-list view models. Callers register and unregister view models, push new operands
 * or descriptors for single elements, and query usage for the whole program or for one rung.
 * Separate members initialize, suspend, resume and clean the service, and an event passes
 * ApplyUsageEventArgs to subscribers.
 */
using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Usages
{
    public interface IProgramUsagesService
    {
        /// <summary>
        /// Subscribers receive ApplyUsageEventArgs; when it is raised depends on the
        /// implementation.
        /// </summary>
        event EventHandler<ApplyUsageEventArgs> ApplyEventHandler;

        void RegisterLadderElementViewModel(LadderElementViewModel ladderElementViewModel);

        void UnregisterLadderElementViewModel(LadderElementViewModel ladderElementViewModel);

        void RegisterInstructionLineViewModel(InstructionLineViewModel instructionLineViewModel);

        void UnregisterInstructionLineViewModel(InstructionLineViewModel instructionLineViewModel);

        void CleanService();

        void InitializeService();

        void SuspendService();

        void ResumeService();

        /// <summary>
        /// Two overloads share this name, one taking a ladder binary instruction and one taking an
        /// instruction-list line; both set hasTempMemories to true when the caller leaves it out.
        /// </summary>
        void UpdateMultiOperandBinaryInstructionsUsages(LadderBinaryInstructionViewModel ladderBinaryInstructionViewModel, List<BinaryInstruction> newBinaryInstructions, bool hasTempMemories = true);

        void UpdateDeviceBasedLadderElementViewModelUsages(DeviceBasedLadderElementViewModel deviceBasedLadderElementViewModel, IEnumerable<string> newDescriptors);

        void UpdateLadderJumpOrCallViewModelUsages(LadderJumpOrCallViewModel ladderJumpOrCallViewModel, IEnumerable<string> newDescriptors);
        void UpdateLadderLoopOrCondViewModelUsages(LadderLoopOrConditionsViewModel ladderLoopOrCondViewModel, IEnumerable<string> newDescriptors);

        void UpdateMultiOperandBinaryInstructionsUsages(InstructionLineViewModel instructionLineViewModel, List<BinaryInstruction> newBinaryInstructions, bool hasTempMemories = true);

        void UpdateInstructionsUsages(InstructionLineViewModel instructionLineViewModel, string instruction);

        /// <summary>
        /// The single addUsage flag applies to every address in the sequence.
        /// </summary>
        void UpdateUserDefineFunctionBlocksUsages(IEnumerable<string> udfInstanceAddresses, bool addUsage);

        UsedAndEqUsedDescriptors GetRungControllerUsedAndEqUsedDescriptors(RungController rungController);

        bool IsUsedInProgram(string address);
        IEnumerable<string> GetAllDescriptorUsedInProgram();
        IEnumerable<string> GetAllDescriptorEquUsedInProgram();
    }
}
