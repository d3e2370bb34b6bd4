namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult
{
    using System.Collections.Generic;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

    /// <summary>
    /// Result of converting a program into ladder form: the resulting ladder elements plus
    /// column-layout hints for the display.
    /// </summary>
    public class LadderConversionResult : ConversionResult
    {
        private readonly IList<LadderEntity> _ladderEntities;

        /// <summary>
        /// Gets or sets a value indicating whether [need extra column].
        /// </summary>
        /// <value>
        /// <c>true</c> if [need extra column]; otherwise, <c>false</c>.
        /// </value>
        public bool NeedExtraColumn { get; set; }

        /// <summary>
        /// Gets or sets the min column needed.
        /// </summary>
        /// <value>
        /// The min column needed.
        /// </value>
        public int MinColumnNeeded { get; set; }

        /// <summary>
        /// Gets the ladder entities.
        /// </summary>
        /// <value>
        /// The ladder entities.
        /// </value>
        public IList<LadderEntity> LadderEntities
        {
            get { return _ladderEntities; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LadderConversionResult"/> class.
        /// </summary>
        public LadderConversionResult() 
        {
            // The list is created here and there is no setter, so LadderEntities is never null.
            // Callers fill the result by adding to this same list.
            _ladderEntities = new List<LadderEntity>();
        }
    }
}
