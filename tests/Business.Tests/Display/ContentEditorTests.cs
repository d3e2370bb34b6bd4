using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels;
using Microsoft.Practices.Prism.Events;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Display
{
    [Collection("Program")]
    public class ContentEditorTests
    {
        private static ContentBoxViewModel SaveAndReload(ContentBoxViewModel content)
        {
            var page = new DisplayPage { PageName = "Main" };
            page.AddElement(content);
            var kpPage = new KP_Page();
            var screen = new ScreenSummary();
            page.SaveToModel(kpPage, screen);
            return new DisplayPage(kpPage, screen).Elements.OfType<ContentBoxViewModel>().Single();
        }

        private static ContentBoxViewModel NewContentBox(ContentType type)
        {
            TestProject.Open();
            return new ContentBoxViewModel { TypeContent = type, Top = 30, Left = 10, Width = 60, Height = 20 };
        }

        [Fact]
        public void StandardLabelContentKeepsItsKeyThroughTheModel()
        {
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

            Assert.Equal("Temp_contras", Assert.IsType<TemporaryVariableViewModel>(loaded.DataObject).DisplayedText);
        }

        [Fact]
        public void SymbolPageParameterIsSavedAsALabelOfItsName()
        {
            var parameter = new PageParameterSelectorProperty { Parameter = ContentType.Symbol };
            ((SymbolViewModel)parameter.DataObject).SymbolName = "MotorSpeed";

            var saved = (KP_DataObject)parameter.SaveToModel();
            var loaded = new PageParameterSelectorProperty(saved);

            Assert.Equal("MotorSpeed", Assert.IsType<Label>(saved).Name);
            Assert.Equal("MotorSpeed", Assert.IsType<LabelTextViewModel>(loaded.DataObject).Label);
        }

        [Fact]
        public void IOBoxKeepsItsAnalogInputThroughTheModel()
        {
            TestProject.Open();
            var box = new IOBoxViewModel { Top = 30, Left = 10, Width = 60, Height = 20, IO = IOType.InputAnalog, Module = 1, Channel = 2 };

            ContentBoxViewModel loaded = SaveAndReload(box);

            var io = Assert.IsType<IOVariableViewModel>(loaded.DataObject);
            Assert.Equal(IOType.InputAnalog, io.IO);
            Assert.Equal(1, io.Module);
            Assert.Equal(2, io.Channel);
        }
    }
}
