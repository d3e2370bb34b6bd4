/*
 * Maps a TemplateType to a display page object, either built fresh or rebuilt from a stored
 * KP_Page model. CreateTemplate builds a new page for any type and calls AddOrUpdateAlarmAction on
 * the menu, monitor, control-table and graph templates right after constructing them. The two
 * LoadFromModel overloads differ only in where the screen comes from: one looks it up by
 * background name in the application's screen definition file, the other takes it from the caller.
 * Both first build a plain DisplayPage from the model, then let the matching template class
 * reinterpret that page for a few types, and fall back to the plain page otherwise. IsSystemPage
 * is the shared filter that makes both loaders reject built-in pages.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    /// <summary>
    /// Has no fields and only static members, so nothing is shared between calls and no call order
    /// is needed.
    /// </summary>
    public class TemplateFactory
	{
        // Important!!! If you add a new template type, you must add it in LoadFromModel methode in the condition
        public static DisplayPage CreateTemplate(TemplateType templateId)
        {
            // Every case below assigns a new object, so the method never returns null.
            DisplayPage template = null;

            // A type added here but not to IsSystemPage or to a LoadFromModel case is later
            // reloaded as a plain DisplayPage by the loaders' fallback.
            switch (templateId)
            {
                case TemplateType.EmptyTemplate:
                    // The empty template is built without the AddOrUpdateAlarmAction step that the
                    // editable templates get.
                    template = new EmptyTemplate();
                    break;
                case TemplateType.MenuTemplate:
                    // The as cast cannot yield null here because template was just assigned that
                    // exact type; the same holds for the other six templates that call
                    // AddOrUpdateAlarmAction.
                    template = new MenuTemplate();
                    (template as MenuTemplate).AddOrUpdateAlarmAction();
                    break;
                case TemplateType.MonitorTemplate:
                    template = new MonitorTemplate();
                    (template as MonitorTemplate).AddOrUpdateAlarmAction();
                    break;
                case TemplateType.CtrlTableTemplate:
                    template = new CtrlTableTemplate();
                    (template as CtrlTableTemplate).AddOrUpdateAlarmAction();
                    break;
                case TemplateType.BarGraph:
                    template = new BarGraphTemplate();
                    (template as BarGraphTemplate).AddOrUpdateAlarmAction();
                    break;
                case TemplateType.DoubleBarGraph:
                    template = new DoubleBarGraphTemplate();
                    (template as DoubleBarGraphTemplate).AddOrUpdateAlarmAction();
                    break;
                case TemplateType.VuMeterGraph:
                    template = new VuMeterTemplate();
                    (template as VuMeterTemplate).AddOrUpdateAlarmAction();
                    break;
                case TemplateType.CtrlTableTemplateMono:
                    template = new CtrlTableTemplateMono();
                    (template as CtrlTableTemplateMono).AddOrUpdateAlarmAction();
                    break;
                case TemplateType.HomePage:
                    // From here on, pages are constructed with no follow-up call; every one of
                    // them except HomePage is a type that IsSystemPage treats as built-in, so
                    // CreateTemplate can build pages that LoadFromModel refuses.
                    template = new HomePage();
                    break;
                case TemplateType.SetupAppPage:
                    template = new SetupAppPage();
                    break;
                case TemplateType.CtrlInfosPage:
                    template = new CtrlInfosPage();
                    break;
                case TemplateType.DisplaySetupPage:
                    template = new DisplaySetupPage();
                    break;
                case TemplateType.MonitorSetupPage:
                    template = new MonitorSetupPage();
                    break;
                case TemplateType.CtrlSetupPage:
                    template = new CtrlSetupPage();
                    break;
                case TemplateType.CtrlStatePage:
                    template = new CtrlStatePage();
                    break;
                case TemplateType.CtrlStatusPage:
                    template = new CtrlStatusPage();
                    break;
                case TemplateType.AlarmMenuPage:
                    template = new AlarmMenuPage();
                    break;
                case TemplateType.SerialConfPage:
                    template = new SerialConfPage();
                    break;
                case TemplateType.EthConfPage:
                    template = new EthConfPage();
                    break;
                case TemplateType.InformationPage:
                    template = new InformationPage();
                    break;
                case TemplateType.SelectObjectTypePage:
                    template = new SelectObjectTypePage();
                    break;
                case TemplateType.SelectMemoryAddressPage:
                    template = new SelectMemoryAddressPage();
                    break;
                case TemplateType.SelectIOAddressPage:
                    template = new SelectIOAddressPage();
                    break;
                case TemplateType.AlarmVizuPage:
                    template = new AlarmVizuPage();
                    break;
                case TemplateType.AlarmHistoryPage:
                    template = new AlarmHistoryPage();
                    break;
                case TemplateType.AlarmResetPage:
                    template = new AlarmResetPage();
                    break;
                case TemplateType.ContrastPage:
                    template = new ContrastPage();
                    break;
                case TemplateType.StandByPage:
                    template = new StandByPage();
                    break;
                case TemplateType.TransfertInfo:
                    template = new TransfertInfo();
                    break;
                case TemplateType.LanguagePage:
                    template = new LanguagePage();
                    break;
                case TemplateType.ConfirmationPage:
                    template = new ConfirmationPage();
                    break;
                case TemplateType.DateTimePage:
                    template = new DateTimePage();
                    break;
                case TemplateType.PwdPage:
                    template = new PwdPage();
                    break;
                case TemplateType.EditParamPage:
                    template = new EditParamPage();
                    break;
                case TemplateType.EditWordDecPage:
                    template = new EditWordDecPage();
                    break;
                case TemplateType.EditWordHexPage:
                    template = new EditWordHexPage();
                    break;
                case TemplateType.EditDWordDecPage:
                    template = new EditDWordDecPage();
                    break;
                case TemplateType.EditDWordHexPage:
                    template = new EditDWordHexPage();
                    break;
                case TemplateType.EditIPPage:
                    template = new EditIPPage();
                    break;
                case TemplateType.EditStrPage:
                    template = new EditStrPage();
                    break;
                case TemplateType.EditIOBitPage:
                    template = new EditIOBitPage();
                    break;
                case TemplateType.EditMemBitPage:
                    template = new EditMemBitPage();
                    break;
                default:
                    // Any TemplateType value not named above, including a value cast from an
                    // unlisted integer, falls back to a plain DisplayPage instead of failing.
                    template = new DisplayPage();
                    break;
            }

            return template;
        }

        /// <summary>
        /// KP_Page must not already been added to a KP_Application
        /// </summary>
        public static DisplayPage LoadFromModel(KP_Page kpPage, KP_Application kpApplication)
        {
            // Null here is a normal outcome for built-in types, so callers must handle it; the
            // screen is never looked up for them.
            if (IsSystemPage(kpPage.TemplateId))
            {
                return null;
            }

            // Compares the page's BackgroundName with each ScreenName using ordinal string
            // equality; if several screens share the name, the first one wins.
            JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.ScreenSummary screen = kpApplication.ScreenDefinitionFile.Screens.FirstOrDefault( scr => scr.ScreenName == kpPage.BackgroundName);
            // A page whose background is not among the screens cannot be built, so null is
            // returned instead of a page without a screen.
            if (screen == null)
            {
                return null;
            }

            DisplayPage page;
            try
            {
                // Any exception from building the page out of the model is caught and turned into
                // null, so to the caller a malformed KP_Page looks the same as a missing screen.
                page = new DisplayPage(kpPage, screen);
            }
            catch (System.Exception)
            {
                return null;
            }

            // Stays null for types with no case below and when a LoadFromPage call returns null,
            // which sends control to the plain-page return at the end.
            TemplateBase templateLoaded = null;

            switch (kpPage.TemplateId)
            {
                case TemplateType.EmptyTemplate:
                    // The empty template needs no reinterpretation, so the plain page is returned
                    // directly and skips the property copy below.
                    return page;
                case TemplateType.MenuTemplate:
                    // Each LoadFromPage receives the already built page; for example, a kpPage
                    // with TemplateId MenuTemplate and a matching screen first becomes a
                    // DisplayPage, then MenuTemplate.LoadFromPage turns it into the menu template
                    // returned below.
                    templateLoaded = MenuTemplate.LoadFromPage(page);
                    break;
                case TemplateType.MonitorTemplate:
                    templateLoaded = MonitorTemplate.LoadFromPage(page);
                    break;
                case TemplateType.CtrlTableTemplate:
                    templateLoaded = CtrlTableTemplate.LoadFromPage(page);
                    break;
                case TemplateType.CtrlTableTemplateMono:
                    templateLoaded = CtrlTableTemplateMono.LoadFromPage(page);
                    break;

                case TemplateType.HomePage:
                    templateLoaded = HomePage.LoadFromPage(page);
                    break;
                case TemplateType.BarGraph:
                case TemplateType.VuMeterGraph:
                    // Bar graphs and VU meters share one loader here, while CreateTemplate builds
                    // them as BarGraphTemplate and VuMeterTemplate.
                    templateLoaded = GraphTemplate.LoadFromPage(page);
                    break;
                case TemplateType.DoubleBarGraph:
                    templateLoaded = DoubleBarGraphTemplate.LoadFromPage(page);
                    break;
            }

            if (templateLoaded != null)
            {
                // Copying these three values makes the returned template carry the id, name and
                // help text read from kpPage, whatever LoadFromPage set them to.
                templateLoaded.Id = page.Id;
                templateLoaded.PageName = page.PageName;
                templateLoaded.HelpText = page.HelpText;

                return templateLoaded;
            }
            else
            {
                // Reached for non-built-in types without a case and when a loader returns null, so
                // the caller still gets a generic page built from the model.
                return page;
            }
        }

        /// <summary>
        /// KP_Page must not already been added to a KP_Application
        /// </summary>
        public static DisplayPage LoadFromModel(KP_Page kpPage, JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.ScreenSummary screen)
        {
            // Follows the same rules and steps as the other overload, except that the caller
            // supplies the screen instead of it being looked up, so nothing checks that its
            // ScreenName matches the page's BackgroundName.
            if (IsSystemPage(kpPage.TemplateId))
            {
                return null;
            }

            // A null screen gives null, just as an unmatched background name does in the other
            // overload.
            if (screen == null)
            {
                return null;
            }

            DisplayPage page;
            try
            {
                // The try keeps a constructor failure from propagating; any exception becomes a
                // null result.
                page = new DisplayPage(kpPage, screen);
            }
            catch (System.Exception)
            {
                return null;
            }

            TemplateBase templateLoaded = null;

            // Same dispatch as the other overload: only these types are reinterpreted, and every
            // other type ends with the plain page.
            switch (kpPage.TemplateId)
            {
                case TemplateType.EmptyTemplate:
                    return page;
                case TemplateType.MenuTemplate:
                    templateLoaded = MenuTemplate.LoadFromPage(page);
                    break;
                case TemplateType.MonitorTemplate:
                    templateLoaded = MonitorTemplate.LoadFromPage(page);
                    break;
                case TemplateType.CtrlTableTemplate:
                    templateLoaded = CtrlTableTemplate.LoadFromPage(page);
                    break;
                case TemplateType.CtrlTableTemplateMono:
                    templateLoaded = CtrlTableTemplateMono.LoadFromPage(page);
                    break;
                case TemplateType.HomePage:
                    templateLoaded = HomePage.LoadFromPage(page);
                    break;
                case TemplateType.BarGraph:
                case TemplateType.VuMeterGraph:
                    templateLoaded = GraphTemplate.LoadFromPage(page);
                    break;
                case TemplateType.DoubleBarGraph:
                    templateLoaded = DoubleBarGraphTemplate.LoadFromPage(page);
                    break;
            }

            if (templateLoaded != null)
            {
                // As in the other overload, the template takes the id, name and help text of the
                // page built from kpPage.
                templateLoaded.Id = page.Id;
                templateLoaded.PageName = page.PageName;
                templateLoaded.HelpText = page.HelpText;

                return templateLoaded;
            }
            else
            {
                return page;
            }
        }

        // Built-in pages are not rebuilt from the model
        private static bool IsSystemPage(TemplateType templateId)
        {
            // Lists 33 types, exactly the built-in pages that CreateTemplate builds without a
            // follow-up call other than HomePage, which stays loadable.
            switch (templateId)
            {
                case TemplateType.SetupAppPage:
                case TemplateType.CtrlInfosPage:
                case TemplateType.DisplaySetupPage:
                case TemplateType.MonitorSetupPage:
                case TemplateType.CtrlSetupPage:
                case TemplateType.CtrlStatePage:
                case TemplateType.CtrlStatusPage:
                case TemplateType.AlarmMenuPage:
                case TemplateType.SerialConfPage:
                case TemplateType.EthConfPage:
                case TemplateType.InformationPage:
                case TemplateType.SelectObjectTypePage:
                case TemplateType.SelectMemoryAddressPage:
                case TemplateType.SelectIOAddressPage:
                case TemplateType.AlarmVizuPage:
                case TemplateType.AlarmHistoryPage:
                case TemplateType.AlarmResetPage:
                case TemplateType.ContrastPage:
                case TemplateType.StandByPage:
                case TemplateType.TransfertInfo:
                case TemplateType.LanguagePage:
                case TemplateType.ConfirmationPage:
                case TemplateType.DateTimePage:
                case TemplateType.PwdPage:
                case TemplateType.EditParamPage:
                case TemplateType.EditWordDecPage:
                case TemplateType.EditWordHexPage:
                case TemplateType.EditDWordDecPage:
                case TemplateType.EditDWordHexPage:
                case TemplateType.EditIPPage:
                case TemplateType.EditStrPage:
                case TemplateType.EditIOBitPage:
                case TemplateType.EditMemBitPage:
                    // Returning true makes both LoadFromModel overloads return null before any
                    // screen lookup or page construction.
                    return true;
                default:
                    // Covers HomePage, EmptyTemplate, the menu, monitor, table and graph types,
                    // and any unlisted value, all of which the loaders go on to build.
                    return false;
            }
        }
    }
}
