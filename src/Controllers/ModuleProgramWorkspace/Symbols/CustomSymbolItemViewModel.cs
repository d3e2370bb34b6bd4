using System;
using System.ComponentModel;
using System.Globalization;

using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Symbols
{
    /// <summary>
    /// Data context of CustomSymbol pane items.
    /// </summary>
    public class CustomSymbolItemViewModel : DirtyViewModelBase, IDataErrorInfo
    {
        #region Fields

        private string _customAddress;
        private string _customSymbol;
        private string _customComment;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the custom address.
        /// </summary>
        /// <value>The custom address.</value>
        public string CustomAddress
        {
            get
            {
                return _customAddress;
            }

            set
            {
                if (_customAddress != value)
                {
                    _customAddress = value;
                    // The symbol error depends on whether an address is set, so a change of
                    // address also raises a change on CustomSymbol to make the view re-query its
                    // validation.
                    OnPropertyChanged("CustomAddress");
                    OnPropertyChanged("CustomSymbol");
                }
            }
        }

        /// <summary>
        /// Gets or sets the custom symbol.
        /// </summary>
        /// <value>The custom symbol.</value>
        public string CustomSymbol
        {
            get
            {
                return _customSymbol;
            }

            set
            {
                // The comparison is made against the raw input, while the field may then hold the
                // normalized form, so typing "a" after "A" still sets the field and raises the
                // event.
                if (_customSymbol != value)
                {
                    _customSymbol = value;

                    // Null, empty or whitespace-only values are stored as given; only a non-blank
                    // value is upper-cased and has its spaces turned into underscores, e.g. "my
                    // var" becomes "MY_VAR".
                    if (!string.IsNullOrWhiteSpace(_customSymbol))
                    {
                        // replace space by _ and set to uppercase because symbol name are Insensitive
                        _customSymbol = _customSymbol.ToUpperInvariant().Replace(' ', '_');
                    }

                    OnPropertyChanged("CustomSymbol");
                }
            }
        }

        /// <summary>
        /// Gets or sets the custom comment.
        /// </summary>
        /// <value>The custom comment.</value>
        public string CustomComment
        {
            get
            {
                return _customComment;
            }

            set
            {
                if (_customComment != value)
                {
                    _customComment = value;
                    OnPropertyChanged("CustomComment");
                }
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Reset object contents
        /// </summary>
        public void Reset()
        {
            CustomAddress = string.Empty;
            CustomSymbol = string.Empty;
            CustomComment = string.Empty;
        }
        #endregion

        #region IDataErrorInfo implementation

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "CustomAddress":
                        // An empty or null address is never reported as an error here; the
                        // missing-symbol check below covers the pair.
                        if (!string.IsNullOrEmpty(_customAddress))
                        {
                            // case Insensitive
                            string addressError = _customAddress.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
                            if (!DescriptorValidationHelper.CanDescriptorBeSymbolized(addressError))
                            {
                                // An address that cannot be symbolized gets the more specific
                                // "already assigned" message when it is taken, and the generic
                                // invalid-address message otherwise.
                                if (DescriptorValidationHelper.IsAlreadySymbolized(addressError))
                                {
                                    return
                                        string.Format(CultureInfo.CurrentCulture, Resources.LocalizationResources.InvalidAddressAlreadyAssigned, addressError);
                                }

                                return string.Format(CultureInfo.CurrentCulture, Resources.LocalizationResources.InvalidAddress, addressError);
                            }
                        }

                        break;
                    case "CustomSymbol":
                        if (!string.IsNullOrEmpty(_customSymbol))
                        {
                            // case Insensitive
                            string symbolError = _customSymbol.ToUpper(System.Globalization.CultureInfo.CurrentCulture);

                            // Issue: JIRA64
                            // Element Name must not contain empty space at the end.
                            // Even use Space ( i.e. _customSymbol.Trim(),  Space(many space) at the end will still give valid successful result.
                            // Solution: Block the user from entering without triggerring any valid test.
                            if (!SymbolValidationHelper.IsValidSyntaxForSymbol(symbolError) || symbolError.Length > 32)
                            {
                                return string.Format(CultureInfo.CurrentCulture, Resources.LocalizationResources.SymbolInvalidSyntaxError, symbolError);
                            }


                            // Rule 1. verify that the symbol is not a keyword
                            if (ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().IsKeyWord(symbolError))
                            {
                                return string.Format(CultureInfo.CurrentCulture, Resources.LocalizationResources.SymbolKeyWordError, symbolError);
                            }

                            // Rule 2. verify if it does already exist
                            if (SoMachineBasicContext.Instance.PlcObjects.ContainsSymbol(symbolError))
                            {
                                return Resources.LocalizationResources.SymbolAlreadyExistingError;
                            }
                        }
                        else
                        {
                            // A symbol is required only once an address has been entered; both
                            // fields empty is valid.
                            if (!string.IsNullOrEmpty(_customAddress))
                            {
                                return Resources.LocalizationResources.RequiredFieldEmpty;
                            }
                        }

                        break;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        public string Error
        {
            // Concatenates both messages, so an empty result means the whole item is valid.
            get { return this["CustomAddress"] + this["CustomSymbol"]; }
        }

        /// <summary>
        /// Simulate an update on properties, to update error messages.
        /// </summary>
        /// <remarks>Added to manage change on symbol with application alive.</remarks>
        public void UpdateValidation()
        {
            // Raises change notifications without changing values so bound fields re-run
            // validation, e.g. after symbols elsewhere in the application have changed.
            OnPropertyChanged("CustomAddress");
            OnPropertyChanged("CustomSymbol");
        }
        #endregion
    }
}
