using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.EntityViewModels;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    /// <summary>
    /// This class defines the module editor view.
    /// </summary>
    public interface IModuleEditorView : ICommonView
    {
        /// <summary>
        /// Reports expansions that do not fit the given CPU reference.
        /// </summary>
        void DisplayUncompatibleExpansion(string cpuReference, IEnumerable<string> uncompatibleExpansions);
        /// <summary>
        /// Returns the user's choice after showing the conflicts.
        /// </summary>
        bool DisplayConflictList(List<string> conflictList);
        /// <summary>
        /// Asks if the configuration can be applied
        /// </summary>
        bool IsConfigurationApplyable();

        /// <summary>
        /// Counterpart of IsConfigurationApplyable, checked before cancelling changes.
        /// </summary>
        bool IsConfigurationCancelable();
        /// <summary>
        /// Cancels the configuration changes.
        /// </summary>
        void CancelChanges();

        /// <summary>
        /// Ask for the application of the configuration changes.
        /// </summary>
        void AskApplyMappingChanges();

        /// <summary>
        /// Ask for the application of the configuration changes without any confirmation.
        /// </summary>
        void ApplyMappingChangesWithoutConfirmation();

        /// <summary>
        /// Passes a key event from outside the view into the editor.
        /// </summary>
        void PropagateExternalKey(System.Windows.Input.KeyEventArgs e);

        /// <summary>
        /// Returns the address currently selected in the editor.
        /// </summary>
        string GetSelectedAddress();
        /// <summary>
        /// Display the report messages
        /// </summary>
        /// <param name="messages"></param>
        /// <param name="title"></param>
        /// <returns>True if the user confirm the action. False otherwise.</returns>
        bool ShowReportMessagesWithConfirmation(IEnumerable<ReportMessage> messages, string title);
        /// <summary>
        /// Asks to keep symbol and comment or ignore them
        /// </summary>
        /// <param name="conversionType">Which data is imported</param>
        /// <returns>Which data to keep</returns>
        ConversionType AskKeepConfigurationSymbolAndComment(ConversionType conversionType);

        /// <summary>
        /// Both replace questions return true when the user accepts losing that data from the
        /// source module in the destination module.
        /// </summary>
        bool AskReplaceModuleLoosingSymbolOrCommentConfirmation(string sourceModuleRef, string destModuleRef);
        /// <summary>
        /// Same as above, but the data lost is the module configuration.
        /// </summary>
        bool AskReplaceModuleLoosingConfigurationConfirmation(string sourceModuleRef, string destModuleRef);

        /// <summary>
        /// Asks the user if he wants to create new configuration when a conf avoid option has been clicked
        /// </summary>
        QuestionResponses AskUserBeforeResetingConf(ObsoleteConfOptionViewModel obsoleteConfOptionViewModel);
    }
}
