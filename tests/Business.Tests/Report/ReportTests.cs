/*
 * Checks the report module against a small project with two master POUs and a symbol on %Q0.0. The
 * export tests pick sections from the controller's configuration by factory id and switch them on
 * or off by adding section configurations to the project. Then they export to a temporary file and
 * search its text. The repository tests call ReportRepositoryBase directly and read the same
 * configurations. Each test builds its own project, and Dispose opens a default project so the
 * next test in the collection starts clean.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Report
{
    [Collection("Program")]
    public class ReportTests : IDisposable
    {
        public void Dispose()
        {
            // Replaces whatever project the test left as current with a new default one.
            TestProject.Open();
        }

        private static ProjectDescriptor OpenProjectWithPous()
        {
            // The POUs are added in prepare, so they are part of the project when it loads. Start
            // writes %Q0.0 and Stop writes %M5.
            ProjectDescriptor project = TestProject.Open(prepare: p =>
            {
                // A project always has a level (the metadata figures of the memory section read it).
                p.ManagementLevel = TestStart.Container.GetInstance<IManagementLevelService>().GetManagementLevelMax();
                p.SoftwareConfiguration.MastPous.Add(NewPou(1, "Start", "LD %I0.0", "ST %Q0.0"));
                p.SoftwareConfiguration.MastPous.Add(NewPou(2, "Stop", "LD %I0.1", "ST %M5"));
            });
            var context = TestStart.Container.GetInstance<ISoMachineBasicContext>();
            // The symbol is associated after the load, on the objects of the project that is now
            // current.
            context.PlcObjects.Associate("%Q0.0", "Motor", "main motor");
            return project;
        }

        private static IlLadderPou NewPou(int index, string name, params string[] instructions)
        {
            // Each POU gets one rung, with one instruction line per string, kept in the order
            // given.
            var pou = new IlLadderPou(name) { PouIndex = index };
            var rung = new RungEntity();
            foreach (string instruction in instructions)
            {
                rung.InstructionLines.Add(new InstructionLineEntity { InstructionLine = instruction });
            }
            pou.RungEntities.Add(rung);
            return pou;
        }

        private static SubReport Section(ReportViewController controller, string factoryId)
        {
            // Searches the whole section tree in order, so a nested section is found as well.
            // First throws if no section has that factory id, which fails the test.
            return Flatten(controller.ReportConfiguration.SubReports).First(s => s.FactoryId == factoryId);
        }

        private static IEnumerable<SubReport> Flatten(IEnumerable<SubReport> subReports)
        {
            // Depth-first and parent before children. A null list, at the top or in any child,
            // counts as empty. For a Title section with one child, the result is the Title, then
            // the child.
            return (subReports ?? new List<SubReport>()).SelectMany(s => new[] { s }.Concat(Flatten(s.Children)));
        }

        [Fact]
        public void ReportOfTheProjectIsWrittenOutWithItsSectionsAndData()
        {
            ProjectDescriptor project = OpenProjectWithPous();
            var controller = new ReportViewController();
            foreach (string wpfSection in new[] { "BillOfMaterial", "Pous", "Pids" })
            {
                // Each section named in the loop is switched off, so the export leaves it out.
                project.ReportConfiguration.SubReportConfigurations.Add(new SubReportConfiguration { Id = Section(controller, wpfSection).Guid, IsSelected = false });
            }
            // With PrintOnlyUsedData off, the symbols section prints every entry and not only
            // those the program uses.
            project.ReportConfiguration.SubReportConfigurations.Add(new SubReportConfiguration { Id = Section(controller, "Symbols").Guid, PrintOnlyUsedData = false });
            project.ReportConfiguration.SubReportConfigurations.Add(new SubReportConfiguration { Id = new Guid("7B55F90C-731B-4864-9070-5B98F205D99E"), PrintOnlyUsedData = false });
            string path = Path.GetTempFileName();
            try
            {
                controller.ExportReport(path);

                string[] lines = File.ReadAllLines(path);
                // %I0.13 and %QWE0 appear in neither POU, so finding them shows the full table was
                // printed.
                Assert.Contains(lines, l => l.Contains("%Q0.0") && l.Contains("Motor"));
                Assert.Contains(lines, l => l.Contains("%I0.13"));
                Assert.Contains(lines, l => l.Contains("%QWE0"));
                Assert.Contains(lines, l => l.StartsWith("Start |"));
                Assert.Contains(lines, l => l.StartsWith("Stop |"));
                // Requires a line that is exactly "Symbols" before a line that is exactly
                // "SYMBOLS". If either line is missing, IndexOf gives -1 and the range check
                // fails.
                Assert.InRange(Array.IndexOf(lines, "Symbols"), 0, Array.IndexOf(lines, "SYMBOLS") - 1);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void RepositoryGivesWhatTheProjectHolds()
        {
            ProjectDescriptor project = OpenProjectWithPous();
            var symbols = Guid.NewGuid();
            // The id is new, so only this configuration applies to the symbols query below. It
            // asks for every symbol, used or not.
            project.ReportConfiguration.SubReportConfigurations.Add(new SubReportConfiguration { Id = symbols, PrintOnlyUsedData = false });
            project.ReportConfiguration.SubReportConfigurations.Add(new SubReportConfiguration { Id = new Guid("7B55F90C-731B-4864-9070-5B98F205D99E"), PrintOnlyUsedData = false });
            // The timer is added to the loaded project, because the one returned is the current
            // project.
            project.SoftwareConfiguration.Timers.Add(new TimerTM { Address = "%TM0" });
            IReportRepository repository = new ReportRepositoryBase();

            // The POUs come back in the order they were added.
            Assert.Equal(new[] { "Start", "Stop" }, repository.GetMasterPOUsData().Select(p => p.Name).ToArray());
            // This is the second line of Start's only rung.
            Assert.Equal("ST %Q0.0", ((IlLadderPou)repository.GetMasterPOUsData().First()).RungEntities[0].InstructionLines[1].InstructionLine);
            // Each timer row is read through its Address column.
            Assert.Contains(repository.GetTimersData(Guid.Empty).ToValues(), row => "%TM0".Equals(((ReportPlcObjectData)row).GetValue("Address")));
            Assert.Contains(repository.GetSymbolsData(symbols), s => s.Address == "%Q0.0" && s.Symbol == "Motor");
            // The default controller's CPU is expected to report 14 digital inputs.
            Assert.Equal(14, repository.GetDigitalInputFrom(ReportProjectPlc()).Count());
            Assert.NotEmpty(repository.GetSubReportElement("PLC"));
            Assert.NotNull(repository.GetMemoryConsumption());
        }

        private static JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities.DeviceObject ReportProjectPlc()
        {
            return SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu;
        }

        [Fact]
        public void ChosenSectionsAndPrintOnlyUsedDataDecideWhatIsPrinted()
        {
            ProjectDescriptor project = OpenProjectWithPous();
            var controller = new ReportViewController();
            SubReport bom = Section(controller, "BillOfMaterial");
            SubReport symbols = Section(controller, "Symbols");
            project.ReportConfiguration.SubReportConfigurations.Add(new SubReportConfiguration { Id = bom.Guid, IsSelected = false });
            // This configuration leaves IsSelected and PrintOnlyUsedData at their defaults.
            var usedOnly = new SubReportConfiguration { Id = symbols.Guid };
            project.ReportConfiguration.SubReportConfigurations.Add(usedOnly);
            IReportRepository repository = new ReportRepositoryBase();

            Assert.False(controller.IsSelected(bom));
            // Only the bill of material was switched off, so a configuration with IsSelected unset
            // still counts as selected.
            Assert.True(controller.IsSelected(symbols));
            Assert.DoesNotContain(repository.GetSymbolsData(symbols.Guid), s => s.Symbol == "Motor");
            // The same configuration object, already in the project's list, is changed here. The
            // next query picks the change up, so the repository reads the configuration on each
            // call.
            usedOnly.PrintOnlyUsedData = false;
            Assert.Contains(repository.GetSymbolsData(symbols.Guid), s => s.Symbol == "Motor");
        }

        [Fact]
        public void TitleThatHidesWhenEmptyIsLeftOutWithoutSections()
        {
            ProjectDescriptor project = TestProject.Open();
            var controller = new ReportViewController();
            // Two Title sections that hide when empty, each with one Behavior child. The XML
            // declares no factories.
            const string xml = "<ReportConfiguration><SubReports>"
                + "<SubReport guid='00000000-0000-0000-0000-000000000001' factoryId='Title' defaultTitle='Alpha' hideWhenEmpty='true'><Children>"
                + "<SubReport guid='00000000-0000-0000-0000-000000000002' factoryId='Behavior' defaultTitle='Behavior' /></Children></SubReport>"
                + "<SubReport guid='00000000-0000-0000-0000-000000000003' factoryId='Title' defaultTitle='Omega' hideWhenEmpty='true'><Children>"
                + "<SubReport guid='00000000-0000-0000-0000-000000000004' factoryId='Behavior' defaultTitle='Behavior' /></Children></SubReport>"
                + "</SubReports></ReportConfiguration>";
            Controllers.ModuleReport.ReportConfiguration configuration = ReportViewController.LoadConfiguration(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)));
            // The factories come from the controller's default configuration, because the loaded
            // XML has none.
            configuration.Factories = controller.ReportConfiguration.Factories;
            controller.ReportConfiguration = configuration;
            // Only Alpha's child is switched off. Alpha then has nothing to print under it and is
            // left out, while Omega keeps its child and is printed.
            project.ReportConfiguration.SubReportConfigurations.Add(new SubReportConfiguration { Id = new Guid("00000000-0000-0000-0000-000000000002"), IsSelected = false });
            string path = Path.GetTempFileName();
            try
            {
                controller.ExportReport(path);

                // The text is compared in upper case, so the check holds whatever casing the
                // sections print titles in.
                string text = File.ReadAllText(path).ToUpperInvariant();
                Assert.True(configuration.SubReports[0].HideWhenEmpty);
                Assert.DoesNotContain("ALPHA", text);
                Assert.Contains("OMEGA", text);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void TitleWhoseKeyHasNoResourceIsPrintedWithItsDefaultTitle()
        {
            TestProject.Open();
            var controller = new ReportViewController();
            const string factories = "JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories.";
            // Three sections, one for each of three title factories. All use a key with no
            // resource and each has its own default title, so every title in the output must be
            // that default.
            const string xml = "<ReportConfiguration><SubReports>"
                + "<SubReport guid='00000000-0000-0000-0000-000000000011' factoryId='Title' keyName='NoSuchTitleKey' defaultTitle='Alpha' />"
                + "<SubReport guid='00000000-0000-0000-0000-000000000012' factoryId='NotTitleCase' keyName='NoSuchTitleKey' defaultTitle='Beta' />"
                + "<SubReport guid='00000000-0000-0000-0000-000000000013' factoryId='TitleCaseNoPageBreak' keyName='NoSuchTitleKey' defaultTitle='Gamma' />"
                + "</SubReports><Factories>"
                + "<Factory id='Title' typeName='" + factories + "ReportTitleFactory' />"
                + "<Factory id='NotTitleCase' typeName='" + factories + "ReportNotTitleCaseFactory' />"
                + "<Factory id='TitleCaseNoPageBreak' typeName='" + factories + "ReportTitleCaseNoPageBreakFactory' />"
                + "</Factories></ReportConfiguration>";
            controller.ReportConfiguration = ReportViewController.LoadConfiguration(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)));
            string path = Path.GetTempFileName();
            try
            {
                controller.ExportReport(path);

                string text = File.ReadAllText(path).ToUpperInvariant();
                Assert.Contains("ALPHA", text);
                Assert.Contains("BETA", text);
                Assert.Contains("GAMMA", text);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
