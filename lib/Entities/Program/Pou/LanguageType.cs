namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou
{
    /// <summary>
    /// Language a POU is written in.
    /// </summary>
    public enum LanguageType
    {
        /// <summary>Ld.</summary>
        Ld = 0,
        /// <summary>Same as Ld.</summary>
        LD = Ld,
        /// <summary>Same as Ld.</summary>
        Ladder = Ld,
        /// <summary>Il.</summary>
        Il = 1,
        /// <summary>Same as Il.</summary>
        IL = Il,
        /// <summary>Same as Il.</summary>
        InstructionList = Il,
        /// <summary>Same as Il.</summary>
        Instruction_List = Il,
        /// <summary>Grafcet.</summary>
        Grafcet = 2,
        /// <summary>Same as Grafcet.</summary>
        GRAFCET = Grafcet,
        /// <summary>Same as Grafcet.</summary>
        Sfc = Grafcet
    }
}
