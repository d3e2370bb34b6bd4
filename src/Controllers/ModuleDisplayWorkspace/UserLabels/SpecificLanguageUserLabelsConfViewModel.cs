/*
 * Configures user labels for one chosen language, shown beside the reference language when one
 * exists. Both languages are read live from UserLabelsManager on every access rather than stored
 * here. The constructor requires a selected language and then ranks language codes for tab order.
 * The view is read-only for structure: both add and remove commands are null, the mnemonic cannot
 * be edited, and there are no event subscriptions to set up or tear down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels
{
    public class SpecificLanguageUserLabelsConfViewModel : UserLabelConfigurationViewModelBase
    {
        #region Properties

        #region SelectedLanguage

        public const string SelectedLanguagePropertyName = "SelectedLanguage";

        public UserLabelLanguageViewModel SelectedLanguage
        {
            get
            {
                // Not cached, so a change of selection in the manager is seen on the next read.
                return UserLabelsManager.SelectedLanguage;
            }
        }

        #endregion

        /// <summary>
        /// Get the current reference language
        /// </summary>
        public UserLabelLanguageViewModel ReferenceLanguage
        {
            get
            {
                // SingleOrDefault yields null when no language is flagged as reference and throws
                // InvalidOperationException when more than one is flagged, so at most one
                // reference language is expected.
                return UserLabelsManager.Languages.Values.SingleOrDefault(item => item.IsReferenceLanguage);
            }
        }

        /// <summary>
        /// Defines the visible positions order of the language
        /// </summary>
        private ObservableDictionary<UserLabelLanguageCode, int> _visiblePositions = new ObservableDictionary<UserLabelLanguageCode, int>();

        #endregion

        public SpecificLanguageUserLabelsConfViewModel(UserLabelManagerViewModel userLabelManager)
            : base(userLabelManager)
        {
            // Checked before SetVisiblePositions runs, because that method reads
            // SelectedLanguage.Code on both of its branches.
            if(UserLabelsManager.SelectedLanguage == null)
            {
                throw new InvalidOperationException("The userLabelManager.SelectedLanguage cannot be null.");
            }
            SetVisiblePositions();
        }

        /// <summary>
        /// Set the visibles positions of the language in the tabs
        /// </summary>
        private void SetVisiblePositions()
        {
            // ReferenceLanguage is re-queried on each access here. Example with reference EN and
            // selected FR: EN gets 1, FR gets 2, and every other key already present gets 3. With
            // no reference language, FR gets 1 and the rest get 2.
            if (ReferenceLanguage != null)
            {
                // Positions
                VisiblePositions[ReferenceLanguage.Code] = 1;
                VisiblePositions[SelectedLanguage.Code] = 2;
                // ToList takes a snapshot before the values are rewritten, so the dictionary is
                // not modified while the Where query is still enumerating it.
                VisiblePositions.Where(item => item.Key != ReferenceLanguage.Code && item.Key != SelectedLanguage.Code).ToList().ForEach(item => VisiblePositions[item.Key] = 3);
            }
            else
            {
                // Positions
                VisiblePositions[SelectedLanguage.Code] = 1;
                VisiblePositions.Where(item => item.Key != SelectedLanguage.Code).ToList().ForEach(item => VisiblePositions[item.Key] = 2);
            }
        }

        /// <summary>
        /// No add command is offered in this view; bindings receive null.
        /// </summary>
        public override System.Windows.Input.ICommand AddNewTranslationCommand
        {
            get { return null; }
        }

        /// <summary>
        /// No remove command is offered in this view either; bindings receive null.
        /// </summary>
        public override System.Windows.Input.ICommand RemoveSelectedTranslationsCommand
        {
            get { return null; }
        }

        public override UserLabelLanguageViewModel[] VisibleLanguages 
        {
            get
            {
                // The selected language comes first and the reference language second. Null
                // entries are filtered out, so with no reference language the array holds only the
                // selected language.
                var localList = new List<UserLabelLanguageViewModel>() {SelectedLanguage, ReferenceLanguage};
                return localList.Where(item => item != null).ToArray();
            }
        }

        public override bool IsMnemonicReadOnly
        {
            get
            {
                // Always true here, so the mnemonic column cannot be edited in this view.
                return true;
            }
        }

        /// <summary>
        /// Nothing is subscribed, so there is nothing for the unsubscribe method to undo.
        /// </summary>
        public override void SubscribeEvents()
        {
        }

        public override void UnsubscriveEvents()
        {
        }
    }
}
