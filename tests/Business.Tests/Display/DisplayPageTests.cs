/*
 * Checks that display pages and their elements survive a save into KP_Page and ScreenSummary
 * followed by a reload through the DisplayPage constructor. The cases are a page entry event with
 * a navigation, a text box with text and a click navigation, and a rectangle saved as background
 * lines. Another test checks that a copied EventSelectorProperty gets an action of its own. Every
 * test except the rectangle one opens the test project first.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace;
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
            // The page's last event selector property is set to Entry; exactly one event is then
            // expected, and its action is a navigation.
            page.OfType<EventSelectorProperty>().Last().Event = EventType.Entry;
            var navigation = (NavigationViewModel)page.Events.Single().Action;
            navigation.Destination = "Alarms";
            var kpPage = new KP_Page();
            var screen = new ScreenSummary();

            // The save writes into the empty page and screen, and the reloaded page is built from
            // those same two objects. The asserts therefore check both the model and the view
            // model read back from it.
            page.SaveToModel(kpPage, screen);
            var loaded = new DisplayPage(kpPage, screen);

            KP_Action action = Assert.Single(kpPage.Actions);
            Assert.Equal(EventType.Entry, action.Event);
            Assert.Equal("Alarms", ((KP_Navigation)action.DoAction).Name);
            Assert.Equal("Main", loaded.PageName);
            Assert.Equal("Alarms", ((NavigationViewModel)loaded.Events.Single(e => e.Event == EventType.Entry).Action).Destination);
        }

        [Fact]
        public void TextBoxKeepsItsTextAndKeyEventThroughTheModel()
        {
            TestProject.Open();
            var page = new DisplayPage { PageName = "Main" };
            var content = new TextBoxViewModel { Text = "Hello", Top = 30, Left = 10, Width = 60, Height = 20 };
            content.OfType<EventSelectorProperty>().Last().Event = EventType.onClick;
            ((NavigationViewModel)content.Events.Single().Action).Destination = "Alarms";
            page.AddElement(content);
            var kpPage = new KP_Page();
            var screen = new ScreenSummary();

            page.SaveToModel(kpPage, screen);
            var loaded = new DisplayPage(kpPage, screen);

            // After reload the text box comes back as a ContentBoxViewModel, and its text is held
            // in its CustomTextViewModel data object.
            ContentBoxViewModel loadedContent = loaded.Elements.OfType<ContentBoxViewModel>().Single();
            Assert.Equal("Hello", ((CustomTextViewModel)loadedContent.DataObject).Text);
            Assert.Equal(EventType.onClick, loadedContent.Events.Single().Event);
            Assert.Equal("Alarms", ((NavigationViewModel)loadedContent.Events.Single().Action).Destination);
        }

        [Fact]
        public void CopiedEventsKeepActionsOfTheirOwn()
        {
            TestProject.Open();
            var navigation = new EventSelectorProperty(new KP_Action { Event = EventType.onClick, DoAction = new KP_Navigation { Name = "Alarms" } });
            var function = new EventSelectorProperty(new List<EventType> { EventType.onClick }) { Event = EventType.onClick, Action = new FunctionViewModel(FunctionType.Copy) };

            // Changing the navigation copy's destination and disposing the copy must leave the
            // original's destination unchanged. The original must also remain in
            // NavigationViewModel.ViewModelInstances.
            var navigationCopy = new EventSelectorProperty(navigation);
            var functionCopy = new EventSelectorProperty(function);
            ((NavigationViewModel)navigationCopy.Action).Destination = "Main";
            navigationCopy.Dispose();

            Assert.Equal("Alarms", ((NavigationViewModel)navigation.Action).Destination);
            Assert.Contains((NavigationViewModel)navigation.Action, NavigationViewModel.ViewModelInstances);
            FunctionViewModel copied = Assert.IsType<FunctionViewModel>(functionCopy.Action);
            Assert.Equal(FunctionType.Copy, copied.Id);
            Assert.Null(copied[0].DataObject);
        }

        [Fact]
        public void ResizedRectangleIsSavedAsItsFourSides()
        {
            var page = new DisplayPage { PageName = "Main" };
            var rectangle = new RectangleViewModel { Thickness = 2, Top = 40, Left = 20, Width = 50, Height = 30 };
            page.AddElement(rectangle);
            var screen = new ScreenSummary();

            // The resize happens after AddElement and before the save, so the saved lines reflect
            // the rectangle's size after this call.
            rectangle.ResizeObjet(100, 90, 3);
            page.SaveToModel(new KP_Page(), screen);

            // Four lines for the four sides: the two 80 widths are the horizontal sides, and the
            // width 2 of the other two matches Thickness = 2.
            Assert.Equal(new[] { 80, 80, 2, 2 }, screen.Screen.Configuration.BackgroundLines.Select(line => line.Width).ToArray());
            Assert.Equal(new[] { 42, 90, 90, 90 }, screen.Screen.Configuration.BackgroundLines.Select(line => line.VerticalPosition).ToArray());
        }
    }
}
