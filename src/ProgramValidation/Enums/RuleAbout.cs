namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums
{
    /// <summary>
    /// Enum about the rule
    /// </summary>
    public enum RuleAbout
    {
        /// <summary>
        /// Default when a rule has no category.
        /// </summary>
        None,

        /// <summary>
        /// Input operators : and % / or % / <% <=% = <>% >=% >% 
        /// </summary>
        Comparison,

        /// <summary>
        /// Input operators : :=
        /// </summary>
        Sets,

        /// <summary>
        /// Input operators : :=  NB : VERY NUMEROUS..
        /// </summary>
        Convert,

        /// <summary>
        /// Input operators : :=  without CONVERT prefix
        /// </summary>
        Shift,

        /// <summary>
        /// Input operators : :=  NB : Some have a range (BITS, REV) others not.
        /// </summary>
        Logic,

        /// <summary>
        /// Input operators : Trig
        /// </summary>
        Trigonometry,

        /// <summary>
        /// Input operators : A * array expression
        /// </summary>
        Table,

        /// <summary>
        /// Input operators : :=  + - * / MOD MIN MAX
        /// </summary>
        Arithmetic,

        /// <summary>
        /// Input operators : :=  + - * / MOD MIN MAX
        /// </summary>
        Communication,

        /// <summary>
        /// Input operators : :=  + - * / MOD MIN MAX
        /// </summary>
        UserDefineFunction
    }
}
