namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums
{
    /// <summary>
    /// Ladder validation states enumeration.
    /// </summary>
    public enum LadderValidationStates
    {
        /// <summary>
        /// None.
        /// </summary>
        None = 0,

        /// <summary>
        /// Valid state.
        /// </summary>
        Valid,

        // 2
        /// <summary>
        /// Syntax element error
        /// </summary>
        SyntaxElementError,

        /// <summary>
        /// Syntax expression error.
        /// </summary>
        SyntaxExpressionError,

        // 4
        /// <summary>
        /// Missing operand.
        /// </summary>
        MissingOperand,

        /// <summary>
        /// Missing left operand.
        /// </summary>
        MissingLeftOperand,

        /// <summary>
        /// Missing right operand.
        /// </summary>
        MissingRightOperand,

        /// <summary>
        /// Missing op 2 right operand.
        /// </summary>
        MissingOp2RightOperand,

        /// <summary>
        /// Missing op 3 right operand.
        /// </summary>
        MissingOp3RightOperand,

        /// <summary>
        /// Missing operator.
        /// </summary>
        MissingOperator,

        // 10
        /// <summary>
        /// Invalid format.
        /// </summary>
        InvalidFormat,

        /// <summary>
        /// Invalid comparison format.
        /// </summary>
        InvalidComparisonFormat,

        /// <summary>
        /// Invalid operation format.
        /// </summary>
        InvalidOperationFormat,

        /// <summary>
        /// Inexistant symbol.
        /// </summary>
        InexistantSymbol,

        // 14
        /// <summary>
        /// Invalid symbol.
        /// </summary>
        InvalidSymbol,

        // TMU-2038
        // TMU-2180
        // when using index and bits or lw array index
        // Switch in the program parser
        // LD	%MW223.11.[LW0]
        // SWITCH 2
        // CASE 1
        // CASE 2
        // ENDSWITCH
        // 
        // Former message was --> Multi-operand function parameter : Invalid operand @BLK10
        /// <summary>
        /// Invalid bit extraction.
        /// </summary>
        InvalidBitExtraction,

        /// <summary>
        /// Invalid use of BITS instruction
        /// </summary>
        InvalidExchange,

        /// <summary>
        /// Inexistant descriptor.
        /// </summary>
        InexistantDescriptor,

        /// <summary>
        /// Non allocated descriptor.
        /// </summary>
        NonAllocatedDescriptor,

        /// <summary>
        /// Undefined grafcet step.
        /// </summary>
        UndefinedGrafcetStep,

        /// <summary>
        /// Inexistant sub descriptor.
        /// </summary>
        InexistantSubDescriptor, // InexistantBitDescriptor

        /// <summary>
        /// Invalid descriptor.
        /// </summary>
        InvalidDescriptor,

        /// <summary>
        /// Invalid operation expression.
        /// </summary>
        InvalidOperationExpression,

        /// <summary>
        /// Invalid comparison expression.
        /// </summary>
        InvalidComparisonExpression,

        /// <summary>
        /// Invalid operand.
        /// </summary>
        InvalidOperand,

        /// <summary>
        /// Invalid left operand.
        /// </summary>
        InvalidLeftOperand,

        /// <summary>
        /// Invalid right operand.
        /// </summary>
        InvalidRightOperand,

        /// <summary>
        /// Invalid op 2 right operand.
        /// </summary>
        InvalidOp2RightOperand,

        /// <summary>
        /// Invalid op 3 right operand.
        /// </summary>
        InvalidOp3RightOperand,

        /// <summary>
        /// Invalid type operand.
        /// </summary>
        InvalidTypeOperand,

        /// <summary>
        /// Invalid type left operand.
        /// </summary>
        InvalidTypeLeftOperand,

        /// <summary>
        /// Invalid type right operand.
        /// </summary>
        InvalidTypeRightOperand,

        /// <summary>
        /// Invalid type op 2 right operand.
        /// </summary>
        InvalidTypeOp2RightOperand,

        /// <summary>
        /// Invalid type op 3 right operand.
        /// </summary>
        InvalidTypeOp3RightOperand,

        /// <summary>
        /// Invalid array length
        /// </summary>
        InvalidArrayLength,

        /// <summary>
        /// Invalid input or output usage.
        /// </summary>
        InvalidInputOrOutputUsing,

        /// <summary>
        /// Invalid operand address over bound (Hexa bigger than the last possible address)
        /// </summary>
        InvalidOperandAddressOverBound,

        /// <summary>
        /// Incompatible right operands.
        /// </summary>
        IncompatibleLeftRightOperands,

        /// <summary>
        /// Different bit string lengths.
        /// </summary>
        DifferentBitStringLengths,

        /// <summary>
        /// Different range lengths.
        /// </summary>
        DifferentRangeLengths,

        /// <summary>
        /// Incompatible right right operands.
        /// </summary>
        IncompatibleRightRightOperands,

        /// <summary>
        /// Incompatible blk extensions.
        /// </summary>
        IncompatibleBlkExtensions,

        /// <summary>
        /// Not the same type.
        /// </summary>
        NotTheSameType,

        /// <summary>
        /// Invalid number.
        /// </summary>
        InvalidNumber,

        /// <summary>
        /// Value not even.
        /// </summary>
        ValueNotEven,

        /// <summary>
        /// Value out of min bound.
        /// </summary>
        ValueOutOfMinBound,

        /// <summary>
        /// Value out of bounds.
        /// </summary>
        ValueOutOfBounds,

        /// <summary>
        /// Value out of bounds after conversion.
        /// </summary>
        ValueOutOfBoundsAfterConversion,

        /// <summary>
        /// Value not allowed.
        /// </summary>
        ValueNotAllowed,

        /// <summary>
        /// Malformed value.
        /// </summary>
        MalformedValue,

        /// <summary>
        /// Division or remainder instructions with 0 value .
        /// </summary>
        DivRemByZero,

        /// <summary>
        /// Invalid boolean.
        /// </summary>
        InvalidBoolean,

        /// <summary>
        /// Invalid range.
        /// </summary>
        InvalidRange,

        /// <summary>
        /// Object index not multiple of 8.
        /// </summary>
        ObjectIndexNotMultipleOf8,

        /// <summary>
        /// Object index not multiple of 16 
        /// </summary>
        ObjectIndexNotMultipleOf16, // Created for the NeverExistOpenWordAsAddressExpression method

        /// <summary>
        /// Invalid index.
        /// </summary>
        InvalidIndex,

        /// <summary>
        /// Invalid bit string range length.
        /// </summary>
        InvalidBitStringRangeLength,

        /// <summary>
        /// Invalid equal arr length ranges.
        /// </summary>
        InvalidEqualArrLengthRanges,

        /// <summary>
        /// Invalid dint to ascii index.
        /// </summary>
        InvalidDintToAsciiIndex,

        /// <summary>
        /// Invalid bit string with two char strings index.
        /// </summary>
        InvalidBitStringWithTwoCharStringsIndex,

        // TMU-2181
        // when using index on local ASCII string table
        // Switch in the program parser
        // LD	Var_UDT_Str5.1[1][2]
        // SWITCH 2
        // CASE 1
        // CASE 2
        // ENDSWITCH
        /// <summary>
        /// Invalid Table Len For String
        /// </summary>
        InvalidTableLenForString,

        /// <summary>
        /// Blk extension not found.
        /// </summary>
        BlkExtensionNotFound,

        /// <summary>
        /// Blk extension not allowed.
        /// </summary>
        BlkExtensionNotAllowed,

        /// <summary>
        /// Write into blk readonly extension.
        /// </summary>
        WriteIntoBlkReadonlyExtension,

        /// <summary>
        /// Write into blk readonly.
        /// </summary>
        WriteIntoBlkReadonly,

        /// <summary>
        /// Invalid function block single word expression.
        /// </summary>
        InvalidFunctionBlockSingleWordExpression,

        /// <summary>
        /// Invalid function block double word expression.
        /// </summary>
        InvalidFunctionBlockDoubleWordExpression,

        /// <summary>
        /// Invalid not configured function block.
        /// </summary>
        InvalidNotConfiguredFunctionBlock,

        /// <summary>
        /// Unexpected F.B parameter enumeration value.
        /// </summary>
        UnexpectedFbParameterEnumerationValue,

        /// <summary>
        /// Too long arithmetic expression.
        /// </summary>
        TooLongArithmeticExpression,

        /// <summary>
        /// Invalid word table length.
        /// </summary>
        InvalidWordTableLength,

        /// <summary>
        /// Incompatible configuration for EXCH Instruction.
        /// </summary>
        IncompatibleConfigurationForExchInstruction,

        /// <summary>
        /// Unsupported instruction.
        /// </summary>
        UnsupportedComparisonOperator,

        // Start of Halcyon packet : TMU-829
        /// <summary>
        /// System Object is ReadOnly
        /// </summary>
        SystemObjectReadOnly,

        /// <summary>
        /// LD:SIL two char string descriptor.
        /// </summary>
        TwoCharsInvalidUsing,

        // TMU-2640
        /// <summary>
        /// Missing SD_MO, and not allows instruction like XCH A0 DW1
        /// </summary>
        MultiOperandOperationBlockIsNotAllowed,

        /// <summary>
        /// Missing SD_MO, and not allows instruction like CMP A0 DW1
        /// </summary>
        MultiOperandComparisonBlockIsNotAllowed,

        /// <summary>
        /// Missing SD_MO, and not allows instruction like CMP "toto" DW1
        /// </summary>
        StringsNotAllowed,


        /// <summary>
        /// Specific error message based on udfb or udf context in message provided by validation engine
        /// </summary>
        MultiOperandCustomMessage,

        // StdLibChanges : Integrating new Blocks : Started
        // TMU-3058
        /// <summary>
        /// Multi operand Parameters have R/W access level restriction, which is not respected.
        /// </summary>
        IoScannerAddressReadOnly,

        // TMU-3672
        /// <summary>
        /// Readonly object used by a module output used by a motion table
        /// </summary>
        ReadOnlyObjectUsedByMotionTaskTable,

        // StdLibChanges : Integrating new Blocks : Ended
        // End of Halcyon packet : TMU-829

        // TMU-4776 : start
        /// <summary>
        /// DEBUG_CD forbidden on current context (UDFB/UDF/FREE POU)
        /// </summary>
        OperationEverywhereInvalidUsing,

        /// <summary>
        /// Missing SD_MO, and not allows instruction like OE XCH A0 DW1
        /// </summary>
        LadderMultiOperandOperationEverywhereNotAllowed,


        // TMU-4790
        /// <summary>
        /// Memory word used in multi operand instructions can't take into account UDFB instance as a channel, 
        /// because it is useless in that case. %MW[.] only ok.
        /// </summary>
        MemoryWordWithUserDefineFunctionBlockIndexNotAllowed,


        // TMU-4895
        /// <summary>
        /// extended fb with index
        /// </summary>
        ExtentionWithIndexedFunctionBlockDetected,


        // TMU-4895
        /// <summary>
        /// not allowed extended fb with index
        /// </summary>
        ExtentionWithIndexedFunctionBlockNotAllowed,

        // TMU-5389
        /// <summary>
        /// FunctionalLevelError : Unsupported functional level
        /// </summary>
        UnsupportedObjectWithActualFunctionalLevel,

        // TMU-5389
        /// <summary>
        /// MissingFunctionalLevelError : unsupported instruction
        /// </summary>
        UnsupportedInstructionWithActualFunctionalLevel,
        
        /// <summary>
        /// Function block used as a local function block instance.
        /// </summary>
        FunctionBlockUsedAsLocalFbInstance // TMU-3058
    }
}
