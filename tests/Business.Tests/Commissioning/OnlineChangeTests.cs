/*
 * Exercises two paths of changing a rung while online. The first loads a two-line IL rung into the
 * simulated controller, computes the changes of deleting it and sends them through the bridge,
 * then checks that the controller's code for that POU is empty. The second builds a ladder rung
 * holding the only instance of a user function block and checks that its online deletion is
 * refused with one message on the rung's view. RungView records the messages of both error
 * overloads and gives neutral answers to everything else.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Project;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Commissioning
{
    /// <summary>
    /// Shares the Program collection with the other tests, so they run in turn over the one
    /// container and its current project.
    /// </summary>
    [Collection("Program")]
    public class OnlineChangeTests
    {
        /// <summary>
        /// The work of the online rung deletion (DeleteRungOnlineExecute's worker: the comparator's changes sent
        /// through the bridge to the code generator); its completion unlocks through a method that names WPF.
        /// </summary>
        [Fact]
        public void RungDeletedOnlineLeavesTheRunningApplication()
        {
            ProjectDescriptor project = Commissioning.OpenProject("LD %I0.0", "ST %Q0.0");
            var pou = (IlLadderPou)project.SoftwareConfiguration.MastPous.Last();
            // Single requires the POU made by OpenProject to have exactly one rung controller.
            RungController rung = TestStart.Container.GetInstance<IProgramWorkspaceController>().GetPouController(pou).Rungs.Single();
            // Connect opens the project in the simulated controller and links it; the finally
            // below disconnects, so later tests do not inherit the connection.
            Commissioning.Connect();
            try
            {
                IAsyncCodeGeneratorService plc = Commissioning.Plc;
                // Setting the code, compiling and transferring run in this order, each ended
                // before the next begins, so the controller holds the current program before
                // anything is removed.
                plc.EndSetCodeIl(plc.BeginSetCodeIl(project, null, null, null));
                plc.EndCompileProject(plc.BeginCompileProject(project, null, null, null, null));
                Assert.True(plc.EndPcToPlcTransfert(plc.BeginPcToPlcTransfert(project, null, null, null)).Success);
                // Two code lines in the controller, one for each instruction of the rung; Single
                // also requires exactly one code section for this POU.
                Assert.Equal(2, Commissioning.Plc.Controller.Application.Code.Single(s => s.PouId == pou.Id).Lines.Count);
                int size;
                // The old lines are the rung's two instructions and the new lines are none, which
                // gives the changes of a full deletion; the size it reports is not checked.
                List<InstructionModification> changes = ProgramComparator.ComputeLadderChanges(TransactionType.DeleteLadderRung, new List<string> { "LD %I0.0", "ST %Q0.0" }, new List<string>(), true, ProjectDescriptorUtils.GetMaxLabelUsed(project), out size);

                // The index starts at -1 and is passed by ref, so DeleteRungs can update it.
                int lastChangeIndex = -1;
                DeviceEditResult result = PlcBridgeProcedures.DeleteRungs(rung, changes, ref lastChangeIndex);

                Assert.True(result.Success);
                // After the deletion, the POU's code section remains in the controller but holds
                // no lines.
                Assert.Empty(Commissioning.Plc.Controller.Application.Code.Single(s => s.PouId == pou.Id).Lines);
            }
            finally
            {
                Commissioning.Disconnect();
            }
        }

        [Fact]
        public void RungHoldingTheLastUsedInstanceOfAUserFunctionBlockIsNotDeletedOnline()
        {
            // No instructions are passed, so the IL POU opened here stays empty; the ladder POU
            // built below carries the rung under test.
            ProjectDescriptor project = Commissioning.OpenProject();
            var block = new UserFunctionBlockPou("Ufb", project.ManagementLevel);
            project.SoftwareConfiguration.UserFunctionBlockPous.Add(block);
            // Index 0 and address %Ufb0 make this the single instance, the one the ladder element
            // below names by its descriptor.
            var instance = new UserDefineFunctionBlock(block, project.ManagementLevel) { Index = 0, Address = "%Ufb0" };
            project.SoftwareConfiguration.UserDefineFunctionBlocks.Add(instance);
            // The recorded usage gives the instance one use, so the rung holding it holds the last
            // used instance.
            instance.AddUsage(Common.CommonResources.LocalizationResources.UserLogicUsage);
            var entity = new RungEntity { Name = string.Empty, IsLadderSelected = true };
            // The element sits on row 0, column 1, and refers to the instance by descriptor %Ufb0
            // and to the block by name.
            entity.LadderElements.Add(new LadderEntity { ElementType = ProgramElementTypes.UserDefineFunctionBlock, Row = 0, Column = 1, Descriptor = "%Ufb0", ElementName = "Ufb" });
            var pou = new IlLadderPou("Ladder") { LanguageType = LanguageType.Ladder, ColumnCount = 11 };
            pou.RungEntities.Add(entity);
            var workspace = TestStart.Container.GetInstance<IProgramWorkspaceController>();
            // Added through the workspace, whose GetPouController then gives the rung's
            // controller.
            workspace.AddIlLadderMastPou(pou, LanguageType.Ladder, -1);
            RungController rung = workspace.GetPouController(pou).Rungs.Single();
            var view = new RungView();
            // The attached view is where the refusal is reported.
            rung.AttachedView = view;
            var connection = new ConnectionController();
            try
            {
                // The test connects nothing, and an empty action array is passed; the only outcome
                // checked is the refusal on the view.
                connection.DeleteRungOnlineExecute(rung, new Action[0]);

                // Exactly this one message, in this text; any other online-modification error
                // would also land in Messages and fail the equality.
                Assert.Equal(new[] { "The last instance of a user-defined function block cannot be removed." }, view.Messages);
            }
            finally
            {
                // Runs in finally, so the handlers of the connection's versioning controller are
                // released even when the assertion fails.
                connection.VersioningController.UnsubscribeAllEventHandlers();
            }
        }

        /// <summary>
        /// The rung's view (a WPF control in the program), keeping the online-change errors it is asked to show.
        /// </summary>
        private class RungView : IRungView
        {
            /// <summary>
            /// Filled by both DisplayOnlineModificationErrors overloads, in call order.
            /// </summary>
            public readonly List<string> Messages = new List<string>();

            /// <summary>
            /// Both overloads append, so the test sees the messages whichever overload is called.
            /// </summary>
            public void DisplayOnlineModificationErrors(List<string> messages, bool needUndo = false) { Messages.AddRange(messages); }
            public void DisplayOnlineModificationErrors(IList<string> messages, bool needUndo = false) { Messages.AddRange(messages); }
            /// <summary>
            /// The remaining members answer neutrally: questions get No, confirmations false,
            /// lookups null or 0, and notifications do nothing.
            /// </summary>
            public void Display(string message, string title, InformationLevel level) { }
            public QuestionResponses Ask(string message, string title, InformationLevel level, QuestionResponses possibleResponses) { return QuestionResponses.No; }
            public void ShowReportMessages(IEnumerable<ReportMessage> messages, string reportName, bool allowSave = false) { }
            public bool Focus() { return true; }
            public int LadderRowsCount { get { return 0; } }
            public bool IsContextMenuOpen { get { return false; } }
            public bool MessageDialogBoxOpened { get; set; }
            public bool IsDrawing { get { return false; } }
            public bool AskCreateAssociation(string address, string symbol) { return false; }
            public void NotifyIncorrectDescriptor(string descriptor) { }
            public void NotifyIncorrectSymbol(string symbol) { }
            public void NotifyInvalidSymbol(string symbol) { }
            public void NotifyTooLongSymbol(string symbol) { }
            public void NotifyInvalidLabel(string label, bool alreadyUsed = false) { }
            public string ChooseDescriptor(string symbol, IEnumerable<string> availableDescriptors) { return null; }
            public LadderCell GetCurrentCell() { return null; }
            public void ShowCrossRefFromIl() { }
            public InstructionLineViewModel GetInstructionLineViewModel(object source) { return null; }
            public int GetInstructionLineCarretPosition(object source) { return 0; }
            public void StartIlAnimation(IlAction action) { }
            public void NotifyConversionErrors(List<DebugMessageViewModelBase> errorMessages) { }
            public bool NotifyConversionWarning(string message) { return false; }
            public void DisplayOnlineIlErrors(string messages) { }
            public void SelectLanguage(string language, bool canConvert) { }
            public void DisplayMessage(string message) { }
            public void GiveFocus() { }
            public bool CancelDrawing() { return false; }
            public void StartDrawing() { }
            public void DrawInDirection(DrawingDirection direction) { }
            public void StopDrawing() { }
            public void CancelDragging() { }
            public void DisplayInvalidOnlineModification() { }
            public void DisplayCompilationFailureMessage(bool forceDisplayMessage = false) { }
            public void DisplayCompilationModificationMessages() { }
            public void ShowError(string message, string title) { }
            public bool ConfirmSendOnlineChanges() { return false; }
            public void UpdateSymbolsList() { }
            /// <summary>
            /// Had the deletion asked for confirmation, it would get No.
            /// </summary>
            public QuestionResponses AskDeleteRungOnline(string title, string message) { return QuestionResponses.No; }
            public bool ConfirmLostChanges(bool isDisconnecting) { return false; }
            public bool ConfirmIncreaseColumnCountForConversion(int minColumn) { return false; }
        }
    }
}
