/*
 * Gives the workspace controller a view that lets tests run without dialogs. The constructor opens
 * the shared project, then puts itself in as the controller's attached view and remembers the one
 * already there; Dispose puts that one back, so each test holds the view in a using block. Both
 * Display and the two Ask overloads append their message to Messages in call order. Most
 * confirmations answer Yes or true, the file and folder prompts return null, the password prompt
 * returns false, and the language prompt returns Ladder.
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

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Editors
{
    /// <summary>
    /// The editors' test view: the workspace view the shell attaches (a WPF view), answering every question with
    /// yes and recording the messages it is asked to show.
    /// </summary>
    internal sealed class EditorView : IProgramWorkspaceView, IDisposable
    {
        /// <summary>
        /// This is the view that was attached when this one was created, held so that Dispose can
        /// restore it. Two nested EditorViews restore the right view only if they are disposed in
        /// the reverse of their creation order.
        /// </summary>
        private readonly IProgramWorkspaceView _previous;

        /// <summary>
        /// Attaches a new view to the workspace controller until disposed.
        /// </summary>
        public EditorView()
        {
            // OpenOnce runs before the view is attached, so the project is already open. It also
            // suspends user validation on every call; IlTests switches validation back on only
            // around its typing.
            EditorPou.OpenOnce();
            // AttachedView is read and set through the concrete ProgramWorkspaceController type,
            // hence the cast.
            var workspace = (ProgramWorkspaceController)EditorPou.Workspace;
            _previous = workspace.AttachedView;
            workspace.AttachedView = this;
        }

        /// <summary>
        /// The messages shown.
        /// </summary>
        public List<string> Messages { get; } = new List<string>();

        /// <summary>
        /// Gives the workspace controller its previous view back.
        /// </summary>
        public void Dispose()
        {
            ((ProgramWorkspaceController)EditorPou.Workspace).AttachedView = _previous;
        }

        /// <summary>
        /// Code that asks the view for a connection controller gets null.
        /// </summary>
        public ConnectionController ConnectionControllerInstance { get { return null; } }
        /// <summary>
        /// Only the message text is recorded; the title and the level are dropped.
        /// </summary>
        public void Display(string message, string title, InformationLevel level) { Messages.Add(message); }
        /// <summary>
        /// Both Ask overloads record the message text (the second one without its parameters) and
        /// answer Yes whatever possibleResponses allows.
        /// </summary>
        public QuestionResponses Ask(string message, string title, InformationLevel level, QuestionResponses possibleResponses) { Messages.Add(message); return QuestionResponses.Yes; }
        public QuestionResponses Ask(string message, object[] msgParameters, string title, InformationLevel level, QuestionResponses possibleResponses) { Messages.Add(message); return QuestionResponses.Yes; }
        public void ShowReportMessages(IEnumerable<ReportMessage> messages, string reportName, bool allowSave = false) { }
        public bool Focus() { return true; }
        /// <summary>
        /// Requests to raise the column count, whether for a conversion or in general, are always
        /// accepted.
        /// </summary>
        public bool ConfirmIncreaseColumnCountForConversion(int minColumn) { return true; }
        public bool HasFocus(CopyType copyType) { return true; }
        public void ShowAddress(string address, bool goToDefinition = false) { }
        public void ShowCrossReferences(string elementToSearch) { }
        public void ShowElementProperties() { }
        public void KeepConfigurationExpanded(bool keep) { }
        public void ExpandConfiguration() { }
        public void HideConfiguration() { }
        public void SelectGrafcetNode(IGrafcetElement grafcetElement) { }
        public void DisplayReduceColumnCountImpossible() { }
        /// <summary>
        /// The functional-level warning answers Yes but records nothing in Messages.
        /// </summary>
        public QuestionResponses WarnFunctionalLevelChangedForDisplay(string translatedTitle, string translatedMessage) { return QuestionResponses.Yes; }
        /// <summary>
        /// The language prompt always picks Ladder.
        /// </summary>
        public LanguageType AskPouLanguage() { return LanguageType.Ladder; }
        public bool ShowReportMessagesWithConfirmation(IEnumerable<ReportMessage> messages, string title, bool askConfirmation) { return true; }
        public bool ConfirmIncreaseColumnCount() { return true; }
        public void AskApplyMappingChanges() { }
        public void ShowWatchList() { }
        public void SetFocusToPouView() { }
        /// <summary>
        /// The paste confirmation answers AcceptDialog rather than Yes.
        /// </summary>
        public QuestionResponses AskUserBeforePaste(ProgramOptionViewModel programOptionViewModel) { return QuestionResponses.AcceptDialog; }
        /// <summary>
        /// The user function and function block global-variable warnings both answer Yes without
        /// recording anything.
        /// </summary>
        public QuestionResponses ShowUdfGlobalVariableWarning(IEnumerable<UserFunctionPou> userFunctionPous) { return QuestionResponses.Yes; }
        public QuestionResponses ShowUdfbGlobalVariableWarning(IEnumerable<UserFunctionBlockPou> userFunctionBlockPous) { return QuestionResponses.Yes; }
        public QuestionResponses AskApplyMappingChangesBeforeCopyPaste() { return QuestionResponses.Yes; }
        /// <summary>
        /// The export, import, directory and file prompts all return null and record nothing.
        /// </summary>
        public string AskExportWatchListFilename(string fileName) { return null; }
        public string AskExportPouFilename(string fileName) { return null; }
        public string AskImportFilename() { return null; }
        public void BringIntoView(double localOffset) { }
        public void AlertBadPasswordConfirmation() { }
        public void AlertBadPasswordExpression(int minLenght, int maxLenght) { }
        /// <summary>
        /// The password prompt returns false without calling passwordVerifier.
        /// </summary>
        public bool AskPassword(PasswordType type, Func<string, bool> passwordVerifier) { return false; }
        public void ShowExportConstantsPopup() { }
        public void ShowExportWatchlistsPopup() { }
        public string GetDirectoryPath() { return null; }
        public void CloseCsvView() { }
        public void ShowImportConstantsPopup() { }
        public void ShowImportWatchlistsPopup() { }
        public string GetFilePath(bool multiple = false) { return null; }
        public bool ChangeFullScreenMode() { return false; }
        /// <summary>
        /// The property name is returned unchanged instead of a localizable name.
        /// </summary>
        public string GetPropertyLocalizableName(ProgramTreeItemType treeItemType, string propertyName) { return propertyName; }
    }
}
