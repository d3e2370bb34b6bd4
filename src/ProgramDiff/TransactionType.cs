namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff
{
    /// <summary>
    /// Transactions types
    /// </summary>
    public enum TransactionType
    {
        /// <summary>
        /// Add a new rung
        /// </summary>
        AddLadderRung,

        /// <summary>
        /// Delete an existing rung
        /// </summary>
        DeleteLadderRung,

        /// <summary>
        /// Update an existing ladder rung
        /// </summary>
        UpdateLadderRung,

        /// <summary>
        /// Add a new IL Multi Operation
        /// </summary>
        AddIlMultiOp,

        /// <summary>
        /// Delete an existing IL Multi Operation
        /// </summary>
        DeleteIlMultiOp,

        /// <summary>
        /// Update a new IL Multi Operation
        /// </summary>
        UpdateIlMultiOp
    }
}
