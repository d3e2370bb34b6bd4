/*
 * Main window for tests that records the questions, messages and password requests it receives and
 * answers them from properties a test sets beforehand. Its members hide the console view's members
 * with new, so they are not overrides. Because the class lists IMainView again, calls made through
 * that interface reach these members, while calls through a ConsoleMainView reference reach the
 * base ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Main;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.Automation.SoMachineBasic.Start;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Main
{
    /// <summary>
    /// The start's console main window, with the file names, answers and password a user would give.
    /// </summary>
    internal class TestMainView : ConsoleMainView, IMainView
    {
        /// <summary>
        /// TextWriter.Null discards anything the console view writes.
        /// </summary>
        public TestMainView() : base(TextWriter.Null)
        {
        }

        public string NewProjectFullName { get; set; }

        /// <summary>
        /// Yes by default, so every question is accepted unless a test sets another answer.
        /// </summary>
        public QuestionResponses Answer { get; set; } = QuestionResponses.Yes;

        public string Password { get; set; }

        public List<string> Questions { get; } = new List<string>();

        public List<string> Messages { get; } = new List<string>();

        public List<PasswordType> PasswordsAsked { get; } = new List<PasswordType>();

        public bool Exited { get; private set; }

        public string View { get; private set; }

        public new string GetNewProjectFullName()
        {
            return NewProjectFullName;
        }

        public new QuestionResponses Ask(string message, string title, InformationLevel level, QuestionResponses possibleResponses)
        {
            Questions.Add(message);
            return Answer;
        }

        public new void Display(string message, string title, InformationLevel level)
        {
            Messages.Add(message);
        }

        public new bool AskPassword(PasswordType type, Func<string, bool> verifyPassword)
        {
            PasswordsAsked.Add(type);
            // A null Password returns false without calling the verifier. That lets a test model a
            // user who gives no password.
            return Password != null && verifyPassword(Password);
        }

        public new bool NavigateToProjectProtectionView()
        {
            View = "Project protection";
            return true;
        }

        public new void ExitApplication(bool closeByExternalApplication = false)
        {
            Exited = true;
        }
    }
}
