/*
 * Drives the main controller's file commands through TestMainController: save as, save on an
 * external request, open, new and close. The tests read the answers and outcomes from a
 * TestMainView: messages, questions, password requests, open failures and exit. Each test opens
 * the shared project named Test first and checks that a refused or failed command leaves it as the
 * current project. Validation is suspended from the constructor until Dispose, and tests that go
 * through the open path lift the suspension just before their command. Temp files and folders get
 * random names and are deleted in finally blocks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Main;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Common.CommonUtility.Cryptography;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Main
{
    [Collection("Program")]
    public class ProjectFileCommandsTests : IDisposable
    {
        private readonly IProgramValidationService _validation = TestStart.Container.GetInstance<IProgramValidationService>();

        public ProjectFileCommandsTests()
        {
            _validation.UserSuspendValidation = true;
        }

        public void Dispose()
        {
            _validation.UserSuspendValidation = false;
        }

        private static string TempFile(string extension)
        {
            // Only a path is built here; the file is not created.
            return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
        }

        [Fact]
        public void SaveAsRefusesToOverwriteAnExampleFile()
        {
            ProjectDescriptor project = TestProject.Open();
            string example = TempFile(".smbe");
            File.WriteAllText(example, "example");
            var controller = new TestMainController(new TestMainView { NewProjectFullName = example });
            try
            {
                // Save as onto the .smbe file returns false, leaves the file's content as it was
                // and keeps the project's name.
                Assert.False(controller.SaveAs());

                Assert.Equal("example", File.ReadAllText(example));
                Assert.Equal("Test", project.Name);
            }
            finally
            {
                File.Delete(example);
            }
        }

        [Fact]
        public void ExternalSaveRefusedDuringAnOperationLeavesLaterEditsMarkingTheProjectDirty()
        {
            ProjectDescriptor project = TestProject.Open();
            var context = TestStart.Container.GetInstance<ISoMachineBasicContext>();
            project.SoftwareConfiguration.MemoryWords.Add(new MemoryWord { Address = "%MW5", Index = 5 });
            // Marking the project deep clean after adding a memory word sets the baseline. An edit
            // made after the refused save must still make IsDeepDirty true.
            project.SetDeepClean();
            // With an operation in progress the external save answers Cancel. The flag is cleared
            // in finally so later tests can start operations.
            context.ApplicationContext.OperationInProgress = true;
            try
            {
                Assert.Equal(SaveProjectResult.Cancel, new TestMainController(new TestMainView()).SaveProjectFromExternalApplication(Guid.NewGuid()));
            }
            finally
            {
                context.ApplicationContext.OperationInProgress = false;
            }

            project.SoftwareConfiguration.MemoryWords[0].Comment = "changed";

            Assert.True(project.IsDeepDirty());
        }

        [Fact]
        public void ExternalSaveWhoseWriteFailsReportsAnError()
        {
            ProjectDescriptor project = TestProject.Open();
            // A folder stands where the project file is to be written.
            string path = TempFile(".smbp");
            Directory.CreateDirectory(path);
            project.FullName = path;
            try
            {
                // The write onto a directory fails, and the call returns Error instead of
                // throwing.
                Assert.Equal(SaveProjectResult.Error, new TestMainController(new TestMainView()).SaveProjectFromExternalApplication(Guid.NewGuid()));
            }
            finally
            {
                Directory.Delete(path);
            }
        }

        [Fact]
        public void OpeningAnUnreadableFileWarnsThatTheOpenFailed()
        {
            TestProject.Open();
            string path = TempFile(".smbp");
            File.WriteAllText(path, "not a project");
            var view = new TestMainView();
            // Validation goes back on just for the open; Dispose suspends it again.
            _validation.UserSuspendValidation = false;
            try
            {
                // OpenCommand gives its failure to the view instead of returning it, and the
                // current project stays the one named Test.
                new TestMainController(view).OpenCommand(new FileInfo(path));

                Assert.NotNull(view.OpenFailure);
                Assert.NotEqual(OpenFileResult.Ok, view.OpenFailure.Value);
                Assert.Equal("Test", TestStart.Container.GetInstance<ISoMachineBasicContext>().CurrentProject.Name);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ArchiveWithoutAProjectFileIsNotOpenedAndTheOperationIsReleased()
        {
            TestProject.Open();
            var context = TestStart.Container.GetInstance<ISoMachineBasicContext>();
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Notes.txt"), "no project here");
            // The xar_ folders already under the temp path are listed first, so finally deletes
            // only the ones this open unpacked.
            string[] unpackedBefore = Directory.GetDirectories(Path.GetTempPath(), "xar_*");
            _validation.UserSuspendValidation = false;
            try
            {
                // The 7z tool must be found on the PATH. It zips only Notes.txt into Line.xar, so
                // the archive holds no project file. Its output is read to the end before waiting,
                // so the process can't block on a full pipe.
                using (Process zip = Process.Start(new ProcessStartInfo("7z", "a -tzip Line.xar Notes.txt") { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true }))
                {
                    zip.StandardOutput.ReadToEnd();
                    zip.WaitForExit();
                }

                // Open returns ErrorOpenFile. It must also release OperationInProgress and keep
                // the Test project current.
                Assert.Equal(OpenFileResult.ErrorOpenFile, new TestMainController(new TestMainView()).Open(new FileInfo(Path.Combine(folder, "Line.xar"))));

                Assert.False(context.ApplicationContext.OperationInProgress);
                Assert.Equal("Test", context.CurrentProject.Name);
            }
            finally
            {
                Directory.Delete(folder, true);
                foreach (string unpacked in Directory.GetDirectories(Path.GetTempPath(), "xar_*").Except(unpackedBefore))
                {
                    Directory.Delete(unpacked, true);
                }
            }
        }

        [Fact]
        public void MissingFilesAndExportedFilesAreNotOpened()
        {
            TestProject.Open();
            string exported = TempFile(".smbf");
            File.WriteAllText(exported, "exported");
            var view = new TestMainView();
            var controller = new TestMainController(view);
            _validation.UserSuspendValidation = false;
            try
            {
                // A path that doesn't exist gives ErrorInvalidPath, and the .smbf file gives
                // ErrorOpenFileInvalidFormat. The view keeps the last failure and has two messages
                // in all.
                Assert.Equal(OpenFileResult.ErrorInvalidPath, controller.Open(new FileInfo(TempFile(".smbp"))));
                Assert.Equal(OpenFileResult.ErrorOpenFileInvalidFormat, controller.Open(new FileInfo(exported)));

                Assert.Equal(OpenFileResult.ErrorOpenFileInvalidFormat, view.OpenFailure);
                Assert.Equal(2, view.Messages.Count);
            }
            finally
            {
                File.Delete(exported);
            }
        }

        [Fact]
        public void ProtectedProjectAsksItsPasswordAndAWrongOneCancelsTheOpen()
        {
            ProjectDescriptor project = TestProject.Open();
            string path = TempFile(".smbp");
            var view = new TestMainView { Password = "wrong" };
            project.FullName = path;
            project.GlobalProperties.ProjectProtection.Active = true;
            try
            {
                // The key is set only for the save and reset before the open. Finally resets it
                // again and clears the protection flag in case the save threw.
                EncryptionHelper.SetKey("secret");
                TestStart.Container.GetInstance<IProjectPersistence>().OptimizedSave(project, null);
                EncryptionHelper.ResetKey();
                _validation.UserSuspendValidation = false;

                // The test expects exactly one request, for the project password. The wrong answer
                // cancels the open.
                new TestMainController(view).OpenCommand(new FileInfo(path));

                Assert.Equal(PasswordType.Project, Assert.Single(view.PasswordsAsked));
                Assert.Equal(OpenFileResult.OpenFileCanceled, view.OpenFailure);
            }
            finally
            {
                EncryptionHelper.ResetKey();
                project.GlobalProperties.ProjectProtection.Active = false;
                File.Delete(path);
            }
        }

        [Fact]
        public void NewProjectAsksAboutTheChangesAndNoKeepsTheProject()
        {
            ProjectDescriptor project = TestProject.Open();
            // ForceDirty makes New ask about the changes. Answering No asks one question and keeps
            // the current project, still dirty.
            project.ForceDirty();
            _validation.UserSuspendValidation = false;
            var view = new TestMainView { Answer = QuestionResponses.No };

            new TestMainController(view).New();

            Assert.Single(view.Questions);
            Assert.Equal("Test", project.Name);
            Assert.True(project.IsDirty);
        }

        [Fact]
        public void CloseIsCancelledWhenTheUserSaysNo()
        {
            TestProject.Open();
            var view = new TestMainView { Answer = QuestionResponses.No };

            // Close gets a new connection controller. With No as the answer it returns false, asks
            // once, and the view doesn't exit.
            Assert.False(new TestMainController(view).Close(new Controllers.ModuleCommissioning.Connection.ConnectionController()));
            Assert.Single(view.Questions);
            Assert.False(view.Exited);
        }

        [Fact]
        public void ClosingBeforeTheDirtyStateIsMonitoredStillExits()
        {
            TestProject.Open();
            // The dirty service is only resolved from the container and not used further. Closing
            // without confirmation must still make the view exit.
            TestStart.Container.GetInstance<IProjectDirtyService>();
            var view = new TestMainView();

            new TestMainController(view).CloseWithoutConfirmation();

            Assert.True(view.Exited);
        }
    }
}
