/*
 * Tests the properties controller's project information, application protection and project
 * protection pages against the project opened by the constructor. It also covers the main
 * controller's open and save-as around a protected project. Each page is picked through
 * CurrentPropertiesViewModel and edited through its view model, and only ApplyCommandExecute
 * writes it to the project's GlobalProperties. Test views stand in for password prompts and record
 * which password kinds were asked. Dispose turns the protections and the password lock off and
 * ends validation suspension, since xUnit builds a new instance, and so opens the project again,
 * for each test.
 */
using System;
using System.IO;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Main;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProperties;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Common.CommonUtility.Cryptography;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Main
{
    [Collection("Program")]
    public class ProjectPropertiesTests : IDisposable
    {
        private readonly IProgramValidationService _validation = TestStart.Container.GetInstance<IProgramValidationService>();
        private readonly ProjectDescriptor _project;

        public ProjectPropertiesTests()
        {
            _validation.UserSuspendValidation = true;
            _project = TestProject.Open();
        }

        public void Dispose()
        {
            _project.GlobalProperties.ApplicationProtection.Active = false;
            _project.GlobalProperties.ApplicationProtection.Password = null;
            _project.GlobalProperties.ProjectProtection.Active = false;
            _project.IsPasswordLocked = false;
            new ModulePropertiesController().Dispose();
            _validation.UserSuspendValidation = false;
        }

        [Fact]
        public void ApplyWritesProjectInformationAndCancelRestoresTheEdits()
        {
            var controller = new ModulePropertiesController();
            // Apply and Cancel act on the page set here.
            controller.CurrentPropertiesViewModel = controller.ProjectInformationsViewModel;

            controller.ProjectInformationsViewModel.Name = "Pump station";
            controller.ApplyCommandExecute();
            controller.ProjectInformationsViewModel.Name = "Other";
            // Cancel puts the view model back to the last applied value. Afterwards nothing is
            // pending, so Cancel is disabled.
            controller.CancelCommandExecute();

            Assert.Equal("Pump station", _project.GlobalProperties.ProjectInformations.Name);
            Assert.Equal("Pump station", controller.ProjectInformationsViewModel.Name);
            Assert.False(controller.CancelCommandCanExecute());
        }

        [Fact]
        public void NonAsciiNameOrOverlongDescriptionCannotBeApplied()
        {
            var controller = new ModulePropertiesController();
            controller.CurrentPropertiesViewModel = controller.ProjectInformationsViewModel;

            // The é makes the name non-ASCII, so Apply is disabled. The description limit is 32000
            // characters: 32000 is accepted and 32001 is refused.
            controller.ProjectInformationsViewModel.Name = "Café";
            Assert.False(controller.ApplyCommandCanExecute());
            controller.ProjectInformationsViewModel.Name = "Cafe";
            controller.ProjectInformationsViewModel.Description = new string('x', 32000);
            Assert.True(controller.ApplyCommandCanExecute());
            controller.ProjectInformationsViewModel.Description = new string('x', 32001);
            Assert.False(controller.ApplyCommandCanExecute());
        }

        [Fact]
        public void ApplicationPasswordIsStoredSalted()
        {
            _project.ManagementLevel = TestStart.Container.GetInstance<IManagementLevelService>().GetManagementLevelMax();
            var controller = new ModulePropertiesController();
            controller.CurrentPropertiesViewModel = controller.ApplicationProtectionViewModel;

            controller.ApplicationProtectionViewModel.Active = true;
            controller.ApplicationProtectionViewModel.Password = "Secret12";
            controller.ApplicationProtectionViewModel.PasswordConfirmation = "Secret12";
            controller.ApplicationProtectionViewModel.WriteHasBeenSet = true;
            controller.ApplyCommandExecute();

            Assert.True(_project.GlobalProperties.ApplicationProtection.Active);
            // The stored password decodes to the salted SHA-256 of the text, not the text itself.
            // This equality needs EncryptSha256Salted to give the same result for the same input.
            Assert.Equal(EncryptionHelper.EncryptSha256Salted("Secret12"), _project.GlobalProperties.ApplicationProtection.Password.Decode());
        }

        [Fact]
        public void ProjectProtectionEditsStayPendingWhenApplicationProtectionIsApplied()
        {
            _project.ManagementLevel = TestStart.Container.GetInstance<IManagementLevelService>().GetManagementLevelMax();
            var properties = new ModulePropertiesController();
            properties.CurrentPropertiesViewModel = properties.ProjectProtectionViewModel;
            // These project-protection edits are left pending while another page is picked.
            properties.ProjectProtectionViewModel.Active = true;
            properties.ProjectProtectionViewModel.EncryptionPassword = "Owner1";
            properties.ProjectProtectionViewModel.EncryptionPasswordConfirmation = "Owner1";

            properties.CurrentPropertiesViewModel = properties.ApplicationProtectionViewModel;
            properties.ApplicationProtectionViewModel.Active = true;
            properties.ApplicationProtectionViewModel.Password = "Secret12";
            properties.ApplicationProtectionViewModel.PasswordConfirmation = "Secret12";
            properties.ApplicationProtectionViewModel.WriteHasBeenSet = true;
            // Applying the application page writes only its own edits. The project page's edits
            // survive the page switch and are applied afterwards.
            properties.ApplyCommandExecute();
            Assert.True(_project.GlobalProperties.ApplicationProtection.Active);

            properties.CurrentPropertiesViewModel = properties.ProjectProtectionViewModel;
            Assert.True(properties.ApplyCommandCanExecute());
            properties.ApplyCommandExecute();
            Assert.True(_project.GlobalProperties.ProjectProtection.Active);
            // Unlike the application password, the encryption password decodes back to its plain
            // text.
            Assert.Equal("Owner1", _project.GlobalProperties.ProjectProtection.EncryptionPassword.Decode());
        }

        [Fact]
        public void ProtectionOfALockedProjectChangesOnlyWithItsPassword()
        {
            _project.GlobalProperties.ProjectProtection.Active = true;
            _project.GlobalProperties.ProjectProtection.Password = "Owner1".Initialize();
            _project.GlobalProperties.ProjectProtection.EncryptionPassword = "Owner1".Initialize();
            // The project is locked with Owner1, so changing its protection needs the password the
            // view returns.
            _project.IsPasswordLocked = true;
            var view = new TestPropertiesView { Password = "wrong" };
            var controller = new ModulePropertiesController { AttachedView = view };
            controller.CurrentPropertiesViewModel = controller.ProjectProtectionViewModel;

            controller.ProjectProtectionViewModel.Active = false;
            // The wrong answer is refused and protection stays on. Each Apply asks once, which
            // gives the two asks checked below.
            controller.ApplyCommandExecute();
            Assert.True(_project.GlobalProperties.ProjectProtection.Active);

            view.Password = "Owner1";
            controller.ApplyCommandExecute();
            Assert.False(_project.GlobalProperties.ProjectProtection.Active);
            Assert.Equal(2, view.Asked);
        }

        [Fact]
        public void ProtectionTurnedOnInANewProjectEncryptsTheSavedFileAndItsOpenAsksThePassword()
        {
            var properties = new ModulePropertiesController();
            properties.CurrentPropertiesViewModel = properties.ProjectProtectionViewModel;
            properties.ProjectProtectionViewModel.Active = true;
            properties.ProjectProtectionViewModel.EncryptionPassword = "Owner1";
            properties.ProjectProtectionViewModel.EncryptionPasswordConfirmation = "Owner1";
            Assert.True(properties.ApplyCommandCanExecute());
            properties.ApplyCommandExecute();
            Assert.True(_project.GlobalProperties.ProjectProtection.Active);
            Assert.Equal("Owner1", _project.GlobalProperties.ProjectProtection.EncryptionPassword.Decode());
            // A temp file name gives the save a target, and the finally block deletes it.
            _project.FullName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".smbp");
            var view = new TestMainView { Password = "wrong" };
            try
            {
                // The key the main controller's save sets; the rest of its save shows the WPF wait cursor.
                EncryptionHelper.SetKey("Owner1");
                TestStart.Container.GetInstance<IProjectPersistence>().OptimizedSave(_project, null);
                // The key is cleared right after the save; the finally block clears it again in
                // case the save throws first.
                EncryptionHelper.ResetKey();
                _validation.UserSuspendValidation = false;

                new TestMainController(view).OpenCommand(new FileInfo(_project.FullName));

                // The view's wrong password makes the open ask exactly once, for the project
                // password, and end as canceled.
                Assert.Equal(PasswordType.Project, Assert.Single(view.PasswordsAsked));
                Assert.Equal(OpenFileResult.OpenFileCanceled, view.OpenFailure);
            }
            finally
            {
                EncryptionHelper.ResetKey();
                File.Delete(_project.FullName);
            }
        }

        [Fact]
        public void InvalidProjectProtectionBlocksSaveAsAndShowsItsPage()
        {
            var properties = new ModulePropertiesController();
            properties.CurrentPropertiesViewModel = properties.ProjectProtectionViewModel;
            properties.ProjectProtectionViewModel.Active = true;
            properties.ProjectProtectionViewModel.Password = "Owner1";
            properties.ProjectProtectionViewModel.PasswordConfirmation = "Other1";
            // The password and its confirmation differ, so Apply is disabled, and running it
            // anyway leaves protection off.
            Assert.False(properties.ApplyCommandCanExecute());
            properties.ApplyCommandExecute();
            string target = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".smbp");
            var view = new TestMainView { NewProjectFullName = target };

            // Save-as refuses, switches the view to the project protection page, and writes no
            // file.
            Assert.False(new TestMainController(view).SaveAs());

            Assert.Equal("Project protection", view.View);
            Assert.False(File.Exists(target));
            Assert.False(_project.GlobalProperties.ProjectProtection.Active);
        }
    }
}
