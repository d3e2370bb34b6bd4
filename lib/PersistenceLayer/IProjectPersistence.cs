using System;
using System.IO;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;

namespace JaldeMex.Automation.SoMachineBasic.PersistenceLayer
{
    /// <summary>
    /// Saves projects to their files and reads them back.
    /// </summary>
    public interface IProjectPersistence
    {
        /// <summary>
        /// Tells whether the project file is encrypted (Item1) and whether its protection lets it be viewed (Item2).
        /// </summary>
        Tuple<bool, bool> IsCryptedProject(string fullName);

        /// <summary>
        /// Reads the whole project file, through <paramref name="reservedFile"/> when the file is reserved.
        /// An encrypted file needs the key set in the encryption helper.
        /// </summary>
        ProjectDescriptor Load(string fullName, FileStream reservedFile);

        /// <summary>
        /// Reads the CPU reference and the management level of a project file without reading the project.
        /// </summary>
        Tuple<string, ManagementLevel> GetInfosFromProjectLoading(string fullName);

        /// <summary>
        /// Reads the CPU reference and the management level of a project file, through
        /// <paramref name="reservedFile"/> when it is the reserved file.
        /// </summary>
        Tuple<string, ManagementLevel> GetInfosFromProjectLoading(string fullName, FileStream reservedFile);

        /// <summary>
        /// Reads the protection of a project file (active, can view) without reading the project.
        /// </summary>
        ProjectProtection GetProjectProtection(string fullName, FileStream reservedFile);

        /// <summary>
        /// Reads the project file into a project built for its CPU.
        /// </summary>
        ProjectDescriptor OptimizedLoad(string fullName, ProjectDescriptor cpuProject);

        /// <summary>
        /// Saves <paramref name="project"/> to its file, encrypted when its protection is active.
        /// </summary>
        void OptimizedSave(ProjectDescriptor project, ProjectDescriptor cpuProject);

        /// <summary>
        /// Replaces the content of <paramref name="project"/> with the project saved in <paramref name="fullName"/>.
        /// </summary>
        void OptimizedReload(ProjectDescriptor project, ProjectDescriptor newCpuProject, ProjectDescriptor oldCpuProject, string fullName);
    }
}
