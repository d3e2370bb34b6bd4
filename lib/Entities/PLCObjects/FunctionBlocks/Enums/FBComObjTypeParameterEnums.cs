namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums
{
    /// <summary>
    /// Kind of object a communication block reads or writes.
    /// </summary>
    public enum FBComObjTypeParameterEnums
    {
        /// <summary>Mw.</summary>
        Mw,

        /// <summary>I.</summary>
        I,

        /// <summary>Q.</summary>
        Q,

        /// <summary>I w.</summary>
        IW,

        /// <summary>Q w.</summary>
        QW
    }
}
