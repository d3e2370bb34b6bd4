/*
 * Checks that one error added through IDebugMessageService shows in a ProgramDebugController. The
 * error raises the controller's global level to Error and makes it invalid for compilation. Clear
 * then leaves no messages, Info level and a valid state.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Workspace
{
    [Collection("Program")]
    public class MessagesTests : SuspendedValidation
    {
        [Fact]
        public void ErrorMessageRaisesTheLevelAndBlocksCompilationUntilCleared()
        {
            Workspace.Open(out ProjectDescriptor project);
            // The controller exists before the message is added and sees it through the service.
            var debug = new ProgramDebugController();
            var service = TestStart.Container.GetInstance<IDebugMessageService>();

            // The message is a symbol error on %I0.0 under the Symbols tree item.
            service.AddMessage(new DebugMessageViewModel(new DebugMessageViewModelBase("Symbol used twice", MessageLevel.Error,
                MessageSource.SymbolErrors, "%I0.0", ProgramTreeItemType.Symbols)));

            Assert.Single(debug.Messages);
            Assert.Equal(MessageLevel.Error, debug.GlobalLevel);
            Assert.False(debug.IsValidForCompilation);

            debug.Clear();
            Assert.Empty(debug.Messages);
            Assert.Equal(MessageLevel.Info, debug.GlobalLevel);
            Assert.True(debug.IsValidForCompilation);
        }
    }
}
