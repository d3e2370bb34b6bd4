/*
 * Queries the catalogue service from the test container. The controller named by the default-CPU
 * app setting must be a CPU with the asserted input, output, Ethernet and extension-slot
 * characteristics, and must be in the CPU list. An unknown reference yields null. A second test
 * saves an activation key for the MicroSeries family and checks that the family is still reported
 * as not activated.
 */
using System.Configuration;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Services.ProductVersionProviderService;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Foundation
{
    [Collection("Program")]
    public class CatalogueTests
    {
        [Fact]
        public void DefaultControllerOfTheSettingsHasItsCharacteristics()
        {
            var catalogue = TestStart.Container.GetInstance<ICatalogueService>();

            Device cpu = catalogue.GetCatalogueItem(ConfigurationManager.AppSettings["DefaultM221CPUReference"]);

            Assert.True(CatalogHelper.IsCpu(cpu));
            Assert.Equal(14, CatalogHelper.GetDigitalInputsNumber(cpu));
            Assert.Equal(10, CatalogHelper.GetDigitalOutputsNumber(cpu));
            Assert.True(CatalogHelper.HasEthernet(cpu));
            Assert.Equal(7, cpu.GetNumberOfSupportedExtensions());
            // The lookup by reference and the CPU list must return the same Device object, or at
            // least one the list's equality accepts.
            Assert.Contains(cpu, catalogue.GetCatalogueCPUItems());
            Assert.Null(catalogue.GetCatalogueItem("NO-SUCH-REFERENCE"));
        }

        [Fact]
        public void FamilyActivationStaysRefusedAfterAKeyIsSaved()
        {
            var catalogue = TestStart.Container.GetInstance<ICatalogueService>();

            catalogue.SaveActivationKey(FamilyType.MicroSeries);

            // Item1 of the returned tuple is the activation flag; it must stay false even right
            // after SaveActivationKey.
            Assert.False(catalogue.GetFamilyActivationInformations(FamilyType.MicroSeries).Item1);
        }
    }
}
