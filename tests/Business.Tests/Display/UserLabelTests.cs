/*
 * Tests for UserLabelManagerViewModel, the shared singleton that edits a
 * DisplayUserLabelsConfiguration of translations keyed by "KS-" mnemonics. Each test loads a
 * configuration into Instance and drives it through its commands, lookups and language flags. It
 * then checks both the manager and the configuration it was given, which the manager changes in
 * place. NewConfiguration seeds KS-0000 and KS-0002, leaving KS-0001 free, so the tests can show
 * that new names fill gaps first.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Events;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels;
using Microsoft.Practices.Prism.Events;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Display
{
    [Collection("Program")]
    public class UserLabelTests
    {
        private static DisplayUserLabelsConfiguration NewConfiguration()
        {
            var configuration = new DisplayUserLabelsConfiguration();
            // Add returns an entry indexed by language code; only the English text is set.
            configuration.Translations.Add("KS-0000")[UserLabelLanguageCode.eng] = "Start";
            configuration.Translations.Add("KS-0002")[UserLabelLanguageCode.eng] = "Stop";
            return configuration;
        }

        [Fact]
        public void AddedTranslationsTakeTheFirstFreeNameAndRemovedOnesLeaveTheModel()
        {
            TestStart.Container.GetInstance<IEventAggregator>();
            DisplayUserLabelsConfiguration configuration = NewConfiguration();
            UserLabelManagerViewModel manager = UserLabelManagerViewModel.Instance;
            manager.LoadModel(configuration);

            // Two adds take KS-0001, the gap, and then KS-0003, the next number after KS-0002.
            // They are appended after the existing mnemonics.
            manager.MainConfiguration.AddNewTranslationCommand.Execute(null);
            manager.MainConfiguration.AddNewTranslationCommand.Execute(null);
            Assert.Equal(new[] { "KS-0000", "KS-0002", "KS-0001", "KS-0003" }, configuration.Mnemonics.Select(m => m.Value).ToArray());

            TranslationItemViewModel stop = manager.FindTranslationItemFromKey("KS-0002");
            // The remove command works on SelectedItems, so the item to delete is selected first.
            manager.TranslationsViewModel.SelectedItems = new System.Collections.ObjectModel.ObservableCollection<TranslationItemViewModel> { stop };
            manager.MainConfiguration.RemoveSelectedTranslationsCommand.Execute(null);

            Assert.DoesNotContain(configuration.Mnemonics, m => m.Value == "KS-0002");
            Assert.Null(manager.FindTranslationItemFromKey("KS-0002"));
            // Once KS-0002 is removed it is free again and is handed out before KS-0003.
            Assert.Equal("KS-0002", manager.GetUniqueMnemonicName());
        }

        [Fact]
        public void ARenamedTranslationDeletedBeforeSavingLeavesTheModel()
        {
            TestStart.Container.GetInstance<IEventAggregator>();
            DisplayUserLabelsConfiguration configuration = NewConfiguration();
            UserLabelManagerViewModel manager = UserLabelManagerViewModel.Instance;
            manager.LoadModel(configuration);

            TranslationItemViewModel stop = manager.FindTranslationItemFromKey("KS-0002");
            // The item is renamed in the view model only, before any save, and then deleted.
            stop.MnemonicValue = "KS-0009";
            manager.TranslationsViewModel.SelectedItems = new System.Collections.ObjectModel.ObservableCollection<TranslationItemViewModel> { stop };
            manager.MainConfiguration.RemoveSelectedTranslationsCommand.Execute(null);

            // The delete must remove the configuration entry the item came from, even though the
            // item now shows another name. Only KS-0000 is left.
            Assert.Equal(new[] { "KS-0000" }, configuration.Mnemonics.Select(m => m.Value).ToArray());
        }

        [Fact]
        public void ActivatingALanguagePublishesItAndShowsIt()
        {
            var events = TestStart.Container.GetInstance<IEventAggregator>();
            UserLabelManagerViewModel manager = UserLabelManagerViewModel.Instance;
            manager.LoadModel(NewConfiguration());
            var activated = new List<UserLabelLanguageCode>();
            // Each activation event records the code of the language it carries.
            SubscriptionToken token = events.GetEvent<UserLabelLanguageActivated>().Subscribe(e => activated.Add(e.LanguageActivated.Code));
            try
            {
                manager.Languages[UserLabelLanguageCode.fra].IsActivated = true;
            }
            finally
            {
                // Unsubscribing in finally stops the handler from outliving this test on the
                // container's aggregator.
                events.GetEvent<UserLabelLanguageActivated>().Unsubscribe(token);
            }

            // Setting IsActivated on French publishes exactly one event, for French.
            Assert.Equal(new[] { UserLabelLanguageCode.fra }, activated.ToArray());
            // After French is activated, two languages are visible.
            Assert.Equal(2, manager.MainConfiguration.VisibleLanguages.Length);
        }

        [Fact]
        public void NoNameIsGivenOnceEveryNumberIsTaken()
        {
            TestStart.Container.GetInstance<IEventAggregator>();
            var configuration = new DisplayUserLabelsConfiguration();
            // This fills mnemonics KS-0000 through KS-9998, that is 9999 names.
            for (int i = 0; i < 9999; i++)
            {
                configuration.Translations.Add(string.Format("KS-{0:D4}", i));
            }
            UserLabelManagerViewModel manager = UserLabelManagerViewModel.Instance;
            manager.LoadModel(configuration);

            // Asking for another name throws OverflowException instead of returning a name.
            Assert.Throws<System.OverflowException>(() => manager.GetUniqueMnemonicName());
            // The small configuration is reloaded so the singleton does not keep the full list for
            // later tests.
            manager.LoadModel(NewConfiguration());
        }
    }
}
