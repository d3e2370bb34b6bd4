namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser
{
    using System;

    /// <summary>
    /// Allows to determine which kind of Instruction is waited
    /// NOTES : Use continually properties' order to save memory
    /// </summary>
    [Flags]
    public enum InstructionType
    {
        #region Properties

        /// <summary>
        /// No expression
        /// </summary>
        Error = 1,

        /// <summary>
        /// SIL comparison expression
        /// </summary>
        Comparison = 2,

        /// <summary>
        /// SIL operation expression
        /// </summary>
        Operation = 4,

        /// <summary>
        /// Operation Everywhere expression
        /// </summary>
        OperationEveryWhere = 8,

        /// <summary>
        /// SIL basic instruction
        /// </summary>
        Basic = 16,

        /// <summary>
        /// SIL various instruction
        /// </summary>
        OtherInstruction = 32,

        /// <summary>
        /// Multi operand Functions
        /// </summary>
        MultiOperand = 64,

        /// <summary>
        /// User Define Function
        /// </summary>
        Udf = 128,

        /// <summary>
        /// Allows to build the parameter of the multi-operand instruction as a valid string 
        /// </summary>
        String = 256,

        /// <summary>
        /// Allows to take into account 'IF' condition instruction
        /// </summary>
        If = 512,

        /// <summary>
        /// Allows to take into account 'THEN' condition instruction
        /// </summary>
        Then = 1024,

        /// <summary>
        /// Allows to take into account of 'ELSE' condition instruction
        /// </summary>
        Else = 2048,

        /// <summary>
        /// Allows to take into account of 'ENDIF' condition instruction
        /// </summary>
        EndIf = 4096,

        /// <summary>
        /// Allows to interpret FOR ... TO ... DO ... instruction
        /// </summary>
        For = 8192,

        /// <summary>
        /// Allows to interpret the END_FOR instruction
        /// </summary>
        EndFor = 16384,

        /// <summary>
        /// Allows to handle UDFB previous instances
        /// </summary>
        InitUdfbInstances = 32768,

        #endregion Properties

        #region Groups

        /// <summary>
        /// Basic comparison instruction or expression
        /// </summary>
        BasicComparison = Basic | Comparison,

        /// <summary>
        /// Basic operation instruction or expression
        /// </summary>
        BasicOperation = Basic | Operation,

        /// <summary>
        /// Multi operand comparison instruction or expression
        /// </summary>
        MultiOperandComparison = MultiOperand | Comparison,

        /// <summary>
        /// Multi operand operation instruction or expression
        /// </summary>
        MultiOperandOperation = MultiOperand | Operation,

        /// <summary>
        /// Multi operand operation everywhere instruction or expression
        /// </summary>
        MultiOperandOperationEveryWhere = MultiOperand | OperationEveryWhere,

        #endregion Groups
    }
}
