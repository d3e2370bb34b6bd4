/*
 * Declares the builder that turns a ProjectDescriptor into IL line formats and returns them by
 * task. The getters cover the first, grafcet and last master-task POUs, the fast task, and the
 * event, free, user function and user function block POUs. Like the configuration extractor, it
 * checks whether compilation is required, commits the last compilation and updates after a
 * disconnection. It adds calls to update section numbers and to cancel the last compilation.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.IlCode
{
    internal interface IIlCodeExtractor
    {
        void BuildIlLines(ProjectDescriptor projectDescriptor);

        /// <summary>
        /// Get the first PRG task
        /// </summary>
        IEnumerable<IEnumerable<IlLineFormat>> GetFirstMastPouIlLineFormats();

        /// <summary>
        /// Get the grafcet task
        /// </summary>
        IEnumerable<IEnumerable<IlLineFormat>> GetGrafcetMastPouIlLineFormats();

        /// <summary>
        /// Get the last PRG task
        /// </summary>
        IEnumerable<IEnumerable<IlLineFormat>> GetLastMastPouIlLineFormats();

        /// <summary>
        /// Get all fast tasks
        /// </summary>
        IEnumerable<IlLineFormat> GetFastPouIlLineFormats();

        /// <summary>
        /// The getter for the fast task returns one flat sequence of lines, while this getter and
        /// the other POU getters return a sequence of groups of lines.
        /// </summary>
        IEnumerable<IEnumerable<IlLineFormat>> GetEventPouIlLineFormats();

        IEnumerable<IEnumerable<IlLineFormat>> GetFreePouIlLineFormats();

        IEnumerable<IEnumerable<IlLineFormat>> GetUserFunctionPouIlLineFormats();

        IEnumerable<IEnumerable<IlLineFormat>> GetUserFunctionBlockPouIlLineFormats();

        bool IsCompilationRequired(ProjectDescriptor projectDescriptor);

        void CommitAsLastCompilation();

        void UpdateAfterDisconnection(ProjectDescriptor projectDescriptor);

        void UpdateSectionNumber(ProjectDescriptor projectDescriptor);

        void CancelLastCompilation();
    }
}
