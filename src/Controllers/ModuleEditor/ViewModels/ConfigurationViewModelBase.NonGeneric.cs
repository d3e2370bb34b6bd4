/*
 * Holds an editable copy of a PLC object's symbol and comment, checks the symbol and writes both
 * back to the object on save. The constructor copies the values from the object and attaches a
 * handler to its PropertyChanged. When the object's Symbol or Comment changes, the handler copies
 * it in and marks the view model clean. SaveCurrentViewModel writes back only while Error is
 * empty, and CleanCurrentViewModel reverts to the object's values. UnsubscribeEvent detaches the
 * handler that the constructor attached.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    public class ConfigurationViewModelBase : DirtyViewModelBase, IConfigurationViewModelBase, IReleaseEvent
    {
        private readonly BasePlcObject _baseObject;
        private string _symbol;
        private string _comment;
        /// <summary>
        /// Set from outside this class: the indexer cannot check uniqueness itself, so it only
        /// reports this flag.
        /// </summary>
        private bool _hasSymbolUnicityError=false;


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
                    OnPropertyChanged("Comment");
                }
            }
        }
        public BasePlcObject BaseObject
        {
            get
            {
                return _baseObject;
            }
        }
        public string Symbol
        {
            get
            {
                return _symbol;
            }
            // The equality check runs before normalisation. Assigning "abc" while "ABC" is stored
            // passes the check, stores "ABC" again and still raises a notification.
            set
            {
                if(_symbol != value)
                {
                    _symbol = value;
                    if (!String.IsNullOrWhiteSpace(_symbol))
                    {
                        // Example: "my var" becomes "MY_VAR". Null, empty or whitespace-only
                        // values are stored unchanged.
                        _symbol = _symbol.ToUpperInvariant().Replace(' ', '_');
                    }
                    OnPropertyChanged("Symbol");
                }

            }
        }

        public bool HasSymbolUnicityError
        {
            get
            {
                return _hasSymbolUnicityError;
            }
            set
            {
                if(_hasSymbolUnicityError != value)
                {
                    _hasSymbolUnicityError = value;
                    OnPropertyChanged("HasSymbolUnicityError");
                    // Raising Symbol as well makes anything that validates Symbol through the
                    // indexer read it again, so the duplicate error appears or clears.
                    OnPropertyChanged("Symbol");
                }
            }
        }
        
        public bool IsVisible
        {
            get
            {
                return true;
            }
        }

        public ConfigurationViewModelBase(BasePlcObject source)
        {
            _baseObject = source;
            // The fields are assigned directly, so the initial symbol is not normalised and no
            // notification is raised.
            _symbol = source.Symbol;
            _comment = source.Comment;
            _hasSymbolUnicityError = false;

            BaseObject.PropertyChanged += OnModelPropertyChanged;
        }

        /// <summary>
        /// Only Symbol and Comment are copied. They go through the setters, so the symbol is
        /// normalised and bindings are notified.
        /// </summary>
        protected virtual void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            if (e.PropertyName == "Symbol")
            {
                Symbol = _baseObject.Symbol;
            }
            else if (e.PropertyName == "Comment")
            {
                Comment = _baseObject.Comment;
            }
            // Only the model properties copied here mark the view model clean.
            if (e.PropertyName == "Symbol" || e.PropertyName == "Comment")
            {
                SetClean();
            }
        }

        /// <summary>
        /// When the view model is invalid, nothing is written and the dirty state is kept.
        /// </summary>
        public virtual void SaveCurrentViewModel()
        {
            if (IsValid)
            {
                _baseObject.Symbol = Symbol;
                _baseObject.Comment = Comment;

                SetClean();
            }
        }
        /// <summary>
        /// Also clears the duplicate flag. Otherwise a reverted symbol could still show the
        /// duplicate error.
        /// </summary>
        public virtual void CleanCurrentViewModel()
        {
            Symbol = BaseObject.Symbol;
            Comment = BaseObject.Comment;
            HasSymbolUnicityError = false;

            SetClean();
        }
        public virtual bool IsValid
        {
            get
            {
                return String.IsNullOrEmpty(Error);
            }
        }
        /// <summary>
        /// Here this matches Dirty. Overrides can add dirty state from child view models.
        /// </summary>
        public virtual bool DeepDirty
        {
            [ExcludeFromCodeCoverage]
            get
            {
                return Dirty;
            }
        }

        /// <summary>
        /// Only the symbol is checked. An empty string means the view model is valid.
        /// </summary>
        public virtual string Error
        {
            get
            {
                return this["Symbol"];
            }
        }
        [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.ToUpperInvariant", Justification = "This code is by default along with the toString()")]
        public virtual string this[string columnName]
        {
            get
            {
                // Checks run in this order: syntax, then duplicate, then keyword, and the first
                // failure is returned. An empty or null symbol passes all checks, and any column
                // other than "Symbol" yields an empty string.
                switch (columnName)
                {
                    case "Symbol":
                        if (!String.IsNullOrEmpty(Symbol))
                        {
                            if (!SymbolValidationHelper.IsValidSyntaxForSymbol(Symbol))
                            {
                                return String.Format(CultureInfo.CurrentCulture, LocalizationResources.SymbolInvalidSyntaxError, Symbol);
                            }
                            if (HasSymbolUnicityError)
                            {
                                return LocalizationResources.SymbolAlreadyExistingError;
                            }
                            if (SymbolValidationHelper.IsKeyWord(Symbol))
                            {
                                return String.Format(CultureInfo.CurrentCulture, LocalizationResources.SymbolKeyWordError, Symbol);
                            }
                        }

                        break;
                    default: break;
                }

                return string.Empty;
            }
        }

        public virtual void UnsubscribeEvent()
        {
            BaseObject.PropertyChanged -= OnModelPropertyChanged;
        }
    }
}
