using System.Linq;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.ReportTool;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    /// <summary>
    /// This class represents the factory of the ReportComWriteVarBasic.
    /// </summary>
    class ReportComWriteVarBasicFactory : IReportFactory
    {
        /// <summary>
        /// This Method creates an SombSubreport.
        /// </summary>
        /// <param name="reportRepository">The reportRepository contains all the data to fill the subreport.</param>
        /// <param name="pageSetup">The pageSetup contains all specifications of the report pages.</param>
        /// <param name="subReport">An instance of subReport.</param>
        /// <param name="tocParent">The tocParent is the ReportTOC in which this report is created.</param>
        /// <param name="width">The width of the subreport.</param>
        /// <param name="height">The height of the subreport.</param>
        /// <param name="level">This contains the hierarchical level of the subreport.</param>
        /// <param name="isFirstChild">This boolean shows if the subreport is the first child in the global report.</param>
        /// <param name="tocTitle">This is the title of the Table of Contents.</param>
        /// <returns>An SombSubreport is returned if success, null otherwise.</returns>
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            // get com write var basic data
            using (ReportComWriteVarBasicCollection values = reportRepository.GetComWriteVarBasicData())
            {
                // The collection is disposed when the using block ends, so its values are copied
                // into an array first.
                TableListData[] tableList = values.ToValues().ToArray();

                // if there is no data
                if (tableList.Length == 0)
                {
                    // The out parameter is set on the empty path; null means no table of contents
                    // title was made.
                    tocTitle = null;
                    // With no data, null is returned and no section is added to the document.
                    return null;
                }

                // creation of the report
                ComWriteVarBasicReport report = new ComWriteVarBasicReport(tocParent, width, level, tableList, out tocTitle)
                                                    {
                                                        PaperKind = pageSetup.PaperKind,
                                                        Landscape = pageSetup.IsLandscape
                                                    };
                return new SombSubReport
                            {
                                ReportSource = report
                            };
            }
        }

        /// <summary>
        /// This class represents the report COMWriteVarBasic.
        /// </summary>
        private class ComWriteVarBasicReport : SombReport
        {
            /// <summary>
            /// This constructor asks for specifications to initialize the SombReport ComWriteVarBasicReport.
            /// </summary>
            /// <param name="tocParent">The DevExpress report in which the reporting tool adds itself.</param>
            /// <param name="width">The width of the current report.</param>
            /// <param name="level">The hierarchical level of the child.</param>
            /// <param name="values">An array of values.</param>
            /// <param name="tocTitle">The title of the report.</param>
            internal ComWriteVarBasicReport(XRControl tocParent, float width, int level, TableListData[] values, out XRControl tocTitle)
            {
                // title Band
                TitleOptions commObjectTitle = new TitleOptions(LocalizationResources.lblWriteVarBasic, level, tocParent, true, false) { WidthF = width };
                TitleBandOptions commObjectTitleBandOptions = new TitleBandOptions(commObjectTitle, false);
                // The section title is the table of contents parent of each object title
                // created in the loop.
                Band tableTitle = commObjectTitleBandOptions.CreateBand(out tocTitle);
                Bands.AddRange(new Band[] { tableTitle });

                // table report main object
                TableBandOptions tableBandOptions = new TableBandOptions
                                                        {
                                                            FormatOptions = KReport.COMFormat,
                                                            Values = values
                                                        };
                // This summary table lists all write objects before the individual object
                // sections.
                Band mainObjectBand = tableBandOptions.CreateBand(width);
                Bands.AddRange(new Band[] { mainObjectBand });

                // Each object's detail report gets the next level, starting at 1, in array order.
                int currentLevel = 0;

                // for each element of COMWriteVarBasic
                foreach (ReportComWriteVarBasic value in values.Cast<ReportComWriteVarBasic>().ToArray())
                {
                    // create title band
                    TitleOptions commTitle = new TitleOptions(value.Address, level + 1, tocTitle, true) { WidthF = width, BookmarkText = string.Empty};
                    // The title is parented to the section title, so every object title sits
                    // under it. The caller receives the section title.
                    TitleBandOptions commTitleBandOptions = new TitleBandOptions(commTitle, false);
                    XRControl commTocTitle;
                    Band commTitleBand = commTitleBandOptions.CreateBand(out commTocTitle);

                    // detail Band
                    tableBandOptions = new TableBandOptions
                                            {
                                                FormatOptions = KReport.ComWriteDetailFormat,                                              
                                                Values = new[] {value}
                                            };
                    // No level is set because this is the only table inside the object's detail
                    // report.
                    Band tableBand = tableBandOptions.CreateBand(width);

                    // detail report of report COM write var
                    DetailReportBand commDetailReport = new SombDetailReportBand { Level = ++currentLevel };
                    // The title and table share one detail report, so they print together for each
                    // object.
                    commDetailReport.Bands.AddRange(new XRControl[] { commTitleBand, tableBand });

                    // add to the report
                    Bands.AddRange(new XRControl[] { commDetailReport });
                }
            }
        }
    }
}
