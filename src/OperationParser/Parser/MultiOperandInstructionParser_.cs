using System;
using System.Collections.Generic;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Interfaces;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser
{
    public partial class MultiOperandInstructionParser : InstructionParser, IMultiOperandInstructionParser
    {
        /// <summary>
        /// Both services are resolved once in the private constructor and never reassigned.
        /// </summary>
        private readonly IInstructionValidatorManager _instructionValidatorManager;

        private readonly IProgramValidationService _programValidationService;

        /// <summary>
        ///  Its a kind of dependency injection , this value will be used to dermine
        ///  Reuslt Of operation
        /// </summary>
        private InstructionLineViewModel _instructionLineViewModel;



        /// <summary>
        /// Set only by the ladder operator constructor. It stays null for the other entry points.
        /// </summary>
        private LadderOperatorViewModel _ladderOperatorViewModel;

        /// <summary>
        /// Set only by the ladder comparator constructor.
        /// </summary>
        private LadderComparatorViewModel _ladderComparatorViewModel;

        /// <summary>
        /// Set only by the constructor that takes an expression string. The ladder and
        /// instruction-line constructors leave it null and pass their parent rung to the base
        /// instead.
        /// </summary>
        private IRungController _rungController;

        /// <summary>
        /// Only assigned when the parser is built from a rung controller and an expression string.
        /// </summary>
        private string _expression;

        /// <summary>
        /// Resulting expression after the totla parsing is done 
        /// </summary>
        private string _resultingInstruction;






        /// <summary>
        /// Fixed at construction. It is true for instruction lines and expression strings, and
        /// false for ladder operators and comparators.
        /// </summary>
        private bool _addBrackets;

        /// <summary>
        /// indicate whether to parse all the decomposition tree 
        /// or just till  temp address
        /// </summary>
        private ParserFlag _parserFlag;

        /// <summary>
        ///The results of previous parse build ie is temp address or complete resolution instruction  
        /// </summary>
        private readonly Dictionary<ParserFlag, ParseResult> _previousResults;

        /// <summary>
        /// Initialised to an empty string by the private constructor.
        /// </summary>
        private string _lastExpression;

        /// <summary>
        /// No constructor assigns this field, so it is null until set elsewhere in the class.
        /// </summary>
        private string _comparisonOperator;


        /// <summary>
        /// The dictionnary <Data Type,Temp address variable> AT_%MW10 which have been used last in the latest created project
        /// Used to know whether we should do a single search function in  the Expression Tree built at validation time
        /// </summary>
        private readonly Dictionary<SimpleOperandType, MemoryObject> _dictLastAddressUsedInPg;


        /// <summary>
        /// The dictionnary <Data Type,String List<Temp address variable declared>> contains a string of LitterBase after suffix 
        /// It is composed as follows : %MW20.15
        /// This dictioonary is to be only used  by this class itself
        /// </summary>
        private readonly Dictionary<SimpleOperandType, List<string>> _dictTempAddress;


        /// <summary>
        /// An object containig all the temp address we used  , to be sent elsewhere so used in a lot of function
        /// </summary>
        private List<MemoryObject> _allTempAddressUsed;

        /// <summary>
        /// Exposes the live dictionary, not a copy. Changes made by callers are seen by this
        /// parser.
        /// </summary>
        public Dictionary<SimpleOperandType, MemoryObject> DictLastAddressUsedInPg
        {
            get { return _dictLastAddressUsedInPg; }
          
        }

        /// <summary>
        /// Live dictionary keyed by data type. Each list holds the temp addresses declared for that
        /// type, in the form %MW20.15.
        /// </summary>
        public Dictionary<SimpleOperandType, List<string>> DictTempAddress  {

             get { return _dictTempAddress; }
            
        }
        /// <summary>
        /// The same list instance is shared with other code for the lifetime of the parser.
        /// </summary>
        public List<MemoryObject> AllTempAddressUsed
        {
            get { return _allTempAddressUsed; }
        }

        #region Ctor

        /// <summary>
        /// Instruction-list lines get brackets added. The ladder operator and comparator
        /// constructors pass false.
        /// </summary>
        public MultiOperandInstructionParser(InstructionLineViewModel instructionLineViewModel, IInternalParserEngine instructionParserEngine)
            : this(instructionLineViewModel.ParentRung, true, instructionParserEngine)
        {
            _instructionLineViewModel = instructionLineViewModel;
        }

        public MultiOperandInstructionParser(LadderOperatorViewModel ladderOperatorViewModel, IInternalParserEngine instructionParserEngine)
            : this(ladderOperatorViewModel.ParentRung, false, instructionParserEngine)
        {
            _ladderOperatorViewModel = ladderOperatorViewModel;
        }

        public MultiOperandInstructionParser(LadderComparatorViewModel ladderComparatorViewModel, IInternalParserEngine instructionParserEngine)
            : this(ladderComparatorViewModel.ParentRung, false, instructionParserEngine)
        {
            _ladderComparatorViewModel = ladderComparatorViewModel;
        }

        /// <summary>
        /// Resolves the engine through the service locator and casts it with "as". If the
        /// registered engine does not implement IInternalParserEngine, the base receives null.
        /// </summary>
        public MultiOperandInstructionParser(IRungController rungController, string expression)
            : this(rungController, true, ServiceLocator.Current.GetInstance<IInstructionParserEngine>() as IInternalParserEngine)
        {
            _rungController = rungController;
            _expression = expression;
        }

        /// <summary>
        /// Every public constructor chains here. Each collection is created once and never
        /// replaced, so callers can keep the references returned by the properties.
        /// </summary>
        private MultiOperandInstructionParser(IRungController rungController, bool addBrackets, IInternalParserEngine instructionParserEngine)
            : base(rungController, instructionParserEngine)
        {
            _addBrackets = addBrackets;

            _previousResults = new Dictionary<ParserFlag, ParseResult>();

            // Starts empty rather than null, so a comparison with the first expression needs no
            // null check.
            _lastExpression = string.Empty;

            //Build all full  operation by default parserflag is FullParse
            _parserFlag = ParserFlag.BuildAll;

            // The dicionnaries needed to individualize the Temp address variable
            _dictLastAddressUsedInPg = new Dictionary<SimpleOperandType, MemoryObject>();
            _dictTempAddress = new Dictionary<SimpleOperandType, List<string>>();


            _allTempAddressUsed = new List<MemoryObject>();

            // Both services are resolved from the global locator at construction. A container
            // without these registrations fails when the parser is created, not when it parses.
            _instructionValidatorManager = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>();
            _programValidationService = ServiceLocator.Current.GetInstance<IProgramValidationService>();
        }



        #endregion

        #region Public Methods




        /// <summary>
        /// Clears any decomposition already stored on the instruction line before parsing again.
        /// Only the instruction-list constructor sets this view model, so ladder operators and
        /// comparators parse without this reset.
        /// </summary>
        protected override InstructionsParseResult Run_(bool useSymbol = false)
        {
            if (_instructionLineViewModel != null)
                _instructionLineViewModel.InstructionLineEntity.RemoveMultiOperandDecomposition();

            return ParseMultiOperand(useSymbol);
        }

        /// <summary>
        /// Switches to temp-address mode before releasing. The flag must be set first so later
        /// parses build only up to the temp address and not the full tree.
        /// </summary>
        public void ClearPreviousTempAddress()
        {
            _parserFlag = ParserFlag.BuildTempAddress;
            this.ReleaseTempAddress();
        }
        /// <summary>
        /// Returns to full parsing and forgets every stored result. The next parse therefore cannot
        /// reuse an earlier temp-address or complete build. Temp address dictionaries are left as
        /// they are.
        /// </summary>
        public void ClearDecomposition()
        {
            //Build all full  operation by default parserflag is FullParse
            _parserFlag = ParserFlag.BuildAll;
            _previousResults.Clear();

           
        }


        #endregion
    }
}
