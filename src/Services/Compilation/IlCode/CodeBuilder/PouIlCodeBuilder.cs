namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.IlCode.CodeBuilder
{
    /// <summary>
    /// Builds the lines of a main task IL/ladder section: titled by the section number and the rung.
    /// </summary>
    public class PouIlCodeBuilder : PouCodeBuilder
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PouIlCodeBuilder"/> class.
        /// </summary>
        public PouIlCodeBuilder(int sectionNumber) : base(sectionNumber)
        {
        }

        /// <summary>
        /// Adds a line, titled by the section number and the open rung.
        /// </summary>
        public override void AddIlLadderIlLine(string ilLine)
        {
            IlLine = ilLine;
            PouTitle = CurrentSectionNumber.ToString(System.Globalization.CultureInfo.InvariantCulture);
            RungTitle = string.Format("{0} {1}", JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.Rung, CurrentRungIndex);
            PushIlLine();
        }
    }
}
