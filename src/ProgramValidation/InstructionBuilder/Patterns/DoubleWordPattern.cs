/*
 * Declares the operands accepted where a double word is expected. Reads take hexadecimal or signed
 * integer literals and constant double words. Writes take memory double words, user function
 * parameters, variables and return values, and the double word members of function blocks. The
 * function block part is assembled into regular expressions from three sources: the function block
 * factory, the current project's user function block POUs, and those POUs' template instances.
 * Each of the three properties returns one alternation string that InitializePattern adds as a
 * single write pattern, so the patterns reflect the project as it stood when InitializePattern
 * ran.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns
{
    using System.Linq;

    /// <summary>
    /// Contains all allowed operands for general double words
    /// </summary>
    public class DoubleWordPattern : Pattern
    {
        #region Constants

        /// <summary>
        /// Matches a memory double word such as "%MD10"; the UDF patterns below match a numbered
        /// user function member like "%UDF1.PARAMD2".
        /// </summary>
        private const string MemoryDoubleWord = @"%MD\d+";
        private const string ConstantDoubleWord = @"%KD\d+";
        private const string UdfParam = @"%UDF\d+\.PARAMD\d+";
        private const string UdfVar = @"%UDF\d+\.VARD\d+";
        private const string UdfRet = @"%UDF\d+\.RETD\d+";
        #endregion

        #region Properties
        /// <summary>
        /// Gets the list of double word from Function block (Counter, timer, PTO, HSC, Frequence generator)
        /// </summary>
        public static string FunctionBlockDoubleWords
        {
            // Rebuilt on every read, creating one function block instance per registered factory
            // type each time.
            get
            {
                var resultcs = new System.Text.StringBuilder();
                // Opens an outer group with fixed alternatives such as "%C3.PD" or "%HSC0.S1D".
                // Factory-derived alternatives are appended after them, each starting with "|",
                // and the final Append closes the group.
                resultcs.Append(@"(%C(\d+)\.(PD|VD)|%FC(\d+)\.(PD|VD)|%PLS(\d+)\.(PD|ND)|%HSC(\d+)\.(PD|VD|S0D|S1D|CD)|%FREQGEN(\d+)\.FREQ");

                foreach (var itemcs in JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.FunctionBlockFactoryManager.Instance.FunctionBlockTypes)
                {
                    var fb = JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.FunctionBlockFactoryManager.Instance.CreateSingle(itemcs);
                    // Keeps the parameters whose compiled type has the same size as DWORD, so any
                    // parameter of that width qualifies, not only ones typed DWORD.
                    var dfElts = from fbParam in fb.Parameters.Cast<JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.IFunctionBlockParameterElement>()
                                 select new { fbParam, typeSize = JaldeMex.Automation.SoMachineBasic.LanguageModel.LanguageModelManager.Instance.TypeInfo.GetSize(fbParam.CompiledType) } into a
                                 where a.typeSize == JaldeMex.Automation.SoMachineBasic.LanguageModel.LanguageModelManager.Instance.TypeInfo.GetSize(JaldeMex.Automation.SoMachineBasic.LanguageModel.TypeClass.DWORD)
                                 select a.fbParam;
                    // Types with no such parameter add nothing, which avoids producing an empty
                    // "()" group.
                    if (dfElts.Any())
                    {
                        // Each type adds "|BASE(\d+)\.(" where BASE is the block's base address
                        // inserted as is, and \d+ takes the instance number.
                        resultcs.AppendFormat(@"|{0}(\d+)\.(", fb.BaseAddress);
                        foreach (var itemcs1 in dfElts)
                        {
                            // Names are upper-cased, so a parameter visible as "Preset"
                            // contributes "PRESET|".
                            resultcs.AppendFormat(@"{0}|", itemcs1.VisibleName.ToUpperInvariant());
                        }
                        // Drops the trailing "|" left by the loop. The Any check guarantees at
                        // least one name, so this never removes the "(" instead; for names X and
                        // Y, "(X|Y|" becomes "(X|Y" and then "(X|Y)".
                        resultcs.Remove(resultcs.Length - 1, 1);
                        resultcs.Append(@")");
                    }
                }
                // Closes the outer group. The leading "|" of each appended alternative is kept
                // because the fixed prefix always comes before it.
                resultcs.Append(@")");
                return resultcs.ToString();
            }
        }

        /// <summary>
        /// Builds a bare alternation, with no enclosing group, from the non-variable double word
        /// objects of each user function block POU in the current project. It returns an empty
        /// string when the project has no POUs or none of them has such an object.
        /// </summary>
        private static string UserDefineFunctionBlockDoubleWords
        {
            get
            {
                if (Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<JaldeMex.Automation.SoMachineBasic.Entities.ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Any())
                {
                    var result = new System.Text.StringBuilder();
                    bool isFunctionBlockFound = false;
                    foreach (var functionBlock in Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<JaldeMex.Automation.SoMachineBasic.Entities.ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.UserFunctionBlockPous)
                    {
                        // Only UserFunctionDoubleObject entries whose Type is not Variable are
                        // listed by name; variables are left out.
                        var funcParamDoubles = functionBlock.UserFunctionObjects.OfType<JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction.UserFunctionDoubleObject>().Where(obj => obj.Type != JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction.UserFunctionObjectType.Variable);
                        if (funcParamDoubles.Any())
                        {
                            isFunctionBlockFound = true;
                            // As with the factory blocks, \d+ after the POU base address matches
                            // any instance number.
                            result.AppendFormat(@"|{0}(\d+)\.(", functionBlock.BaseAddress);
                            foreach (var funcParamDouble in funcParamDoubles)
                            {
                                // Substring(1) drops the first character of the displayed address,
                                // so "%ABC" contributes "ABC|".
                                result.AppendFormat(@"{0}|", funcParamDouble.DisplayedAddress.Substring(1));
                            }
                            // The Any check guarantees one name before this, so only the trailing
                            // "|" is removed.
                            result.Remove(result.Length - 1, 1);
                            result.Append(@")");
                        }
                    }

                    // Unlike FunctionBlockDoubleWords, there is no fixed first alternative here,
                    // so the first POU's leading "|" is stripped to keep the pattern from starting
                    // with an empty alternative. The flag skips this when nothing was appended,
                    // because Remove(0, 1) on an empty builder would throw.
                    if (isFunctionBlockFound)
                    {
                        result.Remove(0, 1);
                    }

                    return result.ToString();
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Builds an alternation of the double word extensions of every template function block
        /// instance in the current project's user function block POUs. Unlike the other two
        /// properties, each entry uses the instance's full address literally, with no \d+ for a
        /// number.
        /// </summary>
        private static string IndexedFunctionBlockDoubleWords
        {
            get
            {
                // Fetched once and reused for both the Any test and the loop.
                var functionBlocks = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<JaldeMex.Automation.SoMachineBasic.Entities.ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.UserFunctionBlockPous;
                if (functionBlocks.Any())
                {
                    var result = new System.Text.StringBuilder();
                    bool isExtensionFound = false;
                    foreach (var pou in functionBlocks)
                    {
                        foreach (var inst in pou.TemplateFunctionBlocks)
                        {
                            // Instances without double word extensions are skipped, so no empty
                            // group is written.
                            if (inst.ExtensionsDoubleWord.Any())
                            {
                                isExtensionFound = true;
                                result.AppendFormat(@"|{0}\.(", inst.Address);
                                // Longest extensions come first, because .NET alternation takes
                                // the first alternative that fits. With extensions "V" and "VD"
                                // the group becomes "(VD|V)", so "VD" is not cut short to "V".
                                foreach (var ext in inst.ExtensionsDoubleWord.OrderByDescending(o => o.Length))
                                {
                                    result.AppendFormat(@"{0}|", ext);
                                }

                                // Removes the trailing "|"; the Any check ensures at least one
                                // extension comes before it.
                                result.Remove(result.Length - 1, 1);
                                result.Append(@")");
                            }
                        }
                    }

                    // Same leading "|" removal as in UserDefineFunctionBlockDoubleWords, guarded
                    // so an empty builder is not touched.
                    if (isExtensionFound)
                    {
                        result.Remove(0, 1);
                    }

                    return result.ToString();
                }

                // Reached only when the project has no user function block POUs, so there are no
                // template instances either.
                return string.Empty;
            }
        }
        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleWordPattern"/> class.
        /// </summary>
        public DoubleWordPattern()
            : base(ObjectType.DoubleWord)
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Allows to initialize patterns specific properties.
        /// </summary>
        /// <remarks>
        /// Do not call this method directly, it's only called in constructor.
        /// </remarks>
        protected override void InitializePattern()
        {
            // Read-only sources are literals and constants: "16#1F" or "#1F" as hexadecimal, "-42"
            // as integer, and "%KD3" as a constant double word.
            this.AllowedInstructions[ObjectAccessType.Read].AddRange(new System.Collections.Generic.List<string>
                                                       {
                                                           @"(16)?#[0-9a-fA-F]+",
                                                           @"-?\d+", //[-]number
                                                           ConstantDoubleWord
                                                       });

            // The three generated properties are evaluated here, once per instance. The stored
            // strings are therefore a snapshot of the factory types and the project's user blocks,
            // and later project changes are not seen by this instance.
            this.AllowedInstructions[ObjectAccessType.Write].AddRange(new System.Collections.Generic.List<string>
                                                       {
                                                           MemoryDoubleWord,
                                                           UdfParam,
                                                           UdfVar,
                                                           UdfRet,
                                                           FunctionBlockDoubleWords,
                                                           UserDefineFunctionBlockDoubleWords,
                                                           IndexedFunctionBlockDoubleWords,
                                                       });

            // The read kinds mirror the three read patterns: Hexadecimal, Integer and
            // ConstantDoubleWord.
            this.AllowedSimpleOperands[ObjectAccessType.Read].AddRange(new System.Collections.Generic.List<JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType>
                                                                   {
                                                                       JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.Hexadecimal,
                                                                       JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.Integer,
                                                                       JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.ConstantDoubleWord
                                                                   });

            // The write kinds cover memory double words, the user function members, the counter,
            // high speed counter, pulse and frequency generator double values, and user-defined,
            // generic and indexed function blocks.
            this.AllowedSimpleOperands[ObjectAccessType.Write].AddRange(new System.Collections.Generic.List<JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType>
                                                                    {
                                                                        JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.MemoryDoubleWord,
                                                                        JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.UserFunctionParamDoubleWord,
                                                                        JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.UserFunctionVarDoubleWord,
                                                                        JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.UserFunctionRetDoubleWord,
                                                                        // Counter
                                                                        JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.FastCounterFunctionBlockDoubleValue,
                                                                        // HSC
                                                                        JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.HighSpeedCounterFunctionBlockDoubleValue,
                                                                        // PTO
                                                                        JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.PulseFunctionBlockDoubleValue,
                                                                        // FREQ
                                                                        JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.FrequencyGeneratorDoubleValue,

                                                                        JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.UserDefineFunctionBlock,
                                                                        JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.GenericFunctionBlock,
                                                                        JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.IndexedFunctionBlock
                                                                    });
        }
        #endregion
    }
}
