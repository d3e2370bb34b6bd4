/*
 * Stores one compared IL line for a report: its source and target text, the comparison status, and
 * the POU and rung titles it belongs to, all set once in the constructor.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.ProjectComparison
{
    public class ReportIlLineDiff
    {
        /// <summary>
        /// These constants hold the names of the PouTitle and RungTitle properties below.
        /// </summary>
        public const string PouTitlePropertyName = "PouTitle";
        public const string RungTitlePropertyName = "RungTitle";

        public string IlSource { get; private set; }
        public string IlTarget { get; private set; }
        public DiffResultSpanStatus Status { get; private set; }
        public string PouTitle { get; private set; }
        public string RungTitle { get; private set; }

        public ReportIlLineDiff(string ilSource, string ilTarget, DiffResultSpanStatus status, string pouTitle, string rungTitle)
        {
            IlSource = ilSource;
            IlTarget = ilTarget;
            Status = status;
            PouTitle = pouTitle;
            RungTitle = rungTitle;
        }

        /// <summary>
        /// True only for NoChange; every other status, including Replace, counts as a difference.
        /// </summary>
        public bool AreEqual()
        {
            return Status == DiffResultSpanStatus.NoChange;
        }
    }
}
