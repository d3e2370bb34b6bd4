using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.IlCode.CodeBuilder
{
    /// <summary>
    /// Base of the builders that collect the formatted IL lines of one POU section: each pushed line
    /// is kept with its section number, POU title and rung title.
    /// </summary>
    public abstract class PouCodeBuilder
    {
        /// <summary>Rung index meaning that no rung is open.</summary>
        protected const int NoRungIndex = -1;

        private readonly List<IlLineFormat> _ilLinesFormat = new List<IlLineFormat>();

        /// <summary>
        /// Initializes a new instance of the <see cref="PouCodeBuilder"/> class.
        /// </summary>
        /// <param name="sectionNumber">The section number of the POU.</param>
        protected PouCodeBuilder(int sectionNumber)
        {
            CurrentSectionNumber = sectionNumber;
            CurrentRungIndex = NoRungIndex;
        }

        /// <summary>Gets the section number written with each line.</summary>
        public int CurrentSectionNumber { get; private set; }

        /// <summary>Gets the index of the open rung (-1 when none is open).</summary>
        public int CurrentRungIndex { get; private set; }

        /// <summary>Gets or sets the IL line being pushed.</summary>
        public string IlLine { get; protected set; }

        /// <summary>Gets or sets the title of the POU of the line being pushed.</summary>
        public string PouTitle { get; protected set; }

        /// <summary>Gets or sets the title of the rung of the line being pushed.</summary>
        public string RungTitle { get; protected set; }

        /// <summary>Gets the lines pushed so far.</summary>
        public List<IlLineFormat> IlLinesFormat
        {
            get { return _ilLinesFormat; }
        }

        /// <summary>
        /// Sets the section number written with the next lines.
        /// </summary>
        public void UpdateSectionNumber(int sectionNumber)
        {
            CurrentSectionNumber = sectionNumber;
        }

        /// <summary>
        /// Opens the rung of the given index.
        /// </summary>
        public void AddOpenRung(int rungIndex)
        {
            CurrentRungIndex = rungIndex;
        }

        /// <summary>
        /// Closes the open rung.
        /// </summary>
        public void AddCloseRung()
        {
            CurrentRungIndex = NoRungIndex;
        }

        /// <summary>
        /// Adds a line of an IL/ladder section.
        /// </summary>
        public abstract void AddIlLadderIlLine(string ilLine);

        /// <summary>
        /// Adds a line of a grafcet step; ignored by the builders of other sections.
        /// </summary>
        public virtual void AddGrafcetStepIlLine(string ilLine)
        {
        }

        /// <summary>
        /// Adds the grafcet automatic code; ignored by the builders of other sections.
        /// </summary>
        public virtual void AddGrafcetAutomaticCode()
        {
        }

        /// <summary>
        /// Keeps the current line with its titles.
        /// </summary>
        protected void PushIlLine()
        {
            _ilLinesFormat.Add(new IlLineFormat(this));
        }
    }
}
