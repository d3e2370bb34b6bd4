using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels;
using Microsoft.Practices.Prism.Events;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Display
{
    [Collection("Program")]
    public class UserLabelContentTests
    {
        [Fact]
        public void UserLabelInAFreeContentBoxIsCheckedSavedAsUserLabelAndReloaded()
        {
            TestProject.Open();
            TestStart.Container.GetInstance<IEventAggregator>();
            var configuration = new DisplayUserLabelsConfiguration();
            configuration.Translations.Add("KS-0000")[UserLabelLanguageCode.eng] = "Start";
            UserLabelManagerViewModel.Instance.LoadModel(configuration);
            var content = new ContentBoxViewModel { TypeContent = ContentType.LabelText, Top = 30, Left = 10, Width = 60, Height = 20 };
            var page = new DisplayPage { PageName = "Main" };
            page.AddElement(content);
            var kpPage = new KP_Page();
            var screen = new ScreenSummary();

            ((LabelTextViewModel)content.DataObject).Label = "KS-0000";
            page.Valid();
            var saved = (Label)content.DataObject.SaveToModel();
            page.SaveToModel(kpPage, screen);
            ContentBoxViewModel loaded = new DisplayPage(kpPage, screen).Elements.OfType<ContentBoxViewModel>().Single();

            Assert.Empty(content.DataObject.Messages);
            Assert.Equal("C#KS-0000", saved.Name);
            Assert.Equal("KS-0000", Assert.IsType<LabelTextViewModel>(loaded.DataObject).Label);
            Assert.Equal("Start", loaded.DataObject.DisplayedText);
        }
    }
}
