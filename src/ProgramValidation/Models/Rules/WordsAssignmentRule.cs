/*
 * Validates a binary assignment instruction, recording a ladder validation result for each problem
 * found with its destination (left) and source (right) operands. The constructor builds, for each
 * data category, one list of operand types accepted on the left and one accepted on the right,
 * mostly taken from InstructionPatterns with Write access for destinations and ReadWrite access
 * for sources, and adds the left lists to the allowed-left collection. Apply checks in a fixed
 * order: each operand's own kind and type, value literals against the destination's numeric kind,
 * the pairing of destination and source categories, and finally a summary incompatibility result.
 * Word-table entries also carry a minimum management level that is compared with the current
 * project's level.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    /// <summary>
    /// All lists are built once in the constructor and only read by Apply, so one instance can
    /// validate many instructions with the same tables.
    /// </summary>
    public class WordsAssignmentRule : Rule
    {
        #region Services

        /// <summary>
        /// Used only to turn a required management level into the version number shown in
        /// UnsupportedObjectWithActualFunctionalLevel results.
        /// </summary>
        private readonly IManagementLevelService _managementLevelService;

        #endregion

        #region Fields

        /// <summary>
        /// Bit-string types accepted as destination; Apply also uses membership here to choose the
        /// bit-string compatibility branch.
        /// </summary>
        protected List<SimpleOperandType> BitStringOperand1;

        /// <summary>
        /// Bit-string sources; a destination found in BitStringOperand1 accepts a variable or
        /// function-block source only if its type is in this list.
        /// </summary>
        protected List<SimpleOperandType> BitStringOperand2;

        /// <summary>
        /// Writable word and indexed-word destinations; function-block destinations of these types
        /// are also checked with IfBlkWithWordExtension.
        /// </summary>
        protected List<SimpleOperandType> WordOperand1;

        /// <summary>
        /// Word sources, including literals, function blocks and bit ranges besides readable words.
        /// </summary>
        protected List<SimpleOperandType> WordOperand2;

        /// <summary>
        /// Writable double-word destinations, including the double-value forms of several function
        /// blocks.
        /// </summary>
        protected List<SimpleOperandType> DoubleWordOperand1;

        /// <summary>
        /// Double-word sources; this list also contains every DoubleWordOperand1 entry.
        /// </summary>
        protected List<SimpleOperandType> DoubleWordOperand2;

        /// <summary>
        /// Writable float and indexed-float destinations.
        /// </summary>
        protected List<SimpleOperandType> FloatOperand1;

        /// <summary>
        /// Float sources; Integer is accepted beside Float, so integer literals and operands may
        /// feed a float.
        /// </summary>
        protected List<SimpleOperandType> FloatOperand2;

        /// <summary>
        /// Word-table destinations mapped to the lowest management level that allows each one; the
        /// keys act as the allowed list.
        /// </summary>
        protected Dictionary<SimpleOperandType, ManagementLevel> WordTableOperand1;

        /// <summary>
        /// Word-table sources mapped to their minimum management level; also used as a fallback
        /// list for function-block and arithmetic operands.
        /// </summary>
        protected Dictionary<SimpleOperandType, ManagementLevel> WordTableOperand2;

        /// <summary>
        /// Writable double-word range destinations.
        /// </summary>
        protected List<SimpleOperandType> DoubleWordTableOperand1;

        /// <summary>
        /// Double-word table sources; single double words are included, so a single value may fill
        /// a range.
        /// </summary>
        protected List<SimpleOperandType> DoubleWordTableOperand2;

        /// <summary>
        /// Writable float range destinations.
        /// </summary>
        protected List<SimpleOperandType> FloatTableOperand1;

        /// <summary>
        /// Float table sources, including single floats, integer and float literals, and float-word
        /// objects.
        /// </summary>
        protected List<SimpleOperandType> FloatTableOperand2;

        /// <summary>
        /// Bit destinations that take only boolean values in Apply.
        /// </summary>
        protected List<SimpleOperandType> BitOperand1;

        /// <summary>
        /// Bit sources; not tested anywhere in Apply.
        /// </summary>
        protected List<SimpleOperandType> BitOperand2;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Builds the per-category destination and source tables; each source table is a superset
        /// of what its destination table allows to be read.
        /// </summary>
        public WordsAssignmentRule()
        {
            // Resolved once at construction, so the service locator must already be configured
            // before this rule is created.
            _managementLevelService = ServiceLocator.Current.GetInstance<IManagementLevelService>();

            IsRelevantFor = RuleAbout.Sets;
      
            // Only writable bit ranges appear here; input ranges are readable and so appear only
            // in the source list.
            BitStringOperand1 = new List<SimpleOperandType>
            {
                SimpleOperandType.MemoryBitRange,
                SimpleOperandType.DiscretOutputRange,
                SimpleOperandType.SystemBitRange,
                SimpleOperandType.GraphcetRange,
                SimpleOperandType.DigitalOutputIoScannerRange
            };

            // Besides bit ranges, sources include input ranges, integer, hexadecimal and
            // two-character literals, word objects and function blocks, so a bit string can be
            // loaded from a word-sized value.
            BitStringOperand2 = new List<SimpleOperandType>
            {
                SimpleOperandType.MemoryBitRange,
                SimpleOperandType.DiscretOutputRange,
                SimpleOperandType.SystemBitRange,
                SimpleOperandType.GraphcetRange,
                SimpleOperandType.DigitalOutputIoScannerRange,
                SimpleOperandType.DiscretInputRange,
                SimpleOperandType.DigitalInputIoScannerRange,
                SimpleOperandType.Integer,
                SimpleOperandType.Hexadecimal,
                SimpleOperandType.TwoChars,
                SimpleOperandType.MemoryWord,
                SimpleOperandType.MemoryWordIndex,
                SimpleOperandType.ConstantWord,
                SimpleOperandType.ConstantWordIndex,
                SimpleOperandType.SystemWord,
                SimpleOperandType.AnalogInput,
                SimpleOperandType.AnalogIoStatus,
                SimpleOperandType.AnalogOutput,
                SimpleOperandType.InputAssembly,
                SimpleOperandType.OutputAssembly,
                SimpleOperandType.InputRegister,
                SimpleOperandType.HoldingRegister,
                SimpleOperandType.RegisterInputIoScanner,
                SimpleOperandType.RegisterOutputIoScanner,
                SimpleOperandType.RegisterInputIoScannerStatus,
                SimpleOperandType.RegisterDeviceIoScannerStatus,
                SimpleOperandType.TimerFunctionBlock,
                SimpleOperandType.LifoFifoRegisterFunctionBlock,
                SimpleOperandType.CounterFunctionBlock,
                SimpleOperandType.DrumControllerFunctionBlock,
                SimpleOperandType.FastCounterFunctionBlock,
                SimpleOperandType.HighSpeedCounterFunctionBlock,
                SimpleOperandType.PulseFunctionBlock,
                SimpleOperandType.PulseWidthModulationFunctionBlock,
                SimpleOperandType.MessageFunctionBlock
            };

            // Destinations use Write access, so read-only objects from the pattern table are left
            // out of every left-hand list.
            WordOperand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word, ObjectAccessType.Write).ToList();
      
            // Indexed words are appended so the same list covers direct and indexed addressing.
            WordOperand1.AddRange(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.IndexWord, ObjectAccessType.Write).ToList());

            // Sources use ReadWrite access, letting objects that can only be read appear on the
            // right.
            WordOperand2 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word, ObjectAccessType.ReadWrite).ToList();

            WordOperand2.AddRange( InstructionPatterns.GetAllowedSimpleOperands( ObjectType.IndexWord, ObjectAccessType.ReadWrite ).ToList() );

            // Literals, function blocks and bit ranges are added by hand because the word pattern
            // lookup does not supply them here.
            WordOperand2.AddRange(new List<SimpleOperandType>
            {
                SimpleOperandType.Integer,
                SimpleOperandType.Hexadecimal,
                SimpleOperandType.TwoChars,
                SimpleOperandType.TimerFunctionBlock,
                SimpleOperandType.LifoFifoRegisterFunctionBlock,
                SimpleOperandType.CounterFunctionBlock,
                SimpleOperandType.DrumControllerFunctionBlock,
                SimpleOperandType.FastCounterFunctionBlock,
                SimpleOperandType.HighSpeedCounterFunctionBlock,
                SimpleOperandType.PulseFunctionBlock,
                SimpleOperandType.PulseWidthModulationFunctionBlock,
                SimpleOperandType.MessageFunctionBlock,
                SimpleOperandType.FrequencyGenerator,
                SimpleOperandType.MemoryBitRange,
                SimpleOperandType.SystemBitRange,
                SimpleOperandType.GraphcetRange,
                SimpleOperandType.DiscretInputRange,
                SimpleOperandType.DiscretOutputRange,
                SimpleOperandType.DigitalInputIoScannerRange,
                SimpleOperandType.DigitalOutputIoScannerRange
            });

            DoubleWordOperand1 = InstructionPatterns.GetAllowedSimpleOperands( ObjectType.DoubleWord, ObjectAccessType.Write).ToList();

            DoubleWordOperand1.AddRange(InstructionPatterns.GetAllowedSimpleOperands( ObjectType.IndexDoubleWord, ObjectAccessType.Write).ToList() );

            // These function-block double values are writable destinations, and through the loop
            // below they also become valid sources.
            DoubleWordOperand1.AddRange(new List<SimpleOperandType>
            {
                SimpleOperandType.FastCounterFunctionBlockDoubleValue,
                SimpleOperandType.HighSpeedCounterFunctionBlockDoubleValue,
                SimpleOperandType.PulseFunctionBlockDoubleValue,
                SimpleOperandType.FrequencyGeneratorDoubleValue
            });

            DoubleWordOperand2 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.ReadWrite).ToList();

            DoubleWordOperand2.AddRange( InstructionPatterns.GetAllowedSimpleOperands( ObjectType.IndexDoubleWord, ObjectAccessType.ReadWrite).ToList() );

            // Only integer and hexadecimal literals are accepted as double-word values; other
            // value forms get a separate check in Apply.
            DoubleWordOperand2.AddRange( new List<SimpleOperandType> { SimpleOperandType.Integer, SimpleOperandType.Hexadecimal } );

            // Copies every destination type into the source list, so anything writable as a double
            // word can also be read as one.
            foreach ( SimpleOperandType item in DoubleWordOperand1 )
                DoubleWordOperand2.Add( item );

            FloatOperand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.Write).ToList();

            FloatOperand1.AddRange( InstructionPatterns.GetAllowedSimpleOperands( ObjectType.IndexFloat, ObjectAccessType.Write ).ToList() );

            FloatOperand2 = InstructionPatterns.GetAllowedSimpleOperands( ObjectType.Float, ObjectAccessType.ReadWrite).ToList();

            FloatOperand2.AddRange( InstructionPatterns.GetAllowedSimpleOperands( ObjectType.IndexFloat, ObjectAccessType.ReadWrite).ToList() );

            // Integer and Float are added so literals of either kind can be assigned to a float
            // destination.
            FloatOperand2.AddRange(new List<SimpleOperandType>
            {
                SimpleOperandType.Integer,
                SimpleOperandType.Float
            });

            // A dictionary is used so each table type carries its own minimum management level as
            // well as membership.
            WordTableOperand1 = new Dictionary<SimpleOperandType, ManagementLevel>();

            // Every pattern-supplied range word starts at Level100, the baseline that every
            // project level is assumed to meet.
            foreach (SimpleOperandType simpleOperandType in InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeWord, ObjectAccessType.Write))
                WordTableOperand1[simpleOperandType] = ManagementLevel.Level100;

            // The indexer overwrites any Level100 entry placed by the loop above, so these four
            // types end up requiring Level600 without a duplicate-key exception.
            WordTableOperand1[SimpleOperandType.AnalogIoRange] = ManagementLevel.Level600;

            WordTableOperand1[SimpleOperandType.RegisterOutputIoScannerRange] = ManagementLevel.Level600;

            WordTableOperand1[SimpleOperandType.InputRegisterRange] = ManagementLevel.Level600;

            WordTableOperand1[SimpleOperandType.OutputAssemblyRange] = ManagementLevel.Level600;

            WordTableOperand2 = new Dictionary<SimpleOperandType, ManagementLevel>();

            // Single words are accepted as sources, so one word value may be assigned to a whole
            // word table.
            foreach (SimpleOperandType simpleOperandType in InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word, ObjectAccessType.ReadWrite))
                WordTableOperand2[simpleOperandType] = ManagementLevel.Level100;

            // Range words found by both loops are written twice with the same Level100, which the
            // indexer simply overwrites.
            foreach (SimpleOperandType simpleOperandType in InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeWord, ObjectAccessType.ReadWrite))
                WordTableOperand2[simpleOperandType] = ManagementLevel.Level100;

            // Strings is accepted as a source but is later excluded from the range length
            // comparison.
            WordTableOperand2[SimpleOperandType.Strings] = ManagementLevel.Level100;

            // These Level600 overrides follow the baseline loops; moving them above the loops
            // would let the loops reset them to Level100.
            WordTableOperand2[SimpleOperandType.AnalogIoRange] = ManagementLevel.Level600;

            WordTableOperand2[SimpleOperandType.RegisterInputIoScannerRange] = ManagementLevel.Level600;

            WordTableOperand2[SimpleOperandType.RegisterOutputIoScannerRange] = ManagementLevel.Level600;

            WordTableOperand2[SimpleOperandType.InputRegisterRange] = ManagementLevel.Level600;

            WordTableOperand2[SimpleOperandType.HoldingRegisterRange] = ManagementLevel.Level600;

            WordTableOperand2[SimpleOperandType.InputAssemblyRange] = ManagementLevel.Level600;

            WordTableOperand2[SimpleOperandType.OutputAssemblyRange] = ManagementLevel.Level600;

            DoubleWordTableOperand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeDoubleWord, ObjectAccessType.Write).ToList();

            // Starts from single double words so a scalar double-word source is valid for a
            // double-word table destination.
            DoubleWordTableOperand2 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.ReadWrite).ToList();

            DoubleWordTableOperand2.AddRange(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeDoubleWord, ObjectAccessType.ReadWrite).ToList());

            DoubleWordTableOperand2.AddRange(new List<SimpleOperandType> { SimpleOperandType.Integer, SimpleOperandType.Hexadecimal });

            FloatTableOperand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeFloat, ObjectAccessType.Write).ToList();

            // Single floats and float ranges are both valid sources for a float table.
            FloatTableOperand2 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.ReadWrite).ToList();

            FloatTableOperand2.AddRange(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeFloat, ObjectAccessType.ReadWrite).ToList());

            // Float-word memory and constant objects, singly or as ranges, are also accepted as
            // float table sources.
            FloatTableOperand2.AddRange(new List<SimpleOperandType>
            {
                SimpleOperandType.Integer,
                SimpleOperandType.Float,
                SimpleOperandType.MemoryFloatWord,
                SimpleOperandType.ConstantFloatWord,
                SimpleOperandType.MemoryFloatWordRange,
                SimpleOperandType.ConstantFloatWordRange
            });

            // Both bit lists are created empty; the bit-value branch in Apply only takes effect
            // for types placed in BitOperand1.
            BitOperand1 = new List<SimpleOperandType>();

            BitOperand2 = new List<SimpleOperandType>();

            // Only destination lists are registered as allowed left operands; the source lists
            // stay local to this rule's checks in Apply.
            _leftOperandAllowed.AddRange(BitStringOperand1);

            _leftOperandAllowed.AddRange(WordOperand1);

            _leftOperandAllowed.AddRange(DoubleWordOperand1);

            _leftOperandAllowed.AddRange(FloatOperand1);

            // Only the keys are registered; the management levels are consulted by Apply alone.
            _leftOperandAllowed.AddRange(WordTableOperand1.Keys);

            _leftOperandAllowed.AddRange(DoubleWordTableOperand1);

            _leftOperandAllowed.AddRange(FloatTableOperand1);

            _leftOperandAllowed.AddRange(BitOperand1);
        }
        #endregion

        #region Methods

      
        /// <summary>
        /// Returns the accumulated results; every later check appends to ResultsHelper rather than
        /// stopping, so one instruction can yield several results at once.
        /// </summary>
        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            // The base rule runs before any check here, so its results come first in
            // ResultsHelper.Results.
            base.Apply(binaryInstruction);

            // Instructions that are not valid binary instructions, or that are valid comparisons,
            // get no checks from this rule.
            if (!binaryInstruction.IsValidBinaryInstruction || binaryInstruction.IsValidComparison)
            {
                return ResultsHelper.Results;
            }

            // A function-block left operand that OperandHelper resolves ends validation at once,
            // so the function-block checks further down only run when this lookup gives null.
            if (binaryInstruction.LeftOperand.IsFunctionBlock && OperandHelper.GetFunctionBlock(binaryInstruction.LeftOperand.FunctionBlock) != null)
                return ResultsHelper.Results;

            // The same early exit applies when the right operand is a resolvable function block,
            // even when the left operand would fail.
            if (binaryInstruction.RightOperand.IsFunctionBlock && OperandHelper.GetFunctionBlock(binaryInstruction.RightOperand.FunctionBlock) != null)
                return ResultsHelper.Results;

            // Fetched once for the project management level and hardware configuration used by
            // several checks below.
            ISoMachineBasicContext context = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();

            // An arithmetic expression can never be a destination.
            if (binaryInstruction.LeftOperand.IsArithmeticExpression) // Check Left Operand
            {
                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
            } 
            else if (binaryInstruction.LeftOperand.IsVariable) // Check Issues when Left Operand is a Variable
            {
                // The left type must appear in at least one destination list; BitOperand1 takes
                // part here even though it starts empty.
                if (!BitStringOperand1.Contains(binaryInstruction.LeftOperand.OperandType) && 
                    !WordOperand1.Contains(binaryInstruction.LeftOperand.OperandType) &&
                    !DoubleWordOperand1.Contains(binaryInstruction.LeftOperand.OperandType) &&
                    !FloatOperand1.Contains(binaryInstruction.LeftOperand.OperandType) &&
                    !WordTableOperand1.Keys.Contains(binaryInstruction.LeftOperand.OperandType) &&
                    !DoubleWordTableOperand1.Contains(binaryInstruction.LeftOperand.OperandType) &&
                    !FloatTableOperand1.Contains(binaryInstruction.LeftOperand.OperandType) &&
                    !BitOperand1.Contains(binaryInstruction.LeftOperand.OperandType))
                {
                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                }

                // Only applies when the project level does not support more objects in operations;
                // the enum values are compared, so a Level600 type in a Level100 project is
                // reported with Level600's version number.
                if (!Supports.SupportsMoreObjectsInOperations(context.CurrentProject.ManagementLevel) && WordTableOperand1.Keys.Contains(binaryInstruction.LeftOperand.OperandType) && WordTableOperand1[binaryInstruction.LeftOperand.OperandType] > context.CurrentProject.ManagementLevel)
                {
                    ResultsHelper.AddResult( LadderValidationStates.UnsupportedObjectWithActualFunctionalLevel, binaryInstruction.LeftOperand.ToString( UseSymbols ), _managementLevelService.GetManagementLevelNumberVersion( WordTableOperand1[binaryInstruction.LeftOperand.OperandType] ) );
                }

                // System words and system bit or word ranges are checked against the CPU's
                // read-only system objects.
                if (binaryInstruction.LeftOperand.OperandType == SimpleOperandType.SystemWord ||
                    binaryInstruction.LeftOperand.OperandType == SimpleOperandType.SystemBitRange ||
                    binaryInstruction.LeftOperand.OperandType == SimpleOperandType.SystemWordRange)
                {
                    ICatalogueService catalogueService = ServiceLocator.Current.GetInstance<ICatalogueService>();
                    // The device entry is looked up from the CPU reference of the current project;
                    // when it is null the read-only checks are skipped.
                    Device deviceCatalogue = catalogueService.GetCatalogueItem(context.CurrentProject.HardwareConfiguration.Plc.Cpu.Reference);
                    if (deviceCatalogue != null)
                    {
                        if (binaryInstruction.LeftOperand.OperandType == SimpleOperandType.SystemWord)
                        {
                            // A single system word is matched by its base variable name.
                            if (deviceCatalogue.SystemObjectsReadOnly.Any(s => s.Equals(binaryInstruction.LeftOperand.Variable.BaseVariable)))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.SystemObjectReadOnly, binaryInstruction.LeftOperand.Variable.BaseVariable);
                            }
                        }
                        else if (binaryInstruction.LeftOperand.OperandType == SimpleOperandType.SystemBitRange ||
                                 binaryInstruction.LeftOperand.OperandType == SimpleOperandType.SystemWordRange)
                        {
                            int firstIndex;
                            // For a range, the start index and prefix are split from the base
                            // variable so each covered object can be rebuilt by name.
                            AddressParser.ExtractIndexFromVariable(binaryInstruction.LeftOperand.Variable.BaseVariable, out firstIndex);
                            string operandMask = AddressParser.ItsOperandMask(binaryInstruction.LeftOperand.Variable.BaseVariable);
                            // Walks Length objects from the start index; with a start of 10 and
                            // length 3, the names checked are the prefix followed by 10, 11 and
                            // 12, each reported separately if read-only.
                            for (int i = firstIndex; i < firstIndex + binaryInstruction.LeftOperand.Variable.Length; i++)
                            {
                                string systemObject = operandMask + i;
                                if (deviceCatalogue.SystemObjectsReadOnly.Any(s => s.Equals(systemObject)))
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.SystemObjectReadOnly, systemObject);
                                }
                            }
                        }
                    }
                }

                // An analog range whose base variable matches the analog input pattern is reported
                // as a read-only address.
                if (binaryInstruction.LeftOperand.OperandType == SimpleOperandType.AnalogIoRange && AddressParser.AnalogInput.IsMatch(binaryInstruction.LeftOperand.Variable.BaseVariable))
                {
                    ResultsHelper.AddResult(LadderValidationStates.IoScannerAddressReadOnly, binaryInstruction.LeftOperand.Variable.BaseVariable);
                }

                // Output IO scanner bits and registers, single or ranged, are checked for
                // read-only addresses through IoScannerHelper.
                if (binaryInstruction.LeftOperand.OperandType == SimpleOperandType.DigitalOutputIoScanner ||
                    binaryInstruction.LeftOperand.OperandType == SimpleOperandType.DigitalOutputIoScannerRange ||
                    binaryInstruction.LeftOperand.OperandType == SimpleOperandType.RegisterOutputIoScanner ||
                    binaryInstruction.LeftOperand.OperandType == SimpleOperandType.RegisterOutputIoScannerRange)
                {
                    if (IoScannerHelper.IsAddressReadOnly(binaryInstruction.LeftOperand.Variable.BaseVariable))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.IoScannerAddressReadOnly, binaryInstruction.LeftOperand.Variable.BaseVariable);
                    }
                }

                // An indexed memory word is only rejected when its index is a user-function word
                // parameter and the project level lacks that support.
                if (binaryInstruction.LeftOperand.OperandType == SimpleOperandType.MemoryWordIndex)
                {
                    if (binaryInstruction.LeftOperand.Variable.IndexType == SimpleOperandType.UserFunctionParamWord)
                    {
                        // Resolves the context again through the service locator rather than using
                        // the context fetched above; both come from the same locator.
                        if (!Supports.SupportsMemoryWordUdfParamIndex(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.ManagementLevel))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.MemoryWordWithUserDefineFunctionBlockIndexNotAllowed, binaryInstruction.LeftOperand.ToString(UseSymbols));
                        }
                    }
                }
            } 
            else if (binaryInstruction.LeftOperand.IsFunctionBlock)
            {
                // Function-block destinations are limited to word and double-word types here.
                if (!WordOperand1.Contains(binaryInstruction.LeftOperand.OperandType) && !DoubleWordOperand1.Contains(binaryInstruction.LeftOperand.OperandType))
                {
                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                }
            } 
            else // Left Operand is a Value
            {
                // Any other left operand is a value literal, which cannot be assigned to.
                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
            }

            if (binaryInstruction.RightOperand.IsVariable)
            {
                // The right type must appear in at least one source list; BitOperand2 takes no
                // part in this test.
                if (!BitStringOperand2.Contains(binaryInstruction.RightOperand.OperandType) &&
                    !WordOperand2.Contains(binaryInstruction.RightOperand.OperandType) &&
                    !DoubleWordOperand2.Contains(binaryInstruction.RightOperand.OperandType) &&
                    !FloatOperand2.Contains(binaryInstruction.RightOperand.OperandType) &&
                    !WordTableOperand2.Keys.Contains(binaryInstruction.RightOperand.OperandType) &&
                    !DoubleWordTableOperand2.Contains(binaryInstruction.RightOperand.OperandType) &&
                    !FloatTableOperand2.Contains(binaryInstruction.RightOperand.OperandType))
                {
                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, binaryInstruction.RightOperand.ToString( UseSymbols ) );
                }

                // Mirrors the left-side level check, but uses the source table's levels.
                if (!Supports.SupportsMoreObjectsInOperations(context.CurrentProject.ManagementLevel) && WordTableOperand2.Keys.Contains(binaryInstruction.RightOperand.OperandType) && WordTableOperand2[binaryInstruction.RightOperand.OperandType] > context.CurrentProject.ManagementLevel)
                {
                    ResultsHelper.AddResult(LadderValidationStates.UnsupportedObjectWithActualFunctionalLevel, binaryInstruction.RightOperand.ToString( UseSymbols ), _managementLevelService.GetManagementLevelNumberVersion( WordTableOperand2[binaryInstruction.RightOperand.OperandType] ) );
                }

                // A two-character source is allowed only for the word-like destinations listed
                // here or any function-block type; every other destination yields
                // TwoCharsInvalidUsing.
                if (binaryInstruction.RightOperand.OperandType == SimpleOperandType.TwoChars &&
                    binaryInstruction.LeftOperand.OperandType != SimpleOperandType.MemoryWord &&
                    binaryInstruction.LeftOperand.OperandType != SimpleOperandType.MemoryWordIndex &&
                    binaryInstruction.LeftOperand.OperandType != SimpleOperandType.MemoryWordRange &&
                    binaryInstruction.LeftOperand.OperandType != SimpleOperandType.SystemWord &&
                    binaryInstruction.LeftOperand.OperandType != SimpleOperandType.SystemWordRange &&
                    binaryInstruction.LeftOperand.OperandType != SimpleOperandType.MemoryBitRange &&
                    binaryInstruction.LeftOperand.OperandType != SimpleOperandType.AnalogInput &&
                    binaryInstruction.LeftOperand.OperandType != SimpleOperandType.AnalogOutput &&
                    binaryInstruction.LeftOperand.OperandType != SimpleOperandType.UserFunctionParamWord &&
                    binaryInstruction.LeftOperand.OperandType != SimpleOperandType.UserFunctionVarWord &&
                    binaryInstruction.LeftOperand.OperandType != SimpleOperandType.UserFunctionRetWord &&
                    !OperandTypeHelpers.IsFunctionBlock(binaryInstruction.LeftOperand.OperandType))
                {
                    ResultsHelper.AddResult(LadderValidationStates.TwoCharsInvalidUsing, binaryInstruction.LeftOperand.ToString(UseSymbols));
                }

                // Two characters filling a memory bit range need exactly 16 bits, so a range of 8
                // is rejected.
                if (binaryInstruction.RightOperand.OperandType == SimpleOperandType.TwoChars &&
                    binaryInstruction.LeftOperand.OperandType == SimpleOperandType.MemoryBitRange &&
                    binaryInstruction.LeftOperand.IsVariable && binaryInstruction.LeftOperand.Variable.Length != 16)
                {
                    ResultsHelper.AddResult(LadderValidationStates.InvalidBitStringWithTwoCharStringsIndex, binaryInstruction.LeftOperand.ToString(UseSymbols));
                }
            } 
            else if (binaryInstruction.RightOperand.IsFunctionBlock)
            {
                // A function-block source must be a word, word-table or double-word type; float
                // types are not accepted here.
                if (!WordOperand2.Contains(binaryInstruction.RightOperand.OperandType) && 
                    !WordTableOperand2.Keys.Contains(binaryInstruction.RightOperand.OperandType) && 
                    !DoubleWordOperand2.Contains(binaryInstruction.RightOperand.OperandType))
                {
                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, binaryInstruction.RightOperand.ToString( UseSymbols ) );
                }
            } 
            else if (binaryInstruction.RightOperand.IsExpression) // Right Operand is an elementary exressions
            {
                // Tested before the arithmetic case; any source marked as an expression is
                // rejected.
                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, binaryInstruction.RightOperand.ToString( UseSymbols ) );
            } 
            else if (binaryInstruction.RightOperand.IsArithmeticExpression) // Right Operand is an arithmetic exressions
            {
                // Up to five operands are allowed; an expression with six gets
                // TooLongArithmeticExpression and its operands are not checked.
                if (binaryInstruction.RightOperand.ArithmeticExpression.Operands.Count > 5)
                {
                    ResultsHelper.AddResult(LadderValidationStates.TooLongArithmeticExpression, binaryInstruction.RightOperand.ArithmeticExpression.ToString());
                }
                else
                {
                    // Each operand is checked alone; literal operands are neither variables nor
                    // function blocks and so pass.
                    foreach (SimpleOperand operand in binaryInstruction.RightOperand.ArithmeticExpression.Operands)
                    {
                        // Bit-string sources are not in this set, so bit ranges cannot appear
                        // inside an arithmetic source.
                        if (operand.IsVariable &&
                            !WordOperand2.Contains(operand.OperandType) &&
                            !DoubleWordOperand2.Contains(operand.OperandType) &&
                            !FloatOperand2.Contains(operand.OperandType) &&
                            !WordTableOperand2.Keys.Contains(operand.OperandType) &&
                            !DoubleWordTableOperand2.Contains(operand.OperandType) &&
                            !FloatTableOperand2.Contains(operand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, operand.ToString(UseSymbols));
                        }
                        else if (operand.IsFunctionBlock &&
                                 !WordOperand2.Contains(operand.OperandType) &&
                                 !WordTableOperand2.Keys.Contains(operand.OperandType) &&
                                 !DoubleWordOperand2.Contains(operand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, operand.ToString(UseSymbols));
                        }
                    }
                }
            } 
            else if (binaryInstruction.RightOperand.IsSymbol)
            {
                // A symbol source is rejected; value sources get no check in this part and are
                // handled by the range checks below.
                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, binaryInstruction.RightOperand.ToString( UseSymbols ) );
            }

            // Range checks for literals assigned to bit-string, word or word-table destinations; a
            // function-block destination needs the word extension check to pass.
            if (BitStringOperand1.Contains(binaryInstruction.LeftOperand.OperandType) ||
                WordOperand1.Contains(binaryInstruction.LeftOperand.OperandType) ||
                WordTableOperand1.Keys.Contains(binaryInstruction.LeftOperand.OperandType))
            {
                if (!binaryInstruction.LeftOperand.IsFunctionBlock || IfBlkWithWordExtension(binaryInstruction.LeftOperand))
                {
                    if (binaryInstruction.RightOperand.IsValue)
                    {
                        // Both helpers run, so a literal can be tested as decimal and as
                        // hexadecimal for the same destination.
                        CheckInteger(binaryInstruction.RightOperand, binaryInstruction.LeftOperand);
                        CheckHexaInteger(binaryInstruction.RightOperand);
                    }
                }
            }

            // Literals for double-word and double-word-table destinations use the double-integer
            // checks instead.
            if (DoubleWordOperand1.Contains(binaryInstruction.LeftOperand.OperandType) || 
                DoubleWordTableOperand1.Contains(binaryInstruction.LeftOperand.OperandType))
            {
                if (!binaryInstruction.LeftOperand.IsFunctionBlock || IfBlkWithDoubleExtension(binaryInstruction.LeftOperand))
                {
                    if (binaryInstruction.RightOperand.IsValue)
                    {                        
                        CheckDInteger(binaryInstruction.RightOperand, binaryInstruction.LeftOperand);
                        CheckHexaDInteger(binaryInstruction.RightOperand);
                    }
                }
            }

            // Float destinations check only that the literal fits a float.
            if (FloatOperand1.Contains(binaryInstruction.LeftOperand.OperandType))
            {
                if (!binaryInstruction.LeftOperand.IsFunctionBlock || IfBlkWithFloatExtension(binaryInstruction.LeftOperand))
                {
                    if (binaryInstruction.RightOperand.IsValue)
                    {
                        CheckFloat(binaryInstruction.RightOperand);
                    }
                }
            }

            // Float-table destinations check their literal without any function-block extension
            // test, since function blocks are handled separately below.
            if (FloatTableOperand1.Contains(binaryInstruction.LeftOperand.OperandType) && binaryInstruction.RightOperand.IsValue)
            {
                CheckFloat(binaryInstruction.RightOperand);                
            }

            // Pairing checks run only when the destination is a variable or function block; the
            // chain is ordered, so a type in several destination lists is judged only by the first
            // branch it matches.
            if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
            {
                if (BitStringOperand1.Contains(binaryInstruction.LeftOperand.OperandType))
                {
                    // Variable and function-block sources must be in the bit-string source list;
                    // literal sources must be integer or hexadecimal.
                    if (binaryInstruction.RightOperand.IsVariable || binaryInstruction.RightOperand.IsFunctionBlock)
                    {
                        if (!BitStringOperand2.Contains(binaryInstruction.RightOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
                        }
                    } 
                    else if (binaryInstruction.RightOperand.IsValue)
                    {
                        if (!binaryInstruction.RightOperand.Value.IsInteger && !binaryInstruction.RightOperand.Value.IsHexadecimal)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, binaryInstruction.RightOperand.Value.ToString());
                        }
                    }

                    // Two bit strings must have equal lengths; a destination of 8 bits and a
                    // source of 16 gives DifferentBitStringLengths.
                    if (OperandTypeHelpers.IsBitString(binaryInstruction.LeftOperand.OperandType) &&
                        OperandTypeHelpers.IsBitString(binaryInstruction.RightOperand.OperandType) &&
                        binaryInstruction.RightOperand.IsVariable && binaryInstruction.RightOperand.Variable.Length != binaryInstruction.LeftOperand.Variable.Length)
                    {
                        ResultsHelper.AddResult(LadderValidationStates.DifferentBitStringLengths, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
                    }
                } 
                else if (WordOperand1.Contains(binaryInstruction.LeftOperand.OperandType) &&
                         (!binaryInstruction.LeftOperand.IsFunctionBlock || IfBlkWithWordExtension(binaryInstruction.LeftOperand)))
                {
                    // A function-block destination whose word extension check fails skips this
                    // branch and falls to the later ones.
                    if (binaryInstruction.RightOperand.IsVariable || binaryInstruction.RightOperand.IsFunctionBlock)
                    {
                        // A function-block source is first checked for a word extension, then
                        // checked for membership like any variable.
                        if ( binaryInstruction.RightOperand.IsFunctionBlock )
                        {
                            CheckWordExtensionOnly( binaryInstruction.RightOperand, binaryInstruction );
                        }

                        if ( !WordOperand2.Contains(binaryInstruction.RightOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
                        }
                    } 
                    else if (binaryInstruction.RightOperand.IsValue && !binaryInstruction.RightOperand.Value.IsInteger && !binaryInstruction.RightOperand.Value.IsHexadecimal)
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, binaryInstruction.RightOperand.Value.ToString());
                    }
                }
                else if (DoubleWordOperand1.Contains(binaryInstruction.LeftOperand.OperandType) &&
                         (!binaryInstruction.LeftOperand.IsFunctionBlock || IfBlkWithDoubleExtension(binaryInstruction.LeftOperand)))
                {
                    // Same shape as the word branch, but with the double-word extension check and
                    // source list.
                    if (binaryInstruction.RightOperand.IsVariable || binaryInstruction.RightOperand.IsFunctionBlock)
                    {
                        if ( binaryInstruction.RightOperand.IsFunctionBlock )
                        {
                            CheckDoubleExtensionOnly( binaryInstruction.RightOperand, binaryInstruction );
                        }

                        if ( !DoubleWordOperand2.Contains(binaryInstruction.RightOperand.OperandType))
                        {
                            ResultsHelper.AddResult(
                                LadderValidationStates.IncompatibleLeftRightOperands,
                                binaryInstruction.LeftOperand.ToString(UseSymbols),
                                binaryInstruction.RightOperand.ToString(UseSymbols));
                        }
                    } 
                    else if (binaryInstruction.RightOperand.IsValue && !binaryInstruction.RightOperand.Value.IsInteger &&
                             !binaryInstruction.RightOperand.Value.IsHexadecimal)
                    {
                        uint value;
                        // Other value forms pass only as string numbers that parse as uint in the
                        // current culture: 4000000000 passes, while -1 and 4294967296 fail and
                        // give InvalidTypeRightOperand.
                        if (!binaryInstruction.RightOperand.Value.IsStringNumber || !uint.TryParse(binaryInstruction.RightOperand.Value.StringNumber, NumberStyles.Integer, CultureInfo.CurrentCulture, out value))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, binaryInstruction.RightOperand.Value.ToString());
                        }
                    }
                }
                else if (FloatOperand1.Contains(binaryInstruction.LeftOperand.OperandType) &&
                         (!binaryInstruction.LeftOperand.IsFunctionBlock || IfBlkWithFloatExtension(binaryInstruction.LeftOperand)))
                {
                    // Float destinations take float sources; the function-block source goes
                    // through the float extension check before membership.
                    if (binaryInstruction.RightOperand.IsVariable || binaryInstruction.RightOperand.IsFunctionBlock)
                    {
                        if ( binaryInstruction.RightOperand.IsFunctionBlock )
                        {
                            CheckFloatExtensionOnly( binaryInstruction.RightOperand, binaryInstruction );
                        }

                        if ( !FloatOperand2.Contains(binaryInstruction.RightOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
                        }
                    } 
                    else if (binaryInstruction.RightOperand.IsValue)
                    {
                        // Integer literals are accepted beside floats, matching the Integer and
                        // Float entries added to FloatOperand2.
                        if (!binaryInstruction.RightOperand.Value.IsInteger && !binaryInstruction.RightOperand.Value.IsFloat)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, binaryInstruction.RightOperand.Value.ToString());
                        }
                    } 
                    else if (binaryInstruction.RightOperand.IsFunctionBlock)
                    {
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
                    }
                }
                else if (WordTableOperand1.Keys.Contains(binaryInstruction.LeftOperand.OperandType))
                {
                    // Any variable or function-block source must be a key of the word-table source
                    // map, regardless of its level.
                    if (binaryInstruction.RightOperand.IsVariable || binaryInstruction.RightOperand.IsFunctionBlock)
                    {
                        if (!WordTableOperand2.Keys.Contains(binaryInstruction.RightOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
                        }
                    } 
                    else if (binaryInstruction.RightOperand.IsValue)
                    {
                        if (!binaryInstruction.RightOperand.Value.IsInteger && !binaryInstruction.RightOperand.Value.IsHexadecimal)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, binaryInstruction.RightOperand.ToString(UseSymbols));
                        }
                    }

                    // Word ranges must match in length, so a destination of 4 words and a source
                    // of 5 gives DifferentRangeLengths; Strings sources skip this comparison.
                    if (OperandTypeHelpers.IsWordRange(binaryInstruction.LeftOperand.OperandType) &&
                        OperandTypeHelpers.IsWordRange(binaryInstruction.RightOperand.OperandType) &&
                        binaryInstruction.RightOperand.OperandType != SimpleOperandType.Strings &&
                        binaryInstruction.RightOperand.IsVariable && 
                        binaryInstruction.RightOperand.Variable.Length != binaryInstruction.LeftOperand.Variable.Length)
                    {
                        ResultsHelper.AddResult(LadderValidationStates.DifferentRangeLengths, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
                    }
                }
                else if (DoubleWordTableOperand1.Contains(binaryInstruction.LeftOperand.OperandType))
                {
                    // Only variable sources are looked up here; a function-block source is always
                    // incompatible with a double-word table.
                    if (binaryInstruction.RightOperand.IsVariable)
                    {
                        if (!DoubleWordTableOperand2.Contains(binaryInstruction.RightOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString( UseSymbols ) );
                        }
                    } 
                    else if (binaryInstruction.RightOperand.IsValue)
                    {
                        if (!binaryInstruction.RightOperand.Value.IsInteger && !binaryInstruction.RightOperand.Value.IsHexadecimal)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, binaryInstruction.RightOperand.ToString( UseSymbols ) );
                        }
                    } 
                    else if (binaryInstruction.RightOperand.IsFunctionBlock)
                    {
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString( UseSymbols ) );
                    }

                    // Double-word ranges on both sides must have equal lengths.
                    if (OperandTypeHelpers.IsDoubleWordRange(binaryInstruction.LeftOperand.OperandType) &&
                        OperandTypeHelpers.IsDoubleWordRange(binaryInstruction.RightOperand.OperandType) &&
                        binaryInstruction.RightOperand.IsVariable && binaryInstruction.RightOperand.Variable.Length != binaryInstruction.LeftOperand.Variable.Length)
                    {
                        ResultsHelper.AddResult(LadderValidationStates.DifferentRangeLengths, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
                    }
                }
                else if (FloatTableOperand1.Contains(binaryInstruction.LeftOperand.OperandType))
                {
                    // Float tables follow the same pattern: variable sources by list, literals
                    // integer or float, function blocks always incompatible.
                    if (binaryInstruction.RightOperand.IsVariable)
                    {
                        if (!FloatTableOperand2.Contains(binaryInstruction.RightOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
                        }
                    } else if (binaryInstruction.RightOperand.IsValue)
                    {
                        if (!binaryInstruction.RightOperand.Value.IsInteger && !binaryInstruction.RightOperand.Value.IsFloat)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, binaryInstruction.RightOperand.Value.ToString());
                        }
                    } 
                    else if (binaryInstruction.RightOperand.IsFunctionBlock)
                    {
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString( UseSymbols ) );
                    }

                    // Float ranges on both sides must have equal lengths.
                    if (OperandTypeHelpers.IsFloatRange(binaryInstruction.LeftOperand.OperandType) &&
                        OperandTypeHelpers.IsFloatRange(binaryInstruction.RightOperand.OperandType) &&
                        binaryInstruction.RightOperand.IsVariable && binaryInstruction.RightOperand.Variable.Length != binaryInstruction.LeftOperand.Variable.Length)
                    {
                        ResultsHelper.AddResult(LadderValidationStates.DifferentRangeLengths, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
                    }
                }
                else if (BitOperand1.Contains(binaryInstruction.LeftOperand.OperandType))
                {
                    // A bit destination takes only boolean literals; every other source kind is
                    // incompatible.
                    if (binaryInstruction.RightOperand.IsValue)
                    {
                        if (!binaryInstruction.RightOperand.Value.IsBool)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, binaryInstruction.RightOperand.Value.ToString());
                        }
                    } 
                    else
                    {
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
                    }
                }
            }

            // Any invalid-type result, whether from this rule or already in ResultsHelper, also
            // produces one IncompatibleLeftRightOperands result.
            if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) || ResultsHelper.Contains(LadderValidationStates.InvalidTypeRightOperand))
            {
                // Skipped when an incompatibility is already recorded, so at most one such result
                // is added by this step.
                if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                {
                    ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
                }
            }

            // Results are returned whether or not any check failed; an instruction with no
            // problems returns what the base rule left in ResultsHelper.
            return ResultsHelper.Results;
        }

        #endregion
    }
}
