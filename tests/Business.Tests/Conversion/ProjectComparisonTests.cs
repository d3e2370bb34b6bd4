/*
 * Tests for ProjectComparisonManager, which diffs a PC project against a PLC project. The diffs
 * cover IL lines, software configuration, hardware configuration and display configuration. Each
 * Compute method fills the diff dictionary that the test then reads, keyed by tree item or
 * configuration view type. Project builds a minimal descriptor: it sets the CPU reference, calls
 * PlcHelper.CheckCpu and SetDefaultMasterTaskConfiguration, then adds one IL rung in a "Main" mast
 * POU. The tests check added IL lines, password masking, CPU reference changes, high-speed
 * counters compared per counter, and input assembly entries.
 */
using System.Linq;
using System.Security;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff;
using JaldeMex.Automation.SoMachineBasic.Business.Services.ProjectComparison;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Conversion
{
    [Collection("Program")]
    public class ProjectComparisonTests
    {
        [Fact]
        public void ProjectsCompareByIlLinesAndConfigurationWithPasswordsMasked()
        {
            ConversionRung.OpenProject();
            // The two projects differ only in CPU reference and in the extra ANDN line on the PLC
            // side.
            ProjectDescriptor pc = Project("TM221CE24T", "LD %I0.0", "ST %Q0.0");
            ProjectDescriptor plc = Project("TM221CE40T", "LD %I0.0", "ANDN %I0.1", "ST %Q0.0");
            // The password is built as a SecureString one character at a time, since that type has
            // no string constructor.
            var password = new SecureString();
            foreach (char c in "secret")
            {
                password.AppendChar(c);
            }
            // Protection is switched on only in the PC project, so the read password setting
            // differs between the two sides.
            pc.GlobalProperties.ApplicationProtection.Active = true;
            pc.GlobalProperties.ApplicationProtection.Password = password;
            var comparison = new ProjectComparisonManager(pc, plc);

            comparison.ComputeIlLines();
            comparison.ComputeSoftwareConfiguration();
            comparison.ComputeHardwareConfiguration();
            comparison.ComputeDisplayConfiguration();

            // LD and ST match on both sides. Only the PLC's ANDN line is new, so it is the single
            // changed entry and is marked AddDestination.
            ReportIlLineDiff added = comparison.IlLineDiffs[ProgramTreeItemType.TaskMast].Single(d => d.Status != DiffResultSpanStatus.NoChange);
            Assert.Equal(DiffResultSpanStatus.AddDestination, added.Status);
            Assert.Equal("ANDN %I0.1", added.IlTarget);
            ReportConfigurationDiff readPassword = comparison.SoftwareConfigurationDiffs[ProgramTreeItemType.CpuBehavior]
                .Single(d => d.ConfigurationSource.ConfigurationPropertyName == Common.CommonResources.LocalizationResources.lblReadPassword);
            Assert.Equal(DiffResultSpanStatus.Replace, readPassword.Status);
            // The shown value is 32 asterisks, not one per character of the 6-character password.
            // The masked text does not reveal the password's length.
            Assert.Equal(new string('*', 32), readPassword.ConfigurationSource.ConfigurationPropertyValue);
            ReportConfigurationDiff reference = comparison.HardwareConfigurationDiffs.CpuConfiguration[ConfigurationViewType.CpuDevice].Single();
            Assert.Equal(DiffResultSpanStatus.Replace, reference.Status);
            Assert.Equal("TM221CE40T", reference.ConfigurationTarget.ConfigurationPropertyValue);
            // No display settings were touched, so every display entry must stay NoChange.
            Assert.All(comparison.DisplayConfigurationDiffs.SelectMany(d => d.Value), d => Assert.Equal(DiffResultSpanStatus.NoChange, d.Status));
        }

        [Fact]
        public void CounterAfterAnUnconfiguredOneIsComparedWithItsOwnReflexOutputs()
        {
            ConversionRung.OpenProject();
            ProjectDescriptor pc = Project("TM221CE24T");
            ProjectDescriptor plc = Project("TM221CE24T");
            // Both projects configure counter 1 the same way, as a frequency meter with its first
            // reflex output on.
            foreach (ProjectDescriptor project in new[] { pc, plc })
            {
                HighSpeedCounter counter = project.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[1];
                counter.Type = HscTypeEnum.FrequencyMeter;
                counter.ReflexOutputs[0].Activated = true;
            }
            // Only the PLC side also sets counter 0. With this setup the HighSpeedCounter view
            // must report no differences at all.
            plc.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[0].Type = HscTypeEnum.FrequencyMeter;
            var comparison = new ProjectComparisonManager(pc, plc);

            comparison.ComputeHardwareConfiguration();

            Assert.Empty(comparison.HardwareConfigurationDiffs.CpuConfiguration[ConfigurationViewType.HighSpeedCounter]);
        }

        [Fact]
        public void InputAssembliesAreComparedUnderTheirOwnEntry()
        {
            ConversionRung.OpenProject();
            ProjectDescriptor pc = Project("TM221CE24T");
            ProjectDescriptor plc = Project("TM221CE24T");
            // Only the PC side changes the first input assembly's fallback. The change must appear
            // under the InputAssembly key, not somewhere else.
            pc.HardwareConfiguration.Plc.Cpu.InputAssemblys[0].FallbackValue = 5;
            var comparison = new ProjectComparisonManager(pc, plc);

            comparison.ComputeSoftwareConfiguration();

            Assert.Contains(comparison.SoftwareConfigurationDiffs[ProgramTreeItemType.InputAssembly], d => d.Status == DiffResultSpanStatus.Replace);
        }

        private static ProjectDescriptor Project(string cpu, params string[] instructions)
        {
            // The second constructor argument is false for every compared project.
            var project = new ProjectDescriptor("Compared", false);
            project.HardwareConfiguration.Plc.Cpu.Reference = cpu;
            PlcHelper.CheckCpu(cpu, project);
            PlcHelper.SetDefaultMasterTaskConfiguration(cpu, project);
            var rung = new RungEntity();
            foreach (string instruction in instructions)
            {
                rung.InstructionLines.Add(new InstructionLineEntity { InstructionLine = instruction });
            }
            // The POU is marked InstructionList, so its rung is compared by its raw instruction
            // lines.
            var pou = new IlLadderPou("Main") { LanguageType = LanguageType.InstructionList };
            pou.RungEntities.Add(rung);
            project.SoftwareConfiguration.MastPous.Add(pou);
            return project;
        }
    }
}
