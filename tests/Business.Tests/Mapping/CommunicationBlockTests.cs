/*
 * Checks the SMS send/receive grid. An SMS block with index 0 is added while the project is
 * prepared. The workspace controller from the container is then switched to the SendRecvSMS grid
 * and rebuilt, and the phone number's validation and the apply-all command are checked with a
 * number over the limit and then with one within it.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Com;
using JaldeMex.Automation.SoMachineBasic.Business.Tests.Workspace;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Com;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Mapping
{
    [Collection("Program")]
    public class CommunicationBlockTests : SuspendedValidation
    {
        [Fact]
        public void SmsPhoneNumberTooLongIsRefusedAndAValidOneIsApplied()
        {
            var sms = new SendRecvSMS { Index = 0 };
            TestProject.Open(prepare: p => p.SoftwareConfiguration.FunctionBlocks.Add(sms));
            var workspace = (ProgramWorkspaceController)TestStart.Container.GetInstance<IProgramWorkspaceController>();
            workspace.SelectedMappingType = ProgramTreeItemType.SendRecvSMS;
            workspace.UpdateDataObjectsViewModel();
            var viewModel = workspace.AllDataObjectsVm.OfType<SendRecvSmsViewModel>().Single();

            // 33 characters is one over the limit named in the message. The row's indexer, keyed
            // by property name, returns that field's validation message.
            viewModel.PhoneNumbers[0].Content = new string('1', 33);
            Assert.Equal("A phone number can contain at most 32 characters.", viewModel.PhoneNumbers[0]["Content"]);
            // While a row holds this error, apply-all is disabled.
            Assert.False(workspace.ApplyAllCommandCanExecute());

            viewModel.PhoneNumbers[0].Content = "+33612345678";
            workspace.ApplyAllCommandExecute(ProgramTreeItemType.SendRecvSMS);
            // Read from the entity itself, showing the apply copied the text into the project.
            Assert.Equal("+33612345678", sms.PhoneNumbers[0].Content);
        }
    }
}
