/*
 * Checks the display application settings and their validation. The general parameter view model
 * loads from a KP_Application and writes later edits back to it. DisplayValidationHelper is
 * checked for rejecting a duplicated page name, sixteen lines of help text, a title with a line
 * break and user pages beyond PAGE_MAX, while allowing a repeated D#SUApp page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Display
{
    [Collection("Program")]
    public class DisplaySettingsTests
    {
        [Fact]
        public void GeneralSettingsLoadFromTheModelAndEditsAreSavedBack()
        {
            TestProject.Open();
            var application = new KP_Application { DateFormat = DateFormat.MDY, TimeFormat = TimeFormat.DDD_HMS, Password = 42, F1Key = "Start", HomePageIndex = 1 };
            application.Pages.Add(new KP_Page { Name = "Main" });
            application.Pages.Add(new KP_Page { Name = "Alarms" });
            var settings = new DisplayGeneralParameterViewModel();

            // LoadFromModel reads the values, then SetModel attaches the same object, after which
            // each property set below must show up on application.
            settings.LoadFromModel(application);
            settings.SetModel(application);
            settings.Password = 7;
            settings.DateFormat = DateFormat.YMD;
            settings.F2Key = "Stop";

            // HomePageIndex 1 selects the second page, so the static home page name is Alarms
            // while the index itself stays 1.
            Assert.Equal("Alarms", DisplayGeneralParameterViewModel.OperatingApplicationHomePage);
            Assert.Equal("Start", settings.F1Key);
            Assert.Equal(7, application.Password);
            Assert.Equal(DateFormat.YMD, application.DateFormat);
            Assert.Equal(TimeFormat.DDD_HMS, application.TimeFormat);
            Assert.Equal("Stop", application.F2Key);
            Assert.Equal(1, application.HomePageIndex);
            settings.Dispose();
        }

        [Fact]
        public void PageWithTooLongHelpAndASecondPageOfItsNameIsInvalid()
        {
            TestProject.Open();
            var page = new DisplayPage { PageName = "Main", HelpText = string.Join("\n", Enumerable.Repeat("line", 16)) };
            var application = new KP_Application();
            application.Pages.Add(new KP_Page { Name = "Main" });
            application.Pages.Add(new KP_Page { Name = "Main" });

            // Valid fills page.Messages, and at least one message must mention Main, the name used
            // twice. Over the application, IsValidKPApplication must return false with exactly one
            // error.
            page.Valid();
            List<string> errors;
            bool valid = DisplayValidationHelper.IsValidKPApplication(application, page, out errors);

            Assert.Contains(page.Messages, m => m.MessageContent.Contains("Main"));
            Assert.False(valid);
            Assert.Single(errors);
        }

        [Fact]
        public void HelpTextMayBreakIntoLinesButATitleMayNot()
        {
            TestProject.Open();
            // A CRLF inside help text yields no message. Sixteen joined lines of help text are
            // rejected at error level, and a line break in a title is rejected.
            var page = new DisplayPage { PageName = "Pump", HelpText = "Pump page\r\nPress F1 to start" };
            List<Tuple<DeviceMessageLevel, string>> errors;

            page.Valid();

            Assert.Empty(page.Messages);
            Assert.False(DisplayValidationHelper.IsValidHelpText(string.Join("\n", Enumerable.Repeat("line", 16)), page, out errors));
            Assert.Equal(DeviceMessageLevel.Error, Assert.Single(errors).Item1);
            Assert.False(DisplayValidationHelper.IsValidTitle("Pump\nPage", page, out errors));
            Assert.Single(errors);
        }

        [Fact]
        public void OnlyUserPagesCountTowardsTheLimitAndTheSetupPageMayRepeat()
        {
            var application = new KP_Application();
            // Exactly PAGE_MAX user pages plus two pages named D#SUApp still validate, so those
            // two are neither counted nor treated as duplicates. One more user page makes
            // validation fail with a single error.
            for (int i = 0; i < DisplayValidationHelper.PAGE_MAX; i++)
            {
                application.Pages.Add(new KP_Page { Name = "P" + i });
            }
            application.Pages.Add(new KP_Page { Name = "D#SUApp" });
            application.Pages.Add(new KP_Page { Name = "D#SUApp" });
            List<string> errors;

            Assert.True(DisplayValidationHelper.IsValidKPApplication(application, new DisplayPage { PageName = "D#SUApp" }, out errors));
            application.Pages.Add(new KP_Page { Name = "P100" });
            Assert.False(DisplayValidationHelper.IsValidKPApplication(application, null, out errors));
            Assert.Single(errors);
        }
    }
}
