using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Symbols
{
    /// <summary>
    /// Interface for Symbol list view available operations
    /// </summary>
    public interface ISymbolListView : ICommonView, IProgramDataPropertiesView
    {
        /// <summary>
        /// Show import symbols dialog
        /// </summary>
        void ShowImportSymbols();

        /// <summary>
        /// Show export symbols dialog
        /// </summary>
        void ShowExportSymbols();

        /// <summary>
        /// Close csv view
        /// </summary>
        void CloseCsvView();

        /// <summary>
        /// Gets the file path to import
        /// </summary>
        /// <returns>The file path to import</returns>
        string GetFilePath();

        /// <summary>
        /// Gets the directory path to import
        /// </summary>
        /// <returns>The directory path to import</returns>
        string GetDirectoryPath();

        /// <summary>
        /// Gets the file path to save
        /// </summary>
        /// <returns>The file path to save</returns>
        string SaveToFilePath();

        /// <summary>
        /// Ask to user if changes on symbols should be apllied to mapping page
        /// </summary>
        void AskApplyMappingChanges();

        /// <summary>
        /// Shows the symbol report, optionally for a given file. The default for file is a
        /// compile-time constant copied into each calling assembly, so changing it only takes
        /// effect once callers are rebuilt. Callers that omit the argument and callers that pass an
        /// explicit value reach the same method, so implementations must handle both cases.
        /// </summary>
        void ShowReportSymbols(string file = "");

        /// <summary>
        /// Display only the symbol column
        /// </summary>
        void ShowEditableSymbolColumnOnly();

        /// <summary>
        /// Display only the address column
        /// </summary>
        void ShowEditableAddressColumnOnly();

        /// <summary>
        /// Display read only columns (view mode)
        /// </summary>
        void ShowReadOnlyColumnsOnly();

        /// <summary>
        /// Displays the default symbol deletion confirmation
        /// </summary>
        /// <returns>Question's responses</returns>
        QuestionResponses ConfirmDefaultSymbolsDeletion();

        /// <summary>
        /// Show a warning about the usage of default symbols in the program
        /// </summary>
        /// <param name="usedDefaultSymbolErrors">The list of default symbols errors</param>
        /// <returns>Question's responses</returns>
        QuestionResponses ShowUsedDefaultSymbolsWarning(List<string> usedDefaultSymbolErrors);
    }
}
