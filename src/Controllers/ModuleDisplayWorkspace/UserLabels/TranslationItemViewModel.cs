/*
 * Models one label row: a mnemonic plus one text per language code, held in a working copy taken
 * from a UserLabelTranslation entity. Edits change only the working copy and publish a
 * TranslationItemViewModelValueChanged event through the Prism aggregator resolved from the
 * service locator. Save writes the copy back to the entity and marks the row clean, while Clean
 * discards the copy by re-reading the entity. Each instance gets its own Guid, so rows stay
 * distinct even when two share a mnemonic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Events;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels
{
    /// <summary>
    /// Represent one line in the Labels view
    /// </summary>
    public class TranslationItemViewModel : BaseEntityConfigurationViewModelBase
    {
        #region Fields

        /// <summary>
        /// Entity associated with the viewmodel
        /// </summary>
        private Entities.Display.UserLabels.UserLabelTranslation _translationModel;

        #endregion

        #region Properties

        #region MnemonicValue

        public const string MnemonicValuePropertyName = "MnemonicValue";

        private string _mnemonicValue;

        public string MnemonicValue
        {
            get
            {
                return _mnemonicValue;
            }
            set
            {
                // The event args are built before the field is assigned so they capture the old
                // value. Unlike the indexer, there is no equality check, so assigning the same
                // text still raises both notifications.
                var translationItemviewModelValueChangedEventArgs = new TranslationItemViewModelValueChangedEventArgs(_mnemonicValue, value);
                _mnemonicValue = value;
                OnPropertyChanged(MnemonicValuePropertyName);
                ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<TranslationItemViewModelValueChanged>().Publish(translationItemviewModelValueChangedEventArgs);
            }
        }

        /// <summary>
        /// Only codes already in the working dictionary are reachable. Get returns null for an
        /// unknown code, and set silently ignores one, so no language can be added through the
        /// indexer.
        /// </summary>
        public string this[UserLabelLanguageCode languageCode]
        {
            get
            {
                if (!_translationValuesByLanguageCode.ContainsKey(languageCode))
                {
                    return null;
                }
                return _translationValuesByLanguageCode[languageCode];
            }
            set
            {
                if (!_translationValuesByLanguageCode.ContainsKey(languageCode))
                {
                    return;
                }
                // Skipping identical values avoids publishing a change event when nothing changed.
                if (_translationValuesByLanguageCode[languageCode] == value)
                {
                    return;
                }
                var translationItemviewModelValueChangedEventArgs = new TranslationItemViewModelValueChangedEventArgs(MnemonicValue, languageCode, _translationValuesByLanguageCode[languageCode], value);
                _translationValuesByLanguageCode[languageCode] = value;
                ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<TranslationItemViewModelValueChanged>().Publish(translationItemviewModelValueChangedEventArgs);
                // The notification name is the code's string form in brackets, the same form
                // UpdateWithEntityPropertyName matches against.
                OnPropertyChanged(string.Format("[{0}]", languageCode));
            }
        }

        public const string TranslationValuePropertyName = "TranslationValue";

        /// <summary>
        /// Its keys are fixed by the constructor or by Clean; the indexer only rewrites values for
        /// keys that exist.
        /// </summary>
        private ObservableDictionary<UserLabelLanguageCode, string> _translationValuesByLanguageCode;

        #endregion

        private bool IsAssociatedWithModel
        {
            get
            {
                // False only for rows built with the internal constructor, which then have nothing
                // for Save to write into.
                return _translationModel != null;
            }
        }

        /// <summary>
        /// Assigned a new Guid per instance. TranslationsViewModel finds selected rows by this
        /// value rather than by mnemonic.
        /// </summary>
        public Guid Identifier { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Get the languages having a non empty value for this label
        /// </summary>
        /// <returns></returns>
        internal UserLabelLanguageCode[] GetLanguagesWithNonEmptyValue()
        {
            // Both null and empty strings count as empty. The order of the result follows the
            // dictionary's enumeration order.
            var localList = new List<UserLabelLanguageCode>();
            foreach (var keyValuePair in _translationValuesByLanguageCode)
            {
                if (!string.IsNullOrEmpty(keyValuePair.Value))
                {
                    localList.Add(keyValuePair.Key);
                }
            }
            return localList.ToArray();
        }

        #endregion

        #region  Overrided Methods

        /// <summary>
        /// Only entity notifications named like "[code]" for a code that is already tracked are
        /// copied in. Other names, including any mnemonic change, leave the row untouched.
        /// </summary>
        protected override void UpdateWithEntityPropertyName(BaseEntity entityObject, string propertyName)
        {
            var entity = entityObject as Entities.Display.UserLabels.UserLabelTranslation;
            if (entity == null)
            {
                return;
            }
            foreach (var keyValuePair in _translationValuesByLanguageCode)
            {
                if (propertyName == string.Format("[{0}]", keyValuePair.Key))
                {
                    _translationValuesByLanguageCode[keyValuePair.Key] = entity[keyValuePair.Key];
                    // The loop exits right after the write, so enumeration does not continue over
                    // the dictionary it just changed; each code matches at most one name anyway.
                    break;
                }
            }
        }

        public override void Save()
        {
            // A row without an entity is left as it is, so it is not marked clean.
            if (IsAssociatedWithModel)
            {
                _translationModel.Mnemonic.Value = MnemonicValue;
                // Every tracked code is written back, not only the changed ones.
                _translationValuesByLanguageCode.Keys.ToList().ForEach(code => _translationModel[code] = _translationValuesByLanguageCode[code]);
                SetClean();
            }
        }

        public override void Clean()
        {
            // Requires an entity-backed row. Unsaved mnemonic and translation edits are replaced
            // by the entity's current values.
            _mnemonicValue = _translationModel.Mnemonic.Value;
            // The whole dictionary is replaced, so the set of language keys is reset to the
            // entity's.
            _translationValuesByLanguageCode = new ObservableDictionary<UserLabelLanguageCode, string>(_translationModel.TranslationValues);
            SetClean();
        }

        public override bool IsValid
        {
            get
            {
                // Example: mnemonic "LBL1" with EN "Start" and FR "" is invalid. An empty mnemonic
                // is invalid whatever the translations hold.
                if (!string.IsNullOrEmpty(MnemonicValue))
                {
                    return !_translationValuesByLanguageCode.Any(item => string.IsNullOrEmpty(item.Value));
                }
                return false;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Builds a row with no entity and an empty dictionary. The indexer setter therefore
        /// ignores every code, and Save does nothing.
        /// </summary>
        internal TranslationItemViewModel()
        {
            _translationValuesByLanguageCode = new ObservableDictionary<UserLabelLanguageCode, string>();
            Identifier = Guid.NewGuid();
        }

        public TranslationItemViewModel(Entities.Display.UserLabels.UserLabelTranslation translationModel)
            : base(translationModel)
        {
            if (translationModel == null)
            {
                throw new ArgumentNullException("translationEntity");
            }
            _translationModel = translationModel;

            // Seeds the fields directly rather than through the setters, so loading raises no
            // change events.
            _mnemonicValue = _translationModel.Mnemonic.Value;
            _translationValuesByLanguageCode = new ObservableDictionary<UserLabelLanguageCode, string>(_translationModel.TranslationValues);

            Identifier = Guid.NewGuid();
        }
        #endregion
    }
}
