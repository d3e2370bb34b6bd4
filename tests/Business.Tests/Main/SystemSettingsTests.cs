/*
 * Tests that each system settings page writes its choices where the rest of the program reads them
 * once it is applied. The pages covered are general, configuration, ladder editor and activation.
 * A private subclass of the settings controller makes the page under test the current page and
 * runs the apply command. Most tests first record the user setting they change and restore it in a
 * finally block, because the UserSettings singleton, the files in the application data folder and
 * the static ladder settings outlive a single test.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Ladder;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Main
{
    [Collection("Program")]
    public class SystemSettingsTests
    {
        /// <summary>
        /// Apply makes the given page the controller's current page and runs the apply command for
        /// it.
        /// </summary>
        private class Settings : SystemSettingsController
        {
            public void Apply(Controllers.Common.IDirtyViewModel page)
            {
                CurrentSystemSettingsViewModel = page;
                // If the command is disabled, the test fails here. Without this check,
                // ApplyCommandExecute would run and the failure would only show in a later
                // assertion.
                Assert.True(ApplyCommandCanExecute());
                ApplyCommandExecute();
            }
        }

        [Fact]
        public void GeneralSettingsStoreAutoSaveInTheUserSettingsFileAndRejectAnIntervalOutOfRange()
        {
            // Both values are read before anything changes, so the finally block can put the
            // shared singleton back for the tests that run after this one.
            bool autoSave = UserSettings.Instance.AutoSave;
            int interval = UserSettings.Instance.AutoSaveInterval;
            var settings = new Settings();
            var general = (GeneralSettingsViewModel)settings.GeneralSettingsViewModel;
            // The assertion reads this file back to prove the interval reached disk and not only
            // the in-memory singleton.
            string file = Path.Combine(ApplicationPathHelper.GetApplicationDataPath(), "UserSettings.xml");
            try
            {
                general.AutoSave = !autoSave;
                // "121" makes the page invalid and "45" is accepted, so the page is applied only
                // with a valid interval.
                general.AutoSaveInterval = "121";
                Assert.False(general.IsValid);
                general.AutoSaveInterval = "45";
                settings.Apply(general);

                Assert.Equal(45, UserSettings.Instance.AutoSaveInterval);
                // Finds the entry whose Name attribute is AutoSaveInterval. Single throws on zero
                // or several matching entries, so a missing or duplicated entry also fails the
                // test.
                Assert.Equal("45", XDocument.Load(file).Root.Elements().Single(e => (string)e.Attribute("Name") == "AutoSaveInterval").Value);
                Assert.Equal(!autoSave, UserSettings.Instance.AutoSave);
            }
            finally
            {
                UserSettings.Instance.AutoSave = autoSave;
                UserSettings.Instance.AutoSaveInterval = interval;
            }
        }

        [Fact]
        public void ChosenLanguageIsStoredAsThePreferredLanguage()
        {
            string file = Path.Combine(ApplicationPathHelper.GetApplicationDataPath(), "PreferedLanguage.txt");
            // This is null when the file did not exist, so the finally block deletes the file
            // rather than writing empty content.
            string stored = File.Exists(file) ? File.ReadAllText(file) : null;
            var settings = new Settings();
            var general = (GeneralSettingsViewModel)settings.GeneralSettingsViewModel;
            try
            {
                // AllLanguages is indexed by language name. "en" is the name that
                // RetrievePreferedLanguage must report after the apply.
                general.SelectedLanguage = general.AllLanguages["en"];
                // The interval text gets a trailing space, which is a second edit on the page
                // besides the language.
                general.AutoSaveInterval = general.AutoSaveInterval + " ";
                settings.Apply(general);

                Assert.Equal("en", LanguageHelper.RetrievePreferedLanguage().Name);
                Assert.Equal(general.AllLanguages["en"], general.SelectedLanguage);
                Assert.False(general.RestartVisibility);
            }
            finally
            {
                // Puts the folder back as it was: the file is removed if the test created it,
                // otherwise its earlier content is written back.
                if (stored == null)
                {
                    File.Delete(file);
                }
                else
                {
                    File.WriteAllText(file, stored);
                }
            }
        }

        [Fact]
        public void PreferredControllerBecomesTheControllerOfNewProjects()
        {
            string preferred = UserDataHelper.RetrievePreferedPlcName();
            var settings = new Settings();
            var configuration = (ConfigurationSettingsViewModel)settings.ConfigurationSettingsViewModel;
            try
            {
                // Picks the first catalogue CPU whose default name differs from the current
                // default reference, so the apply is a change the assertion can detect. First
                // throws if the catalogue holds only the current default.
                configuration.SelectedCpuItem = configuration.CatalogueCpuItems.First(d => d.Informations.Name.Default != PlcHelper.LoadDefaultCpuReference());
                settings.Apply(configuration);

                Assert.Equal(configuration.SelectedCpuItem.Informations.Name.Default, PlcHelper.LoadDefaultCpuReference());
            }
            finally
            {
                UserDataHelper.StorePreferedPlcName(preferred);
            }
        }

        [Fact]
        public void ShortcutSetChosenInLadderSettingsIsTheOneTheEditorUses()
        {
            string stored = UserDataHelper.RetrieveLadderShortcutSet();
            var settings = new Settings();
            var ladder = (LadderEditorSettingsViewModel)settings.LadderEditorSettingsViewModel;
            try
            {
                // Picks a set other than the active one, so both assertions below show a real
                // change.
                ladder.ShortcutSet = ladder.ShortcutSets.First(set => set.Key != LadderSettings.ShortcutSet.Key);
                settings.Apply(ladder);

                Assert.Equal(ladder.ShortcutSet.Key, LadderSettings.ShortcutSet.Key);
                // The static LadderSettings and the stored user data must both hold the chosen
                // key.
                Assert.Equal(ladder.ShortcutSet.Key, UserDataHelper.RetrieveLadderShortcutSet());
            }
            finally
            {
                // The stored key is restored before UpdateShortcutSet runs, so that call works
                // from the restored key.
                UserDataHelper.StoreLadderShortcutSet(stored);
                LadderSettings.UpdateShortcutSet();
            }
        }

        [Fact]
        public void NoTypedKeyActivatesALicence()
        {
            var catalogue = TestStart.Container.GetInstance<ICatalogueService>();
            var activation = (ActivationSettingsViewModel)new Settings().ActivationSettingsViewModel;
            // First throws if every licence in the list is already activated.
            LicenseActivationViewModel licence = activation.LicenseActivations.First(l => !l.IsActivated);

            // The typed key is saved through the licence's own save. The assertions then check
            // that neither this licence nor any other in the list became activated.
            licence.UserActivationKey = "AAAA-BBBB-CCCC-DDDD";
            licence.SaveCurrentViewModel();

            Assert.False(licence.IsActivated);
            Assert.DoesNotContain(activation.LicenseActivations, l => l.IsActivated);
        }
    }
}
