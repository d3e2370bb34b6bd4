namespace JaldeMex.Automation.SoMachineBasic.Entities.Program
{
    /// <summary>
    /// How the value of a watched object is shown.
    /// </summary>
    public enum ValueRepresentationTypeEnum
    {
        /// <summary>Signed integer.</summary>
        Signed,
        /// <summary>Unsigned integer.</summary>
        Unsigned,
        /// <summary>Hexadecimal.</summary>
        Hexadecimal,
        /// <summary>Floating point.</summary>
        Floating,
        /// <summary>TRUE/FALSE.</summary>
        TrueFalse,
        /// <summary>High/Low.</summary>
        HighLow,
        /// <summary>Name of an enumeration value.</summary>
        Enumeration
    }
}
