using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using Stubs.CodeGenerator;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Commissioning
{
    /// <summary>
    /// The project and the simulated controller of the commissioning tests.
    /// </summary>
    internal static class Commissioning
    {
        private static ConnectionDevicesController _devices;
        private static CommissioningView _view;

        /// <summary>
        /// The device list controller of the commissioning window (the connection controller creates it), with its view.
        /// </summary>
        public static ConnectionDevicesController Devices(out CommissioningView view)
        {
            if (_devices == null)
            {
                _view = new CommissioningView();
                _devices = new ConnectionDevicesController { AttachedView = _view };
            }
            _view.Messages.Clear();
            _view.SerialLineEdit = null;
            view = _view;
            return _devices;
        }

        /// <summary>
        /// The simulated controller the start registers.
        /// </summary>
        public static SimulatedCodeGeneratorService Plc
        {
            get { return (SimulatedCodeGeneratorService)TestStart.Container.GetInstance<IAsyncCodeGeneratorService>(); }
        }

        public static IApplicationContext ApplicationContext
        {
            get { return TestStart.Container.GetInstance<ISoMachineBasicContext>().ApplicationContext; }
        }

        /// <summary>
        /// Opens a new project of the latest level, as the new-project path makes it (TestProject.Open with the level
        /// MainController.NewProject sets), and adds, through the workspace, an IL POU whose rung holds <paramref name="instructions"/>.
        /// </summary>
        public static ProjectDescriptor OpenProject(params string[] instructions)
        {
            TestStart.Container.GetInstance<IProgramValidationService>().UserSuspendValidation = true;
            var context = (SoMachineBasicContext)TestStart.Container.GetInstance<ISoMachineBasicContext>();
            var opened = new ProjectDescriptor("Test", false);
            opened.ManagementLevel = TestStart.Container.GetInstance<IManagementLevelService>().GetManagementLevelMax();
            opened.HardwareConfiguration.Plc.Cpu.Reference = TestProject.DefaultCpu;
            PlcHelper.CheckCpu(TestProject.DefaultCpu, opened);
            PlcHelper.SetDefaultMasterTaskConfiguration(TestProject.DefaultCpu, opened);
            ProjectHelper.LoadWithCheckConsistency(opened, context);
            ProjectDescriptor project = context.CurrentProject;
            TestStart.Container.GetInstance<IProgramWorkspaceController>().AddNewMastPou(LanguageType.InstructionList);
            var pou = (IlLadderPou)project.SoftwareConfiguration.MastPous.Last();
            if (pou.RungEntities.Count == 0)
            {
                pou.RungEntities.Add(new RungEntity());
            }
            RungEntity rung = pou.RungEntities[0];
            rung.InstructionLines.Clear();
            foreach (string instruction in instructions)
            {
                rung.InstructionLines.Add(new InstructionLineEntity { InstructionLine = instruction });
            }
            return project;
        }

        /// <summary>
        /// Opens the current project in the simulated controller, links it over Ethernet and connects, as the
        /// connection controller's connect chain does; then polls it once.
        /// </summary>
        public static void Connect()
        {
            ProjectDescriptor project = TestStart.Container.GetInstance<ISoMachineBasicContext>().CurrentProject;
            IAsyncCodeGeneratorService plc = Plc;
            plc.EndOpenProject(plc.BeginOpenProject(project, new Version(1, 0), null, null));
            Assert.True(plc.EndSetEthernetConnection(plc.BeginSetEthernetConnection(project, "192.0.2.10", string.Empty, "3000", "20", null, null, null)).Success);
            Assert.True(plc.EndConnect(plc.BeginConnect(null, null, null)).Success);
            ConnectionPollingService.Instance.UpdateConnectedDevices(false, false);
        }

        /// <summary>
        /// Polls the simulated controller now, as the polling service does on its timer.
        /// </summary>
        public static void Poll()
        {
            ConnectionPollingService.Instance.UpdateConnectedDevices(false, false);
        }

        /// <summary>
        /// Disconnects the simulated controller and polls it once.
        /// </summary>
        public static void Disconnect()
        {
            Plc.EndDisconnectFromPlc(Plc.BeginDisconnectFromPlc(false, null, null));
            ConnectionPollingService.Instance.UpdateConnectedDevices(false, false);
        }

        /// <summary>
        /// Waits until <paramref name="condition"/> holds, at most 20 s.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(20))
            {
                Thread.Sleep(20);
            }
            Assert.True(condition(), "timed out");
        }
    }
}
