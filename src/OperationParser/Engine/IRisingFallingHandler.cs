/*
 * Defines a disposable handler for rising and falling edge instructions that tracks ladder edge
 * view models and IL line view models, reports rising and falling index counts, and raises
 * UpdateInstruction with an entity id. SuspendService and ResumeService bracket a pause in its
 * work. Begin and End pairs frame IL translation, ladder translation, drag and drop, compilation
 * and undo/redo.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine
{
    public interface IRisingFallingHandler : IDisposable
    {
        void SuspendService();
        void ResumeService();
        int RisingIndexesCount { get; }
        int FallingIndexesCount { get; }
        void RegisterLadderViewModel(LadderRisingOrFallingViewModel ladderViewModel);
        void UnregisterLadderViewModel(LadderRisingOrFallingViewModel ladderViewModel);
        void RegisterInstructionLineViewModel(InstructionLineViewModel instructionLineViewModel);
        void UnregisterInstructionLineViewModel(InstructionLineViewModel instructionLineViewModel);
        event EventHandler<EntityIdEventArgs> UpdateInstruction;
        /// <summary>
        /// Reads an int index out of a text line for the given program element type.
        /// </summary>
        int ExtractIndexFromLine(ProgramElementTypes type, string line);
        /// <summary>
        /// Builds the rising or falling instruction text for an IL line view model.
        /// </summary>
        string GetRisingFallingInstruction(InstructionLineViewModel ilViewModel);
        /// <summary>
        /// Each Begin method below has a matching End method that closes the same operation.
        /// </summary>
        void BeginTranslationFromIl();
        void EndTranslationFromIl();
        void BeginTranslationFromLadder();
        void EndTranslationFromLadder();
        void BeginDragAndDrop();
        void EndDragAndDrop();
        void BeginCompil();
        void EndCompil();
        void BeginUndoRedo();
        void EndUndoRedo();
    }
}
