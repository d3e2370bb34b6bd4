namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    #region Using Directives

    using DevExpress.XtraReports.UI;
    using JaldeMex.Automation.SoMachineBasic.Entities.Report;    
    using ReportTool;

    #endregion

    /// <summary>
    /// Factory that create an group report
    /// </summary>
    internal class ReportGroupFactory : IReportFactory
    {
        #region Methods

        /// <summary>
        /// Cannot create a report, because a group do not store any data, so we still use the same control
        /// </summary>
        /// <returns>Null since we will call the other one</returns>
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            // A group holds no data, so no section is built; its children hang under the same
            // contents parent.
            tocTitle = tocParent;
            // Callers must accept null here, since no section is returned.
            return null;
        }

        /// <summary>
        /// Work as a title, but we still use the same tocView
        /// </summary>
        /// <param name="title"></param>
        /// <param name="tocParent"></param>
        /// <param name="width"></param>
        /// <param name="level"></param>
        /// <param name="tocTitle"></param>
        /// <param name="addPageBreak"></param>
        /// <returns></returns>
        public SombSubReport Create(IReportRepository reportRepository,PageSetup pageSetup, string title, XRControl tocParent, float width, float height, int level, out XRControl tocTitle, bool addPageBreak = true, bool formatText = true)
        {
            // Used as a heading only: the contents parent is passed through unchanged and null is
            // returned, so title, page break and format flags have no effect here.
            tocTitle = tocParent;
            return null;
        }

        #endregion        
    }
}
