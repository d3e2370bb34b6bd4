/*
 * Stands in for the program workspace view in tests. Every file question returns FilePath and the
 * folder question returns DirectoryPath, both set by the test, and CloseCsvView counts its calls
 * in CsvViewsClosed. Confirmations answer Yes or true, so the controller goes ahead. The
 * exceptions are AskApplyMappingChangesBeforeCopyPaste, which answers No, and AskPassword and
 * ChangeFullScreenMode, which return false. Display, show, expand and alert methods do nothing.
 */
using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Workspace
{
    /// <summary>
    /// A workspace view for the tests: hands out the file and folder it is given, answers Yes and shows nothing.
    /// </summary>
    internal class WorkspaceView : IProgramWorkspaceView
    {
        /// <summary>
        /// Null until a test sets it, so file questions return null when no path was given.
        /// </summary>
        public string FilePath { get; set; }
        public string DirectoryPath { get; set; }
        /// <summary>
        /// Only this class can raise the count, and only through CloseCsvView.
        /// </summary>
        public int CsvViewsClosed { get; private set; }

        /// <summary>
        /// The suggested file name is ignored. Export, POU export and import all return the same
        /// FilePath, so one path serves all three.
        /// </summary>
        public string AskExportWatchListFilename(string fileName) { return FilePath; }
        public string AskExportPouFilename(string fileName) { return FilePath; }
        public string AskImportFilename() { return FilePath; }
        public string GetDirectoryPath() { return DirectoryPath; }
        /// <summary>
        /// The multiple flag is ignored, so a single path is returned even when several files are
        /// asked for.
        /// </summary>
        public string GetFilePath(bool multiple = false) { return FilePath; }
        public void CloseCsvView() { CsvViewsClosed++; }

        public void Display(string message, string title, InformationLevel level) { }
        /// <summary>
        /// Both Ask overloads answer Yes whatever responses are offered, including the overload
        /// that takes message parameters.
        /// </summary>
        public QuestionResponses Ask(string message, string title, InformationLevel level, QuestionResponses possibleResponses) { return QuestionResponses.Yes; }
        public QuestionResponses Ask(string message, object[] msgParameters, string title, InformationLevel level, QuestionResponses possibleResponses) { return QuestionResponses.Yes; }
        public void ShowReportMessages(IEnumerable<ReportMessage> messages, string reportName, bool allowSave = false) { }
        public bool Focus() { return true; }
        public bool ConfirmIncreaseColumnCountForConversion(int minColumn) { return true; }
        /// <summary>
        /// Reports no focus for any copy type.
        /// </summary>
        public bool HasFocus(CopyType copyType) { return false; }
        public void ShowAddress(string address, bool goToDefinition = false) { }
        public void ShowCrossReferences(string elementToSearch) { }
        public void ShowElementProperties() { }
        public void KeepConfigurationExpanded(bool keep) { }
        public void ExpandConfiguration() { }
        public void HideConfiguration() { }
        public void SelectGrafcetNode(IGrafcetElement grafcetElement) { }
        public void DisplayReduceColumnCountImpossible() { }
        public QuestionResponses WarnFunctionalLevelChangedForDisplay(string translatedTitle, string translatedMessage) { return QuestionResponses.Yes; }
        /// <summary>
        /// Every new POU the controller creates through this prompt is Ladder.
        /// </summary>
        public LanguageType AskPouLanguage() { return LanguageType.Ladder; }
        public bool ShowReportMessagesWithConfirmation(IEnumerable<ReportMessage> messages, string title, bool askConfirmation) { return true; }
        public bool ConfirmIncreaseColumnCount() { return true; }
        public void AskApplyMappingChanges() { }
        public void ShowWatchList() { }
        /// <summary>
        /// No connection controller is available, so it is always null.
        /// </summary>
        public ConnectionController ConnectionControllerInstance { get { return null; } }
        public void SetFocusToPouView() { }
        public QuestionResponses AskUserBeforePaste(ProgramOptionViewModel programOptionViewModel) { return QuestionResponses.Yes; }
        public QuestionResponses ShowUdfGlobalVariableWarning(IEnumerable<UserFunctionPou> userFunctionPous) { return QuestionResponses.Yes; }
        public QuestionResponses ShowUdfbGlobalVariableWarning(IEnumerable<UserFunctionBlockPou> userFunctionBlockPous) { return QuestionResponses.Yes; }
        /// <summary>
        /// Declines applying mapping changes before copy and paste, unlike the other prompts, which
        /// agree.
        /// </summary>
        public QuestionResponses AskApplyMappingChangesBeforeCopyPaste() { return QuestionResponses.No; }
        public void BringIntoView(double localOffset) { }
        public void AlertBadPasswordConfirmation() { }
        public void AlertBadPasswordExpression(int minLenght, int maxLenght) { }
        /// <summary>
        /// The verifier is never called and the password is always refused.
        /// </summary>
        public bool AskPassword(PasswordType type, Func<string, bool> passwordVerifier) { return false; }
        public void ShowExportConstantsPopup() { }
        public void ShowExportWatchlistsPopup() { }
        public void ShowImportConstantsPopup() { }
        public void ShowImportWatchlistsPopup() { }
        public bool ChangeFullScreenMode() { return false; }
        /// <summary>
        /// Returns the property name unchanged in place of a localized name, so callers see the raw
        /// name.
        /// </summary>
        public string GetPropertyLocalizableName(ProgramTreeItemType treeItemType, string propertyName) { return propertyName; }
    }
}
