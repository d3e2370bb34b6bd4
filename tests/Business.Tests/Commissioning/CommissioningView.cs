/*
 * Stands in for the commissioning window's view in the tests. It records every message that is
 * shown or asked, answers every question with No, and leaves the other windows as no-ops. When the
 * device controller opens the serial line dialog, it builds the real configuration controller on
 * the modem view model. It then lets a test's callback edit the modem and presses OK, so the
 * add-modem path finishes without a user.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Commissioning
{
    /// <summary>
    /// The commissioning view of the tests: keeps what the controllers show; its serial line dialog applies
    /// <see cref="SerialLineEdit"/> to the modem and confirms, as the user does.
    /// </summary>
    internal class CommissioningView : IModuleCommissioningView
    {
        /// <summary>
        /// Commissioning.Devices clears this on each call, so it holds only the messages of the
        /// current test.
        /// </summary>
        public readonly List<string> Messages = new List<string>();

        /// <summary>
        /// A test sets this before an add-modem command. Devices resets it to null, so a callback
        /// never carries over into the next test.
        /// </summary>
        public System.Action<ModemCpuViewModel> SerialLineEdit;

        public void Display(string message, string title, InformationLevel level)
        {
            Messages.Add(message);
        }

        public QuestionResponses Ask(string message, string title, InformationLevel level, QuestionResponses possibleResponses)
        {
            Messages.Add(message);
            // Every question gets No, so any path that asks for confirmation takes its declining
            // branch.
            return QuestionResponses.No;
        }

        public void ShowReportMessages(IEnumerable<ReportMessage> messages, string reportName, bool allowSave = false)
        {
        }

        public bool Focus()
        {
            return true;
        }

        public void SetFocus()
        {
        }

        public void DisplayIpAddressConfiguration(NetManageController netManageController, NetworkCpuViewModel device)
        {
        }

        public void DisplaySerialLineConfiguration(ModemCpuViewModel modemCpuViewModel)
        {
            // The controller is built on the same view model that the callback edits, so the apply
            // below sees those edits.
            var dialog = new SerialLineDialog(modemCpuViewModel);
            if (SerialLineEdit != null)
            {
                SerialLineEdit(modemCpuViewModel);
            }
            dialog.Ok();
        }

        public void CloseSerialLineConfigurationWindow()
        {
        }

        public void ShowDownloadSettingsWindow(bool isConnected, bool canResetMemories, bool canSelectMetadata)
        {
        }

        public void CloseDownloadSettingsWindow()
        {
        }

        public void DisplayPcAndPlcDifferences(ProjectDescriptor project1, ProjectDescriptor project2)
        {
        }

        /// <summary>
        /// The serial line dialog: its OK button runs the controller's apply command.
        /// </summary>
        private class SerialLineDialog : SerialLineConfigurationController
        {
            public SerialLineDialog(ModemCpuViewModel modemCpuViewModel)
                : base(modemCpuViewModel)
            {
            }

            public void Ok()
            {
                // Apply runs only when its can-execute check passes; otherwise OK does nothing, as
                // a disabled button would.
                if (ApplyAllCommandCanExcecute(null))
                {
                    ApplyAllCommandExcecute(null);
                }
            }
        }
    }
}
