namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Events
{
    using System;

    /// <summary>
    /// Event arguments used when more columns are needed in the LadderView
    /// </summary>
    public class IncreaseColumnCountEventArgs : EventArgs
    {
        /// <summary>
        /// private member used to memorize how many column is needed
        /// </summary>
        private readonly int _neededColumns;

        #region Properties

        /// <summary>
        /// Gets a value indicating how many column is needed
        /// </summary>
        public int NeededColumns
        {
            get
            {
                return this._neededColumns;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance must be canceled
        /// </summary>
        public bool Cancel
        {
            // Starts false; a handler sets it to true to refuse the column increase, and the
            // raiser reads it after the event returns.
            get;
            set;
        }

        #endregion Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="IncreaseColumnCountEventArgs" /> class.
        /// </summary>
        /// <param name="neededColumns">The number of columns we need at least to drop</param>
        public IncreaseColumnCountEventArgs(int neededColumns)
        {
            // The value is stored as given, with no check for zero or negative counts, and it
            // cannot change after construction, so every handler sees the same request.
            this._neededColumns = neededColumns;
        }
    }
}
