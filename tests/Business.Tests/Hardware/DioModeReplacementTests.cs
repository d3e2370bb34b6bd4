/*
 * Checks what replacing a digital I/O module does to its functional mode and holdup time. If the
 * new module supports the mode, Input and a holdup of 50 carry over; if it does not, the mode
 * becomes NPNOrPNPSource, the holdup 0, and the change reports the configuration as lost.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Services.EnvironmentServices.Changes;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Hardware
{
    [Collection("Program")]
    public class DioModeReplacementTests
    {
        /// <summary>
        /// Replaces a TM3DI16 set to Input with holdup 50 by a TM3DQ16T whose mode support is the
        /// argument. It runs Analyze and then only the configuration conversion, and returns the
        /// replacement because the conversion writes into it. ConfigurationLost must be the exact
        /// opposite of the support flag.
        /// </summary>
        private static ModuleExtensionObject Replace(bool newSupportsDioMode)
        {
            var previous = new ModuleExtensionObject { Reference = "TM3DI16", SupportDioFunctionalMode = true, DIOFunctionalMode = DIOFunctionalMode.Input, HoldupTime = 50 };
            var replacement = new ModuleExtensionObject { Reference = "TM3DQ16T", SupportDioFunctionalMode = newSupportsDioMode };
            var changing = new ModuleExtensionChanging(previous, replacement);
            changing.Analyze();
            changing.ApplyConversion(ConversionType.Configuration);
            Assert.Equal(!newSupportsDioMode, changing.ConfigurationLost);
            return replacement;
        }

        [Fact]
        public void ModuleWithDioModeKeepsModeAndHoldupTimeOnlyWhereSupported()
        {
            using (Hw.SuspendValidation())
            {
                TestProject.Open();
                ModuleExtensionObject kept = Replace(true);
                Assert.Equal(DIOFunctionalMode.Input, kept.DIOFunctionalMode);
                Assert.Equal(50, kept.HoldupTime);

                // The same previous settings, converted into a module without mode support, must
                // come out reset.
                ModuleExtensionObject dropped = Replace(false);
                Assert.Equal(DIOFunctionalMode.NPNOrPNPSource, dropped.DIOFunctionalMode);
                Assert.Equal(0, dropped.HoldupTime);
            }
        }
    }
}
