namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    /// <summary>
    /// Contains all the IL Instructions Types supported by the converter
    /// </summary>
    public enum ILInstructions
    {
        /// <summary>
        /// Load Instruction
        /// </summary>
        Load = 0,

        /// <summary>
        /// And Instruction
        /// </summary>
        And = 1,

        /// <summary>
        /// OR Instruction
        /// </summary>
        Or = 2,

        /// <summary>
        /// Stack Instruction
        /// </summary>
        Stack = 3,

        /// <summary>
        /// Assignment
        /// </summary>
        Assignement = 4,

        /// <summary>
        /// Not Instruction
        /// </summary>
        Not = 5,

        /// <summary>
        /// XOR Instruction
        /// </summary>
        Xor = 6,

        /// <summary>
        /// Operation
        /// </summary>
        Operation = 7,

        /// <summary>
        /// Default Instruction None
        /// </summary>
        None = 8,

        /// <summary>
        /// Rising Instruction
        /// </summary>
        Rising = 9,

        /// <summary>
        /// Falling Instruction
        /// </summary>
        Falling = 10,

        /// <summary>
        /// If Instruction
        /// </summary>
        If = 11,

        /// <summary>
        /// Else Instruction
        /// </summary>
        Else = 13,

        /// <summary>
        /// For Instruction
        /// </summary>
        For = 15,
    }
}
