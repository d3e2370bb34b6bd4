/*
 * Defines which operands count as valid where a 16-bit-style word is expected, as regex fragments
 * plus matching SimpleOperandType entries, filed under the Read and Write access types. The
 * constructor turns its two flags into an ObjectType, stores them and calls ResetPattern, which
 * runs InitializePattern, so the flags have to be set before that call. InitializePattern adds
 * fixed forms from the constants, optional legacy and axis forms, and three alternations built on
 * demand from the registered function block types and the current project. Because those three
 * properties are read inside InitializePattern, the pattern reflects the project as it stood when
 * it was last reset.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using Microsoft.Practices.ServiceLocation;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
    using JaldeMex.Automation.SoMachineBasic.LanguageModel;

    /// <summary>
    /// Contains all allowed operands for general words. Legacy words are the word values of the
    /// fixed function blocks (timer, counter, register, drum ...); axis words are the PTO and
    /// drive axis references.
    /// </summary>
    public class WordPattern : Pattern
    {
        #region Constants

        /// <summary>
        /// Each constant is a regex fragment, not a full anchored expression; for example this one
        /// matches "%MW12" but does not by itself stop a longer text that starts the same way.
        /// </summary>
        private const string MemoryWord = @"%MW\d+";
        private const string ConstantWord = @"%KW\d+";
        private const string SystemWord = @"%SW\d+";
        /// <summary>
        /// The optional "(?:\d+\.)?" group accepts both a two-part address such as "%IW0.3" and a
        /// three-part one such as "%IW1.0.3".
        /// </summary>
        private const string AnalogInput = @"%IW(?:\d+\.)?\d+\.\d+";
        private const string AnalogOutput = @"%QW(?:\d+\.)?\d+\.\d+";
        private const string AnalogInputStatus = @"%IWS(?:\d+\.)?\d+\.\d+";
        private const string AnalogOutputStatus = @"%QWS(?:\d+\.)?\d+\.\d+";
        private const string InputAssembly = @"%IWE\d+";
        private const string OutputAssembly = @"%QWE\d+";
        /// <summary>
        /// The constant names and prefixes are used as they stand: this one matches "%QWM"
        /// addresses and is filed with SimpleOperandType.InputRegister.
        /// </summary>
        private const string InputRegister = @"%QWM\d+";
        private const string HoldingRegister = @"%IWM\d+";
        private const string RegisterInputIoScanner = @"%IWN\d+\.\d+\.\d+";
        private const string RegisterOutputIoScanner = @"%QWN\d+\.\d+\.\d+";
        /// <summary>
        /// The channel form needs a dot and a second number ("%IWNS2.1"), while the device form
        /// below stops after the first number ("%IWNS2"), so the device form matches a prefix of
        /// every channel address.
        /// </summary>
        private const string ChannelIoScannerStatus = @"%IWNS\d+\.\d+";
        private const string DeviceIoScannerStatus = @"%IWNS\d+";
        /// <summary>
        /// The three user-function forms take a UDF index and a member index, for example
        /// "%UDF0.PARAMW3", "%UDF0.VARW3" or "%UDF0.RETW3".
        /// </summary>
        private const string UdfParam = @"%UDF\d+\.PARAMW\d+";
        private const string UdfVar = @"%UDF\d+\.VARW\d+";
        private const string UdfRet = @"%UDF\d+\.RETW\d+";
        /// <summary>
        /// The parenthesised group lists the allowed member suffixes, so "%TM4.P" and "%TM4.V"
        /// match but "%TM4.Q" does not.
        /// </summary>
        private const string TimerWord = @"%TM\d+\.(P|V)";
        private const string CounterWord = @"%C\d+\.(P|V)";
        private const string RegisterWord = @"%R\d+\.(I|O)";
        private const string DrumWord = @"%DR\d+\.S";
        private const string FastCounterWord = @"%FC\d+\.(P|V)";
        /// <summary>
        /// Longer suffixes such as "S0" sit beside one-letter ones; for "%HSC0.S0" the "S0"
        /// alternative matches in full.
        /// </summary>
        private const string HighSpeedCounterWord = @"%HSC\d+\.(P|V|S0|S1|C|T)";
        private const string PulseWord = @"%PLS\d+\.(P|N)";
        private const string PulseWidthModulationWord = @"%PWM\d+\.(P|R)";
        private const string FrequencyGeneratorWord = @"%FREQGEN\d+\.FREQ";
        private const string PtoAxis = @"%PTO\d+";
        private const string DriveAxis = @"%DRV\d+";

        #endregion

        #region Fields

        /// <summary>
        /// Read by InitializePattern to decide whether the nine fixed function block word forms are
        /// added to the Write lists.
        /// </summary>
        private readonly bool _isLegacy;

        /// <summary>
        /// Read by InitializePattern to decide whether the PTO and drive axis references are added
        /// to the Read lists.
        /// </summary>
        private readonly bool _isAxisIncluded;

        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="WordPattern"/> class.
        /// </summary>
        /// <param name="isLegacy">Whether the word values of the fixed function blocks are allowed.</param>
        /// <param name="isAxisIncluded">Whether PTO and drive axis references are allowed.</param>
        public WordPattern(bool isLegacy, bool isAxisIncluded)
            : base(isAxisIncluded ? ObjectType.WordWithAxis : (isLegacy ? ObjectType.Word : ObjectType.WordWithoutLegacy))
        {
            // The axis flag outranks the legacy flag when choosing the ObjectType: (legacy true,
            // axis true) gives WordWithAxis, (true, false) gives Word, and (false, false) gives
            // WordWithoutLegacy.
            _isLegacy = isLegacy;
            _isAxisIncluded = isAxisIncluded;

            // The base constructor initialized the lists before the flags were set.
            ResetPattern();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the alternation of the word-sized parameters of the registered function blocks.
        /// </summary>
        private static string FunctionBlockWords
        {
            // Builds a new string on every read, querying the function block registry each time
            // rather than caching a result.
            get
            {
                var result = new StringBuilder();
                // A parameter counts as a word when its compiled type has the same size as
                // TypeClass.Int in the language model, whatever its declared type.
                var wordSize = LanguageModelManager.Instance.TypeInfo.GetSize(TypeClass.Int);
                foreach (var type in FunctionBlockFactoryManager.Instance.FunctionBlockTypes)
                {
                    // A throwaway instance is created for each registered type, used only to read
                    // its parameter list.
                    var fb = FunctionBlockFactoryManager.Instance.CreateSingle(type);
                    var words = fb.Parameters.Cast<IFunctionBlockParameterElement>()
                                  .Where(p => LanguageModelManager.Instance.TypeInfo.GetSize(p.CompiledType) == wordSize)
                                  .ToList();
                    if (words.Any())
                    {
                        // Each block with word parameters adds one entry led by "|"; a block with
                        // base address "%X" and parameters "A" and "B" adds "|%X(\d+)\.(A|B)",
                        // with the names upper-cased.
                        result.AppendFormat(@"|{0}(\d+)\.({1})", fb.BaseAddress, string.Join("|", words.Select(w => w.VisibleName.ToUpperInvariant())));
                    }
                }

                // Drops the first "|" so the result starts with an alternative; when no type has a
                // word-sized parameter the result is an empty string.
                return result.Length > 0 ? result.ToString(1, result.Length - 1) : string.Empty;
            }
        }

        /// <summary>
        /// Gets the alternation of the non-variable word members of the user function blocks.
        /// </summary>
        private static string UserDefineFunctionBlockWords
        {
            get
            {
                var result = new StringBuilder();
                // Reads the project through the service locator on every access, so it follows
                // whatever project is current at that moment.
                foreach (var functionBlock in ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.UserFunctionBlockPous)
                {
                    // Members of type Variable are left out; every other word member of the user
                    // function block is listed.
                    var words = functionBlock.UserFunctionObjects.OfType<UserFunctionWordObject>().Where(obj => obj.Type != UserFunctionObjectType.Variable).ToList();
                    if (words.Any())
                    {
                        // Substring(1) drops the first character of each displayed address before
                        // it is joined after the dot, e.g. "|%Y(\d+)\.(M1|M2)" for a block with
                        // base address "%Y".
                        result.AppendFormat(@"|{0}(\d+)\.({1})", functionBlock.BaseAddress, string.Join("|", words.Select(w => w.DisplayedAddress.Substring(1))));
                    }
                }

                // Same trimming as above: the first "|" is removed, and an empty string comes back
                // when no user function block has a listed word.
                return result.Length > 0 ? result.ToString(1, result.Length - 1) : string.Empty;
            }
        }

        /// <summary>
        /// Gets the alternation of the template block instances and their word extensions.
        /// </summary>
        private static string IndexedFunctionBlockWords
        {
            get
            {
                var result = new StringBuilder();
                // Collects instances from every user function block POU of the current project,
                // unlike the two properties above, which work per block type.
                foreach (var pou in ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.UserFunctionBlockPous)
                {
                    // Instances without word extensions are skipped, so none of them adds an empty
                    // "()" group.
                    foreach (var inst in pou.TemplateFunctionBlocks.Where(i => i.ExtensionsWord.Any()))
                    {
                        // The instance address is used as is, with no "(\d+)" index group, and
                        // extensions are sorted longest first so that in an ordered alternation
                        // such as "(AB|A)" the longer extension is tried before a shorter one it
                        // starts with.
                        result.AppendFormat(@"|{0}\.({1})", inst.Address, string.Join("|", inst.ExtensionsWord.OrderByDescending(o => o.Length)));
                    }
                }

                // Same trimming and empty result as the two alternations above.
                return result.Length > 0 ? result.ToString(1, result.Length - 1) : string.Empty;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Allows to initialize patterns specific properties.
        /// </summary>
        protected override void InitializePattern()
        {
            // The first three forms are constants: hexadecimal with or without a "16" prefix
            // ("#1F" or "16#1F"), a decimal integer with an optional minus sign, and exactly two
            // printable ASCII characters in single quotes, such as "'AB'".
            AllowedInstructions[ObjectAccessType.Read].AddRange(new List<string>
                                                                {
                                                                    @"(16)?#[0-9a-fA-F]+",
                                                                    @"-?\d+",
                                                                    @"'[\x20-\x7E]{2}'",
                                                                    ConstantWord,
                                                                    AnalogInput,
                                                                    AnalogInputStatus,
                                                                    AnalogOutputStatus,
                                                                    InputAssembly,
                                                                    HoldingRegister,
                                                                    RegisterInputIoScanner,
                                                                    ChannelIoScannerStatus,
                                                                    DeviceIoScannerStatus
                                                                });
            // This list is not paired with the one above by position: both analog status forms map
            // to the single AnalogIoStatus type, giving twelve regex forms against eleven operand
            // types.
            AllowedSimpleOperands[ObjectAccessType.Read].AddRange(new List<SimpleOperandType>
                                                                  {
                                                                      SimpleOperandType.Hexadecimal,
                                                                      SimpleOperandType.Integer,
                                                                      SimpleOperandType.TwoChars,
                                                                      SimpleOperandType.ConstantWord,
                                                                      SimpleOperandType.AnalogInput,
                                                                      SimpleOperandType.AnalogIoStatus,
                                                                      SimpleOperandType.InputAssembly,
                                                                      SimpleOperandType.HoldingRegister,
                                                                      SimpleOperandType.RegisterInputIoScanner,
                                                                      SimpleOperandType.RegisterInputIoScannerStatus,
                                                                      SimpleOperandType.RegisterDeviceIoScannerStatus
                                                                  });

            // The last three entries are computed alternations; each can hold many alternatives in
            // one string, or be empty when nothing is registered.
            AllowedInstructions[ObjectAccessType.Write].AddRange(new List<string>
                                                                 {
                                                                     MemoryWord,
                                                                     SystemWord,
                                                                     AnalogOutput,
                                                                     OutputAssembly,
                                                                     InputRegister,
                                                                     RegisterOutputIoScanner,
                                                                     UdfParam,
                                                                     UdfVar,
                                                                     UdfRet,
                                                                     FunctionBlockWords,
                                                                     UserDefineFunctionBlockWords,
                                                                     IndexedFunctionBlockWords
                                                                 });
            // Here the counts do line up: twelve write forms and twelve operand types, with the
            // three computed alternations mapped to GenericFunctionBlock, UserDefineFunctionBlock
            // and IndexedFunctionBlock.
            AllowedSimpleOperands[ObjectAccessType.Write].AddRange(new List<SimpleOperandType>
                                                                   {
                                                                       SimpleOperandType.MemoryWord,
                                                                       SimpleOperandType.SystemWord,
                                                                       SimpleOperandType.AnalogOutput,
                                                                       SimpleOperandType.OutputAssembly,
                                                                       SimpleOperandType.InputRegister,
                                                                       SimpleOperandType.RegisterOutputIoScanner,
                                                                       SimpleOperandType.UserFunctionParamWord,
                                                                       SimpleOperandType.UserFunctionVarWord,
                                                                       SimpleOperandType.UserFunctionRetWord,
                                                                       SimpleOperandType.GenericFunctionBlock,
                                                                       SimpleOperandType.UserDefineFunctionBlock,
                                                                       SimpleOperandType.IndexedFunctionBlock
                                                                   });

            // The legacy forms go only into the Write lists, next to the other function block
            // words.
            if (_isLegacy)
            {
                AllowedInstructions[ObjectAccessType.Write].AddRange(new List<string>
                                                                     {
                                                                         TimerWord,
                                                                         CounterWord,
                                                                         RegisterWord,
                                                                         DrumWord,
                                                                         FastCounterWord,
                                                                         HighSpeedCounterWord,
                                                                         PulseWord,
                                                                         PulseWidthModulationWord,
                                                                         FrequencyGeneratorWord
                                                                     });
                AllowedSimpleOperands[ObjectAccessType.Write].AddRange(new List<SimpleOperandType>
                                                                       {
                                                                           SimpleOperandType.TimerFunctionBlock,
                                                                           SimpleOperandType.CounterFunctionBlock,
                                                                           SimpleOperandType.LifoFifoRegisterFunctionBlock,
                                                                           SimpleOperandType.DrumControllerFunctionBlock,
                                                                           SimpleOperandType.FastCounterFunctionBlock,
                                                                           SimpleOperandType.HighSpeedCounterFunctionBlock,
                                                                           SimpleOperandType.PulseFunctionBlock,
                                                                           SimpleOperandType.PulseWidthModulationFunctionBlock,
                                                                           SimpleOperandType.FrequencyGenerator
                                                                       });
            }

            // Axis references go only into the Read lists; unlike the legacy forms they are never
            // put in the Write lists.
            if (_isAxisIncluded)
            {
                AllowedInstructions[ObjectAccessType.Read].AddRange(new List<string> { PtoAxis, DriveAxis });
                AllowedSimpleOperands[ObjectAccessType.Read].AddRange(new List<SimpleOperandType> { SimpleOperandType.PtoAxisRef, SimpleOperandType.DriveAxisRef });
            }

            // An empty dynamic alternation would make the part match anything.
            AllowedInstructions[ObjectAccessType.Write].RemoveAll(string.IsNullOrEmpty);
        }

        #endregion
    }
}
