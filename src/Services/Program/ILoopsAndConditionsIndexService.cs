/*
 * Declares the registry that links loop and condition indexes to IL instruction lines and ladder
 * loop-or-condition view models. View models are registered with an index and unregistered by the
 * view model alone. Relations can be read for all POU controllers or for one rung, and the index
 * used by a program element type can be asked for each POU. RungPrefixEditNeeded carries an entity
 * id.
 */
using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    public interface ILoopsAndConditionsIndexService
    {
        event EventHandler<EntityIdEventArgs> RungPrefixEditNeeded;

        IEnumerable<IlLadderPouControllerIndexRelations> GetRelations();

        /// <summary>
        /// This overload narrows the result to one rung and returns index relations rather than
        /// POU-controller relations.
        /// </summary>
        IEnumerable<IlLadderIndexRelations> GetRelations(RungEntity rungEntity);

        int GetIndexUsedFollowingProgramElementType(ProgramElementTypes programElementType, PouController pouController);

        void RegisterIlLineViewModel(InstructionLineViewModel instructionLineViewModel, InstructionType instructionType, int index);

        void UnRegisterIlLineViewModel(InstructionLineViewModel instructionLineViewModel);

        void RegisterLadderLoopOrConditionsViewModel(LadderLoopOrConditionsViewModel ladderLoopOrConditionsViewModel, int index);

        void UnRegisterLadderLoopOrConditionsViewModel(LadderLoopOrConditionsViewModel ladderLoopOrConditionsViewModel);
    }
}
