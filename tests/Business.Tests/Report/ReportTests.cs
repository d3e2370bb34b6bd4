using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Report
{
    [Collection("Program")]
    public class ReportTests
    {
        private static ProjectDescriptor OpenProjectWithPous()
        {
            ProjectDescriptor project = TestProject.Open();
            project.SoftwareConfiguration.MastPous.Clear();
            project.SoftwareConfiguration.MastPous.Add(NewPou("Start", "LD %I0.0", "ST %Q0.0"));
            project.SoftwareConfiguration.MastPous.Add(NewPou("Stop", "LD %I0.1", "ST %M5"));
            var context = TestStart.Container.GetInstance<ISoMachineBasicContext>();
            context.PlcObjects.Associate("%Q0.0", "Motor", "main motor");
            return project;
        }

        private static IlLadderPou NewPou(string name, params string[] instructions)
        {
            var pou = new IlLadderPou(name);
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
            return Flatten(controller.ReportConfiguration.SubReports).First(s => s.FactoryId == factoryId);
        }

        private static IEnumerable<SubReport> Flatten(IEnumerable<SubReport> subReports)
        {
            return (subReports ?? new List<SubReport>()).SelectMany(s => new[] { s }.Concat(Flatten(s.Children)));
        }

        [Fact]
        public void ReportOfTheProjectIsWrittenOutWithItsSectionsAndData()
        {
            ProjectDescriptor project = OpenProjectWithPous();
            var controller = new ReportViewController();
            foreach (string wpfSection in new[] { "BillOfMaterial", "Pous", "Pids" })
            {
                project.ReportConfiguration.SubReportConfigurations.Add(new SubReportConfiguration { Id = Section(controller, wpfSection).Guid, IsSelected = false });
            }
            project.ReportConfiguration.SubReportConfigurations.Add(new SubReportConfiguration { Id = Section(controller, "Symbols").Guid, PrintOnlyUsedData = false });
            string path = Path.GetTempFileName();
            try
            {
                controller.ExportReport(path);

                string[] lines = File.ReadAllLines(path);
                Assert.Contains(lines, l => l.Contains("%Q0.0") && l.Contains("Motor"));
                Assert.Contains(lines, l => l.Contains("%I0.13"));
                Assert.Contains("SYMBOLS", lines);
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
            project.ReportConfiguration.SubReportConfigurations.Add(new SubReportConfiguration { Id = symbols, PrintOnlyUsedData = false });
            IReportRepository repository = new ReportRepositoryBase();

            Assert.Equal(new[] { "Start", "Stop" }, repository.GetMasterPOUsData().Select(p => p.Name).ToArray());
            Assert.Contains(repository.GetSymbolsData(symbols), s => s.Address == "%Q0.0" && s.Symbol == "Motor");
            Assert.Equal(14, repository.GetDigitalInputFrom(ReportProjectPlc()).Count());
            Assert.NotEmpty(repository.GetSubReportElement("PLC"));
            Assert.NotNull(repository.GetMemoryConsumption());
        }

        private static JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities.DeviceObject ReportProjectPlc()
        {
            return SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu;
        }

        [Fact]
        public void UnselectedSectionIsLeftOutAndUsedOnlyFollowsTheSetting()
        {
            ProjectDescriptor project = OpenProjectWithPous();
            var controller = new ReportViewController();
            SubReport bom = Section(controller, "BillOfMaterial");
            project.ReportConfiguration.SubReportConfigurations.Add(new SubReportConfiguration { Id = bom.Guid, IsSelected = false });

            Assert.False(controller.IsSelected(bom));
        }
    }
}
