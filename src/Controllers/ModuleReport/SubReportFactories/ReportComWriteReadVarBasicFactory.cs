using System.Linq;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    /// <summary>
    /// This class represents the ReportComWriteReadVarBasicFactory.
    /// </summary>
    class ReportComWriteReadVarBasicFactory : IReportFactory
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
            // get COM write read var basic data
            using (ReportComWriteReadVarBasicCollection values = reportRepository.GetComWriteReadVarBasicData())
            {
                // The collection is disposed at the end of the using block, so its data is copied
                // into an array first.
                TableListData[] tableList = values.ToValues().ToArray();
                
                // if there is no data
                if (tableList.Length == 0)
                {
                    // The out parameter is assigned on this path too; null means no table of
                    // contents title exists.
                    tocTitle = null;
                    // A null result leaves this section out of the document.
                    return null;
                }

                // creation of the report
                ComWriteReadVarBasicReport report = new ComWriteReadVarBasicReport(tocParent, width, level, tableList, out tocTitle)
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
        /// This class represents the report COMWriteReadVarBasic.
        /// </summary>
        private class ComWriteReadVarBasicReport : SombReport
        {
            /// <summary>
            /// This constructor asks for specifications to initialize the SombReport ComWriteReadVarBasicReport.
            /// </summary>
            /// <param name="tocParent">The DevExpress report in which the reporting tool adds itself.</param>
            /// <param name="width">The width of the current report.</param>
            /// <param name="level">The hierarchical level of the child.</param>
            /// <param name="values">An array of values.</param>
            /// <param name="tocTitle">The title of the report.</param>
            internal ComWriteReadVarBasicReport(XRControl tocParent, float width, int level, TableListData[] values, out XRControl tocTitle)
            {
                // title Band
                TitleOptions commObjectTitle = new TitleOptions(LocalizationResources.lblWriteReadVarBasic, level, tocParent, true, false) { WidthF = width };
                TitleBandOptions commObjectTitleBandOptions = new TitleBandOptions(commObjectTitle, false);
                // The section title becomes the table of contents parent of each object title
                // in the loop.
                Band tableTitle = commObjectTitleBandOptions.CreateBand(out tocTitle);
                Bands.AddRange(new Band[] { tableTitle });

                // table report main object
                TableBandOptions tableBandOptions = new TableBandOptions
                                                        {
                                                            FormatOptions = KReport.COMFormat,
                                                            Values = values
                                                        };
                // This summary table lists all write/read objects together before the per-object
                // sections.
                Band mainObjectBand = tableBandOptions.CreateBand(width);
                Bands.AddRange(new Band[] { mainObjectBand });

                // Detail report levels are numbered from 1 in the order of the values array.
                int currentLevel = 0;

                // for each element of COMWriteReadVarBasic
                foreach (ReportComWriteReadVarBasic value in values.Cast<ReportComWriteReadVarBasic>().ToArray())
                {
                    // create title band
                    TitleOptions commTitle = new TitleOptions(value.Address, level + 1, tocTitle, true) { WidthF = width, BookmarkText = string.Empty};
                    // The title is parented to the section title, so every object title sits
                    // under it. The caller receives the section title.
                    TitleBandOptions commTitleBandOptions = new TitleBandOptions(commTitle, false);
                    XRControl commTocTitle;
                    Band commTitleBand = commTitleBandOptions.CreateBand(out commTocTitle);

                    // write var detail Band
                    tableBandOptions = new TableBandOptions
                                          {
                                              Level = 1,
                                              FormatOptions = KReport.WriteReadVarBasicFormat1,
                                              Values = new[] {value}
                                          };
                    // Level 1 prints the write part of the object before the read part.
                    Band tableBand = tableBandOptions.CreateBand(width);

                    // read var detail Band
                    tableBandOptions = new TableBandOptions
                                          {
                                              Level = 2,
                                              FormatOptions = KReport.WriteReadVarBasicFormat2,
                                              Values = new[] {value}
                                          };
                    // The same object is shown again at level 2 with the read format, so each
                    // object always has exactly two tables.
                    Band tableBand2 = tableBandOptions.CreateBand(width);

                    // detail report of report COM write/read var
                    DetailReportBand commDetailReport = new SombDetailReportBand{Level = ++currentLevel};
                    // The title band is placed inside the detail report so it prints with that
                    // object's tables.
                    commDetailReport.Bands.AddRange(new XRControl[] { commTitleBand, tableBand, tableBand2});

                    // add to the report
                    Bands.AddRange(new XRControl[] {commDetailReport});
                }
            }
        }
    }
}
