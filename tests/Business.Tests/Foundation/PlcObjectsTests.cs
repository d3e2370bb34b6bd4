/*
 * Covers symbol bookkeeping and project change tracking. The first test seeds two memory words,
 * binds a symbol to one and checks that it resolves both ways and is refused for a second address.
 * The second test checks that a project reports itself deep-dirty after edits and clean again
 * after SetDeepClean.
 */
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Foundation
{
    [Collection("Program")]
    public class PlcObjectsTests
    {
        [Fact]
        public void SymbolFindsItsAddressAndIsRefusedOnASecondAddress()
        {
            var context = TestStart.Container.GetInstance<ISoMachineBasicContext>();
            // The two words are added in the prepare callback so that %MW0 and %MW1 exist in the
            // project the context is asked about.
            TestProject.Open(prepare: project =>
            {
                project.SoftwareConfiguration.MemoryWords.Add(new MemoryWord { Address = "%MW0", Index = 0 });
                project.SoftwareConfiguration.MemoryWords.Add(new MemoryWord { Address = "%MW1", Index = 1 });
            });

            Assert.True(context.PlcObjects.Associate("%MW0", "Speed", "line speed"));
            Assert.Equal("%MW0", context.PlcObjects.GetAddress("Speed"));
            // Looking the object up by symbol must return the same instance as looking it up by
            // address.
            Assert.Same(context.PlcObjects.GetPlcObject("%MW0"), context.PlcObjects.GetPlcObject("Speed", false, true));
            // "Speed" already belongs to %MW0, so binding it to %MW1 returns false and leaves %MW1
            // without a symbol; the ?? accepts either null or empty.
            Assert.False(context.PlcObjects.Associate("%MW1", "Speed", null));
            Assert.Equal(string.Empty, context.PlcObjects.GetSymbol("%MW1") ?? string.Empty);
        }

        [Fact]
        public void ProjectIsDirtyAfterAChangeUntilCleaned()
        {
            var project = new ProjectDescriptor("Dirty", false);
            // Cleaning first sets the baseline, so only the add and the comment edit below count
            // as changes.
            project.SetDeepClean();

            project.SoftwareConfiguration.MemoryWords.Add(new MemoryWord { Address = "%MW5", Index = 5 });
            project.SoftwareConfiguration.MemoryWords[0].Comment = "changed";

            Assert.True(project.IsDeepDirty());
            project.SetDeepClean();
            Assert.False(project.IsDeepDirty());
        }
    }
}
