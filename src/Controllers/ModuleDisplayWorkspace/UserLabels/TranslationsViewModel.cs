/*
 * Holds the label rows for one UserLabelTranslationCollection, wrapping each entity in a
 * TranslationItemViewModel. LoadModel must run first, because adding and removing rows go through
 * the stored collection. Removing a row publishes a deletion event, removes the entry from the
 * collection by mnemonic, and then drops the row. Selection is resolved by each row's Guid. Dirty
 * tracking, save, clean and validation delegate to the rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Events;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels
{
    /// <summary>
    /// Represent the user labels list of content in the user labels view
    /// </summary>
    public class TranslationsViewModel : DirtyViewModelBase, IDirtyViewModel
    {
        #region Fields

        /// <summary>
        /// Entity associated with the viewmodel
        /// </summary>
        private UserLabelTranslationCollection _translationsModel;

        #endregion


        #region Properties
        #region Items

        public const string ItemsPropertyName = "Items";
        /// <summary>
        /// Starts empty and non-null. LoadModel appends to it without clearing it first.
        /// </summary>
        private ObservableCollection<TranslationItemViewModel> _items = new ObservableCollection<TranslationItemViewModel>();
      
        public ObservableCollection<TranslationItemViewModel> Items
        {
            get
            {
                return _items;
            }
            set
            {
                // Replacing the collection does not touch the underlying entity collection.
                _items = value;
                OnPropertyChanged(ItemsPropertyName);
            }
        }

        #endregion

        #region SelectedItem

        public const string SelectedItemPropertyName = "SelectedItem";

        private TranslationItemViewModel _selectedItem;

        public TranslationItemViewModel SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;
                OnPropertyChanged(SelectedItemPropertyName);
            }
        }

        #endregion

        #region SelectedItems

        public const string SelectedItemsPropertyName = "SelectedItems";
        private ObservableCollection<TranslationItemViewModel> _selectedItems = new ObservableCollection<TranslationItemViewModel>();

        public ObservableCollection<TranslationItemViewModel> SelectedItems
        {
            get
            {
                return _selectedItems;
            }
            set
            {
                _selectedItems = value;
                OnPropertyChanged(SelectedItemsPropertyName);
            }
        }

        /// <summary>
        /// Snapshots the selection as Guids, so RemoveSelectedItems can keep iterating while rows
        /// leave Items and possibly SelectedItems.
        /// </summary>
        private Guid[] SelectedItemIds
        {
            get
            {
                if (SelectedItems == null)
                {
                    return new Guid[0];
                }
                return SelectedItems.Select(item => item.Identifier).ToArray();
            }
        }

        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// Load the viewmodel with a given entity
        /// </summary>
        /// <param name="translationsModel"></param>
        internal void LoadModel(UserLabelTranslationCollection translationsModel)
        {
            if (translationsModel == null)
            {
                throw new ArgumentNullException("userLabelsCollectionObjectEntity");
            }
            // Stored for later adds and removes.
            _translationsModel = translationsModel;
            // One row per entity, in the collection's enumeration order.
            _translationsModel.ToList().ForEach(model => Items.Add(new TranslationItemViewModel(model)));
        }

        /// <summary>
        /// Add a new item using the <see cref="mnemonicValue"/>
        /// </summary>
        /// <param name="mnemonicValue"></param>
        internal void AddNewItemWithMnemonic(string mnemonicValue)
        {
            // The entity is created by the collection first and then wrapped, so the model and
            // Items grow together.
            UserLabelTranslation newItemEntity = _translationsModel.Add(mnemonicValue);
            Items.Add(new TranslationItemViewModel(newItemEntity));
        }

        /// <summary>
        /// Remove a given item
        /// </summary>
        /// <param name="translation"></param>
        internal void RemoveItem(TranslationItemViewModel translation)
        {
            if (translation == null)
            {
                return;
            }
            // A row that is not in Items is ignored and no deletion event is published for it.
            if (Items.Contains(translation))
            {
                var translationItemViewModelValueDeletedEventArgs = new TranslationItemViewModelValueDeletedEventArgs(translation.MnemonicValue);
                // The deletion is published before the model entry is removed by its saved mnemonic:
                // the row's unsaved edits are dropped first, so a renamed row removes its own entry.
                ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<TranslationItemViewModelValueDeleted>().Publish(translationItemViewModelValueDeletedEventArgs);
                translation.Clean();
                _translationsModel.Remove(translation.MnemonicValue);
                Items.Remove(translation);
            }
        }

        /// <summary>
        /// Remove selected user labels
        /// </summary>
        internal void RemoveSelectedItems()
        {
            // A null selection removes nothing.
            if (SelectedItems == null)
            {
                return;
            }
            foreach (var selectItemId in SelectedItemIds)
            {
                var temp = selectItemId;
                // Rows already gone from Items yield null and are skipped.
                var translation = Items.SingleOrDefault(item => item.Identifier == temp);
                if (translation != null)
                {
                    RemoveItem(translation);
                }
            }
        }

        #endregion

        #region Implementation of IDirtyViewModel
        [XmlIgnore]
        public bool DeepDirty
        {
            get
            {
                // True if any row is dirty; an empty list is never dirty.
                return Items.Any(item => item.Dirty);
            }
        }

        public void SaveCurrentViewModel()
        {
            // Iterates a snapshot; rows without an entity are left unsaved by their own Save.
            Items.ToList().ForEach(item => item.Save());
        }

        public void CleanCurrentViewModel()
        {
            // Every row discards its unsaved edits; this relies on each row having an entity.
            Items.ToList().ForEach(item => item.Clean());
        }

        [XmlIgnore]
        public bool IsValid
        {
            get
            {
                // True when all rows are valid; an empty list is
                // invalid.
                return Items.Any() && Items.All(item => item.IsValid);
            }
        }

        #endregion
    }
}
