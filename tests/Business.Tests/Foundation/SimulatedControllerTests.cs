using System;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using Stubs.CodeGenerator;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Foundation
{
    [Collection("Program")]
    public class SimulatedControllerTests
    {
        private static ProjectDescriptor NewProject(params string[] instructions)
        {
            var project = new ProjectDescriptor("Downloaded", false) { ManagementLevel = ManagementLevel.ManagementLevel100 };
            project.HardwareConfiguration.Plc.Cpu = new CpuDeviceObject { Reference = "TM221CE24T" };
            var pou = new IlLadderPou("Main");
            var rung = new RungEntity();
            foreach (string instruction in instructions)
            {
                rung.InstructionLines.Add(new InstructionLineEntity { InstructionLine = instruction });
            }
            pou.RungEntities.Add(rung);
            project.SoftwareConfiguration.MastPous.Add(pou);
            return project;
        }

        [Fact]
        public void DownloadedApplicationComesBackOnUpload()
        {
            IAsyncCodeGeneratorService plc = new SimulatedCodeGeneratorService(1000, 65536);
            ProjectDescriptor project = NewProject("LD %I0.0", "ST %Q0.0");

            Assert.True(plc.EndOpenProject(plc.BeginOpenProject(project, new Version(1, 0), null, null)).Success);
            Assert.True(plc.EndSetCodeIl(plc.BeginSetCodeIl(project, null, null, null)).Success);
            Assert.True(plc.EndCompileProject(plc.BeginCompileProject(project, null, null, null, null)).Success);
            Assert.True(plc.EndSetUsbConnection(plc.BeginSetUsbConnection(project, "USB", "1000", "1", null, null, null)).Success);
            Assert.True(plc.EndConnect(plc.BeginConnect(null, null, null)).Success);
            Assert.True(plc.EndPcToPlcTransfert(plc.BeginPcToPlcTransfert(project, null, null, null)).Success);

            ActionResult upload = plc.EndPlcToPcTransfert(plc.BeginPlcToPcTransfert(ManagementLevel.ManagementLevel100, null, null, null));

            var uploaded = (ProjectDescriptor)upload.Result;
            Assert.Equal("Downloaded", uploaded.Name);
            Assert.Equal("ST %Q0.0", ((IlLadderPou)uploaded.SoftwareConfiguration.MastPous[0]).RungEntities[0].InstructionLines[1].InstructionLine);
        }

        [Fact]
        public void WrongIlIsReportedAndNothingIsDownloaded()
        {
            IAsyncCodeGeneratorService plc = new SimulatedCodeGeneratorService(1000, 65536);
            ProjectDescriptor project = NewProject("LD %I0.0", "JMP %L9");
            plc.EndOpenProject(plc.BeginOpenProject(project, new Version(1, 0), null, null));

            ActionResult code = plc.EndSetCodeIl(plc.BeginSetCodeIl(project, null, null, null));
            plc.EndSetUsbConnection(plc.BeginSetUsbConnection(project, "USB", "1000", "1", null, null, null));
            plc.EndConnect(plc.BeginConnect(null, null, null));

            Assert.False(code.Success);
            Assert.NotEmpty(code.CompilationErrors);
            Assert.False(plc.EndPcToPlcTransfert(plc.BeginPcToPlcTransfert(project, null, null, null)).Success);
        }
    }
}
