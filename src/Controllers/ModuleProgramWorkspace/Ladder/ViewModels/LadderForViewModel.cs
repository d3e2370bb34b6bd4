/*
 * Edits a FOR ladder element through five separate fields: loop counter, start value, comparison
 * sign, end value and step. These are kept in step with a single ForExpression string. Each text
 * setter upper-cases its input, rebuilds ForExpression and raises a change, while
 * CleanCurrentViewModel goes the other way and parses the entity's stored expression back into the
 * fields. IDataErrorInfo checks each field through LoopCondHelper. SaveCurrentViewModel writes to
 * the entity, records the change and updates variable usages only when all four text fields pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Usages;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using CommonLocalizationResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels
{
    /// <summary>
    /// LadderElementViewModel about FOR elements
    /// </summary>
    public class LadderForViewModel : LadderLoopOrConditionsViewModel, IDirtyViewModel, IDataErrorInfo
    {
        #region fields

        /// <summary>
        /// The for expression
        /// </summary>
        private string _forExpression;

        /// <summary>
        /// The loop counter
        /// </summary>
        private string _loopCounter;

        /// <summary>
        /// The start value
        /// </summary>
        private string _startValue;

        /// <summary>
        /// The operator between the start value and the end value
        /// </summary>
        private BinaryInstructionOperator _sign;

        /// <summary>
        /// The available signs
        /// </summary>
        private Array _signsAvailable;

        /// <summary>
        /// The end value
        /// </summary>
        private string _endValue;

        /// <summary>
        /// The incrementation step
        /// </summary>
        private string _incrementationStep;

        #endregion // fields

        /// <summary>
        /// A FOR element always opens a block, so this and IsFor are fixed to true whatever the
        /// entity's type is.
        /// </summary>
        public override bool IsStartElement
        {
            get
            {
                return true;
            }
        }

        public override bool IsFor
        {
            get
            {
                // Because this is constant, the FOR branch in ToIL is always taken and its base
                // fallback is never reached.
                return true;
            }
        }

        #region public accessors

        /// <summary>
        /// Gets or sets the name of counter.
        /// </summary>
        public string LoopCounter
        {
            get
            {
                return _loopCounter;
            }

            set
            {
                // The check runs before upper-casing, so setting "i" when the field holds "I"
                // still stores "I" again, rebuilds the expression and raises a change; null and
                // empty are stored as they are.
                if (_loopCounter != value)
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        value = value.ToUpperInvariant();
                    }
                    
                    _loopCounter = value;
                    
                    // ForExpression is rebuilt and announced before LoopCounter, so a listener on
                    // LoopCounter already sees the new expression.
                    ComputeForExpression();

                    OnPropertyChanged("LoopCounter");
                }
            }
        }

        /// <summary>
        /// Gets or sets the start value.
        /// </summary>
        public string StartValue
        {
            get
            {
                return _startValue;
            }

            set
            {
                // Same pattern as LoopCounter: compare, upper-case non-empty text, store, rebuild
                // ForExpression, then notify.
                if (_startValue != value)
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        value = value.ToUpperInvariant();
                    }
                    _startValue = value;
                    
                    ComputeForExpression();

                    OnPropertyChanged("StartValue");
                }
            }
        }

        /// <summary>
        /// Operator used between the start value and the end value
        /// </summary>
        public BinaryInstructionOperator Sign
        {
            get
            {
                return _sign;
            }

            set
            {
                // Sign is an enum rather than text, so it is compared and stored with no case
                // conversion.
                if (_sign != value)
                {
                    _sign = value;

                    ComputeForExpression();

                    OnPropertyChanged("Sign");
                }
            }
        }

        /// <summary>
        /// Available signs
        /// </summary>
        public Array SignsAvailable
        {
            // Filled once in the constructor; there is no setter.
            get
            {
                return _signsAvailable;
            }
        }

        /// <summary>
        /// Gets or sets the end value.
        /// </summary>
        public string EndValue
        {
            get
            {
                return _endValue;
            }

            set
            {
                if (_endValue != value)
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        value = value.ToUpperInvariant();
                    }
                    _endValue = value;

                    ComputeForExpression();
                    OnPropertyChanged("EndValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets the incrementation step.
        /// </summary>
        public string IncrementationStep
        {
            get
            {
                return _incrementationStep;
            }

            set
            {
                if (_incrementationStep != value)
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        value = value.ToUpperInvariant();
                    }
                    _incrementationStep = value;

                    ComputeForExpression();
                    OnPropertyChanged("IncrementationStep");
                }
            }
        }

        /// <summary>
        /// Gets the operand errors of the for, or the base error message when the operands are valid
        /// </summary>
        public override string DescriptorErrorMessage
        {
            get
            {
                // Operand errors take priority: while any field fails, the joined Error text is
                // shown instead of the message for the validation state.
                if (!IsValid)
                {
                    return Error;
                }
                return base.DescriptorErrorMessage;
            }
        }

        /// <summary>
        /// This hides rather than overrides the base property, so the extra operand check applies
        /// only through a LadderForViewModel reference; code holding the base type sees just the
        /// validation state.
        /// </summary>
        public new bool IsDescriptorValid
        {
            get
            {
                return base.IsDescriptorValid && IsValid;
            }
        }

        /// <summary>
        /// Gets or sets the for expression.
        /// </summary>
        public string ForExpression
        {
            get
            {
                return _forExpression;
            }

            set
            {
                // Assigned by ComputeForExpression and CleanCurrentViewModel, and notified through
                // OnCleanPropertyChanged instead of OnPropertyChanged.
                if (_forExpression != value)
                {
                    _forExpression = value;
                    OnCleanPropertyChanged("ForExpression");
                }
            }
        }

        #endregion

        #region constructor

        public LadderForViewModel(LadderEntity entity, IRungController parentRung, bool registerEvent = true) : base(entity, parentRung, registerEvent)
        {
            // Fill the available signs
            _signsAvailable = new List<BinaryInstructionOperator> { BinaryInstructionOperator.Less, BinaryInstructionOperator.LessOrEquals, BinaryInstructionOperator.Equals, BinaryInstructionOperator.GreaterOrEquals, BinaryInstructionOperator.Greater, BinaryInstructionOperator.Different }.ToArray();
            // The list is built as a List and then copied to an array, so SignsAvailable offers
            // exactly these six operators in this order.
            OnCleanPropertyChanged("SignsAvailable");
            // Loads the fields from the entity's stored expression and marks the view model clean,
            // so a newly built element starts from the saved state.
            CleanCurrentViewModel();
        }

        #endregion

        #region methods

        public override LadderElementViewModel Clone()
        {
            return Clone(Entity.Clone());
        }

        public override LadderElementViewModel CloneStrictly()
        {
            return Clone(new LadderEntity(Entity.Clone(), Entity.Id));
        }

        protected override LadderElementViewModel Clone(LadderEntity ladderEntity)
        {
            // The copy's constructor reloads its fields from the cloned entity, so edits in this
            // instance that have not been saved to the entity are not carried into the copy.
            return new LadderForViewModel(ladderEntity, null, false)
            {
                IsSelected = IsSelected,
                IsMultiSelected = IsMultiSelected,
                IsFloating = IsFloating,
                Connections = Connections,
                ValidationState = ValidationState,
                ReportFootnote = ReportFootnote,
            };
        }

        #region CodeGen

        public override string ToIL(bool useSymbols)
        {
            if (IsFor)
            {
                // Produces "FOR" plus the descriptor, then the expression in parentheses with
                // spaces around it, e.g. counter I, start 0, end 10, step 1 gives FOR, the
                // descriptor, and " ( I, 0, <sign text>, 10, 1 )".
                return string.Format("{0} ( {1} )", "FOR" + _descriptor, ForExpression);
            }

            return base.ToIL(useSymbols);
        }
        #endregion

        #endregion

        #region Private methods

        /// <summary>
        /// Compute for expression
        /// </summary>
        private void ComputeForExpression()
        {
            // Joins the stored fields in a fixed order (counter, start, sign text, end, step)
            // separated by comma and space, and sets the result through the property, which
            // notifies only when the text differs. Null fields become empty text.
            ForExpression = string.Format(
                        "{0}, {1}, {2}, {3}, {4}",
                        _loopCounter,
                        _startValue,
                        StringEnum.GetStringValue(_sign),
                        _endValue,
                        _incrementationStep);
        }

        #endregion

        #region IDirtyViewModel

        /// <summary>
        /// Gets if the current viewmodel has any changes (computation changes)
        /// </summary>
        public bool DeepDirty
        {
            get
            {
                return Dirty;
            }
        }

        /// <summary>
        /// Save the current model
        /// </summary>
        public void SaveCurrentViewModel()
        {
            // While any field has an error, nothing is saved and the entity keeps its old
            // expression.
            if (IsValid)
            {
                // The loop counter is always recorded as a used variable, while start, end and
                // step are added only when they begin with "%MW"; plain numbers are not recorded.
                var variables = new List<string> { _loopCounter };

                if (_startValue.StartsWith("%MW"))
                {
                    variables.Add(_startValue);
                }
                if (_endValue.StartsWith("%MW"))
                {
                    variables.Add(_endValue);
                }
                if (_incrementationStep.StartsWith("%MW"))
                {
                    variables.Add(_incrementationStep);
                }

                // Variable usages are updated before the change is recorded and the entity is
                // written.
                ServiceLocator.Current.GetInstance<IProgramUsagesService>().UpdateDeviceBasedLadderElementViewModelUsages(this, variables);

                // The old Entity.ForExpression is read before the next statement overwrites it, so
                // the change record gets both the previous and the new text; swapping the two
                // would record the new text as the old one.
                RungControllerChanges.ChangeLadderForExpression(_parentRung.Entity.Id, this, Entity.ForExpression, ForExpression);
                Entity.ForExpression = ForExpression;
                // Always refresh the ValidateForExpression property
                OnCleanPropertyChanged("ValidateForExpression");
            }
        }

        /// <summary>
        /// Reloads the viewmodel data from the entity
        /// </summary>
        public void CleanCurrentViewModel()
        {
            // This must come first because the parse below reads ToIL(false), which is built from
            // ForExpression; in the other order the fields would come from the previous
            // expression.
            ForExpression = Entity.ForExpression;
            string sign;
            // Writes the text fields directly and bypasses the setters, so none of them is
            // upper-cased, recomputed or notified here.
            LoopCondHelper.ExtractParametersFromForExpression(ToIL(false), out _loopCounter, out _startValue, out sign, out _endValue, out _incrementationStep);
            switch (sign)
            {
                case "<":
					_sign = BinaryInstructionOperator.Less;
					break;
				case ">":
					_sign = BinaryInstructionOperator.Greater;
					break;
				case "<=":
					_sign = BinaryInstructionOperator.LessOrEquals;
					break;
				case ">=":
					_sign = BinaryInstructionOperator.GreaterOrEquals;
					break;
				case "=":
					_sign = BinaryInstructionOperator.Equals;
					break;
                case "<>":
					_sign = BinaryInstructionOperator.Different;
					break;
                // Missing or unrecognised sign text falls back to Less.
                default:
					_sign = BinaryInstructionOperator.Less;
					break;
            }
            // An empty or missing step becomes "1" in the field only; ForExpression keeps the text
            // it had until a setter rebuilds it.
            if (string.IsNullOrEmpty(_incrementationStep))
            {
                _incrementationStep = "1";
            }

            // Always refresh the ValidateForExpression property
            OnCleanPropertyChanged("ValidateForExpression");

            // Marks the reloaded state as clean; DeepDirty reports the base Dirty flag.
            SetClean();
        }

        #endregion // IDirtyViewModel

        # region validation
        public bool IsValid
        {
            get
            {
                // Each read re-runs all four field checks through Error.
                return string.IsNullOrEmpty(Error);
            }
        }

        public string this[string columnName]
        {
            get
            {
                string variableName;
                // Column names not handled here return an empty string, so they count as valid.
                switch (columnName)
                {
                    case "LoopCounter":
                        // For the counter, the EmptyValue placeholder itself is validated when the
                        // field is null or empty, not just shown in the message.
                        variableName = string.IsNullOrEmpty(_loopCounter) ? LocalizationResources.EmptyValue : _loopCounter;
                        switch (LoopCondHelper.ValidateForLoopCounter(variableName))
                        {
                            case LadderValidationStates.NonAllocatedDescriptor:
                                return string.Format(CommonLocalizationResources.LadderOperatorNonAllocatedDescriptor, variableName);
                            case LadderValidationStates.InexistantDescriptor:
                                return string.Format(Resources.LocalizationResources.LadderInvalidDescriptor, variableName);
                            case LadderValidationStates.InvalidTypeOperand:
                                return string.Format(Resources.LocalizationResources.LadderInvalidTypeOperand, variableName);
                        }
                        break;
                    case "StartValue":
                    case "EndValue":
                    case "IncrementationStep":
                        // Despite its name, error holds the chosen field's text and is validated
                        // as it is, even when null or empty; the placeholder is used only in the
                        // message.
                        string error = columnName.Equals("StartValue") ? _startValue : (columnName.Equals("EndValue") ? _endValue : _incrementationStep);
                        variableName = !string.IsNullOrEmpty(error) ? error : LocalizationResources.EmptyValue;
                        switch (LoopCondHelper.ValidateForValuesAndIncrementation(error))
                        {
                            case LadderValidationStates.NonAllocatedDescriptor:
                                return string.Format(CommonLocalizationResources.LadderOperatorNonAllocatedDescriptor, variableName);
                            case LadderValidationStates.InexistantDescriptor:
                                return string.Format(Resources.LocalizationResources.LadderInvalidDescriptor, variableName);
                            case LadderValidationStates.InvalidTypeOperand:
                                return string.Format(Resources.LocalizationResources.LadderInvalidTypeOperand, variableName);
                            case LadderValidationStates.ValueOutOfBounds:
                                // Out-of-bounds names the signed 16-bit range, -32768 to 32767,
                                // rather than the value entered.
                                return string.Format(LocalizationResources.IntegerRangeErrorMsg, Int16.MinValue, Int16.MaxValue);
                        }
                        // Any other validation state falls through to the empty string, which
                        // counts as valid.
                        break;
                }
                return string.Empty;
            }
        }

        public string Error
        {
            get
            {
                // Checks the four fields in a fixed order: counter, start, end, step.
                var validatingProperties = new List<string>
                                               {
                                                   this["LoopCounter"],
                                                   this["StartValue"],
                                                   this["EndValue"],
                                                   this["IncrementationStep"]
                                               };

                if (validatingProperties.All(e => string.IsNullOrEmpty(e)))
                {
                    return string.Empty;
                }

                // Joins the non-empty messages, each followed by CR LF; e.g. a bad counter and a
                // bad step give two lines, counter first.
                return validatingProperties.Where(e => !string.IsNullOrEmpty(e)).Aggregate(string.Empty, (current, error) => current + (error + "\r\n"));
            }
        }
        #endregion
    }
}
