using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using QuestionResponses = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.QuestionResponses;
using System.Collections.Generic;
using System.Windows.Controls;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using System;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// This interface must be implemented by the view
    /// dedicated to edit the code programming
    /// it is used by the linked controller of that view.
    /// <seealso cref="JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IPouView" />
    /// <seealso cref="JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView.ICommonView" />
    /// </summary>
    public interface IProgramWorkspaceView : IPouView, ICommonView
    {       
        /// <summary>
        /// ShowAddress
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="goToDefinition">if set to <c>true</c> go to definition instead of symbol view.</param>
        void ShowAddress(string address, bool goToDefinition = false);

        /// <summary>
        /// Shows the cross references.
        /// </summary>
        /// <param name="elementToSearch">The element to search.</param>
        void ShowCrossReferences(string elementToSearch);

        /// <summary>
        /// Shows the element properties.
        /// </summary>
        void ShowElementProperties();

        /// <summary>
        /// Keeps the configuration expanded.
        /// </summary>
        /// <param name="keep">if set to <c>true</c> [keep].</param>
        void KeepConfigurationExpanded(bool keep);

        /// <summary>
        /// Expands the configuration.
        /// </summary>
        void ExpandConfiguration();

        /// <summary>
        /// Hides the configuration.
        /// </summary>
        void HideConfiguration();

        /// <summary>
        /// Selects the grafcet node.
        /// </summary>
        /// <param name="grafcetElement">The grafcet element.</param>
        void SelectGrafcetNode(IGrafcetElement grafcetElement);

        /// <summary>
        /// Displays the reduce column count impossible.
        /// </summary>
        void DisplayReduceColumnCountImpossible();

        /// <summary>
        /// Warns the functional level changed for display.
        /// </summary>
        /// <param name="translatedTitle">The translated title.</param>
        /// <param name="translatedMessage">The translated message.</param>
        /// <returns></returns>
        QuestionResponses WarnFunctionalLevelChangedForDisplay(string translatedTitle, string translatedMessage);

        /// <summary>
        /// Asks the pou language.
        /// </summary>
        /// <returns></returns>
        LanguageType AskPouLanguage();

        /// <summary>
        /// Asks the confirmation by report messages view.
        /// </summary>
        /// <param name="messages">The messages.</param>
        /// <param name="title">The title.</param>
        /// <param name="askConfirmation">if set to <c>true</c> [ask confirmation].</param>
        /// <returns>True if all OK or if the user validated the modification.<br />
        /// False if there are no confirmation or there's an issue i.e : read only device or not able to connect to the PLC.</returns>
        bool ShowReportMessagesWithConfirmation(IEnumerable<ReportMessage> messages, string title, bool askConfirmation);

        /// <summary>
        /// Confirmes the increase column count.
        /// </summary>
        /// <returns></returns>
        bool ConfirmIncreaseColumnCount();

        /// <summary>
        /// Asks the apply mapping changes.
        /// </summary>
        void AskApplyMappingChanges();
       
        /// <summary>
        /// Shows the watch list.
        /// </summary>
        void ShowWatchList();

        /// <summary>
        /// Gets the connection controller instance.
        /// </summary>
        /// <value>The connection controller instance.</value>
        ConnectionController ConnectionControllerInstance { get; }

        /// <summary>
        /// Sets the focus to pou view.
        /// </summary>
        void SetFocusToPouView();

        /// <summary>
        /// Asks the user before copy/paste.
        /// </summary>
        /// <param name="programOptionViewModel">The program option view model.</param>
        QuestionResponses AskUserBeforePaste(ProgramOptionViewModel programOptionViewModel);

        /// <summary>
        /// Shows the UDF global variable warning.
        /// </summary>
        /// <param name="userFunctionPous">The user function pous.</param>
        ///  <returns>The user asked response</returns>
        QuestionResponses ShowUdfGlobalVariableWarning(IEnumerable<UserFunctionPou> userFunctionPous);

        /// <summary>
        /// Shows the UDFB global variable warning.
        /// </summary>
        /// <param name="userFunctionBlockPous">The user function Block pous.</param>
        ///  <returns>The user asked response</returns>
        QuestionResponses ShowUdfbGlobalVariableWarning(IEnumerable<UserFunctionBlockPou> userFunctionBlockPous);

        /// <summary>
        /// Asks the apply mapping changes before copy paste.
        /// </summary>
        /// <returns></returns>
        QuestionResponses AskApplyMappingChangesBeforeCopyPaste();

        /// <summary>
        /// Asks the export watch list filename.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        string AskExportWatchListFilename(string fileName);

        /// <summary>
        /// Asks the export pou filename.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        string AskExportPouFilename(string fileName);

        /// <summary>
        /// Asks the import filename.
        /// </summary>
        /// <returns></returns>
        string AskImportFilename();

        /// <summary>
        /// Brings the into view.
        /// </summary>
        /// <param name="localOffset">The local offset.</param>
        void BringIntoView(double localOffset);

        /// <summary>
        /// Alerts the bad password confirmation.
        /// </summary>
        void AlertBadPasswordConfirmation();

        /// <summary>
        /// Alerts the bad password expression.
        /// </summary>
        /// <param name="minLenght">The min length.</param>
        /// <param name="maxLenght">The max lenght.</param>
        void AlertBadPasswordExpression(int minLenght, int maxLenght);

        /// <summary>
        /// Asks the password.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="passwordVerifier">The password verifier.</param>
        /// <returns></returns>
        bool AskPassword(PasswordType type, Func<string, bool> passwordVerifier);

        /// <summary>
        /// Shows the export constants popup.
        /// </summary>
        void ShowExportConstantsPopup();

        /// <summary>
        /// Shows the export watchlists popup.
        /// </summary>
        void ShowExportWatchlistsPopup();

        /// <summary>
        /// Gets the directory path.
        /// </summary>
        /// <returns></returns>
        string GetDirectoryPath();

        /// <summary>
        /// Closes the CSV view.
        /// </summary>
        void CloseCsvView();

        /// <summary>
        /// Shows the import constants popup.
        /// </summary>
        void ShowImportConstantsPopup();

        /// <summary>
        /// Shows the import watchlists popup.
        /// </summary>
        void ShowImportWatchlistsPopup();

        /// <summary>
        /// Gets the file path.
        /// </summary>
        /// <param name="multiple">if set to <c>true</c> [multiple].</param>
        /// <returns></returns>
        string GetFilePath(bool multiple = false);

        /// <summary>
        /// Changes to full screen mode.
        /// </summary>
        /// <returns></returns>
        bool ChangeFullScreenMode();

        /// <summary>
        /// Gets the name of the property localizable.
        /// </summary>
        /// <param name="treeItemType">Type of the tree item.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        string GetPropertyLocalizableName(ProgramTreeItemType treeItemType, string propertyName);

        /// <summary>
        /// Asks the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="msgParameters">The message parameters.</param>
        /// <param name="title">The title.</param>
        /// <param name="level">The level.</param>
        /// <param name="possibleResponses">The possible responses.</param>
        /// <returns></returns>
        QuestionResponses Ask(string message, object[] msgParameters, string title, InformationLevel level,
            QuestionResponses possibleResponses);
    }
}
