/*
 * Builds the data logging section of a module report. The factory fetches the logging collection
 * for the sub-report's Guid, flattens it to rows and, when any exist, hands them to a nested
 * report that lays out the bands. That report adds a section title, one table listing every
 * logger, then one detail band per logger holding its own title, property table and record table.
 * The section title is created first and passed out as tocTitle, and it is also the contents
 * parent of each logger title, so it must exist before the loop runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraReports.UI;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;

using KC = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources;
using KReport = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.KReport;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    /// <summary>
    /// Class that generate a subreport for data logging
    /// </summary>
    internal class ReportDataLoggingFactory : IReportFactory
    {
        /// <summary>
        /// When the collection yields no rows, this returns null and sets tocTitle to null, so the
        /// caller gets neither a sub-report nor a contents entry; width, level and tocParent go
        /// straight to the nested report.
        /// </summary>
        public ReportTool.SombSubReport Create(IReportRepository reportRepository, Entities.Report.PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            using (var reportDataLoggingCollection = reportRepository.GetDataLoggingData(subReport.Guid) as ReportDataLoggingCollection)
            {
                var values = reportDataLoggingCollection.ToValues().ToArray();
                if (values.Length == 0)
                {
                    tocTitle = null;
                    return null;
                }

                // The initializer runs after the constructor, so all bands are built before
                // PaperKind and Landscape are applied.
                var dataLoggingReport = new DataLoggingReport(tocParent, width, level, values, out tocTitle) 
                { 
                    PaperKind = pageSetup.PaperKind,
                    Landscape = pageSetup.IsLandscape
                };
                return new ReportTool.SombSubReport { ReportSource = dataLoggingReport };
            }
        }

        private class DataLoggingReport : ReportTool.SombReport
        {
            internal DataLoggingReport(XRControl tocParent, float width, int level, TableListData[] values, out XRControl tocTitle)
            {   //Title
                var titleOptions = new TitleOptions(KC.tooltipDataLogging, level, tocParent, true, false) { WidthF = width };
                var titleBandOptions = new TitleBandOptions(titleOptions, false);
                var titleBand = titleBandOptions.CreateBand(out tocTitle);
                this.Bands.AddRange(new Band[] { titleBand });

                //Table of data logging objects
                var mainTableBandOptions = new TableBandOptions() { FormatOptions = KReport.BasePlcObjectFormat, Values = values };
                var mainTableBand = mainTableBandOptions.CreateBand(width);
                this.Bands.AddRange(new Band[] { mainTableBand });

                // Cast throws if any row is not a ReportDataLogging, so every row the collection
                // yields must be of that type.
                var values2 = values.Cast<ReportDataLogging>().ToArray();
                int nLevel = 0;
                foreach (var reportDataLogging in values2)
                {
                    //title oscilloscope
                    var labelOscilloOptions = new TitleOptions(reportDataLogging.Address, level + 1, tocTitle, true, false) { WidthF = width, BookmarkText = string.Empty };
                    var labelOscilloBandOptions = new TitleBandOptions(labelOscilloOptions, false);
                    XRControl labelTocTitle;
                    var labelOscilloBand = labelOscilloBandOptions.CreateBand(out labelTocTitle);

                    //table of oscilloscopes properties
                    var tableBandOptions = new TableBandOptions() { Level = 1, FormatOptions = CellFormatOptions.KeyValueFormatOptions, Values = reportDataLogging.ToValues() };
                    var tableBand = tableBandOptions.CreateBand(width);

                    // Pre-increment numbers the detail bands from 1 in loop order, so three
                    // loggers get levels 1, 2 and 3.
                    var detailReportBand = new ReportTool.SombDetailReportBand { Level = ++nLevel };
                    detailReportBand.Bands.AddRange(new[] { labelOscilloBand, tableBand });

                    //table of oscilloscopes Intervals
                    var tableOscilloIntervalBandOptions = new TableBandOptions() { Level = 2, FormatOptions = KReport.DataLoggingRecordFormat, Values = reportDataLogging.ToArray() };
                    var tableOscilloIntervalBand = tableOscilloIntervalBandOptions.CreateBand(width);
                    detailReportBand.Bands.AddRange(new[] { tableOscilloIntervalBand });

                    this.Bands.AddRange(new[] { detailReportBand });
                }
            }
        }
    }
}
