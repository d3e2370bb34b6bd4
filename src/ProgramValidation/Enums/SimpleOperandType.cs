using System;
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums
{
    /// <summary>
    /// Enumeration of simple operand types.
    /// </summary>
    public enum SimpleOperandType
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,

        /// <summary>
        /// Symbol
        /// </summary>
        Symbol,

        /// <summary>
        /// Discrete input
        /// </summary>
        DiscretInput,

        /// <summary>
        /// Discrete output
        /// </summary>
        DiscretOutput,

        /// <summary>
        /// Analog input
        /// </summary>
        AnalogInput,

        /// <summary>
        /// Analog output
        /// </summary>
        AnalogOutput,

        /// <summary>
        /// Analog IO status
        /// </summary>
        AnalogIoStatus,

        /// <summary>
        /// Memory bit
        /// </summary>
        MemoryBit,

        /// <summary>
        /// Memory word
        /// </summary>
        MemoryWord,

        /// <summary>
        /// Memory double word
        /// </summary>
        MemoryDoubleWord,

        /// <summary>
        /// Memory float word
        /// </summary>
        MemoryFloatWord,

        /// <summary>
        /// Input assembly
        /// </summary>
        InputAssembly,

        /// <summary>
        /// Output assembly
        /// </summary>
        OutputAssembly,

        /// <summary>
        /// Input register
        /// </summary>
        InputRegister,

        /// <summary>
        /// Holding register
        /// </summary>
        HoldingRegister,

        /// <summary>
        /// Digital input IO scanner
        /// </summary>
        DigitalInputIoScanner,

        /// <summary>
        /// Digital output IO scanner
        /// </summary>
        DigitalOutputIoScanner,

        /// <summary>
        /// Register input IO scanner
        /// </summary>
        RegisterInputIoScanner,

        /// <summary>
        /// Register output IO scanner
        /// </summary>
        RegisterOutputIoScanner,

        /// <summary>
        /// Register device IO scanner status
        /// </summary>
        RegisterDeviceIoScannerStatus,

        /// <summary>
        /// Register input IO scanner status
        /// </summary>
        RegisterInputIoScannerStatus,

        /// <summary>
        /// Number
        /// </summary>
        Number,

        /// <summary>
        /// Integer
        /// </summary>
        Integer,

        /// <summary>
        /// Integer signed double word
        /// </summary>
        DInteger,

        /// <summary>
        /// Float
        /// </summary>
        Float,

        /// <summary>
        /// Hexadecimal
        /// </summary>
        Hexadecimal,

        /// <summary>
        /// Bool
        /// </summary>
        Bool,

        /// <summary>
        /// Two chars
        /// </summary>
        TwoChars,

        /// <summary>
        /// Strings
        /// </summary>
        Strings,

        /// <summary>
        /// Constant word
        /// </summary>
        ConstantWord,

        /// <summary>
        /// Constant double word
        /// </summary>
        ConstantDoubleWord,

        /// <summary>
        /// Constant float word
        /// </summary>
        ConstantFloatWord,

        /// <summary>
        /// System bit
        /// </summary>
        SystemBit,

        /// <summary>
        /// System word
        /// </summary>
        SystemWord,

        /// <summary>
        /// Timer function block
        /// </summary>
        TimerFunctionBlock,

        /// <summary>
        /// Schedule function block
        /// </summary>
        ScheduleFunctionBlock,

        /// <summary>
        /// Lifo fifo register function block
        /// </summary>
        LifoFifoRegisterFunctionBlock,

        /// <summary>
        /// Counter function block
        /// </summary>
        CounterFunctionBlock,

        /// <summary>
        /// Drum controller function block
        /// </summary>
        DrumControllerFunctionBlock,

        /// <summary>
        /// Shift bit register function block
        /// </summary>
        ShiftBitRegisterFunctionBlock,

        /// <summary>
        /// Step counter function block
        /// </summary>
        StepCounterFunctionBlock,

        /// <summary>
        /// Fast counter function block
        /// </summary>
        FastCounterFunctionBlock,

        /// <summary>
        /// High speed counter function block
        /// </summary>
        HighSpeedCounterFunctionBlock,

        /// <summary>
        /// Pulse function block
        /// </summary>
        PulseFunctionBlock,

        /// <summary>
        /// Pulse width modulation function block
        /// </summary>
        PulseWidthModulationFunctionBlock,

        /// <summary>
        /// Message function block
        /// </summary>
        MessageFunctionBlock,

        /// <summary>
        /// Generic function block
        /// </summary>
        GenericFunctionBlock,

        /// <summary>
        /// User define function block
        /// </summary>
        UserDefineFunctionBlock,

        /// <summary>
        /// Indexed function block
        /// </summary>
        IndexedFunctionBlock,

        /// <summary>
        /// Frequency generator
        /// </summary>
        FrequencyGenerator,

        /// <summary>
        /// Frequency generator double value
        /// </summary>
        FrequencyGeneratorDoubleValue,

        /// <summary>
        /// Discrete input range
        /// </summary>
        DiscretInputRange,

        /// <summary>
        /// Discrete output range
        /// </summary>
        DiscretOutputRange,

        /// <summary>
        /// Analog IO range
        /// </summary>
        AnalogIoRange,

        /// <summary>
        /// Analog IO status range
        /// </summary>
        AnalogIoStatusRange,

        /// <summary>
        /// Memory bit range
        /// </summary>
        MemoryBitRange,

        /// <summary>
        /// System bit range
        /// </summary>
        SystemBitRange,

        /// <summary>
        /// Grafcet range
        /// </summary>
        GraphcetRange,

        /// <summary>
        /// Memory word range
        /// </summary>
        MemoryWordRange,

        /// <summary>
        /// Memory double word range
        /// </summary>
        MemoryDoubleWordRange,

        /// <summary>
        /// Memory float word range
        /// </summary>
        MemoryFloatWordRange,

        /// <summary>
        /// System word range
        /// </summary>
        SystemWordRange,

        /// <summary>
        /// Constant word range
        /// </summary>
        ConstantWordRange,

        /// <summary>
        /// Constant double word range
        /// </summary>
        ConstantDoubleWordRange,

        /// <summary>
        /// Constant float word range
        /// </summary>
        ConstantFloatWordRange,

        /// <summary>
        /// Input assembly range
        /// </summary>
        InputAssemblyRange,

        /// <summary>
        /// Output assembly range
        /// </summary>
        OutputAssemblyRange,

        /// <summary>
        /// Input register range
        /// </summary>
        InputRegisterRange,

        /// <summary>
        /// Holding register range
        /// </summary>
        HoldingRegisterRange,

        /// <summary>
        /// Digital input IO scanner range
        /// </summary>
        DigitalInputIoScannerRange,

        /// <summary>
        /// Digital output IO scanner range
        /// </summary>
        DigitalOutputIoScannerRange,

        /// <summary>
        /// Register input IO scanner range
        /// </summary>
        RegisterInputIoScannerRange,

        /// <summary>
        /// Register output IO scanner range
        /// </summary>
        RegisterOutputIoScannerRange,

        /// <summary>
        /// Register device IO scanner status range
        /// </summary>
        RegisterDeviceIoScannerStatusRange,

        /// <summary>
        /// Register input IO scanner status range
        /// </summary>
        RegisterInputIoScannerStatusRange,

        /// <summary>
        /// Memory bit index
        /// </summary>
        MemoryBitIndex,

        /// <summary>
        /// Memory word index
        /// </summary>
        MemoryWordIndex,

        /// <summary>
        /// Memory double word index
        /// </summary>
        MemoryDoubleWordIndex,

        /// <summary>
        /// Memory float word index
        /// </summary>
        MemoryFloatWordIndex,

        /// <summary>
        /// Constant word index
        /// </summary>
        ConstantWordIndex,

        /// <summary>
        /// Constant double word index
        /// </summary>
        ConstantDoubleWordIndex,

        /// <summary>
        /// Constant float word index
        /// </summary>
        ConstantFloatWordIndex,

        /// <summary>
        /// Memory word bit extraction
        /// </summary>
        MemoryWordBitExtraction,

        /// <summary>
        /// Memory double bit extraction
        /// </summary>
        MemoryDoubleBitExtraction,

        /// <summary>
        /// Memory float bit extraction
        /// </summary>
        MemoryFloatBitExtraction,

        /// <summary>
        /// Analog input bit extraction
        /// </summary>
        AnalogInputBitExtraction,

        /// <summary>
        /// Analog output bit extraction
        /// </summary>
        AnalogOutputBitExtraction,

        /// <summary>
        /// Analog IO status bit extraction
        /// </summary>
        AnalogIoStatusBitExtraction,

        /// <summary>
        /// Constant word bit extraction
        /// </summary>
        ConstantWordBitExtraction,

        /// <summary>
        /// System word bit extraction
        /// </summary>
        SystemWordBitExtraction,

        /// <summary>
        /// Input assembly bit extraction
        /// </summary>
        InputAssemblyBitExtraction,

        /// <summary>
        /// Output assembly bit extraction
        /// </summary>
        OutputAssemblyBitExtraction,

        /// <summary>
        /// Input register bit extraction
        /// </summary>
        InputRegisterBitExtraction,

        /// <summary>
        /// Holding register bit extraction
        /// </summary>
        HoldingRegisterBitExtraction,

        /// <summary>
        /// Register input IO scanner extraction
        /// </summary>
        RegisterInputIoScannerExtraction,

        /// <summary>
        /// Register output IO scanner extraction
        /// </summary>
        RegisterOutputIoScannerExtraction,

        /// <summary>
        /// Arithmetic expression
        /// </summary>
        ArithmeticExpression,

        /// <summary>
        /// Fast counter function block double value
        /// </summary>
        FastCounterFunctionBlockDoubleValue,

        /// <summary>
        /// High speed counter function block double value
        /// </summary>
        HighSpeedCounterFunctionBlockDoubleValue,

        /// <summary>
        /// Pulse function block double value
        /// </summary>
        PulseFunctionBlockDoubleValue,

        /// <summary>
        /// Grafcet step
        /// </summary>
        GrafcetStep,

        /// <summary>
        /// Ptoaxisref
        /// </summary>
        PtoAxisRef,

        /// <summary>
        /// Ptomtref
        /// </summary>
        PtoMtRef,

        /// <summary>
        /// Driveaxisref
        /// </summary>
        DriveAxisRef,

        /// <summary>
        /// User function paramtr word
        /// </summary>
        UserFunctionParamWord,

        /// <summary>
        /// User function var word
        /// </summary>
        UserFunctionVarWord,

        /// <summary>
        /// User function ret word
        /// </summary>
        UserFunctionRetWord,

        /// <summary>
        /// User function paramdtr double word
        /// </summary>
        UserFunctionParamDoubleWord,

        /// <summary>
        /// User function var double word
        /// </summary>
        UserFunctionVarDoubleWord,

        /// <summary>
        /// User function ret double word
        /// </summary>
        UserFunctionRetDoubleWord,

        /// <summary>
        /// User function paramt float
        /// </summary>
        UserFunctionParamFloat,

        /// <summary>
        /// User function var float
        /// </summary>
        UserFunctionVarFloat,

        /// <summary>
        /// User function ret float
        /// </summary>
        UserFunctionRetFloat,

        /// <summary>
        /// User function paramb tword bit extraction
        /// </summary>
        UserFunctionParamWordBitExtraction,

        /// <summary>
        /// User function varw bit extraction
        /// </summary>
        UserFunctionVarWordBitExtraction,

        /// <summary>
        /// User function ret tw bit extraction
        /// </summary>
        UserFunctionRetWordBitExtraction,       
    }
}
