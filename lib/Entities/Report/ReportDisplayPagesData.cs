using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The pages of the project's display.
    /// </summary>
    public class ReportDisplayPagesData : IDisposable
    {
        /// <summary>
        /// Creates an empty list of pages.
        /// </summary>
        public ReportDisplayPagesData()
        {
            Pages = new List<ReportDisplayPageData>();
        }

        /// <summary>Gets the pages.</summary>
        public List<ReportDisplayPageData> Pages { get; private set; }

        /// <summary>
        /// Adds <paramref name="page"/>.
        /// </summary>
        public void Add(ReportDisplayPageData page)
        {
            Pages.Add(page);
        }

        /// <summary>
        /// Releases the pages.
        /// </summary>
        public void Dispose()
        {
            Pages.Clear();
        }
    }
}
