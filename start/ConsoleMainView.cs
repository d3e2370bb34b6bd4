/*
 * Implements the main-window interface over a text writer, so the main controller can run with no
 * window. Messages, questions, reports, titles and navigation requests become lines of text, and
 * every navigation reports success. Requests for file paths and the current user task yield null,
 * password requests are refused, and macro conversion accepts every detected type. A failed open
 * is both written and kept in OpenFailure, so a caller can read it after the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Main;
using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Macros;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;

namespace JaldeMex.Automation.SoMachineBasic.Start
{
    /// <summary>
    /// A plain console stand-in for the WPF main window: it writes what the window would show, answers
    /// questions as the dialog helper does without a user, chooses no file and gives no password.
    /// </summary>
    public class ConsoleMainView : IMainView
    {
        /// <summary>
        /// Supplied by the caller and written to by every member that reports anything; OpenFailure
        /// is the only other state kept.
        /// </summary>
        private readonly TextWriter _output;

        /// <summary>
        /// Creates the window writing to <paramref name="output"/>.
        /// </summary>
        public ConsoleMainView(TextWriter output)
        {
            _output = output;
        }

        /// <summary>
        /// Gets the last result of a failed open, if any.
        /// </summary>
        public OpenFileResult? OpenFailure { get; private set; }

        /// <summary>
        /// There is no window to resize, so the flag is only stored and read back.
        /// </summary>
        public bool IsFullScreen { get; set; }

        public string ContactLink
        {
            get { return string.Empty; }
        }

        public void Display(string message, string title, InformationLevel level)
        {
            // Each line has the form "title [level]: message", with the level written through its
            // ToString.
            _output.WriteLine("{0} [{1}]: {2}", title, level, message);
        }

        public QuestionResponses Ask(string message, string title, InformationLevel level, QuestionResponses possibleResponses)
        {
            // The answer comes from DialogBoxHelper.Ask, not from the output; the line after it
            // records title, level and message, then the chosen response after an arrow.
            QuestionResponses answer = DialogBoxHelper.Ask(message, title, possibleResponses);
            _output.WriteLine("{0} [{1}]: {2} -> {3}", title, level, message, answer);
            return answer;
        }

        /// <summary>
        /// allowSave is ignored; each message goes on its own line under the report name, indented
        /// by two spaces.
        /// </summary>
        public void ShowReportMessages(IEnumerable<ReportMessage> messages, string reportName, bool allowSave = false)
        {
            _output.WriteLine(reportName);
            foreach (ReportMessage message in messages)
            {
                _output.WriteLine("  " + message);
            }
        }

        public bool Focus()
        {
            // Reports the focus as taken, since there is no window to bring forward.
            return true;
        }

        public string GetProjectFilePath()
        {
            // Null stands for no file chosen, as with the other path getters below.
            return null;
        }

        public void WarnThatProjectOpenFail(OpenFileResult result)
        {
            // Stored before writing, so the last failure stays readable after the run; a later
            // failure overwrites it.
            OpenFailure = result;
            _output.WriteLine("Open failed: " + result);
        }

        public MacroConversionFlag AskMacroTypesAllowedToBeConverted(MacroConversionFlag detectedTypes)
        {
            // Returning the detected flags unchanged accepts conversion of every macro type found.
            return detectedTypes;
        }

        public string GetOpenProjectFileFullName()
        {
            return null;
        }

        public string GetNewProjectFullName()
        {
            return null;
        }

        public string GetSoCloudFileFullName()
        {
            return null;
        }

        public string GetNewExampleFullName()
        {
            return null;
        }

        public void ExitApplication(bool closeByExternalApplication = false)
        {
            // Only writes a line; the process is not ended here, so the caller carries on to its
            // own end.
            _output.WriteLine("Exit");
        }

        public string GetCurrentUserTask()
        {
            return null;
        }

        public void UpdateTaskSelectorItem(bool areItemsShowed, bool isXintuCpu)
        {
        }

        public bool SetUserTask(string userTaskId)
        {
            // The task id is written as a view name, and the call always succeeds.
            return Navigate(userTaskId);
        }

        public bool NavigateToHardwareConfigurationTab() { return Navigate("Hardware configuration"); }

        public bool NavigateToConfigErrorWindow() { return Navigate("Configuration errors"); }

        public bool NavigateToConfigSerialLineWindow() { return Navigate("Serial line"); }

        public bool NavigateToSoftwareConfigrationTab() { return Navigate("Software configuration"); }

        public bool NavigateToSoftwareManagementLevelWindow() { return Navigate("Management level"); }

        public bool NavigateToSoftwareErrorWindow() { return Navigate("Program errors"); }

        public bool NavigateToDisplayErrorWindow() { return Navigate("Display errors"); }

        public bool NavigateToCommissioningWindow() { return Navigate("Commissioning"); }

        public bool NavigateToConnectionView() { return Navigate("Connection"); }

        public bool NavigateToSearchWindow() { return Navigate("Search"); }

        public bool NavigateToTraceView() { return Navigate("Trace"); }

        public bool NavigateToProjectProtectionView() { return Navigate("Project protection"); }

        public bool NavigateToApplicationProtectionView() { return Navigate("Application protection"); }

        public bool NavigateToGlobalPropertiesConfigurationTab() { return Navigate("Properties"); }

        public bool NavigateToEthernetConfigurationView() { return Navigate("Ethernet"); }

        public bool AskPassword(PasswordType type, Func<string, bool> verifyPassword)
        {
            _output.WriteLine("Password asked: " + type);
            // verifyPassword is never called; false reports the password as not given.
            return false;
        }

        public void SetWindowTitle(string fileName)
        {
            _output.WriteLine("Title: " + fileName);
        }

        public void AskApplyChangesInTheCurrentView()
        {
        }

        public bool CanApplyChangesInTheCurrentView()
        {
            // False tells callers that the current view has no changes to apply.
            return false;
        }

        public void OnProjectExporting()
        {
        }

        public void DisplayProjectAndFileDifferences(ProjectDescriptor project1, ProjectDescriptor project2)
        {
            // Reads Name from both descriptors, so both must be non-null.
            _output.WriteLine("Project and file differ: " + project1.Name + " / " + project2.Name);
        }

        private bool Navigate(string view)
        {
            // Shared by every navigation method: NavigateToTraceView, for example, writes "View:
            // Trace" and returns true, as if the view had opened.
            _output.WriteLine("View: " + view);
            return true;
        }
    }
}
