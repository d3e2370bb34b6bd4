/*
 * Checks that local function blocks added through a user function block's template manager reach
 * the block's POU once its properties are applied, and that the instruction validator knows them.
 * The test opens the test project and creates an IL/ladder POU and a user function block POU. It
 * runs the manager's add command once for each chosen type, then applies and checks the types,
 * per-type indexes, addresses and validator registrations.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Editors
{
    /// <summary>
    /// Classes in the xUnit collection "Program" run one after another, not in parallel, so their
    /// use of the shared TestStart.Container and the open project never overlaps.
    /// </summary>
    [Collection("Program")]
    public class LocalFunctionBlockTests
    {
        [Fact]
        public void LocalBlocksOfAUserFunctionBlockAreAppliedAndRegisteredUnderTheirAddress()
        {
            using var view = new EditorView();
            EditorPou.OpenOnce();
            TestProject.Open();
            EditorPou.NewIlLadderPou();
            // The cast on the next line relies on the new user function block POU being the
            // workspace's selected controller; any other controller type would throw
            // InvalidCastException there.
            EditorPou.Workspace.AddNewUserFunctionBlockPou(LanguageType.Ladder, -1);
            var block = (UserFunctionBlockPouController)EditorPou.Workspace.SelectedPouController;
            TemplateFunctionBlockViewModelManager locals = block.TemplateFunctionBlockViewModelManager;

            // Timer is listed twice so the indexes can be checked per type: the fast counter and
            // the first timer each get index 0 and the second timer gets 1.
            foreach (var type in new[] { ProgramElementTypes.FastCounter, ProgramElementTypes.Timer, ProgramElementTypes.Timer })
            {
                // First throws InvalidOperationException if the manager offers no template of the
                // wanted type.
                locals.SelectedTemplateFunctionBlockType = locals.TemplateFunctionBlockTypes.First(t => t.ProgramElementType == type);
                Assert.True(locals.AddNewLocalFunctionBlockCommand.CanExecute(null));
                locals.AddNewLocalFunctionBlockCommand.Execute(null);
            }
            // The blocks added above appear in Pou.TemplateFunctionBlocks only after this apply.
            block.ApplyUserFunctionPropertiesExecute(false);

            var applied = block.Pou.TemplateFunctionBlocks.ToList();
            // Each chosen type comes back as its Block counterpart, in the order added:
            // FastCounter becomes FastCounterBlock and Timer becomes TimerBlock.
            Assert.Equal(new[] { ProgramElementTypes.FastCounterBlock, ProgramElementTypes.TimerBlock, ProgramElementTypes.TimerBlock }, applied.Select(t => t.Type).ToArray());
            Assert.Equal(new[] { 0, 0, 1 }, applied.Select(t => t.Index).ToArray());
            Assert.Equal(2, applied.Select(t => t.TemplateAddress).Count(a => a.StartsWith("%TM")));
            // The count of distinct addresses equals the block count, so no two local blocks share
            // an address.
            Assert.Equal(applied.Count, applied.Select(t => t.Address).Distinct().Count());
            var validator = TestStart.Container.GetInstance<IInstructionValidatorManager>();
            // Every applied block's Address must equal the BaseAddress of some instruction the
            // validator has registered.
            Assert.All(applied, t => Assert.Contains(validator.AllRegisteredFunctionBlockInstructions, f => f.BaseAddress == t.Address));
        }
    }
}
