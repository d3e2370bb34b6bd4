/*
 * Declares the project-level compilation tracker: whether compilation is required, committing,
 * discarding or cancelling the last compilation, forcing the next one and updating download
 * settings. ProjectType separates PC and PLC projects.
 */
using JaldeMex.Automation.SoMachineBasic.Entities;
using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation
{
    public interface ICompilationManager
    {
        bool IsCompilationRequired();

        void CommitAsLastCompilation(Int32 lightMatadataSize);

        Int32 LightMatadataSize { get; }

        void UpdateAfterDisconnection();

        void DiscardLastCompilation();

        void CancelLastCompilation();

        void UpdateDownloadSettings(ProjectDescriptor project);

        void ForceNextCompilation();
    }

    public enum ProjectType
    {
        PcProject,
        PlcProject
    }
}
