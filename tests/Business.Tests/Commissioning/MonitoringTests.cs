/*
 * Runs live monitoring end to end against the simulated controller. Monitor builds the two-rung
 * project and validates the second rung so its lines get monitored objects. It then connects,
 * downloads with metadata, starts the controller, writes the starting values online and forces
 * %I0.0 true. After that it sets the context flags and gives the watch list and the shown rung to
 * WatchListHelper before running the test's check. Its finally stops monitoring, clears the flags,
 * initializes the controller and disconnects. Values arrive through polling, so the tests wait
 * with Commissioning.WaitFor and read the simulator's memory to see what monitoring wrote.
 */
using System;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Monitoring;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Commissioning
{
    /// <summary>
    /// Live monitoring against the running simulated controller: a project of two rungs (LD %I0.0 / ST %M1;
    /// LD %M1 / AND %I0.1 / ST %Q0.0), symbols PumpOn = %M1 and TankLevel = %MW7, downloaded with its metadata and
    /// run; then the steps of the connection controller's handler (context flags, StartWatchList, MonitorTab) and
    /// of the views that show the watch list and the rungs (their expressions handed to the watch list helper).
    /// </summary>
    [Collection("Program")]
    public class MonitoringTests
    {
        [Fact]
        public void WatchListShowsTheControllersValuesAndFollowsAChange()
        {
            Monitor((watchList, rung) =>
            {
                // Each entry is the runtime value, a slash and the force state as a number. %M1 is
                // 1 and %MW7 is 1234, as Monitor wrote them. %I0.0 is 1 with force 1, because
                // Monitor forced it true. %I0.1 is 0 and not forced.
                Commissioning.WaitFor(() => string.Join(" ", new[] { "%M1", "%MW7", "%I0.0", "%I0.1" }.Select(a => Item(watchList, a).BaseObject.GetRuntimeValue() + "/" + (int)Item(watchList, a).Force)) == "1/0 1234/0 1/1 0/0");

                Write("%MW7", "-5");
                // A write made outside the list still shows in it, so the list follows the
                // controller and not only its own writes.
                Commissioning.WaitFor(() => Equals(Item(watchList, "%MW7").BaseObject.GetRuntimeValue(), "-5"));
            });
        }

        [Fact]
        public void ValueWrittenFromTheWatchListReachesTheController()
        {
            Monitor((watchList, rung) =>
            {
                var tankLevel = (MemoryWord)Item(watchList, "%MW7").BaseObject;
                Commissioning.WaitFor(() => tankLevel.Value == 1234 && Item(watchList, "%MW7").CanEdit); // valid once the read is through

                // Assigning the monitored object's value sends it to the controller; the wait
                // reads the simulator's memory until it holds 321.
                tankLevel.Value = 321;

                Commissioning.WaitFor(() => Commissioning.Plc.Controller.Read("%MW7") == "321");
            });
        }

        [Fact]
        public void ValueReadGoesBackToNoWriteAndLeavesTheProjectClean()
        {
            Monitor((watchList, rung) =>
            {
                var tankLevel = (MemoryWord)Item(watchList, "%MW7").BaseObject;
                Commissioning.WaitFor(() => tankLevel.Value == 1234 && ((MemoryBit)Item(watchList, "%M1").BaseObject).Value == true);
                ProjectDescriptor project = SoMachineBasicContext.Instance.CurrentProject;
                // Marks the project clean, so any dirty flag seen later must come from the
                // monitored reads.
                project.SetDeepClean();

                // Written as the list never writes it: a value read and sent back would leave "2222" in the controller.
                Write("%MW7", "+2222");
                Commissioning.WaitFor(() => tankLevel.Value == 2222);
                Write("%M1", "0");
                Commissioning.WaitFor(() => ((MemoryBit)Item(watchList, "%M1").BaseObject).Value == false);

                // The controller still holds the exact text that was written, sign included, so no
                // read value was sent back.
                Assert.Equal("+2222", Commissioning.Plc.Controller.Read("%MW7"));
                // Reads that update the project's objects must not mark the project dirty.
                Assert.False(project.IsDeepDirty());
            });
        }

        [Fact]
        public void InputForcedFromTheWatchListIsForcedInTheController()
        {
            Monitor((watchList, rung) =>
            {
                WatchListItemViewModel input = Item(watchList, "%I0.1");
                Commissioning.WaitFor(() => ((DiscretInput)input.BaseObject).Value == false);
                // Checked once the first read is in, before a force is attempted.
                Assert.True(input.CanForce);

                // Setting Force on the item is what sends the force to the controller.
                input.Force = ForceIoEnum.ForceTrue;

                Commissioning.WaitFor(() => Commissioning.Plc.Controller.Read("%I0.1") == "1;1");
                Commissioning.WaitFor(() => ((DiscretInput)input.BaseObject).Value == true);
                Assert.Equal(ForceIoEnum.ForceTrue, input.Force);
            });
        }

        [Fact]
        public void RungShowsTheOutputsLiveState()
        {
            Monitor((watchList, rung) =>
            {
                // The rung's monitored objects come from the validation in Monitor; Single fails
                // if %Q0.0 is found on no line or on more than one.
                var output = rung.InstructionLines.SelectMany(l => l.MonitoredObjects).Single(m => m.Expression == "%Q0.0");
                Commissioning.WaitFor(() => ((DiscretOutput)output.BaseObject).Value == true);

                Write("%Q0.0", "0");
                Commissioning.WaitFor(() => ((DiscretOutput)output.BaseObject).Value == false);
            });
        }

        [Fact]
        public void ScanFiguresAndIpAddressAreTheControllers()
        {
            Monitor((watchList, rung) =>
            {
                // Monitor wrote %SW30/%SW70 = 3/250, %SW31/%SW71 = 4/100 and %SW32/%SW72 = 2/900.
                // The asserts pair these with current 3250, max 4100 and min 2900, in the order
                // min, current, max.
                Assert.Equal(new[] { 2900, 3250, 4100 }, new[] { PlcStatusHelper.GetScanMin(), PlcStatusHelper.GetScanCurrent(), PlcStatusHelper.GetScanMax() });
                // This must be the address that Commissioning.Connect gave the simulator's
                // Ethernet link.
                Assert.Equal("192.0.2.10", PlcStatusHelper.GetIpAddressFromPlc());
            });
        }

        [Fact]
        public void OtherObjectKindsShowTheControllersValuesAndTypedOnesReachIt()
        {
            Monitor((watchList, rung) =>
            {
                lock (Commissioning.Plc.Controller.SyncRoot)
                {
                    Commissioning.Plc.Controller.Memory["%IW0.0"] = "512"; // an input isn't written online
                }

                // A user function with one float input parameter; its IL body assigns that
                // parameter to %MF5.
                var function = new UserFunctionPou("Scale") { LanguageType = LanguageType.InstructionList, ColumnCount = 11 };
                function.UserFunctionObjects.Add(new UserFunctionFloatObject { Type = UserFunctionObjectType.Input, DisplayedAddress = "%PARAM0" });
                var body = new RungEntity { IsLadderSelected = false };
                body.InstructionLines.Add(new InstructionLineEntity { InstructionLine = "LD 1" });
                body.InstructionLines.Add(new InstructionLineEntity { InstructionLine = "[%MF5 := %PARAM0]" });
                function.RungEntities.Add(body);
                var workspace = TestStart.Container.GetInstance<IProgramWorkspaceController>();
                // Adding the function through the workspace gives an editor controller whose rung
                // can be validated like the program's.
                IlLadderController editor = workspace.GetPouController(workspace.AddUserFunctionPou(function, LanguageType.InstructionList, -1));
                var validation = TestStart.Container.GetInstance<IProgramValidationService>();
                // Validation runs only while suspension is lifted, so it is lifted for these lines
                // and then restored at once.
                validation.UserSuspendValidation = false;
                editor.Rungs.Single().InstructionLines.ToList().ForEach(line => validation.ValidateInstruction(editor.Rungs.Single(), line));
                validation.UserSuspendValidation = true;
                validation.ComputeUdfCompilatorAddress(SoMachineBasicContext.Instance.CurrentProject, false); // as the connection's compile check does
                // 1069547520 is 16320 × 65536, the same float as %MW10/%MW11 = 0/16320, written
                // here as one 32-bit value at the parameter's compiled address.
                Write(function.Parameters.Single().CompiledAddress, "1069547520"); // the bits of 1.5
                // No rung ids are passed here, whereas Monitor passes the id of the POU's first
                // rung.
                WatchListHelper.Instance.DynamicallyAddItemsToScanList(workspace.GetIlLadderControllerDescriptors(editor, new Guid[0]).ToList(), false);
                var parameter = editor.Rungs.Single().InstructionLines.SelectMany(l => l.MonitoredObjects).Single(m => m.BaseObject is UserFunctionObject);

                // %MD20 reads 65541, which is 5 + 1 × 65536 from %MW20/%MW21 = 5/1. %MF10 reads
                // 1.5 from %MW10/%MW11 = 0/16320. %IW0.0 reads 512, as set above. The parameter
                // reads 1.5, as written to its address.
                Commissioning.WaitFor(() => string.Join(" ", new[] { "%MD20", "%MF10", "%IW0.0" }.Select(a => Item(watchList, a).BaseObject.GetRuntimeValue())) + " " + parameter.BaseObject.GetRuntimeValue() == "65541 1.5 512 1.5");

                ((MemoryDoubleWord)Item(watchList, "%MD20").BaseObject).Value = 7;
                ((MemoryFloat)Item(watchList, "%MF10").BaseObject).Value = 2.5f;

                // Writing 7 to %MD20 puts 7 in %MW20 and 0 in %MW21. The float 2.5 is 0x40200000,
                // so %MW10 gets 0 and %MW11 gets 0x4020 = 16416. The low word goes to the lower
                // address, as in the starting values.
                Commissioning.WaitFor(() => string.Join(" ", new[] { "%MW20", "%MW21", "%MW10", "%MW11" }.Select(Commissioning.Plc.Controller.Read)) == "7 0 0 16416");
            }, "%MD20", "%MF10", "%IW0.0");
        }

        /// <summary>
        /// Makes the project and the running controller (%M1 = 1, %MW7 = 1234, %Q0.0 = 1, %MW20/%MW21 = 5/1, %MW10/%MW11 =
        /// 0/16320 (the bits of 1.5), %I0.0 forced, scan times 2.9/3.25/4.1 ms), starts monitoring the program with a watch
        /// list of PumpOn, TankLevel, %I0.0, %I0.1 and <paramref name="expressions"/> and the second rung shown, runs
        /// <paramref name="check"/>, and stops, resets the controller (no I/O left forced) and disconnects.
        /// </summary>
        private static void Monitor(Action<WatchListController, RungController> check, params string[] expressions)
        {
            // The first rung comes from OpenProject; the second, added below in IL, is the rung
            // that is shown and passed to the checks.
            ProjectDescriptor project = Commissioning.OpenProject("LD %I0.0", "ST %M1");
            var pou = (IlLadderPou)project.SoftwareConfiguration.MastPous.Last();
            var second = new RungEntity { IsLadderSelected = false };
            foreach (string line in new[] { "LD %M1", "AND %I0.1", "ST %Q0.0" })
            {
                second.InstructionLines.Add(new InstructionLineEntity { InstructionLine = line });
            }
            pou.RungEntities.Add(second);
            // The symbols let the watch list be filled by name, while its items end up with the
            // addresses as expressions, which is what Item looks up.
            SoMachineBasicContext.Instance.PlcObjects.GetPlcObject("%M1").Symbol = "PumpOn";
            SoMachineBasicContext.Instance.PlcObjects.GetPlcObject("%MW7").Symbol = "TankLevel";
            var workspace = TestStart.Container.GetInstance<IProgramWorkspaceController>();
            IlLadderController pouController = workspace.GetPouController(pou);
            RungController rung = pouController.Rungs.Last();
            var validation = TestStart.Container.GetInstance<IProgramValidationService>();
            // Only the second rung's lines are validated, which gives them the monitored objects
            // the rung checks read; validation is then suspended again, as OpenProject left it.
            validation.UserSuspendValidation = false;
            foreach (InstructionLineViewModel line in rung.InstructionLines)
            {
                validation.ValidateInstruction(rung, line);
            }
            validation.UserSuspendValidation = true;

            Commissioning.Connect();
            IApplicationContext context = Commissioning.ApplicationContext;
            // Created before the try, so the finally can clean its expressions whatever fails.
            var watchLists = new WatchListController(false);
            try
            {
                IAsyncCodeGeneratorService plc = Commissioning.Plc;
                plc.EndSetCodeIl(plc.BeginSetCodeIl(project, null, null, null));
                plc.EndCompileProject(plc.BeginCompileProject(project, MetadatasHelper.BuildMetadata(project), null, null, null));
                Assert.True(plc.EndPcToPlcTransfert(plc.BeginPcToPlcTransfert(project, null, null, null)).Success);
                // The starting values are written only once the controller is running.
                Assert.True(Commissioning.Plc.Controller.Run());
                // Each entry is an address and a value split at '='; the %SW pairs set the scan
                // figures that ScanFiguresAndIpAddressAreTheControllers expects.
                foreach (var word in new[] { "%M1=1", "%MW7=1234", "%Q0.0=1", "%MW20=5", "%MW21=1", "%MW10=0", "%MW11=16320", "%SW30=3", "%SW70=250", "%SW31=4", "%SW71=100", "%SW32=2", "%SW72=900" })
                {
                    Write(word.Split('=')[0], word.Split('=')[1]);
                }
                // With %I0.0 forced true, the first rung keeps storing 1 into %M1 while the
                // controller runs.
                Assert.True(plc.EndForceOnlineIo(plc.BeginForceOnlineIo(ForceIoEnum.ForceTrue, "%I0.0", null, null)).Success);
                Commissioning.Poll();

                watchLists.AddWatchlistExecute();
                foreach (string expression in new[] { "PumpOn", "TankLevel", "%I0.0", "%I0.1" }.Concat(expressions))
                {
                    watchLists.AddNewObjectToWatchListCommandExecute(expression);
                }
                // The flags are set before StartWatchList, which is passed IsSyncWithPlc.
                context.IsConnected = true;
                context.IsSyncWithPlc = true;
                context.IsRunning = true;
                WatchListHelper.Instance.StartWatchList(context.IsSyncWithPlc);
                WatchListHelper.Instance.MonitorTab(ApplicationTab.Program, true);
                WatchListHelper.Instance.DynamicallyAddAnimationTableObjects(watchLists, watchLists.SelectedWatchList.WatchListItemsViewModel.Select(i => i.Expression).ToList());
                // The POU's controller is passed together with the id of its first rung only.
                WatchListHelper.Instance.DynamicallyAddItemsToScanList(workspace.GetIlLadderControllerDescriptors(pouController, new[] { pouController.Rungs.First().Entity.Id }).ToList(), false);

                check(watchLists, rung);
            }
            finally
            {
                // Teardown undoes the setup in reverse: monitoring stops and the expressions are
                // cleaned before the flags are cleared and the controller is initialized and
                // disconnected.
                WatchListHelper.Instance.StopWatchList();
                WatchListHelper.Instance.CleanWatchlistExpressions(watchLists);
                context.IsRunning = false;
                context.IsSyncWithPlc = false;
                context.IsConnected = false;
                Commissioning.Plc.EndInitializePlc(Commissioning.Plc.BeginInitializePlc(false, null, null));
                Commissioning.Disconnect();
            }
        }

        private static WatchListItemViewModel Item(WatchListController watchLists, string address)
        {
            // Single fails if the address is missing from the selected list or is listed twice.
            return watchLists.SelectedWatchList.WatchListItemsViewModel.Single(i => i.Expression == address);
        }

        private static void Write(string address, string value)
        {
            IAsyncCodeGeneratorService plc = Commissioning.Plc;
            // Every write must succeed; a failed write stops the test at this assert.
            Assert.True(plc.EndWriteObjectOnline(plc.BeginWriteObjectOnline(address, value, null, null)).Success);
        }
    }
}
