/*
 * Declares the operands accepted where a float is expected. Reads take a decimal literal or a
 * constant float. Writes take a memory float, a user function parameter, variable or return float,
 * or a float member of a user function block. The user function block part is generated from the
 * current project when InitializePattern reads UserDefineFunctionBlockFloats, so it reflects the
 * project at that moment. Each access type also gets its list of semantic SimpleOperandType kinds.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns
{
    using System.Linq;
    using JaldeMex.Automation.SoMachineBasic;

    /// <summary>
    /// Contains all allowed operands for general floats (use type SimpleOperandType to select semantic instruction)
    /// </summary>
    public class FloatPattern : Pattern
    {
        #region Constants
        /// <summary>
        /// Memory float pattern
        /// </summary>
        public const string MemoryFloat = @"%MF\d+";

        /// <summary>
        /// Constant used.
        /// </summary>
        public const string ConstantFloat = @"%KF\d+";
        private const string UdfParam = @"%UDFPARAMF\d+";
        private const string UdfVar = @"%UDFVARF\d+";
        private const string UdfRet = @"%UDFRETURNF\d+";
        /// <summary>
        /// Matches a numbered user function float parameter such as "%UDF1.PARAMF0"; the VARF and
        /// RETF forms below have the same shape.
        /// </summary>
        private const string UdfParam1 = @"%UDF\d+\.PARAMF\d+";
        private const string UdfVar1 = @"%UDF\d+\.VARF\d+";
        private const string UdfRet1 = @"%UDF\d+\.RETF\d+";
        #endregion

        #region Properties
        /// <summary>
        /// Gets the list of floats from UDFB
        /// </summary>
        public static string UserDefineFunctionBlockFloats
        {
            // Rebuilt on each read from the current project. It produces a bare alternation like
            // "BASE(\d+)\.(A|B)|BASE2(\d+)\.(C)" with no enclosing group, or an empty string when
            // no POU has a non-variable float object.
            get
            {
                if (Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<JaldeMex.Automation.SoMachineBasic.Entities.ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Any())
                {
                    var result = new System.Text.StringBuilder();
                    bool isFunctionBlockFound = false;
                    foreach (var functionBlock in Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<JaldeMex.Automation.SoMachineBasic.Entities.ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.UserFunctionBlockPous)
                    {
                        // Keeps UserFunctionFloatObject entries whose Type is not Variable, the
                        // same filter the double word pattern applies to its objects.
                        var funcParamFloats = functionBlock.UserFunctionObjects.OfType<JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction.UserFunctionFloatObject>().Where(obj => obj.Type != JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction.UserFunctionObjectType.Variable);
                        if (funcParamFloats.Any())
                        {
                            isFunctionBlockFound = true;
                            // The POU base address is inserted as is, and \d+ takes the instance
                            // number.
                            result.AppendFormat(@"|{0}(\d+)\.(", functionBlock.BaseAddress);
                            foreach (var funcParamFloat in funcParamFloats)
                            {
                                // Drops the first character of the displayed address, so "%ABC"
                                // adds "ABC|".
                                result.AppendFormat(@"{0}|", funcParamFloat.DisplayedAddress.Substring(1));
                            }
                            // The Any check guarantees at least one name, so this removes only the
                            // trailing "|", never the "(".
                            result.Remove(result.Length - 1, 1);
                            result.Append(@")");
                        }
                    }

                    // Strips the first entry's leading "|" so the string stands alone as a
                    // pattern. The flag skips this when nothing was appended, because Remove(0, 1)
                    // on an empty builder would throw.
                    if (isFunctionBlockFound)
                    {
                        result.Remove(0, 1);
                    }

                    return result.ToString();
                }

                return string.Empty;
            }
        }
        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="FloatPattern"/> class.
        /// </summary>
        public FloatPattern()
            : base(ObjectType.Float)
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
            // Accepts signed decimal literals with a dot or a comma as separator and an optional
            // exponent, e.g. "3", "-1.5", "2,5" and "1.0E-2"; a trailing separator, as in "4.",
            // also fits.
            this.AllowedInstructions[ObjectAccessType.Read].AddRange(new System.Collections.Generic.List<string>
                                                       {
                                                           @"-?\d+(\.|,)?\d*([eE][\-\+]?\d+)?",
                                                           ConstantFloat,
                                                       });

            // Only the UDF forms with a UDF number are listed for writing, and the user block
            // floats are generated here, once per instance.
            this.AllowedInstructions[ObjectAccessType.Write].AddRange(new System.Collections.Generic.List<string>
                                                       {
                                                           MemoryFloat, 
                                                           UdfParam1,
                                                           UdfVar1,
                                                           UdfRet1,
                                                           UserDefineFunctionBlockFloats,
                                                       });

            // The read kinds mirror the two read patterns: a float literal and a constant float.
            this.AllowedSimpleOperands[ObjectAccessType.Read].AddRange(new System.Collections.Generic.List<JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType>
                                                                   {
                                                                       JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.Float,
                                                                       JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.ConstantFloatWord
                                                                   });

            // The write kinds pair memory floats and the three user function float members with
            // the UserDefineFunctionBlock kind for the generated block pattern.
            this.AllowedSimpleOperands[ObjectAccessType.Write].AddRange(new System.Collections.Generic.List<JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType>
                                                                    {
                                                                        JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.MemoryFloatWord,
                                                                        JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.UserFunctionParamFloat,
                                                                        JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.UserFunctionVarFloat,
                                                                        JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.UserFunctionRetFloat,
                                                                        JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.UserDefineFunctionBlock
                                                                    });
        }
        #endregion
    }
}
