/*
 * Builds the application structure section of a module report. The factory always returns a
 * sub-report that carries the page's paper kind and orientation, and it leaves tocTitle null. The
 * nested report fetches the structure data once and adds a section title band with zero side
 * margins. It then adds one titled key/value table for each non-empty group, in this fixed order:
 * master task, periodic task, events, free POUs, user function POUs and user function block POUs.
 * Each table sits in its own detail band, and the bands are numbered consecutively from 1 over the
 * groups present.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    using System;
    using System.Collections.Generic;
    using System.Drawing.Printing;
    using JaldeMex.Automation.SoMachineBasic.ReportTool;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities.Report;

    /// <summary>
    /// Report for application structure
    /// </summary>
    internal class ReportApplicationStructureFactory : IReportFactory
    {
        #region IReportFactory Members

        /// <summary>
        /// Never returns null. tocTitle is set to null even though the nested report builds its own
        /// title control for its sections.
        /// </summary>
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, DevExpress.XtraReports.UI.XRControl tocParent, float width, float height, int level, bool isFirstChild, out DevExpress.XtraReports.UI.XRControl tocTitle)
        {
            ApplicationStructureReport report = new ApplicationStructureReport(reportRepository, width, tocParent)
            {
                PaperKind = pageSetup.PaperKind,
                Landscape = pageSetup.IsLandscape
            };
            tocTitle = null;

            return new SombSubReport()
            {
                ReportSource = report
            };
        }

        #endregion IReportFactory Members

        #region Private classes

        private class ApplicationStructureReport : SombReport
        {
            public ApplicationStructureReport(IReportRepository reportRepository, float width, DevExpress.XtraReports.UI.XRControl tocParent)
            {
                // Zero left and right margins and 1 unit top and bottom, in the order left, right,
                // top, bottom of System.Drawing.Printing.Margins.
                this.Margins = new Margins(0, 0,1, 1);
                this.Version = KReport.Version;
                // Read once, and every group below is taken from this single snapshot.
                ReportApplicationStructureData structure = reportRepository.GetApplicationStructureData();

                DevExpress.XtraReports.UI.XRControl tocTitle;
                TitleOptions titleOptions = new TitleOptions(LocalizationResources.ApplicationStructure, 2, tocParent, true, true) { TopF = 5.0F, WidthF = width };
                TitleBandOptions titleBandOptions = new TitleBandOptions(titleOptions, false);
                // The title control returned here becomes the TOC parent of every group section
                // added below.
                var titleBand = titleBandOptions.CreateBand(out tocTitle);

                this.Bands.Add(titleBand);

                // Pre-incremented at each call, so the first group present gets Level 1. For
                // example, if the master task is empty but periodic tasks and events exist, they
                // get levels 1 and 2.
                int level = 0;

                if (!structure.MasterTask.IsEmpty)
                {
                    this.CreateSection(width, LocalizationResources.MasterTask, tocTitle, structure.MasterTask.ToValues(), ++level);
                }
                if (!structure.PeriodicTask.IsEmpty)
                {
                    this.CreateSection(width, LocalizationResources.PeriodicTask, tocTitle, structure.PeriodicTask.ToValues(), ++level);
                }
                if (!structure.Events.IsEmpty)
                {
                    this.CreateSection(width, LocalizationResources.Events, tocTitle, structure.Events.ToValues(), ++level);
                }
                if (!structure.FreePous.IsEmpty)
                {
                    this.CreateSection(width, LocalizationResources.FreePous, tocTitle, structure.FreePous.ToValues(), ++level);
                }
                if (!structure.UserFunctionPous.IsEmpty)
                {
                    this.CreateSection(width, LocalizationResources.UserFunctionPous, tocTitle, structure.UserFunctionPous.ToValues(), ++level);
                }
                if (!structure.UserFunctionBlockPous.IsEmpty)
                {
                    this.CreateSection(width, LocalizationResources.UserFunctionBlockPous, tocTitle, structure.UserFunctionBlockPous.ToValues(), ++level);
                }
            }

            /// <summary>
            /// Adds one group as a detail band that holds a sub-title under tocParent and a
            /// two-column key/value table of datas.
            /// </summary>
            private void CreateSection(float width, string title, DevExpress.XtraReports.UI.XRControl tocParent, IEnumerable<TableListData> datas, int level)
            {
                DevExpress.XtraReports.UI.XRControl tocTitle;
                TitleOptions titleOptions = new TitleOptions(title, 3, tocParent, true, false) { TopF = 5.0F, WidthF = width };
                TableBandOptions tableBandOptions = new TableBandOptions()
                {
                    Values = datas,
                    FormatOptions = CellFormatOptions.KeyValueFormatOptions
                };
                // No label options are given, so a section has only a title and a table; the
                // returned title control is not used afterwards.
                DevExpress.XtraReports.UI.Band[] bands = ReportControl.BuildFrom(width, false, titleOptions, tableBandOptions, null, out tocTitle);

                var detailReportBand = new SombDetailReportBand()
                {
                    Level = level
                };
                // Wrapping the bands in one detail band keeps each group's title and table
                // together at the given Level.
                detailReportBand.Bands.AddRange(bands);

                this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] { detailReportBand });
            }
        }

        #endregion Private classes
    }
}
