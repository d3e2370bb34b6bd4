/*
 * Tests what replacing one expansion module with another reports and carries over. Both modules
 * are built from their references, ModuleExtensionChanging compares them in Analyze, and
 * ApplyConversion copies symbols and comments to the channels the new module still has.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Services.EnvironmentServices.Changes;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Hardware
{
    /// <summary>
    /// Shares the "Program" collection, so xUnit runs these tests one after another with the other
    /// classes in that collection rather than in parallel.
    /// </summary>
    [Collection("Program")]
    public class ModuleReplacementTests
    {
        private static ModuleExtensionObject Module(string reference)
        {
            var module = new ModuleExtensionObject { Reference = reference };
            PlcHelper.AddIoIfNecessary(module, 0, 1, 0, true, true);
            return module;
        }

        [Fact]
        public void SmallerModuleKeepsTheSymbolsOfTheInputsItStillHas()
        {
            using (Hw.SuspendValidation())
            {
                TestProject.Open();
                ModuleExtensionObject previous = Module("TM3TI8T");
                // Channel 2 exists on both modules, but channel 6 exists only on the previous one.
                // The replacement has four inputs (indices 0 to 3), so that comment has nowhere to
                // go and SymbolOrCommentLost becomes true.
                previous.AnalogInputs[2].Symbol = "TANK_TEMP";
                previous.AnalogInputs[6].Comment = "Spare";
                ModuleExtensionObject replacement = Module("TM3AI4");

                var changing = new ModuleExtensionChanging(previous, replacement);
                changing.Analyze();
                changing.ApplyConversion(ConversionType.SymbolAndComment);

                Assert.True(changing.SymbolOrCommentLost);
                Assert.Equal("%IW1.2", replacement.AnalogInputs[2].Address);
                Assert.Equal("TANK_TEMP", replacement.AnalogInputs[2].Symbol);
                Assert.Equal(4, replacement.AnalogInputs.Count);
            }
        }

        [Fact]
        public void TemperatureModuleInPlaceOfAnAnalogModuleWarnsThatTheChannelTypesAreLost()
        {
            using (Hw.SuspendValidation())
            {
                TestProject.Open();
                ModuleExtensionObject previous = Module("TM3AI4");
                ModuleExtensionObject replacement = Module("TM3TI8T");

                var changing = new ModuleExtensionChanging(previous, replacement);
                // Analyze alone sets ConfigurationLost; no conversion is applied before the check.
                changing.Analyze();

                Assert.True(changing.ConfigurationLost);
            }
        }
    }
}
