namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums
{
    /// <summary>
    /// Kind of word register (%R).
    /// </summary>
    public enum RegisterTypeEnum
    {
        /// <summary>Left justifier.</summary>
        LeftJustifier,

        /// <summary>Right justifier.</summary>
        RightJustifier
    }
}
