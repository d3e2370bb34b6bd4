/*
 * Keeps the catalogue that instruction validation reads: instruction factories, function block
 * factories, the operator entities they contribute, and one ladder program element per element
 * type. Initialize fills it from built-in factories and then from the project's user function and
 * user function block POUs. Every registration adds operator entities to AllOperatorEntities, and
 * UpdateUnaryAndBinaryExpression then derives the keyword lists and operator dictionaries from
 * them. Changes to the POU collections, or to some POU properties, trigger RebuildAll, which runs
 * Clear and then Initialize unless rebuilding is deactivated or the service is suspended. The
 * tools at the end check expression syntax and extract operands with regexes built per operator
 * mask group.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Escapes;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Optimizations;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;

using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;

using Microsoft.Practices.ServiceLocation;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation
{
    /// <summary>
    /// Construction already registers everything and subscribes to the project's POU collections,
    /// so the instance is live right away. Dispose or CleanService detaches it. The constructor
    /// also points the static ProgramElementTypeHelper.LadderProgramElementFactory at this
    /// instance's method, so the instance constructed last serves every caller of that hook.
    /// </summary>
    public class InstructionValidatorManager : IInstructionValidatorManager, IDisposable
    {
        #region Fields
        /// <summary>
        /// Matches a double-quoted literal holding 2 to 510 characters in the range 0 to 127. A
        /// quote character is inside that range, so the literal may contain quotes.
        /// </summary>
        private const string TwoCharsOrStringsOperand = "\"[\0-\u007F]{2,510}\"";
        /// <summary>
        /// One operand character: a double quote, a word character or digit, dot, percent, square
        /// brackets, colon, hash, minus, plus or comma.
        /// </summary>
        private const string GlobalOperand = "[\"\"\\w\\d\\.%\\[\\]:\\#\\-\\+\\,]";
        /// <summary>
        /// Either a quoted literal or zero or more operand characters, so it can match an empty
        /// operand. The alternation has no group of its own, so every pattern that uses it wraps it
        /// in parentheses; without them the bar would split the whole pattern.
        /// </summary>
        private const string EmptyOperand = TwoCharsOrStringsOperand + "|" + GlobalOperand + "*";
        /// <summary>
        /// Same as EmptyOperand, but the unquoted form needs at least one character, so an absent
        /// operand makes the match fail.
        /// </summary>
        private const string NotEmptyOperand = TwoCharsOrStringsOperand + "|" + GlobalOperand + "+";

        /// <summary>
        /// Source of the POU collections, the CPU string end character, the management level and
        /// the user define function blocks used for lookups.
        /// </summary>
        private readonly ProjectDescriptor _projectDescriptor;
        /// <summary>
        /// Keeps the exact call factory created for each user function POU, so that unregistering
        /// removes the same operator entity instances that were added.
        /// </summary>
        private readonly Dictionary<UserFunctionPou, UdfCallInstructionsFactory> _userFunctionPous;
        /// <summary>
        /// Keeps the factory built for each user function block POU. CheckIfRebuildIsNeeded uses
        /// its keys to tell which block names are already known.
        /// </summary>
        private readonly Dictionary<UserFunctionBlockPou, UserDefineFunctionBlockInstructionFactory> _userFunctionBlockPous;

        /// <summary>
        /// Receives one optimization entry per registered user function POU, added and removed in
        /// step with the call factories.
        /// </summary>
        private readonly IOptimizationEngine _optimizationEngine;
        /// <summary>
        /// Receives one call rule per user function POU. Initialize rebuilds its rules before any
        /// POU adds its own rule.
        /// </summary>
        private readonly RulesEngine _rulesEngine;

        /// <summary>
        /// One shared LadderProgramElement per fixed element type. LadderProgramElementFactory
        /// hands out the same object for these types on every call and never builds a function
        /// block element for them.
        /// </summary>
        private readonly Dictionary<ProgramElementTypes, LadderProgramElement> _staticLadderProgramElement;
        /// <summary>
        /// View models of placed function blocks that are notified of renames and refreshes. Adding
        /// the same instance twice throws.
        /// </summary>
        private readonly List<LadderFunctionBlockViewModel> _userDefineFunctionBlockInstances;
        /// <summary>
        /// Blocks built from POUs that the project configuration does not list yet.
        /// GetFunctionBlockFactory searches them by name after the configuration's own list, until
        /// ClearFutureUserFunctionBlocks empties them.
        /// </summary>
        private readonly List<UserDefineFunctionBlock> _futureUserFunctionBlocks;

        /// <summary>
        /// When false, POU collection and property changes rebuild nothing. The property handlers
        /// still run their other steps.
        /// </summary>
        private bool _canRebuildAll = true;
        /// <summary>
        /// Blocks RebuildAll while set. Unlike ActivateRebuildAll, ResumeService does not replay
        /// the changes that were skipped.
        /// </summary>
        private bool _isServiceSuspended = false;
        #endregion

        #region Constructor
        /// <summary>
        /// The order matters: the static element table and all collections must exist before
        /// InitializeService, because registration writes into the collections and the ladder
        /// element step reads the static table.
        /// </summary>
        public InstructionValidatorManager(ProjectDescriptor projectDescriptor)
        {
            _projectDescriptor = projectDescriptor;
            _userFunctionPous = new Dictionary<UserFunctionPou, UdfCallInstructionsFactory>();
            _userFunctionBlockPous = new Dictionary<UserFunctionBlockPou, UserDefineFunctionBlockInstructionFactory>();
            _optimizationEngine = new OptimizationsEngine();
            _rulesEngine = new RulesEngine();
            _staticLadderProgramElement = new Dictionary<ProgramElementTypes, LadderProgramElement>();
            _userDefineFunctionBlockInstances = new List<LadderFunctionBlockViewModel>();
            _futureUserFunctionBlocks = new List<UserDefineFunctionBlock>();

            // Must run before Initialize. InitializeLadderProgramElementType calls
            // LadderProgramElementFactory, which checks this table first.
            BuildStaticLadderProgramElement();

            // Placeholders only: UpdateUnaryAndBinaryExpression replaces these four dictionaries
            // with new instances after each registration.
            BinaryExpressions = new Dictionary<BinaryExpressionOperatorEntity, string>();
            BinaryInstructions = new Dictionary<BinaryInstructionOperatorEntity, string>();

            UnaryExpressions = new Dictionary<UnaryExpressionOperatorEntity, string>();
            UnaryInstructions = new Dictionary<UnaryInstructionOperatorEntity, string>();

            Keywords = new List<string>();
            SingleOperators = new List<string>();
            OtherOperators = new List<string>();
            FunctionOperators = new List<string>();

            AllRegisteredInstructions = new List<IInstructionsBaseFactory>();
            AllRegisteredFunctionBlockInstructions = new List<IFunctionBlockInstructionsBaseFactory>();

            AllOperatorEntities = new List<IBaseOperatorEntity>();
            LadderProgramElements = new List<ILadderProgramElement>();
            // The helper is assigned here, before InitializeService, so that code reached during
            // initialization through ProgramElementTypeHelper already resolves elements through
            // this instance.
            ProgramElementTypeHelper.LadderProgramElementFactory = LadderProgramElementFactory;

            // Registers built-ins and POUs and subscribes to POU collection changes.
            InitializeService();
        }

        /// <summary>
        /// Any change to the user function POU collection (add, remove, replace or reset) leads to
        /// a full rebuild instead of an incremental registration. RebuildAll checks the flag again
        /// and also checks suspension.
        /// </summary>
        private void OnUserFunctionPousCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!_canRebuildAll)
            {
                return;
            }
            RebuildAll();
        }

        /// <summary>
        /// Same rule as for user function POUs: a change to the user function block POU collection
        /// rebuilds everything when rebuilding is allowed.
        /// </summary>
        private void OnUserFunctionBlockPousCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!_canRebuildAll)
            {
                return;
            }
            RebuildAll();
        }
        #endregion

        #region Interface implementation
        #region Public method
        /// <summary>
        /// Pair each call with CleanService. Calling it twice adds the built-in factories a second
        /// time, and once a user function POU exists, RegisterUserFunctionPou throws because that
        /// POU is already in the dictionary.
        /// </summary>
        public void InitializeService()
        {
            Initialize();
            SubscribePousCollectionChanged();
        }

        /// <summary>
        /// Unsubscribes first, then empties the registries. The static ladder elements, the
        /// registered view models and the future blocks are kept.
        /// </summary>
        public void CleanService()
        {
            UnsubscribePousCollectionChanged();
            Clear();
        }

        /// <summary>
        /// Only RebuildAll checks this flag. Template collection changes and explicit registrations
        /// are still applied while suspended.
        /// </summary>
        public void SuspendService()
        {
            _isServiceSuspended = true;
        }

        /// <summary>
        /// Only clears the flag. Call ActivateRebuildAll afterwards if changes made during
        /// suspension must be picked up.
        /// </summary>
        public void ResumeService()
        {
            _isServiceSuspended = false;
        }
        #endregion

        #region Property implementation

        /// <summary>
        /// Built-in instruction factories in registration order, then one call factory per user
        /// function POU, plus one template factory per template function block.
        /// </summary>
        public IList<IInstructionsBaseFactory> AllRegisteredInstructions { get; private set; }

        /// <summary>
        /// Built-in function block factories, one generic factory per type known to
        /// FunctionBlockFactoryManager, one factory per user function block POU, and
        /// address-specific factories for template instances.
        /// </summary>
        public IList<IFunctionBlockInstructionsBaseFactory> AllRegisteredFunctionBlockInstructions { get; private set; }

        /// <summary>
        /// Filled only through RegisterInstruction and RegisterFunctionBlockInstructions. Template
        /// factories are added to the lists directly, so they contribute no entities here.
        /// </summary>
        public IList<IBaseOperatorEntity> AllOperatorEntities { get; private set; }

        /// <summary>
        /// One element per element type except the two user define function block types, plus one
        /// element per registered user function block POU.
        /// </summary>
        public IList<ILadderProgramElement> LadderProgramElements { get; private set; }

        /// <summary>
        /// These lists are replaced, not updated, on every refresh, so a reference kept from before
        /// a rebuild keeps the old contents.
        /// </summary>
        public IList<string> Keywords { get; private set; }
        public IList<string> SingleOperators { get; private set; }
        public IList<string> OtherOperators { get; private set; }
        public IList<string> FunctionOperators { get; private set; }

        /// <summary>
        /// Keyed by entity instance, with the operator name as value. Two entities may share a
        /// name.
        /// </summary>
        public Dictionary<BinaryExpressionOperatorEntity, string> BinaryExpressions { get; private set; }
        public Dictionary<BinaryInstructionOperatorEntity, string> BinaryInstructions { get; private set; }

        public Dictionary<UnaryExpressionOperatorEntity, string> UnaryExpressions { get; private set; }
        public Dictionary<UnaryInstructionOperatorEntity, string> UnaryInstructions { get; private set; }

        public IOptimizationEngine OptimizationEngine { get { return _optimizationEngine; } }
        public IRulesEngine RulesEngine { get { return _rulesEngine; } }

        /// <summary>
        /// Read from the CPU configuration on every access, so a configuration change is visible at
        /// once.
        /// </summary>
        public char StringEndChar
        {
            get { return _projectDescriptor.SoftwareConfiguration.CpuBehavior.StringEndChar.ToChar(false); }
        }
        #endregion

        #region Method implementation
        /// <summary>
        /// Resolves an element in three steps. A fixed type gets its shared instance from the
        /// static table. Otherwise a matching function block factory yields a new
        /// LadderFunctionBlockProgramElement carrying that factory's type, name, base address,
        /// inputs and outputs. Failing both, an empty new element is returned. The name matters
        /// only for the function block lookup, which adds a leading "%" when it is missing.
        /// </summary>
        public ILadderProgramElement LadderProgramElementFactory(ProgramElementTypes programElementType,
                                                                 string elementName)
        {
            if (_staticLadderProgramElement.ContainsKey(programElementType))
            {
                return _staticLadderProgramElement[programElementType];
            }

            // This lookup can return a newly built factory for user define function blocks; the
            // element copies its data, and the factory is not registered.
            IFunctionBlockInstructionsBaseFactory functionBlockFactory = GetFunctionBlockFactory(programElementType,
                                                                                                 elementName);

            if (functionBlockFactory != null)
            {
                return new LadderFunctionBlockProgramElement(functionBlockFactory.ProgramElementType,
                                                             functionBlockFactory.Name,
                                                             functionBlockFactory.BaseAddress,
                                                             functionBlockFactory.Inputs,
                                                             functionBlockFactory.Outputs);
            }

            // Reached for element types with no registered factory.
            // InitializeLadderProgramElementType adds these placeholders to LadderProgramElements
            // as well.
            return new LadderFunctionBlockProgramElement();
        }

        /// <summary>
        /// The query is deferred, so it reflects LadderProgramElements at enumeration time. Inputs
        /// shared by several elements appear once per element.
        /// </summary>
        public IEnumerable<string> GetAllFunctionBlockInputs()
        {
            return LadderProgramElements.OfType<LadderFunctionBlockProgramElement>()
                                        .SelectMany(fb => fb.Inputs);
        }

        /// <summary>
        /// Deferred like GetAllFunctionBlockInputs; outputs shared by several elements appear once
        /// per element.
        /// </summary>
        public IEnumerable<string> GetAllFunctionBlockOutputs()
        {
            return LadderProgramElements.OfType<LadderFunctionBlockProgramElement>()
                                        .SelectMany(fb => fb.Outputs);
        }

        /// <summary>
        /// With null, returns every function block input operator name. With a POU, it leaves out
        /// the inputs whose base address equals that POU's base address.
        /// </summary>
        public IEnumerable<string> GetFunctionBlockInput(UserFunctionBlockPou userFunctionBlockPou)
        {
            if (userFunctionBlockPou == null)
            {
                return AllOperatorEntities.OfType<FunctionBlockInputOperatorEntity>().Select(op => op.Name);
            }
            return AllOperatorEntities.OfType<FunctionBlockInputOperatorEntity>()
                              .Where(op => op.BaseAddress != userFunctionBlockPou.BaseAddress)
                              .Select(op => op.Name);
        }

        /// <summary>
        /// Mirrors GetFunctionBlockInput for outputs: null returns all of them, and a POU excludes
        /// the entities at its own base address.
        /// </summary>
        public IEnumerable<string> GetFunctionBlockOutput(UserFunctionBlockPou userFunctionBlockPou)
        {
            if (userFunctionBlockPou == null)
            {
                return AllOperatorEntities.OfType<FunctionBlockOutputOperatorEntity>().Select(op => op.Name);
            }
            return AllOperatorEntities.OfType<FunctionBlockOutputOperatorEntity>()
                              .Where(op => op.BaseAddress != userFunctionBlockPou.BaseAddress)
                              .Select(op => op.Name);
        }

        /// <summary>
        /// Duplicates are detected with the list's equality check and rejected with
        /// InvalidOperationException.
        /// </summary>
        public void RegisterUserFunctionBlockInstance(LadderFunctionBlockViewModel ladderFunctionBlockViewModel)
        {
            if (_userDefineFunctionBlockInstances.Contains(ladderFunctionBlockViewModel))
            {
                throw new InvalidOperationException("UserDefineFunctionBlock instance already exist");
            }

            _userDefineFunctionBlockInstances.Add(ladderFunctionBlockViewModel);
        }

        /// <summary>
        /// Throws InvalidOperationException when the instance was never registered or was already
        /// removed.
        /// </summary>
        public void UnregisterUserFunctionBlockInstance(LadderFunctionBlockViewModel ladderFunctionBlockViewModel)
        {
            if (!_userDefineFunctionBlockInstances.Contains(ladderFunctionBlockViewModel))
            {
                throw new InvalidOperationException("UserDefineFunctionBlock instance already exist");
            }

            _userDefineFunctionBlockInstances.Remove(ladderFunctionBlockViewModel);
        }

        /// <summary>
        /// Forwards the rename to every registered view model; each one decides whether the old
        /// name concerns it.
        /// </summary>
        public void UpdateUserDefineFunctionPouName(string oldName, string newName)
        {
            foreach (LadderFunctionBlockViewModel ladderFunctionBlockViewModel in _userDefineFunctionBlockInstances)
            {
                ladderFunctionBlockViewModel.UpdateLadderFunctionBlockName(oldName, newName);
            }
        }

        /// <summary>
        /// Runs at the end of each Initialize, so registered view models refresh after every
        /// rebuild.
        /// </summary>
        public void UpdateLadderFunctionBlock()
        {
            foreach (LadderFunctionBlockViewModel ladderFunctionBlockViewModel in _userDefineFunctionBlockInstances)
            {
                ladderFunctionBlockViewModel.UpdateLadderFunctionBlock();
            }
        }

        /// <summary>
        /// Called when a user function block's objects change but its name does not.
        /// </summary>
        private void UpdateLadderFunctionBlockSize()
        {
            //For update UDFB size in FFDT diagram
            int index;
            for (index = 0; index < _userDefineFunctionBlockInstances.Count; index++)
            {
                LadderFunctionBlockViewModel ladderFunctionBlockViewModel =
                    _userDefineFunctionBlockInstances.ElementAt(index);
                ladderFunctionBlockViewModel.UpdateLadderFunctionBlockSize();
            }
        }

        /// <summary>
        /// Opens a batch: POU changes no longer rebuild until ActivateRebuildAll or
        /// CheckIfRebuildIsNeeded forces one.
        /// </summary>
        public void DeactivateRebuildAll()
        {
            _canRebuildAll = false;
        }

        /// <summary>
        /// Rebuilds right away (unless suspended), so every change made while deactivated is
        /// handled by this single rebuild.
        /// </summary>
        public void ActivateRebuildAll()
        {
            _canRebuildAll = true;
            RebuildAll();
        }
        
        /// <summary>
        /// Forces one rebuild when any name has no registered user function block POU, even while
        /// rebuilding is deactivated, and then restores the earlier flag. It stops at the first
        /// unknown name because one rebuild covers all of them. Example: names {A, B} with only A
        /// registered: B is missing, so one rebuild runs and the method returns. Names are compared
        /// with exact, case-sensitive equality. An empty list, or a suspended service, does
        /// nothing.
        /// </summary>
        public void CheckIfRebuildIsNeeded(IEnumerable<string> udfNames)
        {
            foreach (string udfName in udfNames)
            {
                UserFunctionBlockPou udfb = _userFunctionBlockPous.Keys.FirstOrDefault(u => u.Name == udfName);
                if (udfb == null) //If null it means that the udfb with this name does not exist yet. So we have to rebuild
                {
                    // ActivateRebuildAll sets the flag to true, so the old value is saved here and
                    // put back afterwards; a batch opened with DeactivateRebuildAll stays open.
                    bool oldValue = _canRebuildAll;
                    ActivateRebuildAll();
                    _canRebuildAll = oldValue;
                    return;
                }
            }
        }

        #endregion Method implementation

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Same as CleanService. A second call finds the dictionaries already empty.
        /// </summary>
        public void Dispose()
        {
            CleanService();
        }
        #endregion Interface implementation

        #region Private method

        /// <summary>
        /// Removing a handler that was never attached has no effect, so this is harmless before
        /// InitializeService.
        /// </summary>
        private void UnsubscribePousCollectionChanged()
        {
            _projectDescriptor.SoftwareConfiguration.UserFunctionPous.CollectionChanged -=
                OnUserFunctionPousCollectionChanged;
            _projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous.CollectionChanged -=
                OnUserFunctionBlockPousCollectionChanged;
        }

        /// <summary>
        /// Each call attaches the handlers once more, so one call per CleanService keeps a single
        /// rebuild per change.
        /// </summary>
        private void SubscribePousCollectionChanged()
        {
            _projectDescriptor.SoftwareConfiguration.UserFunctionPous.CollectionChanged +=OnUserFunctionPousCollectionChanged;
            _projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous.CollectionChanged +=OnUserFunctionBlockPousCollectionChanged;
        }

        /// <summary>
        /// Each listed type maps to one shared element. Dictionary.Add throws ArgumentException on
        /// a repeated key, so listing a type twice makes the constructor fail.
        /// </summary>
        private void BuildStaticLadderProgramElement()
        {
            _staticLadderProgramElement.Add(ProgramElementTypes.LdNonNegativeLong, new LadderProgramElement(ProgramElementTypes.LdNonNegativeLong));
            _staticLadderProgramElement.Add(ProgramElementTypes.LdNonNegativeReal, new LadderProgramElement(ProgramElementTypes.LdNonNegativeReal));

            _staticLadderProgramElement.Add(ProgramElementTypes.LdNonNegativeSmallestReal, new LadderProgramElement(ProgramElementTypes.LdNonNegativeSmallestReal));
            _staticLadderProgramElement.Add(ProgramElementTypes.LdNonNegativeSmallestLong, new LadderProgramElement(ProgramElementTypes.LdNonNegativeSmallestLong));

            _staticLadderProgramElement.Add(ProgramElementTypes.LdNonPositiveLong, new LadderProgramElement(ProgramElementTypes.LdNonPositiveLong));
            _staticLadderProgramElement.Add(ProgramElementTypes.LdNonPositiveReal, new LadderProgramElement(ProgramElementTypes.LdNonPositiveReal));

            //Build static ladder program element
            _staticLadderProgramElement.Add(ProgramElementTypes.LdNonPositiveSmallestReal,new LadderProgramElement(ProgramElementTypes.LdNonPositiveSmallestReal));
            _staticLadderProgramElement.Add(ProgramElementTypes.LdNonPositiveSmallestLong,new LadderProgramElement(ProgramElementTypes.LdNonPositiveSmallestLong));

            _staticLadderProgramElement.Add(ProgramElementTypes.LdNegativeLong, new LadderProgramElement(ProgramElementTypes.LdNegativeLong));
            _staticLadderProgramElement.Add(ProgramElementTypes.LdNegativeReal, new LadderProgramElement(ProgramElementTypes.LdNegativeReal));

            _staticLadderProgramElement.Add(ProgramElementTypes.LdNegativeSmallestReal, new LadderProgramElement(ProgramElementTypes.LdNegativeSmallestReal));
            _staticLadderProgramElement.Add(ProgramElementTypes.LdNegativeSmallestLong, new LadderProgramElement(ProgramElementTypes.LdNegativeSmallestLong));

            _staticLadderProgramElement.Add(ProgramElementTypes.LdPositiveLong, new LadderProgramElement(ProgramElementTypes.LdPositiveLong));
            _staticLadderProgramElement.Add(ProgramElementTypes.LdPositiveReal, new LadderProgramElement(ProgramElementTypes.LdPositiveReal));

            _staticLadderProgramElement.Add(ProgramElementTypes.LdPositiveSmallestReal, new LadderProgramElement(ProgramElementTypes.LdPositiveSmallestReal));
            _staticLadderProgramElement.Add(ProgramElementTypes.LdPositiveSmallestLong, new LadderProgramElement(ProgramElementTypes.LdPositiveSmallestLong));

            _staticLadderProgramElement.Add(ProgramElementTypes.LdSingleDoubleInteger, new LadderProgramElement(ProgramElementTypes.LdSingleDoubleInteger));
            _staticLadderProgramElement.Add(ProgramElementTypes.LdSingleInteger, new LadderProgramElement(ProgramElementTypes.LdSingleInteger));

            _staticLadderProgramElement.Add(ProgramElementTypes.LdSingleLong, new LadderProgramElement(ProgramElementTypes.LdSingleLong));
            _staticLadderProgramElement.Add(ProgramElementTypes.LdSingleReal, new LadderProgramElement(ProgramElementTypes.LdSingleReal));

            _staticLadderProgramElement.Add(ProgramElementTypes.No, new LadderProgramElement(ProgramElementTypes.No));
            _staticLadderProgramElement.Add(ProgramElementTypes.Nom, new LadderProgramElement(ProgramElementTypes.Nom));
            _staticLadderProgramElement.Add(ProgramElementTypes.Nc, new LadderProgramElement(ProgramElementTypes.Nc));
            _staticLadderProgramElement.Add(ProgramElementTypes.Ncm, new LadderProgramElement(ProgramElementTypes.Ncm));
            _staticLadderProgramElement.Add(ProgramElementTypes.RisingEdge, new LadderProgramElement(ProgramElementTypes.RisingEdge));

            _staticLadderProgramElement.Add(ProgramElementTypes.FallingEdge, new LadderProgramElement(ProgramElementTypes.FallingEdge));
            _staticLadderProgramElement.Add(ProgramElementTypes.Coil, new LadderProgramElement(ProgramElementTypes.Coil));
            _staticLadderProgramElement.Add(ProgramElementTypes.NegatedCoil, new LadderProgramElement(ProgramElementTypes.NegatedCoil));
            _staticLadderProgramElement.Add(ProgramElementTypes.Set, new LadderProgramElement(ProgramElementTypes.Set));
            _staticLadderProgramElement.Add(ProgramElementTypes.Reset, new LadderProgramElement(ProgramElementTypes.Reset));
            _staticLadderProgramElement.Add(ProgramElementTypes.CompareBlock, new LadderProgramElement(ProgramElementTypes.CompareBlock));
            _staticLadderProgramElement.Add(ProgramElementTypes.OperateBlock, new LadderProgramElement(ProgramElementTypes.OperateBlock));

            _staticLadderProgramElement.Add(ProgramElementTypes.CalEnd, new LadderProgramElement(ProgramElementTypes.CalEnd));
            _staticLadderProgramElement.Add(ProgramElementTypes.Jmpend, new LadderProgramElement(ProgramElementTypes.Jmpend));
            _staticLadderProgramElement.Add(ProgramElementTypes.Lbend, new LadderProgramElement(ProgramElementTypes.Lbend));
            _staticLadderProgramElement.Add(ProgramElementTypes.Horizontal, new LadderProgramElement(ProgramElementTypes.Horizontal));
            _staticLadderProgramElement.Add(ProgramElementTypes.VerticalConnector, new LadderProgramElement(ProgramElementTypes.VerticalConnector));
            // The remaining fixed types are added in a loop, with the same effect and the same
            // duplicate rule as the single calls.
            foreach (ProgramElementTypes type in new[] { ProgramElementTypes.Xor, ProgramElementTypes.Xorr, ProgramElementTypes.Xorf, ProgramElementTypes.Xorn, ProgramElementTypes.Nomp, ProgramElementTypes.End, ProgramElementTypes.EndCn,
                                                         ProgramElementTypes.EndTransition, ProgramElementTypes.Rising, ProgramElementTypes.Falling, ProgramElementTypes.JumpCN, ProgramElementTypes.JumpCNC,
                                                         ProgramElementTypes.If, ProgramElementTypes.Then, ProgramElementTypes.Else, ProgramElementTypes.EndIf, ProgramElementTypes.For, ProgramElementTypes.EndFor, ProgramElementTypes.InitInstances,
                                                         ProgramElementTypes.GrafcetTransitionCoil, ProgramElementTypes.GrafcetDiagnosisTransitionCoil, ProgramElementTypes.Short, ProgramElementTypes.Open })
            {
                _staticLadderProgramElement.Add(type, new LadderProgramElement(type));
            }

            _staticLadderProgramElement.Add(ProgramElementTypes.VerticalUp, new LadderProgramElement(ProgramElementTypes.VerticalUp));
            _staticLadderProgramElement.Add(ProgramElementTypes.VerticalUpLeft, new LadderProgramElement(ProgramElementTypes.VerticalUpLeft));
            _staticLadderProgramElement.Add(ProgramElementTypes.VerticalUpRight, new LadderProgramElement(ProgramElementTypes.VerticalUpRight));

            _staticLadderProgramElement.Add(ProgramElementTypes.VerticalDown, new LadderProgramElement(ProgramElementTypes.VerticalDown));
            _staticLadderProgramElement.Add(ProgramElementTypes.VerticalDownUp, new LadderProgramElement(ProgramElementTypes.VerticalDownUp));
            _staticLadderProgramElement.Add(ProgramElementTypes.VerticalDownUpLeft, new LadderProgramElement(ProgramElementTypes.VerticalDownUpLeft));

            _staticLadderProgramElement.Add(ProgramElementTypes.VerticalDownUpRightLeft, new LadderProgramElement(ProgramElementTypes.VerticalDownUpRightLeft));
            _staticLadderProgramElement.Add(ProgramElementTypes.VerticalDownUpRight, new LadderProgramElement(ProgramElementTypes.VerticalDownUpRight));
            _staticLadderProgramElement.Add(ProgramElementTypes.VerticalDownLeft, new LadderProgramElement(ProgramElementTypes.VerticalDownLeft));

            _staticLadderProgramElement.Add(ProgramElementTypes.VerticalDownRight, new LadderProgramElement(ProgramElementTypes.VerticalDownRight));
            _staticLadderProgramElement.Add(ProgramElementTypes.VerticalDownRightLeft, new LadderProgramElement(ProgramElementTypes.VerticalDownRightLeft));
            _staticLadderProgramElement.Add(ProgramElementTypes.VerticalDownUpCenter, new LadderProgramElement(ProgramElementTypes.VerticalDownUpCenter));

            _staticLadderProgramElement.Add(ProgramElementTypes.VerticalTopLeft, new LadderProgramElement(ProgramElementTypes.VerticalTopLeft));
            _staticLadderProgramElement.Add(ProgramElementTypes.VerticalTopRight, new LadderProgramElement(ProgramElementTypes.VerticalTopRight));
            _staticLadderProgramElement.Add(ProgramElementTypes.VerticalTopRightLeft, new LadderProgramElement(ProgramElementTypes.VerticalTopRightLeft));

            _staticLadderProgramElement.Add(ProgramElementTypes.VerticalBottomRight, new LadderProgramElement(ProgramElementTypes.VerticalBottomRight));
            _staticLadderProgramElement.Add(ProgramElementTypes.VerticalBottomRightLeft, new LadderProgramElement(ProgramElementTypes.VerticalBottomRightLeft));
            _staticLadderProgramElement.Add(ProgramElementTypes.VerticalBottomLeft, new LadderProgramElement(ProgramElementTypes.VerticalBottomLeft));
        }

        /// <summary>
        /// A full teardown and re-registration from the project's current POU collections. Clear
        /// must come first, because Initialize adds the built-in factories again and
        /// RegisterUserFunctionPou throws for a POU that is still registered.
        /// </summary>
        private void RebuildAll()
        {
            if (!_canRebuildAll || _isServiceSuspended)
            {
                return;
            }
            Clear();
            Initialize();
        }

        /// <summary>
        /// Unregisters every POU, checks that both dictionaries ended up empty, and then empties
        /// the lists. Clearing the lists also removes the generic, template and ladder entries that
        /// the dictionaries do not track.
        /// </summary>
        private void Clear()
        {
            // The keys are copied with ToList because unregistering removes entries from the
            // dictionary being walked, and that would break the enumeration.
            foreach (UserFunctionPou userFunctionPou in _userFunctionPous.Keys.ToList())
            {
                UnregisterUserFunctionPou(userFunctionPou);
            }

            foreach (UserFunctionBlockPou userFunctionBlockPou in _userFunctionBlockPous.Keys.ToList())
            {
                UnregisterUserFunctionBlockPou(userFunctionBlockPou);
            }

            // Throws if an unregistration left an entry behind.
            if (_userFunctionPous.Any())
            {
                throw new InvalidOperationException("Dictionnarry '_userFunctionPous' must be empty");
            }

            if (_userFunctionBlockPous.Any())
            {
                throw new InvalidOperationException("Dictionnarry '_userFunctionBlockPous' must be empty");
            }

            AllRegisteredInstructions.Clear();
            AllRegisteredFunctionBlockInstructions.Clear();
            AllOperatorEntities.Clear();
            LadderProgramElements.Clear();

            // Run after the lists are emptied, so the keyword lists and operator dictionaries
            // become empty as well.
            UpdateUnaryAndBinaryExpression();
        }

        /// <summary>
        /// The order matters. Patterns and rules come first; the rules must be rebuilt before POUs
        /// add their call rules. Built-in factories follow, then the ladder elements, which look up
        /// function block factories. POUs go last, and the view-model refresh and derived lists
        /// close the sequence.
        /// </summary>
        private void Initialize()
        {
            InstructionPatterns.InitializeAllPatterns();

            _rulesEngine.RebuildRules();

            InitializeInstructionFactory();

            InitializeFunctionBlockInstructionFactory();

            // Must follow InitializeFunctionBlockInstructionFactory. Before that step, every
            // non-static type would find no factory and get an empty element.
            InitializeLadderProgramElementType();

            // POUs are registered in the order of the project's collection, and that order carries
            // into AllOperatorEntities.
            foreach (UserFunctionPou userFunctionPou in _projectDescriptor.SoftwareConfiguration.UserFunctionPous)
            {
                RegisterUserFunctionPou(userFunctionPou);
            }

            foreach (UserFunctionBlockPou userFunctionBlockPou in _projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous)
            {
                RegisterUserFunctionBlockPou(userFunctionBlockPou);
            }

            UpdateLadderFunctionBlock();
            UpdateUnaryAndBinaryExpression();
        }

        /// <summary>
        /// Each factory contributes its operator entities in this order. HasACorrectFormat and
        /// ExtractsParameters take the first entity with a matching name, so the order decides
        /// which one wins when names collide.
        /// </summary>
        private void InitializeInstructionFactory()
        {
            RegisterInstruction(new AndInstructionsFactory());
            RegisterInstruction(new AssignationInstructionsFactory());
            RegisterInstruction(new AssignementInstructionsInstructions());
            RegisterInstruction(new BinaryArithmeticInstructionsFactory());
            RegisterInstruction(new ComparisonInstructionsFactory());
            RegisterInstruction(new FunctionBlockInstructionsFactory());
            RegisterInstruction(new GrafcetInstructionsFactory());
            RegisterInstruction(new LdInstructionsFactory());
            RegisterInstruction(new OrInstructionsFactory());
            RegisterInstruction(new ReadWriteHscIoInstructionsFactory());
            RegisterInstruction(new ReadWriteImmediateInstructionsFactory());
            RegisterInstruction(new ShiftInstructionsFactory());
            RegisterInstruction(new SingleInstructionFactory());
            RegisterInstruction(new TableInstructionsFactory());
            RegisterInstruction(new TableUnaryInstructionsFactory());
            RegisterInstruction(new TrigonometricInstructionsFactory());
            RegisterInstruction(new UdfAffectationInstructionsFactory());
            RegisterInstruction(new UdfInstructionsFactory());
            RegisterInstruction(new UnaryArithmeticInstructionsFactory());
            RegisterInstruction(new UnaryConversionInstructionsFactory());
            RegisterInstruction(new XorInstructionsFactory());
            RegisterInstruction(new StringInstructionsFactory());
            RegisterInstruction(new ConditionAndLoopInstructionsFactory());
            RegisterInstruction(new ReadIndexedFunctionBlockFactory());
            RegisterInstruction(new WriteIndexedFunctionBlockFactory());
        }

        /// <summary>
        /// Fixed function block factories first, then one generic factory per type reported by
        /// FunctionBlockFactoryManager, each built around a single new instance of that type.
        /// </summary>
        private void InitializeFunctionBlockInstructionFactory()
        {
            RegisterFunctionBlockInstructions(new FastCounterInstructionsFactory());
            RegisterFunctionBlockInstructions(new HighSpeedCounterInstructionsFactory());
            RegisterFunctionBlockInstructions(new PlsInstructionsFactory());
            RegisterFunctionBlockInstructions(new FrequencyGeneratorInstructionsFactory());
            RegisterFunctionBlockInstructions(new PwmInstructionsFactory());
            RegisterFunctionBlockInstructions(new MessageInstructionsFactory());
            RegisterFunctionBlockInstructions(new RegisterInstructionsFactory());
            RegisterFunctionBlockInstructions(new ShiftBitRegisterInstructionsFactory());
            RegisterFunctionBlockInstructions(new DrumInstructionsFactory());
            RegisterFunctionBlockInstructions(new StepCounterInstructionsFactory());
            RegisterFunctionBlockInstructions(new TimerInstructionsFactory());
            RegisterFunctionBlockInstructions(new CounterInstructionsFactory());

            foreach (ProgramElementTypes type in FunctionBlockFactoryManager.Instance.FunctionBlockTypes)
            {
                IFunctionBlock fb = FunctionBlockFactoryManager.Instance.CreateSingle(type);
                RegisterFunctionBlockInstructions(new GenericFunctionBlockInstructionsFactory(fb));
            }
        }

        /// <summary>
        /// Produces one element per enum value. The two user define function block types are
        /// skipped because they need a block name; RegisterUserFunctionBlockPou adds them, one per
        /// POU.
        /// </summary>
        private void InitializeLadderProgramElementType()
        {
            foreach (ProgramElementTypes ladderProgramElementTypes in Enum.GetValues(typeof (ProgramElementTypes)))
            {
                switch (ladderProgramElementTypes)
                {
                    case ProgramElementTypes.UdfUserDefineFunctionBlock:
                    case ProgramElementTypes.UdfTemplateFunctionBlock:
                        break;
                    default:
                        // An empty name becomes "%" in the factory lookup. When a type has exactly
                        // one factory, that factory is used whatever the name.
                        LadderProgramElements.Add(LadderProgramElementFactory(ladderProgramElementTypes,
                                                                              string.Empty));
                        break;
                }
            }
        }

        /// <summary>
        /// Rebuilds every derived set from AllOperatorEntities. ToDictionary throws
        /// ArgumentException if the same entity instance is in the list twice, for example when a
        /// factory is registered twice. Keywords concatenates the three operator lists, so a name
        /// flagged in more than one category appears more than once. The method runs after each POU
        /// registration, so with n POUs Initialize runs it n+1 times.
        /// </summary>
        private void UpdateUnaryAndBinaryExpression()
        {
            BinaryExpressions = AllOperatorEntities.OfType<BinaryExpressionOperatorEntity>()
                                                   .ToDictionary(a => a, a => a.Name);
            BinaryInstructions = AllOperatorEntities.OfType<BinaryInstructionOperatorEntity>()
                                                    .ToDictionary(a => a, a => a.Name);

            UnaryExpressions = AllOperatorEntities.OfType<UnaryExpressionOperatorEntity>()
                                                  .ToDictionary(a => a, a => a.Name);
            UnaryInstructions = AllOperatorEntities.OfType<UnaryInstructionOperatorEntity>()
                                                   .ToDictionary(a => a, a => a.Name);

            SingleOperators = AllOperatorEntities.Where(op => op.IsSingleOperator)
                                                 .Select(op => op.Name).ToList();

            OtherOperators = AllOperatorEntities.Where(op => op.IsNotSingleOperator)
                                                .Select(op => op.Name).ToList();

            FunctionOperators = AllOperatorEntities.Where(op => op.IsFunctionOperator)
                                                   .Select(op => op.Name).ToList();

            Keywords = SingleOperators.Concat(OtherOperators)
                                      .Concat(FunctionOperators)
                                      .ToList();
        }

        /// <summary>
        /// List.Remove drops only the first equal occurrence, so an entity added twice leaves one
        /// copy behind.
        /// </summary>
        private void UnregisterInstruction(IInstructionsBaseFactory regexBase)
        {
            AllRegisteredInstructions.Remove(regexBase);

            // Remove operator entity
            foreach (IBaseOperatorEntity baseOperatorEntity in regexBase.OperatorEntities)
            {
                AllOperatorEntities.Remove(baseOperatorEntity);
            }
        }

        /// <summary>
        /// Nothing here checks for duplicates. Callers rely on the POU dictionaries and on Clear to
        /// avoid registering the same factory twice.
        /// </summary>
        private void RegisterInstruction(IInstructionsBaseFactory regexBase)
        {
            AllRegisteredInstructions.Add(regexBase);

            // Add operator entity
            foreach (IBaseOperatorEntity baseOperatorEntity in regexBase.OperatorEntities)
            {
                AllOperatorEntities.Add(baseOperatorEntity);
            }
        }

        /// <summary>
        /// Removes the factory and the first occurrence of each of its operator entities, as
        /// UnregisterInstruction does.
        /// </summary>
        private void UnregisterFunctionBlockInstructions(IFunctionBlockInstructionsBaseFactory functionBlockInstructionsFactory)
        {
            AllRegisteredFunctionBlockInstructions.Remove(functionBlockInstructionsFactory);

            // Remove operator entity
            foreach (IBaseOperatorEntity baseOperatorEntity in functionBlockInstructionsFactory.OperatorEntities)
            {
                AllOperatorEntities.Remove(baseOperatorEntity);
            }
        }

        /// <summary>
        /// Adds without any duplicate check. Template factories bypass this method, so their
        /// entities never reach AllOperatorEntities.
        /// </summary>
        private void RegisterFunctionBlockInstructions(IFunctionBlockInstructionsBaseFactory functionBlockInstructionsFactory)
        {
            AllRegisteredFunctionBlockInstructions.Add(functionBlockInstructionsFactory);

            // Add operator entity
            foreach (IBaseOperatorEntity baseOperatorEntity in functionBlockInstructionsFactory.OperatorEntities)
            {
                AllOperatorEntities.Add(baseOperatorEntity);
            }
        }

        /// <summary>
        /// Throws InvalidOperationException on a duplicate. Otherwise it creates one call factory,
        /// adds the matching optimization and rule, registers the factory's entities, and watches
        /// the POU's property changes so that renames rebuild the catalogue.
        /// </summary>
        private void RegisterUserFunctionPou(UserFunctionPou userFunctionPou)
        {

            if (_userFunctionPous.ContainsKey(userFunctionPou))
            {
                throw new InvalidOperationException();
            }
            var userFunctionCall = new UdfCallInstructionsFactory(userFunctionPou);
            _userFunctionPous.Add(userFunctionPou, userFunctionCall);
            _optimizationEngine.AddUserFunctionCallOptimization(userFunctionPou);
            _rulesEngine.AddUserFunctionCallRule(userFunctionPou);
            RegisterInstruction(userFunctionCall);
            SubscribeUserFunctionPouEvent(userFunctionPou);

            UpdateUnaryAndBinaryExpression();
        }

        /// <summary>
        /// Throws when the POU is not registered. The stored factory is used, so the same entity
        /// instances that were added are the ones removed.
        /// </summary>
        private void UnregisterUserFunctionPou(UserFunctionPou userFunctionPou)
        {
            if (!_userFunctionPous.ContainsKey(userFunctionPou))
            {
                throw new InvalidOperationException();
            }
            _optimizationEngine.RemoveUserFunctionCallOptimization(userFunctionPou);
            _rulesEngine.RemoveUserFunctionCallRule(userFunctionPou);
            UnregisterInstruction(_userFunctionPous[userFunctionPou]);
            _userFunctionPous.Remove(userFunctionPou);
            UnsubscribeUserFunctionPouEvent(userFunctionPou);

            UpdateUnaryAndBinaryExpression();
        }

        /// <summary>
        /// Builds a UserDefineFunctionBlock from the POU's name and id, then adds one input per POU
        /// input, paired by position with the POU's input objects. Example: inputs [a, b] pair a
        /// with input object 0 and b with object 1. Outputs follow the same rule. The cast to
        /// UserFunctionObject throws InvalidCastException if the helper returns another type.
        /// </summary>
        private void RegisterUserFunctionBlockPou(UserFunctionBlockPou userFunctionBlockPou)
        {
            if (_userFunctionBlockPous.ContainsKey(userFunctionBlockPou))
            {
                throw new InvalidOperationException();
            }

            var udfb = new UserDefineFunctionBlock(_projectDescriptor.ManagementLevel)
                {
                    UserDefineFunctionPouName = userFunctionBlockPou.Name,
                    UserDefineFunctionPouId = userFunctionBlockPou.Id
                };

            // The position counter must follow the foreach exactly, because it selects the
            // matching object from InputObjects.
            int index = 0;
            foreach (UserDefineFunctionBlockInput input in userFunctionBlockPou.Inputs)
            {
                udfb.Inputs.Add(new UserDefineFunctionBlockInput(
                                    (UserFunctionObject)InputOutputObjectHelper.GetInputObjectFromIndex(userFunctionBlockPou.InputObjects, index), input.Name,
                                    input.Index));
                index++;
            }

            index = 0;
            foreach (UserDefineFunctionBlockOutput output in userFunctionBlockPou.Outputs)
            {
                udfb.Outputs.Add(new UserDefineFunctionBlockOutput(
                                        (UserFunctionObject)InputOutputObjectHelper.GetOutputObjectFromIndex(userFunctionBlockPou.OutputObjects, index),output.Name, output.Index));
                index++;
            }

            // The factory is registered before the ladder element is created, so the lookup below
            // can find it among the registered function block factories.
            var udfbInstructionFactory = new UserDefineFunctionBlockInstructionFactory(udfb);
            RegisterFunctionBlockInstructions(udfbInstructionFactory);

            _userFunctionBlockPous.Add(userFunctionBlockPou, udfbInstructionFactory);

            // Each template function block inside this block gets its own address-specific factory
            // and template instruction factory.
            foreach (TemplateFunctionBlock templateFunctionBlock in userFunctionBlockPou.TemplateFunctionBlocks)
            {
                RegisterTemplateFunctionBlockFactory(templateFunctionBlock);
            }

            // Resolved with the factory's base address as name. With one registered factory of
            // this type, the lookup goes through the configuration and the future list, not
            // through the registered factory itself.
            LadderProgramElements.Add(
                LadderProgramElementFactory(ProgramElementTypes.UdfUserDefineFunctionBlock, udfbInstructionFactory.BaseAddress));

            SubscribeUserFunctionPouBlockEvent(userFunctionBlockPou);
            UpdateUnaryAndBinaryExpression();
        }

        /// <summary>
        /// Called only from Clear, which empties LadderProgramElements and the factory lists right
        /// afterwards, so the ladder element and template factories added at registration go there.
        /// </summary>
        private void UnregisterUserFunctionBlockPou(UserFunctionBlockPou userFunctionBlockPou)
        {
            if (!_userFunctionBlockPous.ContainsKey(userFunctionBlockPou))
            {
                throw new InvalidOperationException();
            }
            UserDefineFunctionBlockInstructionFactory udfbFactory = _userFunctionBlockPous[userFunctionBlockPou];

            UnregisterFunctionBlockInstructions(udfbFactory);
            _userFunctionBlockPous.Remove(userFunctionBlockPou);

            UnsubscribeUserFunctionPouBlockEvent(userFunctionBlockPou);

            UpdateUnaryAndBinaryExpression();
        }

        /// <summary>
        /// Only PropertyChanged is watched for user function POUs; they have no template
        /// collection.
        /// </summary>
        private void SubscribeUserFunctionPouEvent(UserFunctionPou userFunctionPou)
        {
            userFunctionPou.PropertyChanged += UserFunctionPouOnPropertyChanged;
        }

        private void UnsubscribeUserFunctionPouEvent(UserFunctionPou userFunctionPou)
        {
            userFunctionPou.PropertyChanged -= UserFunctionPouOnPropertyChanged;
        }

        /// <summary>
        /// Only changes to Name, UserFunctionObjects and PouIndex are handled. The handler
        /// rebuilds, then clears every cached decomposition in the parser engine so that later
        /// parsing uses the rebuilt registrations, and on a rename also runs the main validation.
        /// The clear and the validation still run when the rebuild is skipped because rebuilding is
        /// deactivated or the service is suspended.
        /// </summary>
        private void UserFunctionPouOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UserFunctionPou udf = sender as UserFunctionPou;
            if (udf != null)
            {
                if (e.PropertyName.Equals("Name") || 
                    e.PropertyName.Equals("UserFunctionObjects") ||
                    e.PropertyName.Equals("PouIndex"))
                {
                    RebuildAll();
                    ServiceLocator.Current.GetInstance<IInstructionParserEngine>().ClearAllDecomposition();

                    if (e.PropertyName.Equals("Name"))
                    {
                        ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
                    }
                }
            }
        }

        /// <summary>
        /// Finds the factory for a type and a name. With no registered factory of the type, only
        /// the user define function block type falls back to a name search. With exactly one, any
        /// other type returns it whatever the name, while the user define type always uses the name
        /// search. With several, the factory whose base address equals the name, ignoring case, is
        /// chosen, with the same fallback for the user define type. Fallback results are new,
        /// unregistered factories.
        /// </summary>
        private IFunctionBlockInstructionsBaseFactory GetFunctionBlockFactory(ProgramElementTypes programElementType,
                                                                              string elementName)
        {
            // Normalizes the name: "X" and "%X" both become "%X", and an empty name becomes "%".
            if (!elementName.StartsWith("%"))
                elementName = "%" + elementName;

            // A deferred query: Count and First each enumerate the list again.
            var validfb = AllRegisteredFunctionBlockInstructions.Where(fb => fb.ProgramElementType == programElementType);

            if (validfb.Count() == 0)
            {
                if(programElementType == ProgramElementTypes.UdfUserDefineFunctionBlock)
                {
                    // The name search is exact and case-sensitive, unlike the case-insensitive
                    // base address match below.
                    UserDefineFunctionBlock udfb = _projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks.FirstOrDefault(u => string.Format("%{0}", u.UserDefineFunctionPouName) == elementName);
                    if(udfb != null)
                        return new UserDefineFunctionBlockInstructionFactory((UserDefineFunctionBlock)udfb);

                    // Blocks not yet in the configuration are searched only after the
                    // configuration's own list.
                    UserDefineFunctionBlock futureUdfb = _futureUserFunctionBlocks.FirstOrDefault(u => string.Format("%{0}", u.UserDefineFunctionPouName) == elementName);
                    if(futureUdfb != null)
                        return new UserDefineFunctionBlockInstructionFactory((UserDefineFunctionBlock)futureUdfb);
                }

                return null;
            }

            // With exactly one factory, the user define type ignores that factory and returns null
            // if neither list holds the name.
            if (validfb.Count() == 1)
            {
                if (programElementType == ProgramElementTypes.UdfUserDefineFunctionBlock)
                {
                    UserDefineFunctionBlock udfb = _projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks.FirstOrDefault(u => string.Format("%{0}", u.UserDefineFunctionPouName) == elementName);
                    if (udfb != null)
                        return new UserDefineFunctionBlockInstructionFactory((UserDefineFunctionBlock)udfb);

                    UserDefineFunctionBlock futureUdfb = _futureUserFunctionBlocks.FirstOrDefault(u => string.Format("%{0}", u.UserDefineFunctionPouName) == elementName);
                    if (futureUdfb != null)
                        return new UserDefineFunctionBlockInstructionFactory((UserDefineFunctionBlock)futureUdfb);

                    return null;
                }

                // The only factory of a non-user type is returned even when its base address
                // differs from the name.
                return validfb.First();
            }
            
            // Example: with several factories of one type, the name "tm1" becomes "%tm1" and
            // matches a factory whose base address is "%TM1".
            IFunctionBlockInstructionsBaseFactory fbFactory = validfb.FirstOrDefault(fb => elementName.Equals(fb.BaseAddress,StringComparison.InvariantCultureIgnoreCase));

            if (fbFactory == null && programElementType == ProgramElementTypes.UdfUserDefineFunctionBlock)
            {
                UserDefineFunctionBlock udfb = _projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks.FirstOrDefault(u => string.Format("%{0}", u.UserDefineFunctionPouName) == elementName);
                if (udfb != null)
                    return new UserDefineFunctionBlockInstructionFactory((UserDefineFunctionBlock)udfb);

                UserDefineFunctionBlock futureUdfb = _futureUserFunctionBlocks.FirstOrDefault(u => string.Format("%{0}", u.UserDefineFunctionPouName) == elementName);
                if (futureUdfb != null)
                    return new UserDefineFunctionBlockInstructionFactory((UserDefineFunctionBlock)futureUdfb);
            }

            return fbFactory;
        }

        /// <summary>
        /// Template changes are applied incrementally through their own handler, without a full
        /// rebuild.
        /// </summary>
        private void SubscribeUserFunctionPouBlockEvent(UserFunctionBlockPou userFunctionBlockPou)
        {
            userFunctionBlockPou.PropertyChanged += UserFunctionBlockPouOnPropertyChanged;
            userFunctionBlockPou.TemplateFunctionBlocks.CollectionChanged += OnTemplateFunctionBlocksCollectionChanged;
        }

        /// <summary>
        /// Applied at once, whatever the rebuild flag or suspension. For each removed template, it
        /// drops the first function block factory with that base address and the first template
        /// instruction factory with that address. Added templates are registered. A Replace carries
        /// both old and new items, so removal runs before the new registration. The derived
        /// operator lists are not touched, since template factories contribute no entities.
        /// </summary>
        private void OnTemplateFunctionBlocksCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (TemplateFunctionBlock templateFunctionBlock in e.OldItems)
                {
                    IFunctionBlockInstructionsBaseFactory fb = AllRegisteredFunctionBlockInstructions.FirstOrDefault(
                        f => f.BaseAddress == templateFunctionBlock.Address);

                    if (fb != null)
                    {
                        AllRegisteredFunctionBlockInstructions.Remove(fb);
                    }

                    TemplateFunctionBlockInstructionFactory templateFactory =
                        AllRegisteredInstructions.OfType<TemplateFunctionBlockInstructionFactory>()
                                                 .FirstOrDefault(f => f.Address == templateFunctionBlock.Address);

                    if (templateFactory != null)
                    {
                        AllRegisteredInstructions.Remove(templateFactory);
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (TemplateFunctionBlock templateFunctionBlock in e.NewItems)
                {
                    RegisterTemplateFunctionBlockFactory(templateFunctionBlock);
                }
            }
        }

        /// <summary>
        /// Picks an address-specific factory by template type. Types known to
        /// FunctionBlockFactoryManager are checked first, so they never reach the later branches.
        /// An unknown type throws before anything is added. Each successful branch is followed by a
        /// template instruction factory. Both lists are written directly, bypassing the Register
        /// methods, so no operator entities are added.
        /// </summary>
        private void RegisterTemplateFunctionBlockFactory(TemplateFunctionBlock templateFunctionBlock)
        {
            string address = templateFunctionBlock.Address;
            ProgramElementTypes type = templateFunctionBlock.Type;

            if (FunctionBlockFactoryManager.Instance.FunctionBlockTypes.Contains(type))
            {
                IFunctionBlock fb = FunctionBlockFactoryManager.Instance.CreateSingle(type);
                AllRegisteredFunctionBlockInstructions.Add(
                            new GenericFunctionBlockInstructionsFactory(fb, address));                    
            }
            else if (type == ProgramElementTypes.UdfCounter)
            {
                AllRegisteredFunctionBlockInstructions.Add(
                        new CounterInstructionsFactory(address));
            }
            else if (type == ProgramElementTypes.UdfDrum)
            {
                AllRegisteredFunctionBlockInstructions.Add(
                        new DrumInstructionsFactory(address));
            }
            else if (type == ProgramElementTypes.UdfFastCounter)
            {
                AllRegisteredFunctionBlockInstructions.Add(
                        new FastCounterInstructionsFactory(address));
            }
            else if (type == ProgramElementTypes.UdfFrequencyGenerator)
            {
                AllRegisteredFunctionBlockInstructions.Add(
                        new FrequencyGeneratorInstructionsFactory(address));
            }
            else if (type == ProgramElementTypes.UdfHighSpeedCounter)
            {
                AllRegisteredFunctionBlockInstructions.Add(
                        new HighSpeedCounterInstructionsFactory(address));
            }
            else if (type == ProgramElementTypes.UdfMessage)
            {
                AllRegisteredFunctionBlockInstructions.Add(
                        new MessageInstructionsFactory(address));
            }
            else if (type == ProgramElementTypes.UdfPlsFunctionBlock)
            {
                AllRegisteredFunctionBlockInstructions.Add(
                        new PlsInstructionsFactory(address));
            }
            else if (type == ProgramElementTypes.UdfPwmFunctionBlock)
            {
                AllRegisteredFunctionBlockInstructions.Add(
                        new PwmInstructionsFactory(address));
            }
            else if (type == ProgramElementTypes.UdfRegister)
            {
                AllRegisteredFunctionBlockInstructions.Add(
                        new RegisterInstructionsFactory(address));
            }
            else if (type == ProgramElementTypes.UdfShiftRegister)
            {
                AllRegisteredFunctionBlockInstructions.Add(
                        new ShiftBitRegisterInstructionsFactory(address));
            }
            else if (type == ProgramElementTypes.UdfStepCounter)
            {
                AllRegisteredFunctionBlockInstructions.Add(
                        new StepCounterInstructionsFactory(address));
            }
            else if (type == ProgramElementTypes.UdfTimerFunctionBlock)
            {
                AllRegisteredFunctionBlockInstructions.Add(
                        new TimerInstructionsFactory(address));
            }
            else if (type == ProgramElementTypes.UdfUserDefineFunctionBlock)
            {
                // The template's RootAddress must equal the BaseAddress of a project user function
                // block POU; the block's name, id and inputs and outputs are copied from that POU.
                var userFunctionBlockPous = _projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous
                    .FirstOrDefault(u => u.BaseAddress == templateFunctionBlock.RootAddress);

                var udfb = new UserDefineFunctionBlock(_projectDescriptor.ManagementLevel)
                {
                    UserDefineFunctionPouName = userFunctionBlockPous.Name,
                    UserDefineFunctionPouId = userFunctionBlockPous.Id
                };

                // Pairs inputs and outputs with their objects by position, exactly as
                // RegisterUserFunctionBlockPou does.
                int index = 0;
                foreach (UserDefineFunctionBlockInput input in userFunctionBlockPous.Inputs)
                {
                    udfb.Inputs.Add(new UserDefineFunctionBlockInput(
                                    (UserFunctionObject)InputOutputObjectHelper.GetInputObjectFromIndex(userFunctionBlockPous.InputObjects, index), input.Name,
                                    input.Index));
                    index++;
                }

                index = 0;
                foreach (UserDefineFunctionBlockOutput output in userFunctionBlockPous.Outputs)
                {
                    udfb.Outputs.Add(new UserDefineFunctionBlockOutput(
                                            (UserFunctionObject)InputOutputObjectHelper.GetOutputObjectFromIndex(userFunctionBlockPous.OutputObjects, index),
                                                      output.Name, output.Index));
                    index++;
                }

                AllRegisteredFunctionBlockInstructions.Add(
                        new UserDefineFunctionBlockInstructionFactory(address, udfb));                    
            }
            else
            {
                // Thrown before either factory is added, so an unknown type leaves the lists
                // unchanged.
                throw new Exception(string.Format("Unknown ProgramElementTypes : {0}", type));
            }

            // Add template instance in configuration
            AllRegisteredInstructions.Add(
                new TemplateFunctionBlockInstructionFactory(templateFunctionBlock));
        }

        /// <summary>
        /// Detaches both handlers that SubscribeUserFunctionPouBlockEvent attached.
        /// </summary>
        private void UnsubscribeUserFunctionPouBlockEvent(UserFunctionBlockPou userFunctionBlockPou)
        {
            userFunctionBlockPou.PropertyChanged -= UserFunctionBlockPouOnPropertyChanged;
            userFunctionBlockPou.TemplateFunctionBlocks.CollectionChanged -= OnTemplateFunctionBlocksCollectionChanged;
        }

        /// <summary>
        /// Rebuilds on changes to Name, UserFunctionObjects or UserFunctionBlockObjects. A rename
        /// then runs the main validation; any other of these changes resizes the registered
        /// function block view models. Unlike the user function handler, it leaves the parser's
        /// decompositions alone.
        /// </summary>
        private void UserFunctionBlockPouOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UserFunctionBlockPou udfb = sender as UserFunctionBlockPou;
            if (udfb != null)
            {
                if (e.PropertyName.Equals("Name") || 
                    e.PropertyName.Equals("UserFunctionObjects") ||
                    e.PropertyName.Equals("UserFunctionBlockObjects"))
                {
                    RebuildAll();

                    if (e.PropertyName.Equals("Name"))
                    {
                        ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
                    }
                    else
                    {
                        UpdateLadderFunctionBlockSize();
                    }
                }
            }
        }

        /// <summary>
        /// Wraps each POU in a new block and appends it, with no duplicate check. Nothing is
        /// registered and no rebuild runs; the blocks only serve the name fallback in
        /// GetFunctionBlockFactory.
        /// </summary>
        public void AddFutureUserFunctionBlocks(List<UserFunctionBlockPou> futureUdfbPous)
        {
            foreach(UserFunctionBlockPou udfb in futureUdfbPous)
            {
                UserDefineFunctionBlock futureUdfb = new UserDefineFunctionBlock(udfb, _projectDescriptor.ManagementLevel);
                _futureUserFunctionBlocks.Add(futureUdfb);
            }
        }

        /// <summary>
        /// After this call the name fallback searches only the project configuration.
        /// </summary>
        public void ClearFutureUserFunctionBlocks()
        {
            _futureUserFunctionBlocks.Clear();
        }
        #endregion Private method
        #region Tools

        /// <summary>
        /// A non-basic operator entity with the same uppercase name decides first. Otherwise the
        /// operator's mask group picks a pattern shape, checked in this order: Mask1, Mask2,
        /// Mask31, Mask41, Mask42, Mask5Exch. Strict mode requires every operand to be non-empty.
        /// Example: for a Mask1 operator OP, "OP(a, )" fails in strict mode but passes when strict
        /// is false. Mask43 is not checked, so an operator found only there returns false unless an
        /// entity handles it.
        /// </summary>
        public bool HasACorrectFormat(string expression, string binaryUnaryOperator, bool strict = true)
        {
            expression = Utils.ApplyActionOnString(expression, s => Utils.ApplyUpperCaseOnString(s, true));
            binaryUnaryOperator = binaryUnaryOperator.ToUpperInvariant();
            // Choosing EmptyOperand lets the same patterns accept expressions with blank operands.
            string operand = strict ? NotEmptyOperand : EmptyOperand;

            IBaseOperatorEntity operatorEntity = AllOperatorEntities.Where(op => op.BaseOperatorType != BaseOperatorType.BasicOperator)
                .FirstOrDefault(op => op.Name.Equals(binaryUnaryOperator));

            if (operatorEntity != null)
            {
                return operatorEntity.HasCorrectFormat(expression, strict);
            }
            // Except in the Mask42 branch, the operator is inserted unescaped, so its characters
            // are read as regex syntax.
            if (InstructionConstants.Mask1Operators.Any(item => item.Equals(binaryUnaryOperator)))
            {
                // Shape OP(a, b), with optional whitespace around every token.
                Regex regex = new Regex("^\\s*(" + binaryUnaryOperator + ")\\s*\\(\\s*(" + operand + ")\\s*\\,\\s*(" + operand + ")\\s*\\)\\s*$",
                    RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

                return regex.IsMatch(expression);
            }
            if (InstructionConstants.Mask2Operators.Any(item => item.Equals(binaryUnaryOperator)))
            {
                // Shape OP(a).
                Regex regex = new Regex("^\\s*(" + binaryUnaryOperator + ")\\s*\\(\\s*(" + operand + ")\\s*\\)\\s*$",
                    RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

                return regex.IsMatch(expression);
            }
            if (InstructionConstants.Mask31Operators.Any(item => item.Equals(binaryUnaryOperator)))
            {
                // Shape OP a, where the whitespace between operator and operand is optional.
                Regex regex = new Regex("^\\s*(" + binaryUnaryOperator + ")\\s*(" + operand + ")\\s*$",
                    RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

                return regex.IsMatch(expression);
            }
            if (InstructionConstants.Mask41Operators.Any(item => item.Equals(binaryUnaryOperator)))
            {
                Regex regex = new Regex("^\\s*(" + operand + ")\\s*(" + binaryUnaryOperator + ")\\s*(" + operand + ")\\s*$",
                    RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

                return regex.IsMatch(expression);
            }
            if (InstructionConstants.Mask42Operators.Any(item => item.Equals(binaryUnaryOperator)))
            {
                // Escaped so that operator characters are matched literally in the infix pattern.
                binaryUnaryOperator = Regex.Escape(binaryUnaryOperator);

                Regex regex = new Regex("^\\s*(" + operand + ")\\s*(" + binaryUnaryOperator + ")\\s*(" + operand + ")\\s*$",
                    RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

                return regex.IsMatch(expression);
            }
            if (InstructionConstants.Mask5ExchOperators.Any(item => item.Equals(binaryUnaryOperator)))
            {
                // Shape OPa b: the first operand must follow the operator directly, with no
                // whitespace between them.
                Regex regex = new Regex("^\\s*(" + binaryUnaryOperator + ")(" + operand + ")\\s*(" + operand + ")\\s*$",
                    RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

                return regex.IsMatch(expression);
            }
            // An operator that is neither an entity nor in a checked mask group is reported as
            // invalid.
            return false;
        }

        /// <summary>
        /// Takes the first registered entity for the enum value; First throws
        /// InvalidOperationException when none is registered. Only Mask43 names get a template. The
        /// format order {1} {0} {2} puts the operator between the placeholders, so a name X gives
        /// "op1 X op2". Any other name gives an empty string.
        /// </summary>
        public string StringFormat(BinaryInstructionOperator binaryInstructionOperator)
        {
            string op = BinaryInstructions.Keys.First(b => b.BinaryInstructionOperator == binaryInstructionOperator).Name;

            if (InstructionConstants.Mask43Operators.Any(item => item.Equals(op)))
            {
                return string.Format(CultureInfo.CurrentCulture,
                                     "{1} {0} {2}",
                                     op,
                                     "op1",
                                     "op2");
            }

            return string.Empty;
        }

        /// <summary>
        /// The entity supplies its own format string, filled with its name and the placeholders
        /// "op1" and "op2". First throws when no entity is registered for the value.
        /// </summary>
        public string StringFormat(BinaryExpressionOperator binaryExpressionOperator)
        {
            BinaryExpressionOperatorEntity baseOperatorEntity = BinaryExpressions.Keys.First(b => b.BinaryExpressionOperator == binaryExpressionOperator);

            if (baseOperatorEntity != null)
            {
                return string.Format(CultureInfo.CurrentCulture,
                                    baseOperatorEntity.StringFormat(),
                                    baseOperatorEntity.Name,
                                    "op1",
                                    "op2");
            }

            return string.Empty;
        }

        /// <summary>
        /// The first matching group wins: Mask2 gives "OP(op1)", Mask31 gives "OP op1", Mask5Exch
        /// gives "OPx op1". Other names give an empty string, and First throws when no entity is
        /// registered.
        /// </summary>
        public string StringFormat(UnaryExpressionOperator unaryExpressionOperator)
        {
            string op = UnaryExpressions.Keys.First(b => b.UnaryExpressionOperator == unaryExpressionOperator).Name;

            if (InstructionConstants.Mask2Operators.Any(item => item.Equals(op)))
            {
                return string.Format(CultureInfo.CurrentCulture,
                                     "{0}({1})",
                                     op,
                                     "op1");
            }
            if (InstructionConstants.Mask31Operators.Any(item => item.Equals(op)))
            {
                return string.Format(CultureInfo.CurrentCulture,
                                     "{0} {1}",
                                     op,
                                     "op1");
            }
            if (InstructionConstants.Mask5ExchOperators.Any(item => item.Equals(op)))
            {
                return string.Format(CultureInfo.CurrentCulture,
                                     "{0}x {1}",
                                     op,
                                     "op1");
            }
            return string.Empty;
        }

        /// <summary>
        /// Uppercases the expression, then checks the binary expression, unary expression and
        /// binary instruction tables in that order. Every operator whose text appears anywhere in
        /// the expression adds its format, joined with ", ". Matching is by substring, so an
        /// operator whose text lies inside another operator or an operand is reported too. Every
        /// operator in these tables needs a registered entity, or the overload it calls throws.
        /// </summary>
        public string StringFormat(string expression)
        {
            expression = expression.ToUpperInvariant();
            string stringFormat = string.Empty;

            // Binary operator expression
            foreach (KeyValuePair<BinaryExpressionOperator, string> operatorVar in InstructionConstants.BinaryExpressions)
            {
                if (expression.Contains(operatorVar.Value))
                {
                    stringFormat = string.IsNullOrEmpty(stringFormat) ? StringFormat(operatorVar.Key) : stringFormat + ", " + StringFormat(operatorVar.Key);
                }
            }

            // Unary operator expression
            foreach (KeyValuePair<UnaryExpressionOperator, string> operatorVar in InstructionConstants.UnaryExpressions)
            {
                if (expression.Contains(operatorVar.Value))
                {
                    stringFormat = string.IsNullOrEmpty(stringFormat) ? StringFormat(operatorVar.Key) : stringFormat + ", " + StringFormat(operatorVar.Key);
                }
            }

            // Binary operator instruction
            foreach (KeyValuePair<BinaryInstructionOperator, string> operatorVar in InstructionConstants.BinaryInstructions)
            {
                if (expression.Contains(operatorVar.Value))
                {
                    stringFormat = string.IsNullOrEmpty(stringFormat) ? StringFormat(operatorVar.Key) : stringFormat + ", " + StringFormat(operatorVar.Key);
                }
            }

            return stringFormat;
        }

        /// <summary>
        /// Works like HasACorrectFormat but always uses EmptyOperand, so a blank operand comes back
        /// as an empty string instead of a failed match. A failed match or an unknown operator
        /// returns an empty array. Mask41, Mask42 and Mask43 share one infix pattern. Example: for
        /// an infix operator OP, "a OP " returns ["a", ""], which IsRightOperandMissing reports as
        /// true.
        /// </summary>
        public string[] ExtractsParameters(string expression, string binaryUnaryOperator)
        {
            binaryUnaryOperator = Utils.ApplyUpperCaseOnString(binaryUnaryOperator, true);
            expression = Utils.ApplyUpperCaseOnString(expression, true);

            IBaseOperatorEntity operatorEntity = AllOperatorEntities.Where(op1 => op1.BaseOperatorType != BaseOperatorType.BasicOperator)
                .FirstOrDefault(op => op.Name.Equals(binaryUnaryOperator));

            if (operatorEntity != null)
            {
                // The entity parses its own syntax; the mask patterns below are not tried.
                return operatorEntity.GetParameters(expression);
            }
            if (InstructionConstants.Mask1Operators.Any(item => item.Equals(binaryUnaryOperator)))
            {
                Match match = Regex.Match(expression,
                                          "^\\s*(" + binaryUnaryOperator + ")\\s*\\(\\s*(" +
                                          EmptyOperand + ")\\s*\\,\\s*(" +
                                          EmptyOperand + ")\\s*\\)\\s*$",
                                          RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    return new[] { match.Groups[2].Value.Trim(), match.Groups[3].Value.Trim() };
                }

                return new string[] { };
            }
            if (InstructionConstants.Mask2Operators.Any(item => item.Equals(binaryUnaryOperator)))
            {
                Match match = Regex.Match(expression,
                                          "^\\s*(" + binaryUnaryOperator + ")\\s*\\(\\s*(" +
                                          EmptyOperand + ")\\s*\\)\\s*$",
                                          RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

                if (match.Success)
                {
                    return new[] { match.Groups[2].Value.Trim() };
                }
                return new string[] { };
            }
            if (InstructionConstants.Mask31Operators.Any(item => item.Equals(binaryUnaryOperator)))
            {
                Match match = Regex.Match(expression,
                                          "^\\s*(" + binaryUnaryOperator + ")\\s*(" +
                                          EmptyOperand + ")\\s*$",
                                          RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

                if (match.Success)
                {
                    return new[] { match.Groups[2].Value.Trim() };
                }
                return new string[] { };
            }
            if (InstructionConstants.Mask41Operators.Any(item => item.Equals(binaryUnaryOperator)) ||
                InstructionConstants.Mask42Operators.Any(item => item.Equals(binaryUnaryOperator)) ||
                InstructionConstants.Mask43Operators.Any(item => item.Equals(binaryUnaryOperator)))
            {
                // Only these operators send the expression through EscapeManager first, using the
                // raw operator text, before the regex is built.
                if (new[] { "+", "-", "*", "/", "REM" }.Any(item => item.Equals(binaryUnaryOperator)))
                {
                    expression = EscapeManager.Instance.Escape(expression, binaryUnaryOperator);
                }

                // Done after the escape step, which needs the raw operator; afterwards the
                // operator is matched literally.
                binaryUnaryOperator = Regex.Escape(binaryUnaryOperator);

                Match match = Regex.Match(expression,
                                          "^\\s*(" + EmptyOperand + ")\\s*(" +
                                          binaryUnaryOperator + ")\\s*(" +
                                          EmptyOperand + ")\\s*$",
                                          RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

                if (match.Success)
                {
                    return new[] { match.Groups[1].Value.Trim(), match.Groups[3].Value.Trim() };
                }
                return new string[] { };
            }
            if (InstructionConstants.Mask5ExchOperators.Any(item => item.Equals(binaryUnaryOperator)))
            {
                Match match = Regex.Match(expression,
                                          "^\\s*(" + binaryUnaryOperator + ")(" + EmptyOperand + ")\\s*(" +
                                          EmptyOperand + ")\\s*$",
                                          RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

                if (match.Success)
                {
                    // The order is swapped: the operand after the one that follows the operator
                    // comes first. "OPa b" gives [b, a].
                    return new[] { match.Groups[3].Value.Trim(), match.Groups[2].Value.Trim() };
                }
                return new string[] { };
            }
            return new string[] { };
        }

        /// <summary>
        /// An expression that cannot be parsed does not count as missing an operand. Only a
        /// two-part result with an empty first part gives true. Example: " OP b" for an infix OP
        /// gives ["", "b"], so the result is true.
        /// </summary>
        public bool IsLeftOperandMissing(string expression, string binaryOperator)
        {
            string[] parameters = ExtractsParameters(expression, binaryOperator);

            if (parameters.Length == 0)
            {
                return false;
            }

            return parameters.Length == 2 && string.IsNullOrEmpty(parameters[0]);
        }

        /// <summary>
        /// Mirrors IsLeftOperandMissing: true only for a two-part result whose second part is
        /// empty.
        /// </summary>
        public bool IsRightOperandMissing(string expression, string binaryOperator)
        {
            string[] parameters = ExtractsParameters(expression, binaryOperator);

            if (parameters.Length == 0)
            {
                return false;
            }

            return parameters.Length == 2 && string.IsNullOrEmpty(parameters[1]);
        }

        /// <summary>
        /// True only for a one-part result that is empty. Example: "OP()" for a Mask2 operator
        /// gives [""], so the result is true.
        /// </summary>
        public bool IsOperandMissing(string expression, string unaryOperator)
        {
            string[] parameters = ExtractsParameters(expression, unaryOperator);

            if (parameters.Length == 0)
            {
                return false;
            }

            return parameters.Length == 1 && string.IsNullOrEmpty(parameters[0]);
        }

        /// <summary>
        /// Reserved operator names and the four literals are rejected before the symbol pattern is
        /// applied, so they fail even when the pattern would accept them.
        /// </summary>
        public bool IsValidSymbol(string symbol)
        {
            symbol = symbol.ToUpperInvariant().Trim();
            if (IsReserverdWord(symbol))
                return false;
            return AddressParser.Symbol.IsMatch(symbol);
        }

        /// <summary>
        /// Compares ordinally ignoring case against the derived Keywords, so the answer follows the
        /// last refresh. IsReserverdWord instead reads the constant mask tables.
        /// </summary>
        public bool IsKeyWord(string symbol)
        {
            return Keywords.Any(keyword => keyword.Equals(symbol, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The value is uppercased before comparing with exact equality, so table entries match
        /// only if they are stored in uppercase.
        /// </summary>
        private bool IsReserverdWord(string value)
        {
            value = value.ToUpperInvariant().Trim();
            if (InstructionConstants.Mask0Operators.Any(item => item.Equals(value)) ||
                InstructionConstants.Mask1Operators.Any(item => item.Equals(value)) ||
                InstructionConstants.Mask2Operators.Any(item => item.Equals(value)) ||
                InstructionConstants.Mask31Operators.Any(item => item.Equals(value)) ||
                InstructionConstants.Mask41Operators.Any(item => item.Equals(value)) ||
                InstructionConstants.Mask42Operators.Any(item => item.Equals(value)) ||
                InstructionConstants.Mask43Operators.Any(item => item.Equals(value)) ||
                InstructionConstants.Mask5ExchOperators.Any(item => item.Equals(value)))
                return true;
            var commonOperator = new List<string> { "FALSE", "TRUE", "OPEN", "SHORT" };
            return commonOperator.Any(item => item.Equals(value));
        }

        /// <summary>
        /// Exact, case-sensitive comparison with the base address suffix of every registered
        /// function block factory except user define ones. Template factories are in that list too,
        /// so they count.
        /// </summary>
        public bool IsFunctionBlockName(string name)
        {
            return AllRegisteredFunctionBlockInstructions.Where(fb => fb.ProgramElementType != ProgramElementTypes.UdfUserDefineFunctionBlock)
                .Select(fb => fb.BaseAddressSuffix).Contains(name);
        }
        #endregion Tools
    }
}
