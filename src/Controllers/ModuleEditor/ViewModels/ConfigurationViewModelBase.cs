/*
 * Edits the symbol and comment of a PLC object through copies held in the view model. The
 * constructor copies both values from the object and the UI edits the copies. SaveCurrentViewModel
 * writes them back only when validation passes, while CleanCurrentViewModel discards the edits and
 * reloads from the object. Validation is exposed through IDataErrorInfo and covers only the
 * symbol. A handler on the object's PropertyChanged pulls in symbol or comment changes made
 * elsewhere, and UnsubscribeEvent detaches it.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    /// <summary>
    /// The BasePlcObject constraint supplies the Symbol, Comment, Address and PropertyChanged
    /// members this class reads.
    /// </summary>
    public class ConfigurationViewModelBase<T> : DirtyViewModelBase, IConfigurationViewModelBase<T>, IViewModelBase<T>, IDirtyViewModel, IDataErrorInfo, IReleaseEvent where T : BasePlcObject
    {
        private readonly T _baseObject;
        private string _symbol;
        private string _comment;
        /// <summary>
        /// Nothing in this class sets it to true; only construction and CleanCurrentViewModel reset
        /// it to false.
        /// </summary>
        private bool _hasSymbolUnicityError;


        //Not for Productive use!
        public void AutoGeneratingColumnTest(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            e.Column.Visibility = Visibility.Collapsed;
        }

        public string NetworkAddress
        {
            // Computed from the object's address on every read and never announced through
            // PropertyChanged here, so bindings see a new value only when they read it again.
            get { return SoMachineBasicContext.Instance.PlcObjects.ConvertInstructionFromBusCoupler(BaseObject.Address); }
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
                    OnPropertyChanged("Comment");
                }
            }
        }

        public T BaseObject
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
            set
            {
                // The comparison uses the raw incoming value, before normalization, so assigning
                // "abc" when the stored symbol is "ABC" still stores "ABC" and raises
                // PropertyChanged.
                if (_symbol != value)
                {
                    _symbol = value;
                    
                    // Symbol belongs to IO objects in IEC 61131 which shows the different behavior
                    // with global IO variable's symbol, so the IO object's symbol should be automatically
                    // uppercased and all spaces replaced by underscores
                    if(!string.IsNullOrWhiteSpace(_symbol))
                    {
                        // Example: "motor speed" becomes "MOTOR_SPEED". Only space characters are
                        // replaced, and null, empty or whitespace-only values are kept as given.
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
                if (_hasSymbolUnicityError != value)
                {
                    _hasSymbolUnicityError = value;
                    OnPropertyChanged("HasSymbolUnicityError");
                    // Also raises Symbol so that bindings query this["Symbol"] again and show or
                    // clear the uniqueness message.
                    OnPropertyChanged("Symbol");
                }
            }
        }
        
        public bool IsVisible
        {
            get { return true; }
        }

        #region "Constructors"
        public ConfigurationViewModelBase(T source)
        {
            _baseObject = source;
            // Assigns the field directly, so the object's symbol is taken as is, without the
            // uppercase normalization the setter applies.
            _symbol = source.Symbol;
            _comment = source.Comment;
            _hasSymbolUnicityError = false;
            // UnsubscribeEvent is the only place this subscription is removed.
            BaseObject.PropertyChanged += OnModelPropertyChanged;
        }
        #endregion

        #region Protected/Private methods

        /// <summary>
        /// To Handle/Update ViewModel based on the BaseObject's Change.
        /// It may happpen that other part modifies the BaseObject's Property
        /// through code instead of UI changes
        /// </summary>
        /// <param name="sender">BaseObject</param>
        /// <param name="e">PropertyName</param>
        protected virtual void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            if (e.PropertyName == "Symbol")
            {
                // Goes through the setter, so a symbol changed on the model is normalized on its
                // way in.
                Symbol = _baseObject.Symbol;
            }
            else if (e.PropertyName == "Comment")
            {
                Comment = _baseObject.Comment;
            }
            else
            {
                return;
            }

            // Only symbol and comment notifications mark the view model clean; unrelated
            // properties leave the dirty state of pending edits alone.
            SetClean();
        }
        #endregion

        #region ConfigurationViewModelBase interface implementation

        public virtual void SaveCurrentViewModel()
        {
            // When validation fails, nothing is written to the object and SetClean is not called,
            // so the pending edits remain.
            if (IsValid)
            {
                _baseObject.Symbol = Symbol;
                _baseObject.Comment = Comment;
                SetClean();
            }
        }

        public virtual void CleanCurrentViewModel()
        {
            Symbol = BaseObject.Symbol;
            Comment = BaseObject.Comment;
            // Besides construction, this is the only place the uniqueness flag is reset; its
            // setter also raises Symbol again.
            HasSymbolUnicityError = false;
            SetClean();
        }
        #endregion

        #region IViewModelBase and IDirtyViewModel interface implementation

        public virtual bool IsValid
        {
            get
            {
                // Valid exactly when Error is empty, which here means the symbol check passed; an
                // override that extends Error extends this too.
                return string.IsNullOrEmpty(this.Error);
            }
        }

        public virtual bool DeepDirty
        {
            get
            {
                return Dirty;
            }
        }
        #endregion

        #region IDataErrorInfo interface implementation

        public virtual string Error
        {
            get
            {
                return this["Symbol"];
            }
        }

        /// <summary>
        /// Checks run in the order syntax, uniqueness, keyword, and the first failure is returned.
        /// A null or empty symbol, or any other column name, yields an empty string. Example: a
        /// symbol with valid syntax that is flagged as non-unique reports only the uniqueness
        /// message, even if it is also a keyword.
        /// </summary>
        public virtual string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Symbol":
                        if (!string.IsNullOrEmpty(Symbol))
                        {
                            if (!SymbolValidationHelper.IsValidSyntaxForSymbol(Symbol))
                            {
                                return string.Format(CultureInfo.CurrentCulture, LocalizationResources.SymbolInvalidSyntaxError, Symbol);
                            }
                            else if (HasSymbolUnicityError)
                            {
                                return LocalizationResources.SymbolAlreadyExistingError;
                            }
                            else if (ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().IsKeyWord(Symbol))
                            {
                                return string.Format(CultureInfo.CurrentCulture, LocalizationResources.SymbolKeyWordError, Symbol);
                            }
                        }
                        break;
                }

                return String.Empty;
            }
        }
        #endregion

        #region IReleaseEvent Members

        public virtual void UnsubscribeEvent()
        {
            // Virtual so that subclasses which add subscriptions can extend the cleanup.
            BaseObject.PropertyChanged -= OnModelPropertyChanged;
        }

        #endregion
    }
}
