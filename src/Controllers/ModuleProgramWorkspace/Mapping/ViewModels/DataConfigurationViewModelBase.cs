/*
 * Holds an editable copy of a PLC object's symbol, comment and usage list, validates the symbol
 * for error-info binding, and writes the copy back on save. The constructor copies the values from
 * the model and subscribes to the model's PropertyChanged and to the local usage collection. Model
 * changes are pulled into the copy by OnModelPropertyChanged, and local usage edits are reported
 * as a Usages change. SaveCurrentViewModel pushes the copy to the model only when IsValid holds,
 * CleanCurrentViewModel discards edits by reloading from the model, and UnsubscribeEvent detaches
 * both handlers.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper.Exceptions;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    public class DataConfigurationViewModelBase :
        DirtyViewModelBase, 
        IViewModelBase<BasePlcObject>,
        IDataConfigurationViewModel
    {
        #region Members

        /// <summary>
        /// These property names serve both for change notifications and as keys for the error
        /// indexer.
        /// </summary>
        public const string CommentPropertyName = "Comment";
        public const string SymbolPropertyName = "Symbol";

        readonly BasePlcObject _baseObject;
        private readonly ObservableCollection<string> _usages;
        string _symbol;
        string _comment;
        /// <summary>
        /// Set from outside this class when the symbol is a duplicate; the indexer reports it only
        /// after the syntax check passes.
        /// </summary>
        private bool _hasSymbolUnicityError;
        /// <summary>
        /// When false, a null or empty symbol is reported as a required-field error instead of
        /// being accepted.
        /// </summary>
        bool _canSymbolBeEmpty;

        #endregion

        #region Properties

        public bool IsVisible
        {
            get { return true; }
        }

        /// <summary>
        /// Get the concrete IViewModel used in the mapping
        /// </summary>
        public virtual IDataConfigurationViewModel ConcreteViewModel
        {
            get
            {
                return this;
            }
        }

        public ObservableCollection<string> Usages
        {
            get { return _usages; }
        }

        public string Symbol
        {
            get
            {
                return _symbol;
            }
            set
            {
                if (_symbol != value)
                {
                    _symbol = value;
                    if (!string.IsNullOrWhiteSpace(_symbol)) {
                        // Non-blank symbols are upper-cased and spaces become underscores, so
                        // "motor speed" is stored as "MOTOR_SPEED"; null or whitespace-only values
                        // are stored unchanged. The inequality test runs on the raw value, so
                        // assigning "abc" over a stored "ABC" still normalizes it and raises a
                        // notification.
                        _symbol = _symbol.ToUpperInvariant ().Replace (' ', '_');
                    }
                    OnPropertyChanged(SymbolPropertyName);
                }
            }
        }

        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                if (_comment != value)
                {
                    _comment = value;
                    OnPropertyChanged(CommentPropertyName);
                }
            }
        }

        public BasePlcObject BaseObject
        {
            get { return _baseObject; }
        }

        public virtual bool IsValid
        {
            // Valid exactly when Error is empty; here Error carries only the symbol message, and
            // derived classes widen it by overriding Error.
            get { return string.IsNullOrEmpty (Error); }
        }

        public bool HasSymbolUnicityError
        {
            get { return _hasSymbolUnicityError; }
            set
            {
                if (_hasSymbolUnicityError != value)
                {
                    _hasSymbolUnicityError = value;
                    // Symbol is announced as well, so bindings query the indexer again and show or
                    // clear the duplicate-symbol message.
                    OnCleanPropertyChanged("HasSymbolUnicityError");
                    OnCleanPropertyChanged(SymbolPropertyName);
                }
            }
        }

        public virtual bool DeepDirty
        {
            get { return Dirty; }
        }

        #endregion

        #region Constructors
        
        public DataConfigurationViewModelBase(BasePlcObject basePlcObject, bool canSymbolBeEmpty = true)
        {
            // A null object leaves every field at its default, including a null Usages collection,
            // which is the case UnsubscribeEvent guards against.
            if (basePlcObject != null)
            {
                _baseObject = basePlcObject;
                _canSymbolBeEmpty = canSymbolBeEmpty;
                _hasSymbolUnicityError = false;
                _symbol = basePlcObject.Symbol;
                _comment = basePlcObject.Comment;
                // The usage list is deep-copied so that edits stay local until
                // SaveCurrentViewModel writes them back.
                _usages = DeepCopyHelper.DeepCopy(basePlcObject.Usages);

                _baseObject.PropertyChanged += OnModelPropertyChanged;
                _usages.CollectionChanged += OnUsagesOnCollectionChanged;
            }
        }

        #endregion
        
        public virtual void UnsubscribeEvent()
        {
            if (_baseObject != null)
            {
                _baseObject.PropertyChanged -= OnModelPropertyChanged;
            }

            if (_usages != null) _usages.CollectionChanged -= OnUsagesOnCollectionChanged;
        }

        public virtual void SaveCurrentViewModel()
        {
            // Invalid edits are not written, and the view model stays dirty.
            if (IsValid)
            {
                _baseObject.Symbol = _symbol;
                _baseObject.Comment = Comment;

                // Iterating over a snapshot keeps the loop intact if clearing or adding usages on
                // the model raises a Usages change that reloads _usages through
                // OnModelPropertyChanged.
                ObservableCollection<string> usages = DeepCopyHelper.DeepCopy(_usages);
                _baseObject.Usages.Clear();
                foreach (string usage in usages)
                {
                    _baseObject.AddUsage(usage);
                }

                SetClean();
            }
        }

        #region Implementation of IDirtyViewModel

        public virtual void CleanCurrentViewModel()
        {
            // The flag is reset on the field, which skips the notifications its setter would
            // raise; the Symbol assignment below still announces the symbol.
            _hasSymbolUnicityError = false;
            Symbol = _baseObject.Symbol;
            Comment = _baseObject.Comment;

            Usages.Clear();
            foreach (string usage in _baseObject.Usages)
            {
                Usages.Add(usage);
            }
            SetClean();
        }
        /// <summary>
        /// Announces Symbol without changing it, so bindings re-run the symbol validation in the
        /// indexer.
        /// </summary>
        public void RefreshSymbolUnicity(){
            OnCleanPropertyChanged(SymbolPropertyName);
        }

        public virtual bool IsEditableOnline
        {
            get { return false; }
        }
        #endregion

        protected virtual void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e == null) 
            {
                return;
            }

            if (e.PropertyName == SymbolPropertyName)
            {
                Symbol = _baseObject.Symbol;
            }
            else if (e.PropertyName == CommentPropertyName)
            {
                Comment = _baseObject.Comment;
            }
            else if(e.PropertyName == "Usages")
            {
                Usages.Clear();
                foreach (string usage in _baseObject.Usages)
                {
                    Usages.Add(usage);
                }
            }
            // Any named property change, whether handled above or not, marks the view model clean;
            // a null or empty name reloads nothing and leaves the dirty state alone.
            if (!string.IsNullOrEmpty(e.PropertyName)) SetClean();
        }

        private void OnUsagesOnCollectionChanged(object s, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or clear on the local list is surfaced as a Usages property change.
            OnPropertyChanged("Usages");
        }

        #region IDataErrorInfo

        public virtual string Error
        {
            get
            {
                return this[SymbolPropertyName];
            }
        }

        public virtual string this[string columnName]
        {
            [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Item of multiple case"), SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="Item of multiple case")]
            get
            {
                string error = string.Empty;
                switch (columnName)
                {
                    // Checks stop at the first failure, in the order syntax, duplicate, keyword,
                    // so a malformed symbol that is also a duplicate reports only the syntax
                    // error. Column names other than Symbol return an empty string.
                    case SymbolPropertyName:
                        if (!string.IsNullOrEmpty(_symbol))
                        {
                            if (!SymbolValidationHelper.IsValidSyntaxForSymbol(_symbol))
                            {
                                error = string.Format(CultureInfo.CurrentCulture, LocalizationResources.SymbolInvalidSyntaxError, _symbol);
                            }
                            else if (HasSymbolUnicityError)
                            {
                                error = LocalizationResources.SymbolAlreadyExistingError;
                            }
                            else
                            {
                                // The keyword check resolves the instruction validator from the
                                // service locator on every call.
                                var validator = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>();
                                if (validator.IsKeyWord(_symbol))
                                {
                                    error = string.Format(CultureInfo.CurrentCulture, LocalizationResources.SymbolKeyWordError, _symbol);
                                }
                            }
                        }
                        else if (!_canSymbolBeEmpty)
                        {
                            return LocalizationResources.RequiredFieldEmpty;
                        }
                        break;
                }
                return error;
            }
        }

        #endregion
    }
}
