/*
 * Checks how a program instruction calls one user-defined function and records each problem it
 * finds through the inherited results helper. The constructor builds the list of left-operand
 * types that may receive the function's return value. Apply handles two shapes of instruction. The
 * first is a unary instruction whose single operand calls the function with no return value. The
 * second is a non-comparison binary instruction whose right operand calls it with a return value
 * and whose left operand receives the result. In both shapes the number of arguments is checked
 * first, then each argument is checked by position against its declared parameter type.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules {
    using System.Collections.Generic;
    using System.Linq;

    using Enums;
    using InstructionBuilder;
    using InstructionBuilder.Patterns;
    using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;

    /// <summary>
    /// One instance is bound to a single user function, so Apply reports only on calls whose
    /// operator name equals that function's name.
    /// </summary>
    public class UserDefineFunctionRule : Rule {
        /// <summary>
        /// Supplies the name, the ordered parameters with their compiled types, and the optional
        /// return value that every check compares against.
        /// </summary>
        private readonly UserFunctionPou _userFunctionPou;

        /// <summary>
        /// Allowed left operands come from write-access patterns, because the return value is
        /// stored into that operand. Arguments use read-write patterns instead.
        /// </summary>
        public UserDefineFunctionRule(UserFunctionPou userFunctionPou) {
            this._userFunctionPou = userFunctionPou;
            this.IsRelevantFor = RuleAbout.UserDefineFunction;

            // With no return value, or a compiled type other than word, double word or real, the
            // constructor adds nothing to the allowed left-operand list.
            if (_userFunctionPou.ReturnValue != null) {
                switch (_userFunctionPou.ReturnValue.CompiledType) {
                    case UserFunctionObjectCompiledType.Eword:
                        _leftOperandAllowed.AddRange(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word, ObjectAccessType.Write).ToList());
                        break;
                    case UserFunctionObjectCompiledType.Edword:
                        _leftOperandAllowed.AddRange(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.Write).ToList());
                        break;
                    case UserFunctionObjectCompiledType.Ereal:
                        _leftOperandAllowed.AddRange(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.Write).ToList());
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Findings accumulate in ResultsHelper, and the same Results collection is returned. An
        /// instruction that does not call this function by name gets no result from the checks
        /// below.
        /// </summary>
        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction) {
            base.Apply(binaryInstruction);
            if (binaryInstruction.IsValidUnaryInstruction) {
                // Binary expressions and calls to other functions fall through silently. This
                // leaves them to other rules and keeps the reports about this function here.
                if (binaryInstruction.SingleOperand.IsExpression && !binaryInstruction.SingleOperand.Expression.IsBinary && _userFunctionPou.Name == binaryInstruction.SingleOperand.Expression.UnaryExpressionOperatorEntity.Name) {
                    // If the function is named but written in the with-return-value form inside a
                    // unary instruction, the operand is reported as InvalidOperand instead.
                    if (binaryInstruction.SingleOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.UserFunctionWithoutReturnValue) {
                        // A count mismatch skips all per-argument checks, and that also keeps the
                        // index below within range. For example, 3 declared parameters and 2
                        // arguments give MissingOperand, while 2 parameters and 3 arguments give
                        // TooLongArithmeticExpression.
                        if (_userFunctionPou.Parameters.Count() != binaryInstruction.SingleOperand.Expression.SingleOperand.Count) {
                            if (_userFunctionPou.Parameters.Count() > binaryInstruction.SingleOperand.Expression.SingleOperand.Count) {
                                ResultsHelper.AddResult(LadderValidationStates.MissingOperand, binaryInstruction.SingleOperand.Expression.UnaryExpressionOperatorEntity.Name);
                            }
                            else {
                                ResultsHelper.AddResult(LadderValidationStates.TooLongArithmeticExpression, binaryInstruction.SingleOperand.Expression.UnaryExpressionOperatorEntity.Name);
                            }
                        }
                        else {
                            // Arguments are paired with parameters purely by position: argument
                            // index i is checked against parameter i's compiled type.
                            for (int index = 0; index < _userFunctionPou.Parameters.ToList().Count; index++) {
                                // Built fresh for each argument. If the parameter's compiled type
                                // matches none of the switch cases, the list stays empty and any
                                // variable argument is then rejected.
                                List<SimpleOperandType> allowedOperandType = new List<SimpleOperandType>();
                                var simpleParameterOperand = binaryInstruction.SingleOperand.Expression.SingleOperand[index];
                                var parameterCompiledType = _userFunctionPou.Parameters.ToList()[index].CompiledType;
                                switch (parameterCompiledType) {
                                    case UserFunctionObjectCompiledType.Eword:
                                        allowedOperandType.AddRange(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word, ObjectAccessType.ReadWrite).ToList());
                                        break;
                                    case UserFunctionObjectCompiledType.Edword:
                                        allowedOperandType.AddRange(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.ReadWrite).ToList());
                                        break;
                                    case UserFunctionObjectCompiledType.Ereal:
                                        allowedOperandType.AddRange(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.ReadWrite).ToList());
                                        break;
                                }

                                // A variable argument is valid only if its operand type appears in
                                // the read-write patterns for the parameter type.
                                if (simpleParameterOperand.IsVariable) {
                                    if (!allowedOperandType.Contains(simpleParameterOperand.OperandType)) {
                                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, simpleParameterOperand.ToString(UseSymbols));
                                    }
                                }
                                else {
                                    // Constant arguments are range-checked by parameter type. A
                                    // word runs both the decimal and the hexadecimal integer
                                    // check, a double word runs the double-integer pair, and a
                                    // real runs the float check. Other compiled types run no
                                    // check.
                                    if (simpleParameterOperand.IsValue) {
                                        switch (parameterCompiledType) {
                                            case UserFunctionObjectCompiledType.Eword:
                                                this.CheckInteger(simpleParameterOperand);
                                                this.CheckHexaInteger(simpleParameterOperand);
                                                break;
                                            case UserFunctionObjectCompiledType.Edword:
                                                this.CheckDInteger(simpleParameterOperand);
                                                this.CheckHexaDInteger(simpleParameterOperand);
                                                break;
                                            case UserFunctionObjectCompiledType.Ereal:
                                                this.CheckFloat(simpleParameterOperand);
                                                break;
                                        }
                                    }
                                    else if (simpleParameterOperand.IsFunctionBlock) {
                                        switch (parameterCompiledType) {
                                            case UserFunctionObjectCompiledType.Eword:
                                                this.CheckWordExtensionOnly(simpleParameterOperand);
                                                break;
                                            case UserFunctionObjectCompiledType.Edword:
                                                this.CheckDoubleExtensionOnly(simpleParameterOperand);
                                                break;
                                            case UserFunctionObjectCompiledType.Ereal:
                                                this.CheckFloatExtensionOnly(simpleParameterOperand);
                                                break;
                                        }
                                    }
                                    else {
                                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, simpleParameterOperand.ToString(UseSymbols));
                                    }
                                }
                            }
                        }
                    }
                    else {
                        // Reached when the name matches but the call form is not
                        // UserFunctionWithoutReturnValue.
                        ResultsHelper.AddResult(LadderValidationStates.InvalidOperand, binaryInstruction.SingleOperand.ToString(UseSymbols));
                    }
                }
            }
            else if (binaryInstruction.IsValidBinaryInstruction) {
                if (!binaryInstruction.IsValidComparison) {
                    // Same name-based selection as the unary branch, applied to the right operand.
                    if (binaryInstruction.RightOperand.IsExpression && !binaryInstruction.RightOperand.Expression.IsBinary && _userFunctionPou.Name == binaryInstruction.RightOperand.Expression.UnaryExpressionOperatorEntity.Name) {
                        // Only the with-return-value form is accepted here. The other form is
                        // reported at the end of this branch as an invalid right operand.
                        if (binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.UserFunctionWithReturnValue) {
                            // The left operand is validated before the arguments, and neither
                            // check stops the other. One instruction can therefore report both a
                            // bad target and bad arguments.
                            ComposedOperand simpleReturnOperand = binaryInstruction.LeftOperand;
                            #region SimpleReturnOperand

                            if (simpleReturnOperand.IsVariable) {
                                // The operand type must first be an allowed write target. The
                                // read-only checks that follow only run for operands that pass
                                // this test.
                                if (!LeftOperandAllowed.Contains(simpleReturnOperand.OperandType)) {
                                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, simpleReturnOperand.ToString(UseSymbols));
                                }
                                else if (simpleReturnOperand.OperandType == SimpleOperandType.SystemWord) {
                                    // Read-only system objects cannot receive the return value.
                                    var myContext =
                                        Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance
                                            <JaldeMex.Automation.SoMachineBasic.Entities.ISoMachineBasicContext>();
                                    // Both the project context and the catalogue are resolved
                                    // through the service locator on each check, so they must be
                                    // registered before validation runs.
                                    var catalog =
                                        Microsoft.Practices.ServiceLocation.ServiceLocator.Current
                                            .GetInstance
                                            <JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog.ICatalogueService>();
                                    // The catalogue item is looked up by the reference of the
                                    // current project's PLC CPU. If nothing is found, the
                                    // read-only system-word check is skipped.
                                    var reference = catalog.GetCatalogueItem(myContext.CurrentProject.HardwareConfiguration.Plc.Cpu.Reference);
                                    if (reference != null) {
                                        // The operand's base variable is compared with each
                                        // read-only system object listed for that CPU, and any
                                        // match is reported as SystemObjectReadOnly.
                                        if (reference.SystemObjectsReadOnly.Any(s => s.Equals(simpleReturnOperand.Variable.BaseVariable)))
                                            ResultsHelper.AddResult(LadderValidationStates.SystemObjectReadOnly, binaryInstruction.LeftOperand.Variable.BaseVariable);
                                    }
                                }
                                else if (simpleReturnOperand.OperandType == SimpleOperandType.RegisterOutputIoScanner) {
                                    // IO scanner output registers are accepted as targets only if
                                    // their address is not flagged read-only by the helper.
                                    if (IoScannerHelper.IsAddressReadOnly(simpleReturnOperand.Variable.BaseVariable)) {
                                        ResultsHelper.AddResult(LadderValidationStates.IoScannerAddressReadOnly, simpleReturnOperand.Variable.BaseVariable);
                                    }
                                }
                            }
                            else {
                                // A non-variable target is accepted only as a function-block
                                // element, and only when the function declares a return value.
                                // Everything else, including a function-block target of a function
                                // with no return value, is reported as InvalidTypeLeftOperand.
                                if (simpleReturnOperand.IsFunctionBlock && _userFunctionPou.ReturnValue != null) {
                                    // A return compiled type other than word, double word or real
                                    // leaves a function-block target without any extension check.
                                    switch (_userFunctionPou.ReturnValue.CompiledType) {
                                        case UserFunctionObjectCompiledType.Eword:
                                            this.CheckWordExtensionOnly(simpleReturnOperand);
                                            break;
                                        case UserFunctionObjectCompiledType.Edword:
                                            this.CheckDoubleExtensionOnly(simpleReturnOperand);
                                            break;
                                        case UserFunctionObjectCompiledType.Ereal:
                                            this.CheckFloatExtensionOnly(simpleReturnOperand);
                                            break;
                                    }
                                }
                                else {
                                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, simpleReturnOperand.ToString(UseSymbols));
                                }
                            }

                            #endregion

                            // Same count rule as the unary branch. For example, 1 parameter with 0
                            // arguments gives MissingOperand, and 1 parameter with 2 arguments
                            // gives TooLongArithmeticExpression.
                            if (_userFunctionPou.Parameters.Count() != binaryInstruction.RightOperand.Expression.SingleOperand.Count) {
                                if (_userFunctionPou.Parameters.Count() > binaryInstruction.RightOperand.Expression.SingleOperand.Count) {
                                    ResultsHelper.AddResult(LadderValidationStates.MissingOperand, binaryInstruction.RightOperand.Expression.UnaryExpressionOperatorEntity.Name);
                                }
                                else {
                                    ResultsHelper.AddResult(LadderValidationStates.TooLongArithmeticExpression, binaryInstruction.RightOperand.Expression.UnaryExpressionOperatorEntity.Name);
                                }
                            }
                            else {
                                // Same positional argument validation as the unary branch, applied
                                // to the argument list of the right-hand call.
                                for (int index = 0; index < _userFunctionPou.Parameters.ToList().Count; index++) {
                                    // An empty list results when the parameter's compiled type is
                                    // none of the three handled cases, and every variable argument
                                    // then fails the check below.
                                    List<SimpleOperandType> allowedOperandType = new List<SimpleOperandType>();
                                    var simpleParameterOperand = binaryInstruction.RightOperand.Expression.SingleOperand[index];
                                    var parameterCompiledType = _userFunctionPou.Parameters.ToList()[index].CompiledType;
                                    switch (parameterCompiledType) {
                                        case UserFunctionObjectCompiledType.Eword:
                                            allowedOperandType.AddRange(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word, ObjectAccessType.ReadWrite).ToList());
                                            break;
                                        case UserFunctionObjectCompiledType.Edword:
                                            allowedOperandType.AddRange(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.ReadWrite).ToList());
                                            break;
                                        case UserFunctionObjectCompiledType.Ereal:
                                            allowedOperandType.AddRange(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.ReadWrite).ToList());
                                            break;
                                    }

                                    // Variables are checked against the read-write pattern list
                                    // for the parameter type.
                                    if (simpleParameterOperand.IsVariable) {
                                        if (!allowedOperandType.Contains(simpleParameterOperand.OperandType)) {
                                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, simpleParameterOperand.ToString(UseSymbols));
                                        }
                                    }
                                    else {
                                        // Constants are range-checked in both decimal and
                                        // hexadecimal for word and double word parameters, and as
                                        // a float for real parameters.
                                        if (simpleParameterOperand.IsValue) {
                                            switch (parameterCompiledType) {
                                                case UserFunctionObjectCompiledType.Eword:
                                                    this.CheckInteger(simpleParameterOperand);
                                                    this.CheckHexaInteger(simpleParameterOperand);
                                                    break;
                                                case UserFunctionObjectCompiledType.Edword:
                                                    this.CheckDInteger(simpleParameterOperand);
                                                    this.CheckHexaDInteger(simpleParameterOperand);
                                                    break;
                                                case UserFunctionObjectCompiledType.Ereal:
                                                    this.CheckFloat(simpleParameterOperand);
                                                    break;
                                            }
                                        }
                                        else if (simpleParameterOperand.IsFunctionBlock) {
                                            switch (parameterCompiledType) {
                                                case UserFunctionObjectCompiledType.Eword:
                                                    this.CheckWordExtensionOnly(simpleParameterOperand);
                                                    break;
                                                case UserFunctionObjectCompiledType.Edword:
                                                    this.CheckDoubleExtensionOnly(simpleParameterOperand);
                                                    break;
                                                case UserFunctionObjectCompiledType.Ereal:
                                                    this.CheckFloatExtensionOnly(simpleParameterOperand);
                                                    break;
                                            }
                                        }
                                        else {
                                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, simpleParameterOperand.ToString(UseSymbols));
                                        }
                                    }
                                }
                            }
                        }
                        else {
                            // Reached when this function is named in an assignment but written in
                            // the no-return-value form, so it has nothing to assign to the left
                            // operand.
                            this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, binaryInstruction.RightOperand.Expression.ToString(this.UseSymbols));
                        }
                    }
                }
            }
            // Returns whatever the helper holds after these checks, including anything the base
            // Apply call may have recorded.
            return ResultsHelper.Results;
        }
    }
}
