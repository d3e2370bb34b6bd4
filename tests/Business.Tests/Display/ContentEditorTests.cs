/*
 * Tests for display content boxes: how they save into a page model (KP_Page plus ScreenSummary)
 * and come back through DisplayPage. They also cover how ContentSelectorProperty copies data
 * objects between boxes. SaveAndReload is the round trip used by most tests: put the box on a
 * page, save it, rebuild a page from the two models and return its one content box. NewContentBox
 * and NewGraph create the boxes; only NewContentBox opens the test project itself. The zone tests
 * call the static ContentBoxViewModel.SaveToModel directly to check how boxes are split into zones
 * and how visible counts are set.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Display;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels;
using Microsoft.Practices.Prism.Events;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Display
{
    [Collection("Program")]
    public class ContentEditorTests
    {
        /// <summary>
        /// This round trip only passes if each data object type can be written to the page model
        /// and rebuilt from it.
        /// </summary>
        private static ContentBoxViewModel SaveAndReload(ContentBoxViewModel content)
        {
            var page = new DisplayPage { PageName = "Main" };
            page.AddElement(content);
            var kpPage = new KP_Page();
            var screen = new ScreenSummary();
            page.SaveToModel(kpPage, screen);
            // The rebuilt page must hold exactly one content box, or Single throws.
            return new DisplayPage(kpPage, screen).Elements.OfType<ContentBoxViewModel>().Single();
        }

        private static ContentBoxViewModel NewContentBox(ContentType type)
        {
            TestProject.Open();
            return new ContentBoxViewModel { TypeContent = type, Top = 30, Left = 10, Width = 60, Height = 20 };
        }

        private static ContentBoxViewModel NewGraph()
        {
            // The analog graph has Min 0, Max 100 and Value 50, so the value lies inside its
            // range.
            var graph = new ValueGraphViewModel
            {
                Graph = Graph.Analog,
                Min = new WordValueViewModel(0),
                Max = new WordValueViewModel(100),
                Value = new WordValueViewModel(50),
                Unit = new CustomTextViewModel("%", 40),
            };
            return new ContentBoxViewModel { DataObject = graph, Top = 30, Left = 10, Width = 100, Height = 30 };
        }

        [Fact]
        public void GraphsAndTextRowsSavedIntoZonesComeBackFromTheModel()
        {
            TestProject.Open();
            // There are two graphs, four text rows stacked at tops 30, 50, 70 and 90 in the column
            // at left 120, and a row of cells at top 110.
            var boxes = new List<ContentBoxViewModel> { NewGraph(), NewGraph() };
            var texts = new List<string>();
            for (int i = 0; i < 4; i++)
            {
                texts.Add("Row" + i);
                boxes.Add(new TextBoxViewModel { Text = "Row" + i, Top = 30 + 20 * i, Left = 120, Width = 40 + 10 * i, Height = 20 });
            }
            // NbObjectsPerZone + 1 cells, each 25 wide starting at left 10, are one more than a
            // zone can hold. SaveToModel must therefore spread them over more than one zone.
            for (int i = 0; i < DisplaySettings.NbObjectsPerZone + 1; i++)
            {
                texts.Add("Cell" + i);
                boxes.Add(new TextBoxViewModel { Text = "Cell" + i, Top = 110, Left = 10 + 25 * i, Width = 25, Height = 20 });
            }
            var kpPage = new KP_Page();
            var screen = new ScreenSummary { Screen = new Screen() };

            bool fits = ContentBoxViewModel.SaveToModel(kpPage, screen, boxes, 3);
            var loaded = new DisplayPage(kpPage, screen);

            Assert.True(fits);
            // Zone ids must run 0, 1, 2 and so on with no gaps. The KP_Page zones must carry the
            // same ids in the same order.
            Assert.Equal(Enumerable.Range(0, screen.Screen.Zones.Count), screen.Screen.Zones.Select(zone => zone.ZoneId));
            Assert.Equal(screen.Screen.Zones.Select(zone => zone.ZoneId), kpPage.Zones.Select(zone => zone.Id));
            // No zone may be empty or exceed NbObjectsPerZone.
            Assert.All(kpPage.Zones, zone => Assert.InRange(zone.Objects.Count, 1, DisplaySettings.NbObjectsPerZone));
            // In a non-scrolling zone every object counts as visible.
            Assert.All(kpPage.Zones.Where(zone => zone.Type == ScrollType.NoScroll), zone => Assert.Equal(zone.Objects.Count, zone.NbVisibleElements));
            List<ContentBoxViewModel> contents = loaded.Elements.OfType<ContentBoxViewModel>().ToList();
            Assert.Equal(2, contents.Count(content => content.IsGraph));
            // Texts are compared after sorting, since zoning can change the order in which boxes
            // come back.
            Assert.Equal(texts.OrderBy(text => text), contents.Where(content => !content.IsGraph).Select(content => ((CustomTextViewModel)content.DataObject).Text).OrderBy(text => text));
        }

        [Fact]
        public void ZoneCountsAsVisibleOnlyTheBoxesItHolds()
        {
            TestProject.Open();
            var boxes = new List<ContentBoxViewModel>
            {
                new TextBoxViewModel { Text = "Shown", Top = 30, Left = 10, Width = 60, Height = 20 },
                new TextBoxViewModel { Text = "Hidden", Top = 50, Left = 10, Width = 60, Height = 20, IsVisible = false },
                NewGraph(),
            };
            var kpPage = new KP_Page();
            var screen = new ScreenSummary { Screen = new Screen() };

            // Three boxes are saved: one visible text, one hidden text and a graph.
            ContentBoxViewModel.SaveToModel(kpPage, screen, boxes, ScrollType.Zone1);

            KP_Zone zone = Assert.Single(kpPage.Zones);
            // Only one object lands in the single zone, and the visible count is 1 to match it.
            Assert.Single(zone.Objects);
            Assert.Equal(1, zone.NbVisibleElements);
        }

        [Fact]
        public void GraphCopiedOverAnotherTakesAValueOfAnotherKind()
        {
            TestProject.Open();
            ContentBoxViewModel content = NewGraph();
            var source = (ValueGraphViewModel)NewGraph().DataObject;
            // The source graph's Value is replaced by a temporary variable, a different kind from
            // the target's WordValueViewModel.
            source.Value = new TemporaryVariableViewModel("speed");

            // The box is enumerated for its properties, and the selector whose data object is the
            // graph takes the source.
            content.OfType<ContentSelectorProperty>().Single(p => p.DataObject is ValueGraphViewModel).SetDataObject(source);

            // The target's value must become a TemporaryVariableViewModel showing "Temp_speed",
            // not stay a word value.
            Assert.Equal("Temp_speed", Assert.IsType<TemporaryVariableViewModel>(((ValueGraphViewModel)content.DataObject).Value).DisplayedText);
        }

        [Fact]
        public void FontChosenAfterTheContentWasAnImageReachesThePageModel()
        {
            ContentBoxViewModel content = NewContentBox(ContentType.CustomString);
            var page = new DisplayPage { PageName = "Main" };
            page.AddElement(content);
            var screen = new ScreenSummary();
            // The page is saved once, before the content type and font change.
            page.SaveToModel(new KP_Page(), screen);

            // Going through Image and back to CustomString must not break the box's link to the
            // saved zone attributes.
            content.TypeContent = ContentType.Image;
            content.TypeContent = ContentType.CustomString;
            content.FontSize = FontSize.Large;

            // The font reaches the screen model without a second SaveToModel.
            Assert.Equal(FontSize.Large, screen.Screen.Zones.Single().Attributes.FontsSize.Single().FontSize);
        }

        [Fact]
        public void MemoryWordCopiedOverAConstantWordKeepsItsAddress()
        {
            TestProject.Open();
            var box = new MemoryBoxViewModel { Memory = MemoryType.ConstantWord, Address = 10 };

            // Copying a memory word with address 700 over a constant word box must take both the
            // memory type and the address.
            box.OfType<ContentSelectorProperty>().Single(p => p.DataObject is MemoryVariableViewModel)
                .SetDataObject(new MemoryVariableViewModel { Memory = MemoryType.MemoryWord, Address = 700 });

            Assert.Equal("%MW700", box.DataObject.DisplayedText);
        }

        [Fact]
        public void StandardLabelContentKeepsItsKeyThroughTheModel()
        {
            // The event aggregator is resolved from the container before the shared
            // UserLabelManagerViewModel.Instance is loaded with an empty label configuration.
            TestStart.Container.GetInstance<IEventAggregator>();
            UserLabelManagerViewModel.Instance.LoadModel(new DisplayUserLabelsConfiguration());
            ContentBoxViewModel content = NewContentBox(ContentType.LabelText);
            ((LabelTextViewModel)content.DataObject).Label = "StartLabel";

            ContentBoxViewModel loaded = SaveAndReload(content);

            Assert.Equal("StartLabel", Assert.IsType<LabelTextViewModel>(loaded.DataObject).Label);
        }

        [Fact]
        public void WordValueContentKeepsItsValueThroughTheModel()
        {
            ContentBoxViewModel content = NewContentBox(ContentType.WordValue);
            ((WordValueViewModel)content.DataObject).Word = -1234;

            ContentBoxViewModel loaded = SaveAndReload(content);

            Assert.Equal(-1234, Assert.IsType<WordValueViewModel>(loaded.DataObject).Word);
        }

        [Fact]
        public void TemporaryVariableContentKeepsItsNameThroughTheModel()
        {
            ContentBoxViewModel content = NewContentBox(ContentType.TemporaryVariable);
            ((TemporaryVariableViewModel)content.DataObject).Name = "contras";

            ContentBoxViewModel loaded = SaveAndReload(content);

            // The name is shown with a "Temp_" prefix after reloading.
            Assert.Equal("Temp_contras", Assert.IsType<TemporaryVariableViewModel>(loaded.DataObject).DisplayedText);
        }

        [Fact]
        public void SymbolPageParameterIsSavedAsALabelOfItsName()
        {
            // A page parameter of type Symbol gets a SymbolViewModel, whose name is set next.
            var parameter = new PageParameterSelectorProperty { Parameter = ContentType.Symbol };
            ((SymbolViewModel)parameter.DataObject).SymbolName = "MotorSpeed";

            var saved = (KP_DataObject)parameter.SaveToModel();
            var loaded = new PageParameterSelectorProperty(saved);

            // The Symbol parameter is saved as a Label model and reloads as a LabelTextViewModel.
            // The name survives, but the kind changes.
            Assert.Equal("MotorSpeed", Assert.IsType<Label>(saved).Name);
            Assert.Equal("MotorSpeed", Assert.IsType<LabelTextViewModel>(loaded.DataObject).Label);
        }

        [Fact]
        public void IOBoxKeepsItsAnalogInputThroughTheModel()
        {
            TestProject.Open();
            // Module and channel are non-zero, so a round trip that dropped them to defaults would
            // fail.
            var box = new IOBoxViewModel { Top = 30, Left = 10, Width = 60, Height = 20, IO = IOType.InputAnalog, Module = 1, Channel = 2 };

            ContentBoxViewModel loaded = SaveAndReload(box);

            var io = Assert.IsType<IOVariableViewModel>(loaded.DataObject);
            Assert.Equal(IOType.InputAnalog, io.IO);
            Assert.Equal(1, io.Module);
            Assert.Equal(2, io.Channel);
        }
    }
}
