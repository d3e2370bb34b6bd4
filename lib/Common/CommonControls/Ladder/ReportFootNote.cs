namespace JaldeMex.Automation.SoMachineBasic.Common.CommonControls.Ladder
{
    /// <summary>
    /// A foot note of a printed rung: a text too long for its place in the ladder, printed below the rung
    /// under its number.
    /// </summary>
    public class ReportFootNote
    {
        /// <summary>Gets or sets the number the ladder shows in place of the text.</summary>
        public string FootNoteId { get; set; }

        /// <summary>Gets or sets the text.</summary>
        public string Text { get; set; }
    }
}
