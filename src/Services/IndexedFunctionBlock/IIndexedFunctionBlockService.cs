/*
 * Declares the service that assigns addresses to indexed function block instances. It tracks the
 * last program and instance indexes held in the PLC for each block type. It has an initialize and
 * clean lifecycle with suspend and resume, and it reacts to template updates and usage renames. It
 * can commit the last indexes and report whether program or instance indexes changed.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.IndexedFunctionBlock
{
    public interface IIndexedFunctionBlockService
    {
        void InitializeService();
        void CleanService();

        void SuspendService();
        void ResumeService();

        void TemplateUpdated(TemplateFunctionBlock templateObject);

        void ComputeAllInstanceFunctionBlockAddress(List<string> modified = null);

        void RenameUsages(string oldName, string newName);

        void CommitLastIndexes();

        bool ProgramIndexModified();
        bool InstanceIndexModified();

        int LastIndexInProgramInPlc(ProgramElementTypes fbType);

        int LastIndexInInstanceInPlc(ProgramElementTypes fbType);

        /// <summary>
        /// Gives the addresses of the user function block instances the rungs of the POU use.
        /// </summary>
        IEnumerable<string> ListUsedUdfbInstance(Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder.IlLadderController pouController);
    }
}
