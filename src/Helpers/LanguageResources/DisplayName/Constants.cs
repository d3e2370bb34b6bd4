namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers.LanguageResources.DisplayName
{
    /// <summary>
    /// Texts of the IL syntax: instruction names as they are written in a program, and the
    /// separator between an instruction and its operand.
    /// </summary>
    public static class Constants
    {
        /// <summary>Separator between an instruction and its operand.</summary>
        public const string TwoCharsInstructionSeparator = " ";

        /// <summary>Load.</summary>
        public const string Stx_LD = "LD";

        /// <summary>Store.</summary>
        public const string Stx_ST = "ST";

        /// <summary>Store negated.</summary>
        public const string Stx_STN = "STN";

        /// <summary>Reset.</summary>
        public const string Stx_R = "R";

        /// <summary>Set.</summary>
        public const string Stx_S = "S";

        /// <summary>Jump.</summary>
        public const string Stx_JMP = "JMP";

        /// <summary>No operation.</summary>
        public const string Stx_NOP = "NOP";

        /// <summary>End of program.</summary>
        public const string Stx_END = "END";

        /// <summary>Subroutine call.</summary>
        public const string Stx_SR = "SR";

        /// <summary>Start of a conditional block.</summary>
        public const string Stx_Then = "THEN";

        /// <summary>End of a conditional block.</summary>
        public const string Stx_EndIf = "ENDIF";

        /// <summary>End of a loop.</summary>
        public const string Stx_EndFor = "ENDFOR";

        /// <summary>Push the result on the stack.</summary>
        public const string Stx_MPS = "MPS";

        /// <summary>Read the top of the stack.</summary>
        public const string Stx_MRD = "MRD";

        /// <summary>Pop the stack.</summary>
        public const string Stx_MPP = "MPP";

        /// <summary>Start of an operation block.</summary>
        public const string Stx_LeftSquareBracket = "[";
    }
}
