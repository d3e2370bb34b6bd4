/*
 * Checks compilation through the simulated controller, and the CompilationManager's record of when
 * a compile is needed again. CompileInController opens the project in the simulator, sends the IL
 * code, and compiles only if sending the code succeeded. The other tests build a
 * CompilationManager on a fresh project and commit a baseline. They then change the program, a
 * configured object or a download setting, and watch what IsCompilationRequired reports.
 */
using System;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Commissioning
{
    [Collection("Program")]
    public class CompileTests
    {
        private static ActionResult CompileInController(ProjectDescriptor project)
        {
            IAsyncCodeGeneratorService plc = Commissioning.Plc;
            // The order is open, set IL, then compile. If sending the code fails, the compile is
            // skipped and that result is returned, so the failure of either step reaches the
            // caller.
            plc.EndOpenProject(plc.BeginOpenProject(project, new Version(1, 0), null, null));
            ActionResult code = plc.EndSetCodeIl(plc.BeginSetCodeIl(project, null, null, null));
            return code.Success
                ? plc.EndCompileProject(plc.BeginCompileProject(project, MetadatasHelper.BuildMetadata(project), null, null, null))
                : code;
        }

        private static InstructionLineEntity FirstLine(ProjectDescriptor project)
        {
            // This is the rung that OpenProject filled; its first line is the one the tests edit.
            return ((IlLadderPou)project.SoftwareConfiguration.MastPous.Last()).RungEntities[0].InstructionLines[0];
        }

        [Fact]
        public void CompilationIsRequiredAgainOnlyAfterTheCommittedProgramChanges()
        {
            ProjectDescriptor project = Commissioning.OpenProject("LD %I0.0", "ST %Q0.0");
            var compilation = new CompilationManager(project);
            // A fresh manager has no committed compilation, so the first check reports one is
            // needed.
            Assert.True(compilation.IsCompilationRequired());

            Assert.True(CompileInController(project).Success);
            // Only this commit, after a successful compile, clears the requirement; it is passed
            // the size of the light metadata.
            compilation.CommitAsLastCompilation(MetadatasHelper.BuildLightMetadatas(project).Length);

            Assert.False(compilation.IsCompilationRequired());
            FirstLine(project).InstructionLine = "LDN %I0.0";
            Assert.True(compilation.IsCompilationRequired());
        }

        [Fact]
        public void WrongIlGivesCompileErrors()
        {
            // The second line jumps to %L9, which no line of the rung defines, so the compile must
            // fail with errors.
            ProjectDescriptor project = Commissioning.OpenProject("LD %I0.0", "JMP %L9");

            ActionResult result = CompileInController(project);

            Assert.False(result.Success);
            Assert.NotEmpty(result.CompilationErrors);
        }

        [Fact]
        public void ForcedCompilationIsRequiredOnceAndDiscardedOneIsNotCommitted()
        {
            ProjectDescriptor project = Commissioning.OpenProject("LD %I0.0", "ST %Q0.0");
            var compilation = new CompilationManager(project);
            // The result is ignored; together with the commit, this call sets the baseline.
            compilation.IsCompilationRequired();
            compilation.CommitAsLastCompilation(0);

            compilation.ForceNextCompilation();
            // ForceNextCompilation makes only the next check report true; the check right after
            // reports false again.
            Assert.True(compilation.IsCompilationRequired());
            Assert.False(compilation.IsCompilationRequired());

            FirstLine(project).InstructionLine = "LDN %I0.0";
            // Discarding after the edit means the commit that follows does not record the edited
            // program as compiled, so the check still reports a compile is needed.
            compilation.DiscardLastCompilation();
            compilation.CommitAsLastCompilation(0);
            Assert.True(compilation.IsCompilationRequired());
        }

        [Fact]
        public void ProjectWithoutMastPouCanBeCheckedForCompilation()
        {
            ProjectDescriptor project = TestProject.Open();
            Assert.Empty(project.SoftwareConfiguration.MastPous);

            // With no MAST POU the check still runs, and it reports a compile is needed.
            Assert.True(new CompilationManager(project).IsCompilationRequired());
        }

        [Fact]
        public void ConfigurationOrDownloadSettingChangeRequiresCompilation()
        {
            ProjectDescriptor project = Commissioning.OpenProject("LD %C0.D", "ST %Q0.0");
            var counter = new Counter();
            project.SoftwareConfiguration.Counters.Add(counter);
            var compilation = new CompilationManager(project);
            compilation.IsCompilationRequired();
            compilation.CommitAsLastCompilation(0);

            // A counter preset is configuration, not program text, yet changing it still requires
            // a compile.
            counter.Preset = 42;
            Assert.True(compilation.IsCompilationRequired());
            compilation.CommitAsLastCompilation(0);
            Assert.False(compilation.IsCompilationRequired());

            // Negating the flag changes it whatever its starting value.
            project.GlobalProperties.DownloadSettings.DownloadWatchLists = !project.GlobalProperties.DownloadSettings.DownloadWatchLists;
            Assert.True(compilation.IsCompilationRequired());
        }
    }
}
