namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Com
{
    /// <summary>
    /// Kind of string of an SMS block table.
    /// </summary>
    public enum SmsStringType
    {
        /// <summary>All strings.</summary>
        AllStrings,

        /// <summary>Telephone number.</summary>
        TelephoneNumber,

        /// <summary>Command reply.</summary>
        CommandReply
    }
}
