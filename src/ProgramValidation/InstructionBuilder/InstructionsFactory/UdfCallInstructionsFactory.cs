/*
 * Describes the call syntax for one user function POU that is supplied to the constructor. If the
 * POU has a ReturnValue object, the pattern is "target := NAME(params)", with the target type
 * taken from that return value. Otherwise the pattern is a bare "NAME(params)". Parameter operands
 * are numbered from Operand3 onward, and their types come from GetObjectTypeFormCompiledType,
 * which accepts only Int, Real and DInt. The operator entities follow the same return-value test,
 * so the patterns and the entities always describe the same call form.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    ///<summary>
    /// Class for Udf
    ///</summary>
    public sealed class UdfCallInstructionsFactory : InstructionsBaseFactory
    {
        #region Member variables

        /// <summary>
        /// This is the POU whose name, parameters and return value drive every pattern and entity
        /// built here.
        /// </summary>
        private readonly UserFunctionPou _userFunctionPou;
        private readonly string _functionName;

        #endregion // Member variables

        #region Properties

        /// <summary>
        /// Function name to call
        /// </summary>
        public string FunctionName
        {
            get { return _functionName; }
        }

        /// <summary>
        /// Compiled Type
        /// </summary>
        public UserFunctionObjectCompiledType? ReturnType
        {
            get
            {
                // A missing POU or a missing ReturnValue gives null instead of a compiled type.
                if (_userFunctionPou == null || _userFunctionPou.ReturnValue == null)
                {
                    return null;
                }
                else
                {
                    return _userFunctionPou.ReturnValue.CompiledType;
                }
            }
        }

        /// <summary>
        /// Compiled types of Method parameters
        /// </summary>
        public IEnumerable<UserFunctionObjectCompiledType> Params
        {
            // This is a lazy projection, so each Count or ElementAt call in BuildParamRegex
            // enumerates the parameters again.
            get { return _userFunctionPou.Parameters.Select(p => p.CompiledType); }
        }

        #endregion // Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UdfCallInstructionsFactory"/> class.
        /// </summary>
        /// <param name="userFunctionPou">Selected userFunctionPou</param>
        public UdfCallInstructionsFactory(UserFunctionPou userFunctionPou)
        {
            _userFunctionPou = userFunctionPou;
            // The name is cached here and then used as the literal Operator2 text in every
            // pattern.
            _functionName = _userFunctionPou.Name;
            // Both fields are set before this call, so any rebuild it triggers can read the POU
            // and the name.
            InvalidateAll();
        }

        #endregion // Constructors

        /// <summary>
        /// Construct operator entities models
        /// </summary>
        protected override void BuildOperatorEntities()
        {
            if (_userFunctionPou != null)
            {
                string pouName = _userFunctionPou.Name;
                // A null parameter list counts as 0. A function with two parameters gives 2.
                int nbrOfParam = _userFunctionPou.Parameters == null ? 0 : _userFunctionPou.Parameters.Count();
                // The presence of a ReturnValue object decides the call form. BuildRegex performs
                // the same test, which keeps the entities consistent with the regex.
                if (_userFunctionPou.UserFunctionObjects.Any(ufo => ufo.Type == Entities.Program.Pou.UserFunction.UserFunctionObjectType.ReturnValue))
                {
                    // With a return value, the call can appear only as an expression on the right
                    // of ":=".
                    OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.UserFunctionWithReturnValue, _userFunctionPou, BaseOperatorType.FunctionWithParenthesis, nbrOfParam));
                }
                else
                {
                    // Without a return value, the call is registered twice: as an expression
                    // entity carrying the POU object, and as an instruction entity carrying only
                    // its name.
                    OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.UserFunctionWithoutReturnValue, _userFunctionPou, BaseOperatorType.FunctionWithParenthesis, nbrOfParam));
                    OperatorEntities.Add(new UnaryInstructionOperatorEntity(UnaryInstructionOperator.UserFunctionWithoutReturnValue, pouName, BaseOperatorType.FunctionWithParenthesis, nbrOfParam));
                }
            }
        }

        /// <summary>
        /// Construct regex
        /// </summary>
        protected override void BuildRegex()
        {
            if (_userFunctionPou != null)
            {
                if (_userFunctionPou.UserFunctionObjects.Any(ufo => ufo.Type == Entities.Program.Pou.UserFunction.UserFunctionObjectType.ReturnValue))
                {
                    AddPart(UnaryOperator, "(OPER)?");
                    AddOpenBrace();
                    // The target type comes from the first ReturnValue object. A Real return
                    // value, for example, requires a writable Float target.
                    AddPart(Operand1, GetObjectTypeFormCompiledType(_userFunctionPou.UserFunctionObjects.First(ufo => ufo.Type == Entities.Program.Pou.UserFunction.UserFunctionObjectType.ReturnValue).CompiledType), ObjectAccessType.Write);
                    AddPart(Operator1, ":=");
                    AddPart(Operator2, FunctionName, true);
                    AddOpenParenthesis();
                    BuildParamRegex();
                    AddCloseParenthesis();
                    AddCloseBrace();
                    MemorizeRegex();
                }
                else
                {
                    // There is no target and no ":=", so the call stands alone.
                    AddPart(UnaryOperator, "(OPER)?");
                    AddOpenBrace();
                    AddPart(Operator2, FunctionName, true);
                    AddOpenParenthesis();
                    BuildParamRegex();
                    AddCloseParenthesis();
                    AddCloseBrace();
                    MemorizeRegex();
                }
            }
            else
            {
                // This fallback builds the same bare-call pattern as the no-return-value branch.
                AddPart(UnaryOperator, "(OPER)?");
                AddOpenBrace();
                AddPart(Operator2, FunctionName, true);
                AddOpenParenthesis();
                BuildParamRegex();
                AddCloseParenthesis();
                AddCloseBrace();
                MemorizeRegex();
            }
        }

        #region Private

        /// <summary>
        /// Build parameters regex part.
        /// </summary>
        private void BuildParamRegex()
        {
            // For parameters (Int, Real), the first becomes Operand3 of type Word, a comma
            // numbered 2 follows, and the second becomes Operand4 of type Float.
            int operandNumber = 3;  // Operand1 and Operand2 are already used and start at number 3 for parameters.
            // With zero parameters the loop does nothing, and the parentheses are left empty.
            for (int i = 0; i < Params.Count(); i++)
            {
                UserFunctionObjectCompiledType param = Params.ElementAt(i);

                // Comma separator
                if (i > 0)
                {
                    AddComma(i + 1);  // Loop starts at number 2.
                }

                // The part name is Operand with the running number appended. Every parameter
                // accepts both read and write access.
                AddPart(Operand + operandNumber, GetObjectTypeFormCompiledType(param), ObjectAccessType.ReadWrite);
                operandNumber++;
            }
        }

        /// <summary>
        /// Get pattern object type from function param compiled type
        /// </summary>
        /// <param name="compiledType">Compiled type</param>
        /// <returns>Pattern object type</returns>
        private ObjectType GetObjectTypeFormCompiledType(UserFunctionObjectCompiledType compiledType)
        {
            // This switch maps the function's compiled types onto the pattern object types.
            switch (compiledType)
            {
                case UserFunctionObjectCompiledType.Int:
                    return ObjectType.Word;
                case UserFunctionObjectCompiledType.Real:
                    return ObjectType.Float;
                case UserFunctionObjectCompiledType.DInt:
                    return ObjectType.DoubleWord;
                default:
                    // Any other compiled type stops regex building with an
                    // InvalidOperationException.
                    throw new System.InvalidOperationException();
            }
        }

        #endregion // Private
    }
}
