using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Display
{
    [Collection("Program")]
    public class DisplayPageTests
    {
        [Fact]
        public void PageEntryEventOpensAPageAndComesBackFromTheModel()
        {
            TestProject.Open();
            var page = new DisplayPage { PageName = "Main" };
            page.OfType<EventSelectorProperty>().Last().Event = EventType.Entry;
            var navigation = (NavigationViewModel)page.Events.Single().Action;
            navigation.Destination = "Alarms";
            var kpPage = new KP_Page();
            var screen = new ScreenSummary();

            page.SaveToModel(kpPage, screen);
            var loaded = new DisplayPage(kpPage, screen);

            KP_Action action = Assert.Single(kpPage.Actions);
            Assert.Equal(EventType.Entry, action.Event);
            Assert.Equal("Alarms", ((KP_Navigation)action.DoAction).Name);
            Assert.Equal("Main", loaded.PageName);
            Assert.Equal("Alarms", ((NavigationViewModel)loaded.Events.Single(e => e.Event == EventType.Entry).Action).Destination);
        }
    }
}
