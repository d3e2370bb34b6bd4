/*
 * Exercises the user function and user function block editors, and the address computation behind
 * them. The editor tests open the shared project and add an IL/Ladder MAST POU through EditorPou
 * before adding the function or block. The workspace controller's selected POU is then the new
 * one. The address tests instead build a ProjectDescriptor in memory and run
 * UdfCompilatorAddressComputer on it directly. Edits made in a controller reach the POU only when
 * they are applied, and a cancel goes back to the applied set. The "Program" collection keeps
 * these tests from running in parallel with the other classes of that collection.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program.AddressComputation;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Editors
{
    [Collection("Program")]
    public class UserFunctionTests
    {
        /// <summary>
        /// Adding an IL/Ladder POU first goes through EditorPou, which opens the project once. The
        /// Ladder user function is then added at -1, and the cast takes the workspace's selected
        /// controller to be the new function.
        /// </summary>
        private static UserFunctionPouController NewUserFunction()
        {
            EditorPou.NewIlLadderPou();
            EditorPou.Workspace.AddNewUserFunctionPou(LanguageType.Ladder, -1);
            return (UserFunctionPouController)EditorPou.Workspace.SelectedPouController;
        }

        [Fact]
        public void ParametersAndReturnValueAreAppliedOrCancelled()
        {
            using var view = new EditorView();
            UserFunctionPouController function = NewUserFunction();

            // Two inputs are added and the return value is deleted, which makes adding a return
            // value possible again; after it is re-added, the set holds two inputs and one output.
            function.AddNewUserFunctionObjectExecute();
            function.AddNewUserFunctionObjectExecute();
            function.DeleteReturnValueExecute(0);
            Assert.True(function.AddNewReturnValueCanExecute());
            function.AddNewReturnValueExecute();

            Assert.True(function.IsValid);
            Assert.True(function.ApplyUserFunctionPropertiesCanExecute());
            // Applying writes the edited objects into the POU. Its parameters get the consecutive
            // displayed addresses %PARAM0 and %PARAM1, in the order the inputs were added.
            function.ApplyUserFunctionPropertiesExecute(false);
            Assert.Equal(2, function.Pou.UserFunctionObjects.Count(o => o.Type == UserFunctionObjectType.Input));
            Assert.Equal(1, function.Pou.UserFunctionObjects.Count(o => o.Type == UserFunctionObjectType.Output));
            Assert.Equal(new[] { "%PARAM0", "%PARAM1" }, function.Pou.Parameters.Select(p => p.DisplayedAddress).ToArray());

            // The input added after the apply is dropped by the cancel, which leaves the two
            // applied parameters. The applied return value still keeps AddNewReturnValue from
            // executing.
            function.AddNewUserFunctionObjectExecute();
            Assert.True(function.CancelUserFunctionPropertiesCanExecute());
            function.CancelUserFunctionPropertiesExecute();
            Assert.Equal(2, function.Parameters.Count());
            Assert.False(function.AddNewReturnValueCanExecute());
        }

        /// <summary>
        /// The management level is the highest one the service reports, so the computer works on a
        /// project that exists only in memory and no file is opened.
        /// </summary>
        private static ProjectDescriptor NewProjectOfLatestLevel()
        {
            return new ProjectDescriptor("Udf", false) { ManagementLevel = TestStart.Container.GetInstance<IManagementLevelService>().GetManagementLevelMax() };
        }

        [Fact]
        public void UserFunctionWithAsManyParametersAsTheLimitGetsItsAddresses()
        {
            ProjectDescriptor project = NewProjectOfLatestLevel();
            var function = new UserFunctionPou("Full");
            // 64 word inputs are accepted, and the last one, index 63, gets %UDFPARAMW63. Adding a
            // 65th input makes the next Execute fail.
            for (int i = 0; i < 64; i++)
            {
                function.UserFunctionObjects.Add(new UserFunctionWordObject { Type = UserFunctionObjectType.Input });
            }
            project.SoftwareConfiguration.UserFunctionPous.Add(function);

            Assert.True(UdfCompilatorAddressComputer.Execute(project).IsSuccess);
            Assert.Equal("%UDFPARAMW63", function.UserFunctionObjects[63].CompiledAddress);

            function.UserFunctionObjects.Add(new UserFunctionWordObject { Type = UserFunctionObjectType.Input });
            Assert.True(UdfCompilatorAddressComputer.Execute(project).IsFailed);
        }

        [Fact]
        public void UnusedBlockInstancesAfterTheLastUsedOneGetNoAddress()
        {
            ProjectDescriptor project = NewProjectOfLatestLevel();
            var pou = new UserFunctionBlockPou("Ufb", project.ManagementLevel);
            pou.InputObjects.Add(new UserFunctionWordObject { Type = UserFunctionObjectType.Input });
            project.SoftwareConfiguration.UserFunctionBlockPous.Add(pou);
            // Instance 0 has a usage in %SR0 and instance 1 has none. Instance 1 comes after the
            // last used instance, so its input keeps a null compiled address while the used one
            // gets an address.
            var used = new UserDefineFunctionBlock(pou, project.ManagementLevel) { Index = 0 };
            used.AddUsage("%SR0");
            var unused = new UserDefineFunctionBlock(pou, project.ManagementLevel) { Index = 1 };
            project.SoftwareConfiguration.UserDefineFunctionBlocks.Add(used);
            project.SoftwareConfiguration.UserDefineFunctionBlocks.Add(unused);

            UdfCompilatorAddressComputer.Execute(project);

            Assert.NotNull(used.InputObjects[0].CompiledAddress);
            Assert.Null(unused.InputObjects[0].CompiledAddress);
        }

        [Fact]
        public void BlockWordObjectsAreAddressedInTheirOwnGroup()
        {
            EditorPou.OpenOnce();
            var pou = new UserFunctionBlockPou("Ufb", TestStart.Container.GetInstance<IManagementLevelService>().GetManagementLevelMax());
            // As the paste options make the controller of a block (a static controller).
            var block = new UserFunctionBlockPouController(pou, true);
            try
            {
                Assert.Equal(new[] { "%UDF0.PARAMW0" }, block.InputUserFunctionObjectViewModels.Select(w => w.Address).ToArray());
                Assert.StartsWith("%UDF0.RETURNW", block.OutputUserFunctionObjectViewModels.Single().Address);
            }
            finally
            {
                // This runs even when an assertion fails, so the controller's event subscriptions
                // are released before other tests of the collection run.
                block.UnsubscribeEvent();
            }
        }

        [Fact]
        public void BlockInputsAndOutputsAreApplied()
        {
            using var view = new EditorView();
            EditorPou.NewIlLadderPou();
            EditorPou.Workspace.AddNewUserFunctionBlockPou(LanguageType.Ladder, -1);
            var block = (UserFunctionBlockPouController)EditorPou.Workspace.SelectedPouController;

            // The counts are taken before adding because a new block may already hold inputs or
            // outputs. After the apply, every input name must be distinct, so the two added inputs
            // got different names.
            int inputs = block.UserFunctionInputs.Count;
            int outputs = block.UserFunctionOutputs.Count;
            block.AddNewFunctionBlockInputExecute();
            block.AddNewFunctionBlockInputExecute();
            block.AddNewFunctionBlockOutputExecute();

            Assert.True(block.ApplyUserFunctionPropertiesCanExecute());
            block.ApplyUserFunctionPropertiesExecute(false);
            Assert.Equal(inputs + 2, block.Pou.Inputs.Count);
            Assert.Equal(outputs + 1, block.Pou.Outputs.Count);
            Assert.Equal(block.Pou.Inputs.Count, block.Pou.Inputs.Select(i => i.Name).Distinct().Count());
        }
    }
}
