namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums
{
    /// <summary>
    /// Device based ladder element validation states enumeration. Merge DeviceLibrarieLadderElementValidationState and HalcyonLadderElementValidationState
    /// </summary>
    [System.Flags]
    public enum DeviceBasedLadderElementValidationStates
    {
        /// <summary>
        /// Valid state.
        /// </summary>
        Valid = 1 << 0, //1

        /// <summary>
        /// Missing descriptor.
        /// </summary>
        MissingDescriptor = 1 << 1, //2

        /// <summary>
        /// Inexistant descriptor.
        /// </summary>
        InexistantDescriptor = 1 << 2, //4

        /// <summary>
        /// Invalid descriptor.
        /// </summary>
        InvalidDescriptor = 1 << 3, //8

        /// <summary>
        /// Inexistant symbol.
        /// </summary>
        InexistantSymbol = 1 << 4, //16

        /// <summary>
        /// Incorrect symbol association.
        /// </summary>
        IncorrectSymbolAssociation = 1 << 5, //32

        /// <summary>
        /// Incorrect symbol.
        /// </summary>
        IncorrectSymbol = 1 << 6, //64

        /// <summary>
        /// Descriptor is deprecated
        /// </summary>
        ObsoleteDescriptor = 1 << 7, //128

        /// <summary>
        /// Variable used for Function Block parameter is not configured
        /// </summary>
        NotConfiguredFuctionBlock = 1 << 8, //256

        /// <summary>
        /// Invalid Grafcet rung
        /// </summary>
        InexistantGrafcetStep = 1 << 9, //512

        // Start of Halcyon packet : TMU-829
        #region Halcyon packet layer validation state

        /// <summary>
        /// io already used
        /// </summary>
        IoAlreadyUsed = 1 << 10, //1024

        /// <summary>
        /// Non allocated variable.
        /// </summary>
        NonAllocatedDescriptor = 1 << 11, //2048

        /// <summary>
        /// Reflex output not configured
        /// </summary>
        NotConfiguredReflexOutput = 1 << 12, //4096

        /// <summary>
        /// Noto valid for the robot
        /// </summary>
        OnlyForFrequencyMeter = 1 << 13, //8192

        /// <summary>
        /// Symbol used in the subroutine, not available
        /// </summary>
        CanNotUseModuleIoInSubroutine = 1 << 14, //16384

        /// <summary>
        /// System Object is ReadOnly
        /// </summary>
        SystemObjectReadOnly = 1 << 15, //32768

        /// <summary>
        /// Function Block used by a Motion Table in SoMachineMotion
        /// </summary>
        FunctionBlockUsedByMotionTable = 1 << 16, //65536 

        /// <summary>
        /// Grafcet instruction can not be use with the supervised code
        /// </summary>
        CannotUsedGrafcetInstruction = 1 << 17, //131072

        /// <summary>
        /// TM3 IOs Scanner Address - read-only
        /// </summary>
        IoScannerAddressReadOnly = 1 << 18, //262144

        /// <summary>
        /// Rising / Falling only for SoMachineMotion Devices
        /// </summary>
        RisingFallingFunctionnalLevelError = 1 << 19, //524288

        // TMU-2038
        /// <summary>
        /// Error when a udf pou object is used outside the udf pou it's defined in.
        /// </summary>
        UdfObjectOutOfUdfPouUsingError = 1 << 20, //1048576

        // TMU-2038
        /// <summary>
        /// Error when a memory word used in a multi operand instruction is not allocated online (using hexa and/or indexes)
        /// </summary>
        MemoryWordMultiOperandOnlineNotAllocatedError = 1 << 21, //2097152

        // TMU-2038
        /// <summary>
        /// Error when a udfb pou has too much instances (ie for a udfb instruction used in a udfb pou).
        /// </summary>
        TooMuchUdfbInstanceError = 1 << 22, //4194304

        /// <summary>
        /// Error when memory bit used in a multi operand instruction is not exist in index but exists in bit array index 
        /// For instance %MX0.10 exists but %MX0.[10] not
        /// </summary>
        MemoryBitIndexUsingError = 1 << 23, //8388608 

        // TMU-3058
        /// <summary>
        /// Error when a function block is used as an instance in a udfb.
        /// </summary>
        FunctionBlockUsedAsLocalFbInstance = 1 << 24, // 16777216

        // TMU-4895
        /// <summary>
        /// Error when an indexed function block is used in an extension.
        /// </summary>
        ExtentionWithIndexedFunctionBlockDetected = 1 << 25 // 33554432        

        #endregion
        // End of Halcyon packet : TMU-829
    }
}
