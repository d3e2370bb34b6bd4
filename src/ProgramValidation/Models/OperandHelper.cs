/*
 * Maps program operands to compiled type classes and offline access rights, and checks whether
 * operand pairs and literal values fit arithmetic operations. Function block operands are resolved
 * through the current context's PLC objects to their parameter elements, and a resolved
 * parameter's compiled type takes precedence over the type derived from the operand kind. Type
 * ranges, number checks and literal conversion come from the language model singleton. Read-only
 * system objects are looked up in the catalogue entry for the project's CPU through the service
 * locator. The class holds no fields, so its methods can be called in any order, but they rely on
 * the project context and language model being available.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.LanguageModel;
using Microsoft.Practices.ServiceLocation;
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models
{
    internal static class OperandHelper
    {
        /// <summary>
        /// Gives null when the language model's type info does not implement ITypeInfo2; the bound
        /// checks in GetCompiledCode dereference it directly.
        /// </summary>
        private static ITypeInfo2 TypeInfo
        {
            get { return LanguageModelManager.Instance.TypeInfo as ITypeInfo2; }
        }

        /// <summary>
        /// Looks the base variable up among the context's PLC objects; the result is null when no
        /// object is found or the object is not a function block.
        /// </summary>
        public static IFunctionBlock GetFunctionBlock( OperandFunctionBlock fbOperand )
        {
            var project = SoMachineBasicContext.Instance;

            return project.PlcObjects.GetPlcObject( fbOperand.BaseVariable, false, true ) as IFunctionBlock;
        }


        /// <summary>
        /// Finds the parameter named by the operand's extension, or returns null when the block is
        /// missing or no parameter matches.
        /// </summary>
        public static IFunctionBlockParameterElement FindFunctionBlockParameter( OperandFunctionBlock fbOperand )
        {
            var opFbParameterName = fbOperand.Extension;

            var fb = GetFunctionBlock( fbOperand );
            if ( fb != null )
            {
                // Only the visible name is upper-cased before comparing, so the extension must
                // already be upper case: "IN" matches a parameter shown as "In", but "in" matches
                // nothing.
                var fbParams = fb.Parameters.Cast< IFunctionBlockParameterElement >().Where( item => item.VisibleName.ToUpperInvariant().Equals( opFbParameterName ) );
                // SingleOrDefault throws if two parameters have the same upper-cased name.
                return fbParams.SingleOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Sorts operand kinds by size: single bits and bits extracted from words give Bool, word
        /// registers and constants give SInt, and double words give DInt, with user function
        /// parameters, variables and returns following the same sizes.
        /// </summary>
        private static TypeClass GetCompiledCode( SimpleOperandType operandType )
        {
            switch ( operandType )
            {
                case SimpleOperandType.DiscretInput:
                case SimpleOperandType.DiscretOutput:
                case SimpleOperandType.MemoryBit:
                case SimpleOperandType.DigitalInputIoScanner:
                case SimpleOperandType.DigitalOutputIoScanner:
                case SimpleOperandType.Bool:
                case SimpleOperandType.SystemBit:
                case SimpleOperandType.MemoryBitIndex:
                case SimpleOperandType.MemoryWordBitExtraction:
                case SimpleOperandType.MemoryFloatBitExtraction:
                case SimpleOperandType.AnalogInputBitExtraction:
                case SimpleOperandType.AnalogOutputBitExtraction:
                case SimpleOperandType.AnalogIoStatusBitExtraction:
                case SimpleOperandType.ConstantWordBitExtraction:
                case SimpleOperandType.SystemWordBitExtraction:
                case SimpleOperandType.InputAssemblyBitExtraction:
                case SimpleOperandType.OutputAssemblyBitExtraction:
                case SimpleOperandType.InputRegisterBitExtraction:
                case SimpleOperandType.HoldingRegisterBitExtraction:
                case SimpleOperandType.RegisterInputIoScannerExtraction:
                case SimpleOperandType.RegisterOutputIoScannerExtraction:
                    return TypeClass.Bool;

                case SimpleOperandType.AnalogInput:
                case SimpleOperandType.AnalogOutput:
                case SimpleOperandType.MemoryWord:
                case SimpleOperandType.InputAssembly:
                case SimpleOperandType.OutputAssembly:
                case SimpleOperandType.InputRegister:
                case SimpleOperandType.HoldingRegister:
                case SimpleOperandType.RegisterInputIoScanner:
                case SimpleOperandType.RegisterOutputIoScanner:
                case SimpleOperandType.RegisterDeviceIoScannerStatus:
                case SimpleOperandType.RegisterInputIoScannerStatus:
                case SimpleOperandType.Integer:
                case SimpleOperandType.ConstantWord:
                case SimpleOperandType.SystemWord:
                case SimpleOperandType.MemoryWordIndex:
                    return TypeClass.SInt;

                case SimpleOperandType.MemoryDoubleWord:
                case SimpleOperandType.DInteger:
                case SimpleOperandType.ConstantDoubleWord:
                    return TypeClass.DInt;

                //For function block parameter
                case SimpleOperandType.UserFunctionParamWord:
                case SimpleOperandType.UserFunctionVarWord:
                case SimpleOperandType.UserFunctionRetWord:
                    return TypeClass.SInt;

                case SimpleOperandType.UserFunctionParamDoubleWord:
                case SimpleOperandType.UserFunctionVarDoubleWord:
                case SimpleOperandType.UserFunctionRetDoubleWord:
                    return TypeClass.DInt;

                case SimpleOperandType.UserFunctionParamWordBitExtraction:
                case SimpleOperandType.UserFunctionVarWordBitExtraction:
                case SimpleOperandType.UserFunctionRetWordBitExtraction:
                    return TypeClass.Bool;

                // Kinds not listed, such as floats and ranges, come back as Unknown.
                default:
                    return TypeClass.Unknown;
            }
        }

        /// <summary>
        /// Variables and literal values use the kind mapping. Function block fields choose between
        /// signed and unsigned types, so their result never comes from the kind mapping.
        /// </summary>
        public static TypeClass GetCompiledCode( SimpleOperand operand )
        {
            if ( operand.IsVariable || operand.IsValue )
                return GetCompiledCode( operand.OperandType );

            if ( operand.IsFunctionBlock )
            {
                // The block kind is passed as its ToString text so the helper can tell whether
                // this field is a single word.
                if ( OperandTypeHelpers.IsFunctionBlockSimpleWord( operand.OperandType, operand.FunctionBlock.ToString() ) )
                {
                    // USInt only when declared bounds need it: they must lie inside the USInt
                    // range and reach above the SInt maximum. With a signed maximum of 32767 and
                    // an unsigned one of 65535, bounds 0..40000 give USInt, while 0..100 or
                    // -5..40000 give SInt.
                    if ( operand.HasSpecifcBounds
                        && operand.LowerBound >= TypeInfo.GetMinValue( TypeClass.USInt )
                        && operand.UpperBound <= TypeInfo.GetMaxValue( TypeClass.USInt )
                        && operand.UpperBound > TypeInfo.GetMaxValue( TypeClass.SInt ) )
                    {
                        return TypeClass.USInt;
                    }
                    else
                        return TypeClass.SInt;
                }
                else if ( OperandTypeHelpers.IsFunctionBlockDoubleWord( operand.OperandType, operand.FunctionBlock.ToString() ) )
                {
                    // Same rule one size up: bounds inside UDInt that exceed the DInt maximum give
                    // UDInt, anything else DInt.
                    if ( operand.HasSpecifcBounds
                       && operand.LowerBound >= TypeInfo.GetMinValue( TypeClass.UDInt )
                       && operand.UpperBound <= TypeInfo.GetMaxValue( TypeClass.UDInt )
                       && operand.UpperBound > TypeInfo.GetMaxValue( TypeClass.DInt ) )
                    {
                        return TypeClass.UDInt;
                    }
                    else
                        return TypeClass.DInt;
                }
            }
            // Reached for function block fields that are neither word nor double word, and for
            // operands that are not variables, values or function blocks.
            return TypeClass.Unknown;
        }

        /// <summary>
        /// Literals and constant memory are Read. System bits and words are Read only when the CPU
        /// lists them as read-only, and IO scanner outputs are Read only when their address is
        /// read-only. Every other kind is ReadWrite.
        /// </summary>
        public static AccessRight GetOfflineAccessRight( SimpleOperand simpleOperand )
        {
            switch ( simpleOperand.OperandType )
            {
                case SimpleOperandType.Number:
                case SimpleOperandType.Integer:
                case SimpleOperandType.DInteger:
                case SimpleOperandType.Float:
                case SimpleOperandType.Hexadecimal:
                case SimpleOperandType.Bool:
                case SimpleOperandType.ConstantWord:
                case SimpleOperandType.ConstantDoubleWord:
                case SimpleOperandType.ConstantFloatWord:

                case SimpleOperandType.ConstantWordRange:
                case SimpleOperandType.ConstantDoubleWordRange:
                case SimpleOperandType.ConstantFloatWordRange:

                case SimpleOperandType.ConstantWordIndex:
                case SimpleOperandType.ConstantDoubleWordIndex:
                case SimpleOperandType.ConstantFloatWordIndex:

                case SimpleOperandType.ConstantWordBitExtraction:


                    return AccessRight.Read;

                case SimpleOperandType.SystemBit:
                case SimpleOperandType.SystemWord:
                    //System variables listed as read-only by the CPU
                    var serviceLocator = ServiceLocator.Current.GetInstance< ISoMachineBasicContext >();
                    var catalogService = ServiceLocator.Current.GetInstance< ICatalogueService >();
                    var cpu = catalogService.GetCatalogueItem( serviceLocator.CurrentProject.HardwareConfiguration.Plc.Cpu.Reference ) as Device;
                    if ( cpu != null
                        && cpu.SystemObjectsReadOnly.Any( s => s.Equals( simpleOperand.Variable.BaseVariable ) ) )
                    {
                        return AccessRight.Read;
                    }
                    // C# has no implicit fall-through, so goto default is needed to reach the
                    // ReadWrite result.
                    goto default;

                case SimpleOperandType.DigitalOutputIoScanner:
                case SimpleOperandType.RegisterOutputIoScanner:
                case SimpleOperandType.DigitalOutputIoScannerRange:
                case SimpleOperandType.RegisterOutputIoScannerRange:
                case SimpleOperandType.RegisterOutputIoScannerExtraction:
                    if ( IoScannerHelper.IsAddressReadOnly( simpleOperand.Variable.BaseVariable ) )
                        return AccessRight.Read;
                    goto default;

                default:
                    return AccessRight.ReadWrite;

            }

        }

        /// <summary>
        /// True only for a binary expression using plus, minus, times or divide; any other
        /// operator, a unary expression or a non-expression operand gives false.
        /// </summary>
        public static bool IsBasicOperationArithmetic( ComposedOperand operand )
        {
            return operand.IsExpression
                    && operand.Expression.IsBinary
                    && ( operand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Plus
                            || operand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Minus
                            || operand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Times
                            || operand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Divide );
        }

        /// <summary>
        /// On success significantType carries the type the operation should use; on failure it is
        /// reset to Unknown.
        /// </summary>
        public static bool AreCompliantForArithmeticOperation( SimpleOperand operand1, SimpleOperand operand2, out TypeClass significantType )
        {
            //For function block parameter;
            var param1 = operand1.IsFunctionBlock ? FindFunctionBlockParameter( operand1.FunctionBlock ) : null;
            var param2 = operand2.IsFunctionBlock ? FindFunctionBlockParameter( operand2.FunctionBlock ) : null;
            // A resolved parameter's compiled type wins; if the parameter cannot be found, the
            // type falls back to GetCompiledCode, which can be Unknown.
            var type1 = param1 != null ? param1.CompiledType : GetCompiledCode( operand1 );
            var type2 = param2 != null ? param2.CompiledType : GetCompiledCode( operand2 );

            //Check values
            var compliant = false;
            // With a literal on either side, only the other operand's type must be a number. When
            // both are literals, operand2's type alone decides.
            if ( operand1.IsValue )
            {
                significantType = type2;
                compliant = LanguageModelManager.Instance.TypeInfo.IsNumber( type2 );
            }
            else if ( operand2.IsValue )
            {
                significantType = type1;
                compliant = LanguageModelManager.Instance.TypeInfo.IsNumber( type1 );
            }
            else
            {
                // When type1 is unsigned, type2 is taken, so a mixed pair uses the signed side, or
                // an unsigned type2 when both are unsigned. For example, USInt plus SInt gives
                // SInt, SInt plus USInt gives SInt.
                significantType = ( ( ( type1 == TypeClass.USInt ) || ( type1 == TypeClass.UDInt ) ) ? type2 : type1 );
                // Besides equal numeric types, only a signed and unsigned pair of the same width
                // is accepted, so DInt with SInt is rejected and yields Unknown.
                compliant = LanguageModelManager.Instance.TypeInfo.IsNumber( type1 ) &&
                    ( ( type1 == type2 ) ||
                     ( ( type1 == TypeClass.USInt ) && ( type2 == TypeClass.SInt ) ) ||
                     ( ( type1 == TypeClass.SInt ) && ( type2 == TypeClass.USInt ) ) ||
                     ( ( type1 == TypeClass.UDInt ) && ( type2 == TypeClass.DInt ) ) ||
                     ( ( type1 == TypeClass.DInt ) && ( type2 == TypeClass.UDInt ) ) );
            }

            //return some type compiled
            significantType = compliant ? significantType : TypeClass.Unknown;
            return compliant;
        }

        /// <summary>
        /// Converts the literal with the signedness of usedType, returns the converted value
        /// through value, and checks whether the converter's reported type can be assigned to
        /// usedType.
        /// </summary>
        public static bool IsNumericValueValidForTypeClass( OperandValue operandValue, TypeClass usedType, out object value )
        {
            value = null;
            // If the operand is not an integer, hexadecimal or float, value stays null and Unknown
            // is passed to IsAssignable.
            var actualType = TypeClass.Unknown;
            if ( operandValue.IsInteger )
            {
                // Invariant culture keeps the digits independent of the machine's locale before
                // the converter parses them; false marks the text as decimal.
                LanguageModelManager.Instance.TypeConverter.GetInteger( operandValue.Integer.ToString( CultureInfo.InvariantCulture ), false, IsUnsignedType( usedType ), out value, out actualType );
            }
            else if ( operandValue.IsHexadecimal )
            {
                // The hexadecimal text is passed unchanged, with true marking it as hexadecimal.
                LanguageModelManager.Instance.TypeConverter.GetInteger( operandValue.Hexadecimal, true, IsUnsignedType( usedType ), out value, out actualType );
            }
            else if ( operandValue.IsFloat )
            {
                LanguageModelManager.Instance.TypeConverter.GetReal( operandValue.Float.ToString( CultureInfo.InvariantCulture ), out value, out actualType );
            }
            return LanguageModelManager.Instance.TypeConverter.IsAssignable( usedType, actualType );
        }

        /// <summary>
        /// Covers system bits and words, including their ranges and bits extracted from system
        /// words.
        /// </summary>
        public static bool IsSystemObject( SimpleOperandType operandType )
        {
            switch ( operandType )
            {
                case SimpleOperandType.SystemBit:
                case SimpleOperandType.SystemBitRange:
                case SimpleOperandType.SystemWord:
                case SimpleOperandType.SystemWordBitExtraction:
                case SimpleOperandType.SystemWordRange:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only USInt and UDInt count as unsigned here; every other type class, Unknown included,
        /// gives false.
        /// </summary>
        public static bool IsUnsignedType( TypeClass type )
        {
            return type == TypeClass.UDInt || type == TypeClass.USInt;
        }
    }
}
