/*
 * Declares how hardware, software and display configuration snapshots are read from a
 * ProjectDescriptor. It also declares the compilation steps around those snapshots: checking
 * whether compilation is required, committing the current state as the last compilation, and
 * updating after a disconnection.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Business.Services.ProjectComparison;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.Configuration
{
    internal interface IConfigurationExtractor
    {
        HardwareObjectsConfiguration GetProjectHardwareConfiguration(ProjectDescriptor projectDescriptor);

        SoftwareObjectsConfiguration GetProjectSoftwareConfiguration(ProjectDescriptor projectDescriptor);

        DisplayObjectsConfiguration GetProjectDisplayConfiguration(ProjectDescriptor projectDescriptor);

        Boolean IsCompilationRequired(ProjectDescriptor projectDescriptor);

        void CommitAsLastCompilation();

        void UpdateAfterDisconnection(ProjectDescriptor projectDescriptor);
    }
}
