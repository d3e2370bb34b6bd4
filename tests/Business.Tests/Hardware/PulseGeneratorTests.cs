/*
 * Checks how a pulse train output of the Pto type reserves digital outputs. The first test builds
 * and disposes its own PulseTrainOutputIoProvider. The second test takes the shared provider from
 * IoProviderManager and unsubscribes it, then restores its mapping in finally so later tests find
 * it working.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Services.IoProvider;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Hardware
{
    [Collection("Program")]
    public class PulseGeneratorTests
    {
        [Fact]
        public void PtoIsGivenAndReservesTheOutputsOfItsMapping()
        {
            var plc = TestProject.Open().HardwareConfiguration.Plc;
            // Index 1 is the second pulse train output. Set as Pto, it is given %Q0.2 and %Q0.3,
            // and %Q0.2 records a %PTO1 usage while %Q0.0 stays unused; the report has two
            // entries.
            var pto = plc.Cpu.PulseTrainOutputs[1];
            pto.Type = PtoTypeEnum.Pto;

            using (var provider = new PulseTrainOutputIoProvider(plc))
            {
                var report = provider.BuildReport();
                provider.UpdateIoUsage();

                Assert.Equal(2, report.Count);
                Assert.Equal("%Q0.2", pto.PtoObject.OutputModeFirstOutput);
                Assert.Equal("%Q0.3", pto.PtoObject.OutputModeSecondOutput);
                Assert.Contains("%PTO1", plc.Cpu.DigitalOutputs.Single(o => o.Address == "%Q0.2").Usages);
                Assert.Empty(plc.Cpu.DigitalOutputs.Single(o => o.Address == "%Q0.0").Usages);
            }
        }

        [Fact]
        public void PtoOutputModeChangesWhileTheProviderHoldsNoMapping()
        {
            var plc = TestProject.Open().HardwareConfiguration.Plc;
            var pto = plc.Cpu.PulseTrainOutputs[1];
            pto.Type = PtoTypeEnum.Pto;
            // While the shared provider is unsubscribed it holds no mapping, so switching the
            // output mode to CWCCW leaves FirstReservedOutput null.
            var provider = (PulseTrainOutputIoProvider)IoProviderManager.Instance.GetIoProvider(typeof(PulseTrainOutput));
            provider.UnSubscribeAssignableIo();
            try
            {
                var advanced = new PulseGeneratorAdvancedViewModel(pto, plc.Cpu.TechnicalConfiguration);
                advanced.PtoViewModel.OutputMode = PtoOutputMode.CWCCW;

                Assert.Null(advanced.PtoViewModel.FirstReservedOutput);
                advanced.UnsubscribeEvent();
            }
            finally
            {
                provider.UpdateIoMapping();
            }
        }
    }
}
