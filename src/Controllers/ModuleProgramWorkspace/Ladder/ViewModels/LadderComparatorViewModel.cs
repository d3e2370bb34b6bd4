namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
    using Ladder.Events;
    using Microsoft.Practices.ServiceLocation;
    using OperationParser.Engine;
    using OperationParser.Helpers;
    using OperationParser.Parser;
    using OperationParser.Results;
    using ProgramValidation;
    using ProgramValidation.Enums;
    using ProgramValidation.Models;
    using ProgramValidation.Models.Rules;
    using ProgramValidation.UserFunctionObjectsRelations;
    using Services.Program;
    using Entities;
    using Entities.Program.Pou.IlLadder;

    /// <summary>
    /// LadderComparatorViewModel
    /// </summary>
    public class LadderComparatorViewModel : LadderBinaryInstructionViewModel, ILadderDescriptorChangingUndoRedo
    {
        /// <summary>
        /// The Ladder expression validation state
        /// </summary>
        private List<RuleResult> _validationState;

        /// <summary>
        /// Expression entered by the user.
        /// </summary>
        private string _comparisonExpression;

        /// <summary>
        /// Expression with symbol entered by the user.
        /// </summary>
        private string _symbolComparisonExpression;

        /// <summary>
        /// The instructions of the expression.
        /// </summary>
        private List<BinaryInstruction> _comparisonInstruction;

        /// <summary>
        /// The _instruction parser engine..
        /// </summary>
        private readonly IInstructionParserEngine _instructionParserEngine;

        /// <summary>
        /// Allow to get isComparisonInstruction from LadderInstructionViewModel
        /// </summary>
        private bool _isComparisonInstruction;

        /// <summary>
        /// Allow to get isComparisonInstruction from LadderInstructionViewModel
        /// </summary>
        private bool _isOperationInstruction;

        /// <summary>
        /// register dispossing event
        /// </summary>
        private bool _registerDisposingEvent;

        /// <summary>
        /// Occurs when the instruction is changing
        /// </summary>
        public event EventHandler InstructionChanging;

        /// <summary>
        /// Occurs when the ladder expression is changing
        /// </summary>
        public event EventHandler<OldValueNewValueChangingEventArgs<string>> LadderDescriptorChanging;

        /// <summary>
        /// Gets a value indicating whether this shape is a comparator.
        /// </summary>
        /// <value>
        /// <c>true</c> if this shape is a comparator; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// A comparator does not have outputs.
        /// </remarks>
        public override bool IsComparator
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is configured.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is configured; otherwise, <c>false</c>.
        /// </value>
        public override bool IsConfigured
        {
            get
            {
                return this.IsComparisonExpressionValid;
            }
        }

        /// <summary>
        /// Gets or sets the ladder expression
        /// </summary>
        /// <remarks>
        /// Invokes the <see cref="LadderComparatorViewModel.InstructionChanging"/> event before setting the Expression.
        /// </remarks>
        public string ComparisonExpression
        {
            get
            {
                return this._comparisonExpression;
            }

            set
            {
                // Both events fire before the field changes, so handlers still read the old
                // expression; undo/redo relies on receiving the old and new values here.
                if (this._comparisonExpression != value)
                {
                    if (this.InstructionChanging != null)
                    {
                        this.InstructionChanging(this, EventArgs.Empty);
                    }

                    if (this.LadderDescriptorChanging != null)
                    {
                        this.LadderDescriptorChanging(
                            this, new OldValueNewValueChangingEventArgs<string>(this._comparisonExpression, value));
                    }

                    // Only the field is updated; the entity and the parsed instructions are left
                    // to whatever handles the events raised above.
                    this._comparisonExpression = value;
                    this.OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the Ladder expression with symbol.
        /// </summary>
        /// <remarks>
        /// Invokes the <see cref="LadderComparatorViewModel.InstructionChanging"/> event before setting the Expression.
        /// </remarks>
        public string SymbolComparisonExpression
        {
            get
            {
                return this._symbolComparisonExpression;
            }

            set
            {
                if (this._symbolComparisonExpression != value)
                {
                    if (this.InstructionChanging != null)
                    {
                        this.InstructionChanging(this, EventArgs.Empty);
                    }

                    // The old value passed is the comparison expression, not the old symbolic one,
                    // and DoBuildIl is false so handlers can tell this edit apart from a
                    // plain-expression edit.
                    if (LadderDescriptorChanging != null)
                    {
                        LadderDescriptorChanging(
                            this,
                            new OldValueNewValueChangingEventArgs<string>(this._comparisonExpression, value)
                            {
                                DoBuildIl = false
                            });
                    }

                    this._symbolComparisonExpression = value;
                    this.OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the comparison instruction.
        /// </summary>
        /// <value>
        /// The comparison instruction.
        /// </value>
        public List<BinaryInstruction> ComparisonInstruction
        {
            get
            {
                return this._comparisonInstruction;
            }

            set
            {
                // Reference comparison: passing the same list instance after mutating it in place
                // does nothing, so a new list must be supplied to refresh the expressions.
                if (this._comparisonInstruction != value)
                {
                    this._comparisonInstruction = value;
                    // Starts empty so that, when not registered, the user-format conversion runs
                    // with no user-function relations.
                    Dictionary<string, string> currentUfbPouRelations = new Dictionary<string, string>();
                    if (this._register)
                    {
                        currentUfbPouRelations = new UserFunctionPouRelation();
                        // A clone built with no parent rung would fail on ParentRung here if
                        // registered, so this lookup assumes a registered instance always has a
                        // rung.
                        if (ParentRung.PouController != null)
                        {
                            currentUfbPouRelations = ServiceLocator.Current.GetInstance<IUserFunctionObjectsRelation>().GetCurrentPouRelations(ParentRung.PouController.Pou.Id, false);
                        }
                    }

                    // The base instruction is set before both expressions are rebuilt from it, so
                    // the texts always follow the new instruction list.
                    this.BinaryInstruction = value;

                    // The entity is written on every call, even when the text is unchanged, so the
                    // stored expression stays in step with the instructions.
                    string comparisonExpression = InstructionValidator.InternalUdfToUserFormat(MultiOperandHelper.ToString(this._comparisonInstruction, false), currentUfbPouRelations, true);
                    this.Entity.ComparisonExpression = comparisonExpression;
                    // The fields are written directly instead of through the setters, so
                    // rebuilding from instructions raises no InstructionChanging or undo/redo
                    // events.
                    if(this._comparisonExpression != comparisonExpression)
                    {
                        this._comparisonExpression = comparisonExpression;
                        this.Entity.ComparisonExpression = comparisonExpression;
                        this.OnPropertyChanged("ComparisonExpression");
                    }
                    string symboleComparisonExpression = InstructionValidator.InternalUdfToUserFormat(MultiOperandHelper.ToString(this._comparisonInstruction, true), currentUfbPouRelations, true);
                    if(this._symbolComparisonExpression != symboleComparisonExpression)
                    {
                        this._symbolComparisonExpression = symboleComparisonExpression;
                        this.OnPropertyChanged("SymbolComparisonExpression");
                    }

                    this.OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is multi operand.
        /// </summary>
        public bool IsMultiOperand
        {
            get
            {
                // An empty or null list counts as single operand; more than one instruction means
                // multi operand.
                return this._comparisonInstruction != null && this._comparisonInstruction.Count > 1;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is comparison instruction.
        /// </summary>
        public bool IsComparisonInstruction
        {
            get
            {
                return this._isComparisonInstruction;
            }

            internal set
            {
                if (this._isComparisonInstruction != value)
                {
                    this._isComparisonInstruction = value;
                    this.OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is operation instruction.
        /// </summary>
        public bool IsOperationInstruction
        {
            get
            {
                return this._isOperationInstruction;
            }

            internal set
            {
                if (this._isOperationInstruction != value)
                {
                    this._isOperationInstruction = value;
                    this.OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the state of the ladder expression validation.
        /// </summary>
        /// <value>The state of the validation.</value>
        public List<RuleResult> ValidationState
        {
            get
            {
                return this._validationState;
            }
            set
            {
                // Validity is re-announced only when a new list is assigned, but both error
                // messages are always re-announced, because callers may pass the same list after
                // changing its contents.
                if (this._validationState != value)
                {
                    this._validationState = value;
                    this.OnPropertyChanged();
                    this.OnPropertyChanged("IsComparisonExpressionValid");
                }

                this.OnPropertyChanged("ComparisonExpressionErrorMessage");
                this.OnPropertyChanged("SymbolComparisonExpressionErrorMessage");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is ladder expression valid.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is ladder expression valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsComparisonExpressionValid
        {
            get
            {
                // No validation against ladder expression when the validation is incomplete
                if (this.ValidationState.Count > 0)
                {
                    // Null entries are ignored; every other rule result must be Valid.
                    return
                        this.ValidationState.All(
                            s => s == null || s.State == LadderValidationStates.Valid);
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the ladder expression error message.
        /// </summary>
        /// <value>
        /// The ladder expression error message.
        /// </value>
        public string ComparisonExpressionErrorMessage
        {
            get
            {
                return ValidationMessageProvider.BuildMessage(this._validationState, this._comparisonExpression);
            }
        }

        public string SymbolComparisonExpressionErrorMessage
        {
            get
            {
                return ValidationMessageProvider.BuildMessage(this._validationState, this._symbolComparisonExpression);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LadderComparatorViewModel"/> class.
        /// </summary>
        /// <param name="entity">The Entity.</param>
        /// <param name="parentRung">The parent rung.</param>
        /// <param name="register">if set to <c>true</c> [register].</param>
        public LadderComparatorViewModel(LadderEntity entity, RungController parentRung, bool register)
            : base(entity, parentRung, register)
        {
            // Only the plain expression is taken from the entity; the symbolic expression and
            // instructions stay null until set.
            this._comparisonExpression = entity.ComparisonExpression;
            this._validationState = new List<RuleResult>();
            this._registerDisposingEvent = register;

            // Register to InstructionParserEngine events when binary instruction are calculated
            this._instructionParserEngine = ServiceLocator.Current.GetInstance<IInstructionParserEngine>();
            // Registered instances are updated by the engine and must later unregister in
            // Disposing; unregistered ones (such as clones) parse themselves once, here.
            if (this._registerDisposingEvent)
            {
                this._instructionParserEngine.RegisterLadderComparatorViewModel(this);
                this._instructionParserEngine.UpdateInstruction += this.InstructionParserEngineOnUpdateInstruction;
            }
            else
            {
                // The parse needs a parent rung; clones pass null, so they skip it and take their
                // flags from the initializer instead.
                if (parentRung != null)
                {
                    using (var instructionParser = new MultiOperandInstructionParser(this, this._instructionParserEngine as IInternalParserEngine))
                    {
                        InstructionsParseResult expressionWithInstructionsParseResult = instructionParser.Run();
                        // All bits of OperationEveryWhere must be present, not just any one of
                        // them.
                        if ((expressionWithInstructionsParseResult.Type & InstructionType.OperationEveryWhere) == InstructionType.OperationEveryWhere)
                        {
                            this.IsOperationInstruction = true;
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Clone the current instance.
        /// </summary>
        /// <returns></returns>
        public override LadderElementViewModel Clone()
        {
            return Clone(this.Entity.Clone());
        }

        /// <summary>
        /// Clone strictly.
        /// </summary>
        /// <returns></returns>
        public override LadderElementViewModel CloneStrictly()
        {
            // Keeps the source entity's Id, whereas Clone lets the entity clone choose its own
            // identity.
            return Clone(new LadderEntity(this.Entity.Clone(), this.Entity.Id));
        }

        /// <summary>
        /// Clone (used by the clone method following the strictly value).
        /// </summary>
        /// <param name="ladderEntity">Underlying entity.</param>
        /// <returns></returns>
        protected override LadderElementViewModel Clone(LadderEntity ladderEntity)
        {
             // The clone is not registered and has no parent rung. Its instruction list and
             // connections are the same instances as the source's, not copies.
             return new LadderComparatorViewModel(ladderEntity, null, false)
            {
                IsSelected = this.IsSelected,
                IsMultiSelected = this.IsMultiSelected,
                IsFloating = this.IsFloating,
                Connections = this.Connections,
                ValidationState = _validationState,
                _comparisonInstruction = this._comparisonInstruction,
                ComparisonExpression = this._comparisonExpression,
                SymbolComparisonExpression = this._symbolComparisonExpression,
                ReportFootnote = this.ReportFootnote,
                IsComparisonInstruction = this._isComparisonInstruction,
                IsOperationInstruction = this._isOperationInstruction
            };
        }

        /// <summary>
        /// Converts the instruction to an IL instruction.
        /// </summary>
        /// <param name="useSymbols">Replace address by symbol if set to <c>true</c>.</param>
        /// <returns>The identifier.</returns>
        public override string ToIL(bool useSymbols)
        {
            // A leading space and brackets wrap the expression, e.g. "A>B" becomes " [A>B]".
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, " [{0}]", useSymbols ? this._symbolComparisonExpression : this._comparisonExpression);
        }

        /// <summary>
        /// Returns a string that represents this instance.
        /// </summary>
        /// <param name="useSymbols">if set to <c>true</c> [use symbols].</param>
        /// <returns></returns>
        public override string AsString(bool useSymbols)
        {
            // With useSymbols true the symbolic text is used, and it may be null if never set.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "--[ {0} ]--", useSymbols ? this._symbolComparisonExpression : this._comparisonExpression);
        }

        /// <summary>
        /// Helper method used to update <see cref="IFBDBinaryInstruction"/>'s <see cref="ComparisonInstruction"/>  property.
        /// </summary>
        /// <param name="newInstructions"></param>
        protected override void UpdateBinaryInstruction(IEnumerable<BinaryInstruction> newInstructions)
        {
            // ToList always yields a new list, so the reference check in the ComparisonInstruction
            // setter always passes and the expressions are rebuilt.
            this.ComparisonInstruction = newInstructions.ToList();
        }

        /// <summary>
        /// Instructions the parser engine on update instruction.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EntityIdEventArgs"/> instance containing the event data.</param>
        private void InstructionParserEngineOnUpdateInstruction(object sender, EntityIdEventArgs e)
        {
        }

        /// <summary>
        ///  LadderBinaryInstructionViewModel Disposing
        /// </summary>
        public override void Disposing()
        {
            // Guarded and cleared so repeated calls, such as from Dispose, unregister only once.
            if (this._registerDisposingEvent)
            {
                this._instructionParserEngine.UpdateInstruction -= this.InstructionParserEngineOnUpdateInstruction;
                this._instructionParserEngine.UnregisterLadderComparatorViewModel(this);
                this._registerDisposingEvent = false;
            }

            base.Disposing();
        }

        /// <summary>
        /// Dispose Pou
        /// </summary>
        public override void Dispose()
        {
            // Dispose runs Disposing first, so engine unregistration happens before the base
            // teardown.
            this.Disposing();
            base.Dispose();
        }
    }
}
