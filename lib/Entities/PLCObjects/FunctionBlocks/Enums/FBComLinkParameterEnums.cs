namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums
{
    /// <summary>
    /// Serial line a communication block uses.
    /// </summary>
    public enum FBComLinkParameterEnums
    {
        /// <summary>Serial line1.</summary>
        SerialLine1,

        /// <summary>Serial line2.</summary>
        SerialLine2
    }
}
