namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Business.OperationParser.Engine;
    using Business.OperationParser.Helpers;
    using Business.ProgramValidation;
    using Business.ProgramValidation.Enums;
    using Business.ProgramValidation.Models;
    using Business.ProgramValidation.Models.Rules;
    using Business.ProgramValidation.UserFunctionObjectsRelations;
    using Business.Services.Program;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
    using Events;
    using Microsoft.Practices.ServiceLocation;
    using Entities.Program.Pou.IlLadder;

    /// <summary>
    /// ViewModel form ladder operator element.
    /// </summary>
    public class LadderOperatorViewModel : LadderBinaryInstructionViewModel, ILadderDescriptorChangingUndoRedo
    {
        /// <summary>
        /// This starts as an empty list in the constructor, so an element that was never validated
        /// reports itself as not configured.
        /// </summary>
        private List<RuleResult> _validationState;
        /// <summary>
        /// The _expression.
        /// </summary>
        private string _operationExpression;
        private string _symbolOperationExpression;
        private List<BinaryInstruction> _operationInstruction;
        private readonly IInstructionParserEngine _instructionParserEngine;

        /// <summary>
        /// This is true only for registered instances; Disposing uses it to unregister once and
        /// then clears it, so a second call does nothing.
        /// </summary>
        private bool _registerDisposingEvent;

        /// <summary>
        /// Occurs on operator instruction changing.
        /// </summary>
        public event EventHandler InstructionChanging;

        /// <summary>
        /// Occurs when the expression changes.
        /// </summary>
        public event EventHandler<OldValueNewValueChangingEventArgs<string>> LadderDescriptorChanging;

        /// <summary>
        /// Gets a value indicating whether this element is operator element.
        /// </summary>
        public override bool IsOperator => true;

        /// <summary>
        /// Gets a value indicating whether this element is final element.
        /// </summary>
        public override bool IsFinal => true;

        /// <summary>
        /// Gets a value indicating whether this element is configured.
        /// </summary>
        public override bool IsConfigured => this.IsOperationExpressionValid;

        /// <summary>
        /// Gets or sets the Expression.
        /// </summary>
        public string OperationExpression
        {
            get
            {
                return _operationExpression;
            }

            set
            {
                if (_operationExpression != value)
                {
                    // Both events are raised before the field changes, so handlers still read the
                    // old value, and the descriptor event carries the old and new values.
                    if (this.InstructionChanging != null)
                    {
                        this.InstructionChanging(this, EventArgs.Empty);
                    }

                    if (this.LadderDescriptorChanging != null)
                    {
                        this.LadderDescriptorChanging(this, new OldValueNewValueChangingEventArgs<string>(_operationExpression, value));
                    }

                    _operationExpression = value;

                    this.OnPropertyChanged("OperationExpression");
                }
            }
        }

        /// <summary>
        /// Gets or sets the expression in symbolic format.
        /// </summary>
        public string SymbolOperationExpression
        {
            get
            {
                return _symbolOperationExpression;
            }

            set
            {
                if (_symbolOperationExpression != value)
                {
                    if (this.InstructionChanging != null)
                    {
                        this.InstructionChanging(this, EventArgs.Empty);
                    }

                    if (this.LadderDescriptorChanging != null)
                    {
                        // The old value passed here is the plain expression, not the symbol one,
                        // and DoBuildIl is false so this change does not trigger an IL rebuild.
                        var oldValueNewValueChangingEventArgs = new OldValueNewValueChangingEventArgs<string>(_operationExpression, value) { DoBuildIl = false };
                        this.LadderDescriptorChanging(this, oldValueNewValueChangingEventArgs);
                    }

                    _symbolOperationExpression = value;

                    this.OnPropertyChanged("SymbolOperationExpression");
                }
            }
        }

        /// <summary>
        /// Gets or sets the OperationInstruction.
        /// </summary>
        public List<BinaryInstruction> OperationInstruction
        {
            get
            {
                return _operationInstruction;
            }

            set
            {
                if (_operationInstruction != value)
                {
                    _operationInstruction = value;

                    // Unregistered instances, such as clones, keep an empty relation map.
                    var udfRelations = new Dictionary<string, string>();

                    // The service lookup only runs when the parent rung has a POU controller;
                    // otherwise the new relation object is used as it is.
                    if (this._register)
                    {
                        udfRelations = new UserFunctionPouRelation();

                        if (this.ParentRung.PouController != null)
                        {
                            udfRelations = ServiceLocator.Current.GetInstance<IUserFunctionObjectsRelation>().GetCurrentPouRelations(this.ParentRung.PouController.Pou.Id, false);
                        }
                    }

                    BinaryInstruction = value;
                    var fullExpression = InstructionValidator.InternalUdfToUserFormat(MultiOperandHelper.ToString(_operationInstruction, false), udfRelations, true);

                    // The entity gets the current expression first, then the rebuilt text below if
                    // it differs, so the entity always ends up holding the shown text.
                    Entity.OperationExpression = _operationExpression;

                    if (_operationExpression != fullExpression)
                    {
                        _operationExpression = fullExpression;

                        Entity.OperationExpression = _operationExpression;

                        this.OnPropertyChanged("OperationExpression");
                    }

                    // The symbolic form is rebuilt from the same instructions, so both texts stay
                    // in step with OperationInstruction.
                    var symbolExpresion = InstructionValidator.InternalUdfToUserFormat(MultiOperandHelper.ToString(_operationInstruction, true), udfRelations, true);
                    if (_symbolOperationExpression != symbolExpresion)
                    {
                        _symbolOperationExpression = symbolExpresion;
                        this.OnPropertyChanged("SymbolOperationExpression");
                    }

                    this.OnPropertyChanged("OperationInstruction");
                }
            }
        }

        /// <summary>
        /// Gets or sets the validation state of the expression.
        /// </summary>
        public List<RuleResult> ValidationState
        {
            get
            {
                return _validationState;
            }

            set
            {
                // The validity flag is raised only when the list reference changes, but both error
                // messages are refreshed on every assignment, even with the same list.
                if (_validationState != value)
                {
                    _validationState = value;
                    this.OnPropertyChanged("ValidationState");
                    this.OnPropertyChanged("IsOperationExpressionValid");
                }

                this.OnPropertyChanged("OperationExpressionErrorMessage");
                this.OnPropertyChanged("SymbolOperationExpressionErrorMessage");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the expression is valid.
        /// </summary>
        public bool IsOperationExpressionValid
        {
            get
            {
                // An empty list counts as invalid, and null entries inside a non-empty list count
                // as valid.
                if (this.ValidationState.Count > 0)
                {
                    return this.ValidationState.All(s => s == null || s.State == LadderValidationStates.Valid);
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the expression error message.
        /// </summary>
        public string OperationExpressionErrorMessage
        {
            get
            {
                return ValidationMessageProvider.BuildMessage(_validationState, _operationExpression);
            }
        }

        /// <summary>
        /// Gets the name/symbol-based expression error message.
        /// </summary>
        public string SymbolOperationExpressionErrorMessage
        {
            get
            {
                return ValidationMessageProvider.BuildMessage(_validationState, _symbolOperationExpression);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LadderOperatorViewModel"/> class.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="parentRung">The parent rung.</param>
        /// <param name="register">The register.</param>
        public LadderOperatorViewModel(LadderEntity entity, RungController parentRung, bool register)
            : base(entity, parentRung, register)
        {
            _operationExpression = entity.OperationExpression;
            _validationState = new List<RuleResult>();

            _registerDisposingEvent = register;
            if (_registerDisposingEvent)
            {
                // Only registered instances resolve and subscribe to the parser engine, so
                // Disposing has to undo this only under the same flag.
                _instructionParserEngine = ServiceLocator.Current.GetInstance<IInstructionParserEngine>();
                _instructionParserEngine.RegisterLadderOperatorViewModel(this);
                _instructionParserEngine.UpdateInstruction += InstructionParserEngineOnUpdateInstruction;
            }
        }

        /// <summary>
        /// Clones this object.
        /// </summary>
        /// <returns>
        /// A new cloned object.
        /// </returns>
        public override LadderElementViewModel Clone()
        {
            // do not register the clone, this element will create his own symbol link
            return this.Clone(Entity.Clone());
        }

        /// <summary>
        /// Clone strictly with respect of all properties.
        /// </summary>
        /// <returns>Cloned element.</returns>
        public override LadderElementViewModel CloneStrictly()
        {
            // do not register the clone, create new LadderEntity with the clone Guid  
            return this.Clone(new LadderEntity(this.Entity.Clone(), this.Entity.Id));
        }

        /// <summary>
        /// Clones the specified entity.
        /// </summary>
        /// <param name="ladderEntity">The entity.</param>
        /// <returns>
        /// The clone.
        /// </returns>
        protected override LadderElementViewModel Clone(LadderEntity ladderEntity)
        {
            // The clone is built unregistered, with no parent rung. It shares Connections, the
            // validation list and the instruction list by reference. The instruction list is set
            // through the field so the OperationInstruction setter, which needs ParentRung, does
            // not run. The expression setters still raise their change events, but no handlers are
            // attached yet.
            var clone = new LadderOperatorViewModel(ladderEntity, null, false)
            {
                IsSelected = IsSelected,
                IsMultiSelected = IsMultiSelected,
                IsFloating = IsFloating,
                Connections = Connections,
                ValidationState = _validationState,
                _operationInstruction = _operationInstruction,
                OperationExpression = _operationExpression,
                SymbolOperationExpression = _symbolOperationExpression,
                ReportFootnote = ReportFootnote
            };
            return clone;
        }

        /// <summary>
        /// Converts ladder elemnts to il code.
        /// </summary>
        /// <param name="useSymbols">Value indicatin if symbols are used in il code.</param>
        /// <returns>ST instruction.</returns>
        public override string ToIL(bool useSymbols)
        {
            // The invariant culture keeps the output the same on every machine locale; the
            // expression is wrapped in brackets.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "[{0}]", useSymbols ? _symbolOperationExpression : _operationExpression);
        }

        /// <summary>
        /// Returns ladder element in text format.
        /// </summary>
        /// <param name="useSymbols">Value indicating if symbols are used.</param>
        /// <returns>Ladder element string.</returns>
        public override string AsString(bool useSymbols)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "--[ {0} ]", useSymbols ? _symbolOperationExpression : _operationExpression);
        }

        protected override void UpdateBinaryInstruction(IEnumerable<BinaryInstruction> newInstructions)
        {
            // Going through the property setter rebuilds both expression texts and updates the
            // entity.
            this.OperationInstruction = newInstructions.ToList();
        }

        private void InstructionParserEngineOnUpdateInstruction(object sender, EntityIdEventArgs e)
        {
        }

        public override void Disposing()
        {
            // Unsubscribing before unregistering mirrors the constructor's order in reverse.
            if (_registerDisposingEvent)
            {
                _instructionParserEngine.UpdateInstruction -= InstructionParserEngineOnUpdateInstruction;
                _instructionParserEngine.UnregisterLadderOperatorViewModel(this);
                _registerDisposingEvent = false;
            }

            base.Disposing();
        }

        public override void Dispose()
        {
            // Disposing is called directly so the parser engine unregistration also happens on
            // Dispose.
            this.Disposing();
            base.Dispose();
        }
    }
}
