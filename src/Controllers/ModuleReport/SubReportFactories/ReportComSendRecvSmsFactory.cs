using System.Linq;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.ReportTool;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    /// <summary>
    /// This class represents the factory of the ReportComSendRecvSms.
    /// </summary>
    class ReportComSendRecvSmsFactory : IReportFactory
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
            // get COM send receive SMS data
            using (ReportComSendRecvSmsCollection values = reportRepository.GetComSendRecvSmsData())
            {
                // The collection is disposed when the using block ends, so its values are copied
                // into an array here before the report is built from them.
                TableListData[] tableList = values.ToValues().ToArray();

                // if there is no data
                if (tableList.Length == 0)
                {
                    // The out parameter must be assigned on every path; null tells the caller that
                    // no table of contents entry was created.
                    tocTitle = null;
                    return null;
                }

                // creation of the report
                ComSendRecvSmsReport report = new ComSendRecvSmsReport(tocParent, width, level, tableList, out tocTitle)
                                                  {
                                                      PaperKind = pageSetup.PaperKind,
                                                      Landscape = pageSetup.IsLandscape
                                                  };
                // Returning null instead of a subreport means this section is left out of the
                // document when there are no send/receive objects.
                return new SombSubReport
                           {
                               ReportSource = report
                           };
            }
        }

        /// <summary>
        /// This class represents the report CommChannelSendReceiveSmsObject.
        /// </summary>
        private class ComSendRecvSmsReport : SombReport
        {
            /// <summary>
            /// This constructor asks for specifications to initialize the SombReport ComSendRecvSmsReport.
            /// </summary>
            /// <param name="tocParent">The DevExpress report in which the reporting tool adds itself.</param>
            /// <param name="width">The width of the current report.</param>
            /// <param name="level">The hierarchical level of the child.</param>
            /// <param name="values">An array of values.</param>
            /// <param name="tocTitle">The title of the report.</param>
            internal ComSendRecvSmsReport(XRControl tocParent, float width, int level, TableListData[] values, out XRControl tocTitle)
            {
                // title Band
                TitleOptions commObjectTitle = new TitleOptions(LocalizationResources.lblSendRecvMsgSMS, level, tocParent, true, false) { WidthF = width };
                // The title band created here supplies the table of contents entry that the
                // per-channel titles below are nested under.
                TitleBandOptions commObjectTitleBandOptions = new TitleBandOptions(commObjectTitle, false);
                Band tableTitle = commObjectTitleBandOptions.CreateBand(out tocTitle);
                Bands.AddRange(new Band[] { tableTitle });

                // table report main object
                TableBandOptions tableBandOptions = new TableBandOptions
                               {
                                   FormatOptions = KReport.BasePlcObjectFormat,
                                   Values = values
                               };
                // This summary table lists every channel in one band, ahead of the per-channel
                // sections.
                Band mainObjectBand = tableBandOptions.CreateBand(width);
                Bands.AddRange(new Band[] { mainObjectBand });

                // Each detail report band gets its own level starting at 1, so the channel
                // sections keep the order of the values array.
                int currentLevel = 0;

                // for each element of IO Channels Send Receive SMS
                foreach (ReportComSendRecvSms value in values.Cast<ReportComSendRecvSms>().ToArray())
                {
                    // create title band
                    TitleOptions ioChannelTitle = new TitleOptions(value.Address, level + 1, tocTitle, true) { WidthF = width, BookmarkText = string.Empty};
                    // Every channel title is parented to the section title, which is what the
                    // caller receives.
                    TitleBandOptions ioChannelTitleBandOptions = new TitleBandOptions(ioChannelTitle, false);
                    XRControl ioChannelTocTitle;
                    Band ioChannelTitleBand = ioChannelTitleBandOptions.CreateBand(out ioChannelTocTitle);

                    // detail band of the Send/Recv SMS object
                    tableBandOptions = new TableBandOptions
                                              {
                                                  Level = 1,
                                                  FormatOptions = KReport.ComSendRecvSmsBasicFormat,
                                                  Values = new[] {value}
                                              };
                    // Level 1 puts the channel's own table first inside its detail report, before
                    // the phone, command and message tables.
                    Band tableBand = tableBandOptions.CreateBand(width);

                    // detail report band of the preceding detail band
                    DetailReportBand ioChannelReport = new SombDetailReportBand { Level = ++currentLevel };
                    ioChannelReport.Bands.AddRange(new XRControl[] { ioChannelTitleBand, tableBand });

                    // if there are phone numbers associated to this channel
                    int detailBandLevel = 2;
                    // Levels are only taken by lists that are present, so the tables stay
                    // consecutive, for example no phones but some commands gives commands level 2
                    // and messages level 3.
                    if (value.Phones.Length > 0)
                    {
                        // create detail band
                        tableBandOptions = new TableBandOptions
                                                  {
                                                      Level = detailBandLevel++,
                                                      FormatOptions = KReport.SendRecvPhonesFormat,
                                                      Values = value.Phones
                                                  };
                        // Phones, when present, always take level 2 because detailBandLevel starts
                        // at 2.
                        Band tableBand2 = tableBandOptions.CreateBand(width);

                        // Every band is added to the channel's detail report, not to the report
                        // itself, so it prints inside that channel's section.
                        ioChannelReport.Bands.AddRange(new XRControl[] { tableBand2 });
                    }

                    // if there are commands listed in the channel
                    if (value.Commands.Length > 0)
                    {
                        // create detail band
                        tableBandOptions = new TableBandOptions
                                                  {
                                                      Level = detailBandLevel++,
                                                      FormatOptions = KReport.SendRecvCommandsFormat,
                                                      Values = value.Commands
                                                  };
                        // Commands come after phones, so their level is 2 or 3 depending on
                        // whether phones were added.
                        Band tableBand3 = tableBandOptions.CreateBand(width);

                        // Empty command lists add no band, so no empty table is printed.
                        ioChannelReport.Bands.AddRange(new XRControl[] { tableBand3 });
                    }

                    // if there are messages contained in the channel
                    if (value.Messages.Length > 0)
                    {
                        // create detail band
                        tableBandOptions = new TableBandOptions
                                                  {
                                                      Level = detailBandLevel,
                                                      FormatOptions = KReport.SendRecvMessagesFormat,
                                                      Values = value.Messages
                                                  };
                        // No increment here because messages are always the last table in the
                        // channel section.
                        Band tableBand4 = tableBandOptions.CreateBand(width);

                        // Messages print last in the channel section.
                        ioChannelReport.Bands.AddRange(new XRControl[] { tableBand4 });
                    }

                    // add detail report band to the global report
                    Bands.AddRange(new XRControl[] { ioChannelReport });
                }
            }
        }
    }    
}
