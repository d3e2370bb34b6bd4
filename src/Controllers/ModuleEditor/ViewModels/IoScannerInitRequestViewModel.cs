/*
 * Holds one initialization request row (request id, access type, offset, length, initialization
 * value, comment and an edit flag), and each setter raises a change notification only when the
 * value really changes. The IDataErrorInfo indexer range-checks Offset, Length and
 * InitializationValue. When a value passes, the indexer writes it back through the public setters
 * in a normalized text form, so reading validation can itself change properties and raise
 * notifications. Error joins the three column results, and IsValid is true only when that joined
 * text is empty. Clone copies all seven properties into a new instance and marks the copy clean.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;

    using CustomerSoftware.Pace.ShellToolkit.ViewModel;

    using Entities;
    using Entities.PLCObjects.SerialLine;

    using Microsoft.Practices.ServiceLocation;

    using Resources;

    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;

    using IDirtyViewModel = global::JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common.IDirtyViewModel;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.OrderingRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "Reviewed. Suppression is OK here.")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.ReadabilityRules", "SA1600:ElementsMustBeDocumented", Justification = "Reviewed. Suppression is OK here.")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1618:GenericTypeParametersMustBeDocumented", Justification = "Reviewed. Suppression is OK here.")]
    public class IoScannerInitRequestViewModel : DirtyViewModelBase, IDataErrorInfo, IDirtyViewModel, ICloneable
    {
        private int _requestId;

        /// <summary>
        /// Stored as text rather than a number, so any typed value, including non-numeric or
        /// out-of-range input, is kept and then reported by the indexer instead of being lost at
        /// binding.
        /// </summary>
        private string _length;

        /// <summary>
        /// Selects the allowed ranges for both Length and InitializationValue in the indexer.
        /// </summary>
        private IoScannerInitRequestAccessType _accessType;

        private string _offset;

        private string _initializationValue;

        private string _comment;

        /// <summary>
        /// Starts true in the constructor; the assistant's delete, move and paste commands refuse
        /// to act on a row whose flag is false.
        /// </summary>
        private bool _canEditInitRequest;

        /// <summary>
        /// Gets or sets RequestId.
        /// </summary>
        public int RequestId
        {
            get
            {
                return _requestId;
            }
            set
            {
                if (value != _requestId)
                {
                    _requestId = value;
                    OnPropertyChanged("RequestId");
                }
            }
        }

        /// <summary>
        /// Gets or sets AccessType.
        /// </summary>
        public IoScannerInitRequestAccessType AccessType
        {
            get
            {
                return _accessType;
            }
            set
            {
                if (value != _accessType)
                {
                    _accessType = value;
                    // Length and InitializationValue are also announced because their validation
                    // ranges depend on the access type, so bound views query the indexer again for
                    // those columns.
                    OnPropertyChanged("AccessType");
                    OnPropertyChanged("Length");
                    OnPropertyChanged("InitializationValue");
                }
            }
        }

        /// <summary> 
        /// Gets or sets Offset.
        /// </summary>
        public string Offset
        {
            get
            {
                return _offset;
            }
            set
            {
                if (value != _offset)
                {
                    _offset = value;
                    this.OnPropertyChanged("Offset");
                }
            }
        }

        /// <summary> 
        /// Gets or sets Length.
        /// </summary>
        public string Length
        {
            get
            {
                return _length;
            }
            set
            {
                if (value != _length)
                {
                    _length = value;
                    this.OnPropertyChanged("Length");
                }
            }
        }

        /// <summary> 
        /// Gets or sets InitializationValue.
        /// </summary>
        public string InitializationValue
        {
            get
            {
                return _initializationValue;
            }
            set
            {
                if (value != _initializationValue)
                {
                    _initializationValue = value;
                    OnPropertyChanged("InitializationValue");
                }
            }
        }

        /// <summary> 
        /// Gets or sets Comment.
        /// </summary>
        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                if (value != _comment)
                {
                    _comment = value;
                    OnPropertyChanged("Comment");
                }
            }
        }

        /// <summary>
        /// Gets or sets CanEditInitRequest.
        /// </summary>
        public bool CanEditInitRequest
        {
            get { return _canEditInitRequest; }
            set
            {
                if (_canEditInitRequest != value)
                {
                    _canEditInitRequest = value;
                    OnPropertyChanged("CanEditInitRequest");
                }
            }
        }
        #region IDataErrorInfo Members

        /// <summary>
        /// Gets the not validated rule as error string.
        /// </summary>
        /// <param name="columnName">The column name.</param>
        /// <returns>The errors of a column name validation rules.</returns>
        public string this[string columnName]
        {
            get
            {
                // Shared by every branch below; in the Length case it still holds the value parsed
                // by whichever TryParse succeeded when the code reaches the normalization after
                // the inner switch.
                int comIntVal;
                switch (columnName)
                {
                    case "Offset":
                        // A null or empty offset is reported with the same 0 to 65535 message as
                        // an out-of-range one.
                        if (String.IsNullOrEmpty(_offset))
                        {
                            return string.Format(LocalizationResources.IntegerRangeErrorMsg, 0, 65535);
                        }

                        // Hexadecimal detection is tried first, then binary, then plain decimal; a
                        // token taken by an earlier form is never tested against a later one.
                        if (NumberBaseHelper.IsAHexadecimal(_offset))
                        {
                            if (!NumberBaseHelper.HexaToInt(_offset, out comIntVal) || comIntVal < 0 || comIntVal > 65535)
                            {
                                return string.Format(LocalizationResources.IntegerRangeErrorMsg, 0, 65535);
                            }

                            // Writing through the property rather than the field raises a
                            // notification when the text changes; for example, a hex offset that
                            // parses to 255 is rewritten as "16#FF". Once the text is already in
                            // that form, the setter's equality check skips any further
                            // notification.
                            Offset = "16#" + Convert.ToString(comIntVal, 16).ToUpper();
                            break;
                        }

                        if (NumberBaseHelper.IsABinary(_offset))
                        {
                            if (!NumberBaseHelper.BinaryToInt(_offset, out comIntVal) || comIntVal < 0 || comIntVal > 65535)
                            {
                                return string.Format(LocalizationResources.IntegerRangeErrorMsg, 0, 65535);
                            }

                            // Binary is rewritten in canonical form; for example, a value of 5
                            // becomes "2#101".
                            Offset = "2#" + Convert.ToString(comIntVal, 2);
                            break;
                        }

                        if (!Int32.TryParse(_offset, out comIntVal) || comIntVal < 0 || comIntVal > 65535)
                        {
                            return string.Format(LocalizationResources.IntegerRangeErrorMsg, 0, 65535);
                        }

                        // Decimal input is canonicalized with the invariant culture, so "007"
                        // becomes "7" and a leading plus sign or surrounding spaces accepted by
                        // TryParse are dropped.
                        Offset = comIntVal.ToString(CultureInfo.InvariantCulture);
                        break;
                    case "Length":
                        // Both single-write access types require exactly 1, CO_STATUS_READ_WRITE
                        // allows 1 to 128, and every other access type allows 1 to 123.
                        switch (_accessType)
                        {
                            case IoScannerInitRequestAccessType.CH_REG_HOLDING_WRITE_SINGLE_REGISTER:
                            case IoScannerInitRequestAccessType.CO_STATUS_WRITE_SINGLE_COIL:
                                if (String.IsNullOrEmpty(Length) || !Int32.TryParse(Length, out comIntVal) || comIntVal != 1)
                                {
                                    return string.Format(LocalizationResources.IntegerRangeErrorMsg, 1, 1);
                                }

                                break;
                            case IoScannerInitRequestAccessType.CO_STATUS_READ_WRITE:
                                if (String.IsNullOrEmpty(Length) || !Int32.TryParse(Length, out comIntVal) || comIntVal < 1 || comIntVal > 128)
                                {
                                    return string.Format(LocalizationResources.IntegerRangeErrorMsg, 1, 128);
                                }

                                break;
                            default:
                                if (String.IsNullOrEmpty(Length) || !Int32.TryParse(Length, out comIntVal) || comIntVal < 1 || comIntVal > 123)
                                {
                                    return string.Format(LocalizationResources.IntegerRangeErrorMsg, 1, 123);
                                }

                                break;
                        }

                        // This is reached only after the chosen branch parsed a value within its
                        // range, so "05" under the default range becomes "5".
                        Length = comIntVal.ToString(CultureInfo.InvariantCulture);
                        break;

                    case "InitializationValue":

                        // Only the two holding-register write types allow values up to 65535;
                        // every other access type limits each value to 0 or 1.
                        int maxValue = (_accessType == IoScannerInitRequestAccessType.CH_REG_HOLDING_WRITE_SINGLE_REGISTER
                                        || _accessType == IoScannerInitRequestAccessType.CH_REG_HOLDING_WRITE_MULTIPLE_REGISTER)
                                           ? 65535
                                           : 1;

                        if (_initializationValue == null || _initializationValue.Length == 0)
                        {
                            // The message reports the range for the current access type, for
                            // example 0 to 1 for a coil write.
                            return string.Format(LocalizationResources.IntegerRangeErrorMsg, 0, maxValue);
                        }

                        // Each semicolon-separated token is checked on its own. The first token
                        // that fails returns its error immediately, and the stored text is then
                        // left unchanged.
                        string[] strTokens = _initializationValue.Split(';');
                        List<string> convertedValues = new List<string>();
                        foreach (string strToken in strTokens)
                        {
                            if (NumberBaseHelper.IsAHexadecimal(strToken))
                            {
                                if (!NumberBaseHelper.HexaToInt(strToken, out comIntVal) || comIntVal < 0 || comIntVal > maxValue)
                                {
                                    return string.Format(LocalizationResources.IntegerRangeErrorMsg, 0, maxValue);
                                }

                                convertedValues.Add("16#" + Convert.ToString(comIntVal, 16).ToUpper());
                                continue;
                            }

                            if (NumberBaseHelper.IsABinary(strToken))
                            {
                                if (!NumberBaseHelper.BinaryToInt(strToken, out comIntVal) || comIntVal < 0 || comIntVal > maxValue)
                                {
                                    return string.Format(LocalizationResources.IntegerRangeErrorMsg, 0, maxValue);
                                }

                                convertedValues.Add("2#" + Convert.ToString(comIntVal, 2));
                                continue;
                            }

                            if (!Int32.TryParse(strToken, out comIntVal) || comIntVal < 0 || comIntVal > maxValue)
                            {
                                return string.Format(LocalizationResources.IntegerRangeErrorMsg, 0, maxValue);
                            }

                            convertedValues.Add(comIntVal.ToString(CultureInfo.InvariantCulture));
                        }

                        // Runs only when every token passed; for example, "010;3" under a register
                        // access type is stored back as "10;3".
                        InitializationValue = String.Join(";", convertedValues);
                        break;
                }

                // Columns with no rule, such as Comment or RequestId, and columns whose value
                // passed, all yield an empty string.
                return string.Empty;
            }
        }


        /// <summary>
        /// Gets the validated rules as error string.
        /// </summary>
        /// <value>The error string.</value>
        public string Error
        {
            get
            {
                // Evaluating this runs all three column checks, so reading Error or IsValid also
                // normalizes those fields as a side effect; the assistant sums these strings
                // across its rows.
                return ((IDataErrorInfo)this)["Offset"] + ((IDataErrorInfo)this)["Length"]
                        + ((IDataErrorInfo)this)["InitializationValue"];
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="IoScannerInitRequestViewModel"/> is dirty or any children dirty.
        /// </summary>
        public bool DeepDirty
        {
            get
            {
                // With no child view models, deep dirtiness is just this instance's own Dirty
                // flag.
                return Dirty;
            }
        }
        /// <summary>
        /// Save current viewModel values.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            // An invalid row stays dirty, so the assistant's DeepDirty and cancel logic still see
            // it as changed.
            if (!IsValid)
            {
                return;
            }

            SetClean();
        }

        /// <summary>
        /// Clean current viewModel values.
        /// </summary>
        public void CleanCurrentViewModel()
        {
           SetClean();
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsValid
        {
            get
            {
                return String.IsNullOrEmpty(Error);
            }
        }
        #endregion

        public IApplicationContext Context
        {
            get { return ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().ApplicationContext; }
        }

        public IoScannerInitRequestViewModel()
        {
            // The edit flag is set on the field directly and the state is cleaned afterwards, so a
            // freshly built row starts out clean.
            _canEditInitRequest = true;
            CleanCurrentViewModel();
        }

        #region ICloneable Members

        /// <summary>
        /// Returns a new object that is a copy of this instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            // The object initializer runs each setter after the constructor has already cleaned
            // the instance, so any dirty state those setters leave must be cleared by the SetClean
            // call that follows.
            IoScannerInitRequestViewModel clone = new IoScannerInitRequestViewModel()
                                                      {
                                                          RequestId = RequestId,
                                                          AccessType = AccessType,
                                                          Offset = Offset,
                                                          Length = Length,
                                                          InitializationValue = InitializationValue,
                                                          Comment = Comment,
                                                          CanEditInitRequest = CanEditInitRequest
                                                      };
            // Marks the copy clean, so a clone used as a baseline does not count as modified.
            clone.SetClean();
            return clone;
        }

        #endregion
    }
}
