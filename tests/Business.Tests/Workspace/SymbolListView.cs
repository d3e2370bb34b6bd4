/*
 * Stands in for the symbol list view in tests. It stores the file given to ShowReportSymbols in
 * ShownReport, answers No to every question and returns null from every path request. Focus
 * reports true, and every other member does nothing. Because the path methods return null, the
 * import and export tests set ImportFilePath, ExportDirectory and ExportFile on the controller
 * directly.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Symbols;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Workspace
{
    /// <summary>
    /// A symbol list view for the tests: records the report it is asked to show and answers no question.
    /// </summary>
    internal class SymbolListView : ISymbolListView
    {
        /// <summary>
        /// Stays null until ShowReportSymbols is called, so null means no report was requested.
        /// </summary>
        public string ShownReport { get; private set; }

        /// <summary>
        /// A call without an argument stores the default empty string rather than null.
        /// </summary>
        public void ShowReportSymbols(string file = "") { ShownReport = file; }
        public void Display(string message, string title, InformationLevel level) { }
        /// <summary>
        /// Answering No makes the controller take the declining branch of any confirmation it asks
        /// for.
        /// </summary>
        public QuestionResponses Ask(string message, string title, InformationLevel level, QuestionResponses possibleResponses) { return QuestionResponses.No; }
        public void ShowReportMessages(IEnumerable<ReportMessage> messages, string reportName, bool allowSave = false) { }
        public bool Focus() { return true; }
        public void BringItemIntoView(IDataConfigurationViewModel item) { }
        public void ShowImportSymbols() { }
        public void ShowExportSymbols() { }
        public void CloseCsvView() { }
        /// <summary>
        /// Together with GetDirectoryPath and SaveToFilePath, this returns null, so no path ever
        /// comes from this view.
        /// </summary>
        public string GetFilePath() { return null; }
        public string GetDirectoryPath() { return null; }
        public string SaveToFilePath() { return null; }
        public void AskApplyMappingChanges() { }
        public void ShowEditableSymbolColumnOnly() { }
        public void ShowEditableAddressColumnOnly() { }
        public void ShowReadOnlyColumnsOnly() { }
        /// <summary>
        /// Both default-symbol prompts decline, so default symbols are not deleted and the warning
        /// about used default symbols is not accepted.
        /// </summary>
        public QuestionResponses ConfirmDefaultSymbolsDeletion() { return QuestionResponses.No; }
        public QuestionResponses ShowUsedDefaultSymbolsWarning(List<string> usedDefaultSymbolErrors) { return QuestionResponses.No; }
    }
}
