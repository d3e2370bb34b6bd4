namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction
{
    /// <summary>
    /// Role of an object of a user function or function block.
    /// </summary>
    public enum UserFunctionObjectType
    {
        /// <summary>Input.</summary>
        Input = 0,
        /// <summary>Same as Input.</summary>
        In = Input,
        /// <summary>Same as Input.</summary>
        Parameter = Input,
        /// <summary>Output.</summary>
        Output = 1,
        /// <summary>Same as Output.</summary>
        Outp = Output,
        /// <summary>Same as Output.</summary>
        ReturnValue = Output,
        /// <summary>Internal.</summary>
        Internal = 2,
        /// <summary>Same as Internal.</summary>
        Local = Internal,
        /// <summary>Same as Internal.</summary>
        Variable = Internal,
        /// <summary>Normal.</summary>
        Normal = 3,
        /// <summary>AnalogIoStatusBit.</summary>
        AnalogIoStatusBit = 4,
        /// <summary>WordBit.</summary>
        WordBit = 5
    }
}
