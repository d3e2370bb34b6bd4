using System.Collections.Generic;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using CommonResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    /// <summary>The ReportSerialLineFactory class.</summary>
    public class ReportSerialLineFactory : IReportFactory2, IReportFactory
    {
        /// <summary>The create method.</summary>
        /// <param name="reportRepository">The report repository.</param>
        /// <param name="pageSetup">The page setup.</param>
        /// <param name="subReport">The sub report.</param>
        /// <param name="tocParent">The toc parent.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="level">The level.</param>
        /// <param name="isFirstChild">The is first child.</param>
        /// <param name="tocTitle">The toc title.</param>
        /// <returns>
        /// The <see cref="SombSubReport"/>.
        /// </returns>
        public SombSubReport Create(
            IReportRepository reportRepository,
            PageSetup pageSetup,
            SubReport subReport,
            XRControl tocParent,
            float width,
            float height,
            int level,
            bool isFirstChild,
            out XRControl tocTitle)
        {
            // This overload never yields a section, so serial line output depends on the overload
            // below being called with the entity.
            tocTitle = null;
            return null;
        }

        /// <summary>The create method.</summary>
        /// <param name="reportRepository">The report repository.</param>
        /// <param name="pageSetup">The page setup.</param>
        /// <param name="subReport">The sub report.</param>
        /// <param name="tocParent">The toc parent.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="level">The level.</param>
        /// <param name="isFirstChild">The is first child.</param>
        /// <param name="baseEntity">The base entity.</param>
        /// <param name="tocTitle">The toc title.</param>
        /// <returns>
        /// The <see cref="SombSubReport"/>.
        /// </returns>
        public SombSubReport Create(
            IReportRepository reportRepository,
            PageSetup pageSetup,
            SubReport subReport,
            XRControl tocParent,
            float width,
            float height,
            int level,
            bool isFirstChild,
            BaseEntity baseEntity,
            out XRControl tocTitle)
        {
            tocTitle = null;
            // Stays null when neither serial line is configured, which makes the method return
            // null further down.
            SerialLineReport serialLines = null;
            // The as-cast yields null for entities that are not a PlcEntity, so this block is
            // skipped for them.
            var plcEntity = baseEntity as PlcEntity;
            if (plcEntity != null && plcEntity.SerialLineConfiguration != null)
            {
                //// add main SL
                var serialLineTitle = string.Format(CommonResources.LocalizationResources.TreeItemNameSerialLine, 1);
                ReportSerialLineData serialLineData = reportRepository.GetSerialLineData(plcEntity.SerialLineConfiguration);
                serialLines = new SerialLineReport(serialLineData, serialLineTitle, width, level, tocParent, out tocTitle)
                                  {
                                      PaperKind = pageSetup.PaperKind,
                                      Landscape = pageSetup.IsLandscape,
                                      KeepTogether = true
                                  };
            }

            // The additional line is looked up on the device object derived from the entity,
            // separately from the PlcEntity cast. An entity with only an additional line therefore
            // still gets a section, with that line as its root, titled with number 2.
            DeviceObject model = EntityHelper.GetDeviceObjectFromBaseEntity(baseEntity);
            var controller = model as ControllerBaseObject;
            if (controller != null && controller.AdditionalSerialLineConfiguration != null)
            {
                //// add additional SL
                var serialLineTitle = string.Format(CommonResources.LocalizationResources.TreeItemNameSerialLine, 2);
                ReportSerialLineData serialLine2Data = reportRepository.GetSerialLineData(controller.AdditionalSerialLineConfiguration);
                // Without a main line, the second line becomes the report root and its title
                // becomes tocTitle. Otherwise it is appended, and tocTitle stays the main line's
                // title.
                if (serialLines == null)
                {
                    //// we havent any ... so make a new with tocTitle
                    serialLines = new SerialLineReport(serialLine2Data, serialLineTitle, width, level, tocParent, out tocTitle)
                                      {
                                          PaperKind = pageSetup.PaperKind,
                                          Landscape = pageSetup.IsLandscape,
                                          KeepTogether = true
                                      };
                }
                else
                {
                    // This value is never read, and AddSerialLine sets it to null anyway.
                    XRControl tocCtrl;
                    serialLines.AddSerialLine(serialLine2Data, serialLineTitle, width, level, tocParent, out tocCtrl);
                }
            }

            // Reached with null only when neither the main nor the additional serial line
            // configuration is present.
            if (serialLines == null)
            {
                return null;
            }

            return new SombSubReport { ReportSource = serialLines };
        }

        /// <summary>The serial line report.</summary>
        private class SerialLineReport : SombReport
        {
            /// <summary>Initializes a new instance of the <see cref="SerialLineReport"/> class.</summary>
            /// <param name="data">The data.</param>
            /// <param name="title">The title.</param>
            /// <param name="width">The width.</param>
            /// <param name="level">The level.</param>
            /// <param name="tocParent">The toc parent.</param>
            /// <param name="tocTitle">The toc title.</param>
            internal SerialLineReport(ReportSerialLineData data, string title, float width, int level, XRControl tocParent, out XRControl tocTitle)
            {
                // The first line's bands go directly into the report, so its title is a top-level
                // band of this report.
                Band[] bands = SerialLineBands(data, title, width, level, tocParent, out tocTitle);
                Bands.AddRange(bands);
            }

            /// <summary>The add serial lines.</summary>
            /// <param name="data">The data.</param>
            /// <param name="title">The title.</param>
            /// <param name="width">The width.</param>
            /// <param name="level">The level.</param>
            /// <param name="tocParent">The toc parent.</param>
            /// <param name="tocTitle">The toc title.</param>
            internal void AddSerialLine(ReportSerialLineData data, string title, float width, int level, XRControl tocParent, out XRControl tocTitle)
            {
                //// put it into a detailReportband for having individual titles for each serial line
                Band[] bands = SerialLineBands(data, title, width, level, tocParent, out tocTitle);
                // The title control built by SerialLineBands is dropped and the caller receives
                // null. A line added this way gives the caller no control to nest entries under.
                tocTitle = null;
                // Picks a detail level one above the highest existing one so the appended line
                // follows the bands already present. The title band is not a SombDetailReportBand
                // and is skipped by the as-cast. For example, a root line without an IO scanner
                // has detail bands at levels 1 and 2, so the new band gets level 3.
                int nextLevel = 1;
                foreach (Band existingBand in Bands)
                {
                    var existingDetail = existingBand as SombDetailReportBand;
                    if (existingDetail != null && existingDetail.Level >= nextLevel)
                    {
                        nextLevel = existingDetail.Level + 1;
                    }
                }

                // Wrapping all of this line's bands in one detail band keeps its title and groups
                // together as a unit after the first line.
                var serialLineBand = new SombDetailReportBand { WidthF = width, Height = 1, Level = nextLevel };
                serialLineBand.Bands.AddRange(bands);

                Bands.AddRange(new Band[] { serialLineBand });
            }

            #region Private Methods

            /// <summary>The serial line bands.</summary>
            /// <param name="data">The data.</param>
            /// <param name="title">The title.</param>
            /// <param name="width">The width.</param>
            /// <param name="level">The level.</param>
            /// <param name="tocParent">The toc parent.</param>
            /// <param name="tocTitle">The toc title.</param>
            /// <returns>The <see cref="Band"/> array.</returns>
            private static Band[] SerialLineBands(ReportSerialLineData data, string title, float width, int level, XRControl tocParent, out XRControl tocTitle)
            {
                // Bands are collected in output order: the line title, the physical group, the
                // protocol group, then any IO scanner bands.
                var serialLineBands = new List<Band>();

                XRControl tmpControl;
                // The counter numbers the detail bands of this list 1, 2, 3 and so on,
                // independently of level, which sets heading depth. For example, physical is 1,
                // protocol is 2, the device list is 3 and the devices are 4 onward.
                int tmpLevel = 0;

                var serialLineTitleOptions = new TitleOptions(title, level, tocParent) { WidthF = width };
                var serialLineTitleBandOptions = new TitleBandOptions(serialLineTitleOptions);
                // Only this title control is returned as tocTitle. The sub-group titles below are
                // built with a null parent, and their controls go to tmpControl, which is
                // overwritten each time and not read.
                Band serialLineTitle = serialLineTitleBandOptions.CreateBand(out tocTitle);

                // One key/value layout is shared by the physical, protocol and per-device settings
                // tables.
                List<CellFormatOptions> formatOptions = CellFormatOptions.KeyValueFormatOptions;
                // Group headings sit one level below the line title. Device headings further down
                // sit two levels below it.
                var groupPhysicalTitleOptions = new TitleOptions(CommonResources.LocalizationResources.headerSerialLinePhysicalSettings, level + 1, null, false, true) { WidthF = width };
                var groupPhysicalTableOptions = new TableBandOptions { Values = data.ToPhysicalSettingsValues(false), FormatOptions = formatOptions };

                Band[] groupPhysical = ReportControl.BuildFrom(width, false, groupPhysicalTitleOptions, groupPhysicalTableOptions, null, out tmpControl);

                var serialLineDetailReportBandPhysical = new SombDetailReportBand { Height = 1, Level = ++tmpLevel };
                serialLineDetailReportBandPhysical.Bands.AddRange(groupPhysical);

                var groupProtocolTitleOptions = new TitleOptions(CommonResources.LocalizationResources.headerSerialLineProtocolSettings, level + 1, null, false, true) { WidthF = width };
                var groupProtocolTableOptions = new TableBandOptions { Values = data.ToProtocolSettingsValues(), FormatOptions = formatOptions };

                Band[] groupProtocol = ReportControl.BuildFrom(width, false, groupProtocolTitleOptions, groupProtocolTableOptions, null, out tmpControl);

                var serialLineDetailReportBandProtocol = new SombDetailReportBand { Height = 1, Level = ++tmpLevel };
                serialLineDetailReportBandProtocol.Bands.AddRange(groupProtocol);

                serialLineBands.Add(serialLineTitle);
                serialLineBands.Add(serialLineDetailReportBandPhysical);
                serialLineBands.Add(serialLineDetailReportBandProtocol);

                // The IO scanner bands are added only when the protocol settings are
                // IoScannerProtocolSettingsData. For any other protocol the result has exactly
                // three bands.
                var ioScannerData = data.ProtocolSettings as ReportSerialLineData.IoScannerProtocolSettingsData;
                if (ioScannerData != null)
                {
                    var ioScannerListTitleOptions = new TitleOptions(CommonResources.LocalizationResources.TreeItemNameSerialLineIoScanner, level + 1, null, false) { WidthF = width };
                    var ioScannerListTableOptions = new TableBandOptions { Values = ioScannerData.IoScannerDeviceData, FormatOptions = KReport.IoScannerDeviceListFormat };

                    Band[] ioScannerList = ReportControl.BuildFrom(width, false, ioScannerListTitleOptions, ioScannerListTableOptions, null, out tmpControl);

                    var ioScannerListDetailReportBand = new SombDetailReportBand { Height = 1, Level = ++tmpLevel };
                    ioScannerListDetailReportBand.Bands.AddRange(ioScannerList);
                    serialLineBands.Add(ioScannerListDetailReportBand);

                    // Each slave device gets one detail band holding three BuildFrom results: its
                    // settings table, its init requests and its channels. The same device title
                    // options are passed to all three calls.
                    foreach (ReportSerialLineData.IoScannerDeviceData ioScannerDeviceData in ioScannerData.IoScannerDeviceData)
                    {
                        //// for each slave device
                        var ioScannerDeviceTitleOptions = new TitleOptions(string.Format(CommonResources.LocalizationResources.compareDeviceIdFormat, ioScannerDeviceData.DeviceId), level + 2, null, false) { WidthF = width };
                        // ToValues is called with false here, as ToPhysicalSettingsValues is
                        // above.
                        var ioScannerDeviceTableOptions = new TableBandOptions { Values = ioScannerDeviceData.ToValues(false), FormatOptions = formatOptions };

                        //// deviceId

                        var ioScannerDeviceDetailReportBand = new SombDetailReportBand { Height = 1, Level = ++tmpLevel };
                        ioScannerDeviceDetailReportBand.Bands.AddRange(ReportControl.BuildFrom(width, false, ioScannerDeviceTitleOptions, ioScannerDeviceTableOptions, null, out tmpControl));

                        //// Init requests
                        var ioScannerDeviceInitRequestTableOptions = new TableBandOptions { Level = level + 3, FormatOptions = KReport.IoScannerInitRequestFormat, Values = ioScannerDeviceData.IoScannerInitRequestData };

                        // The init request and channel tables set Level to level + 3, one below
                        // the device heading at level + 2.
                        ioScannerDeviceDetailReportBand.Bands.AddRange(ReportControl.BuildFrom(width, false, ioScannerDeviceTitleOptions, ioScannerDeviceInitRequestTableOptions, null, out tmpControl));

                        //// channels
                        var ioScannerDeviceChannelTableOptions = new TableBandOptions { Level = level + 3, FormatOptions = KReport.IoScannerChannelFormat, Values = ioScannerDeviceData.IoScannerChannelData };

                        ioScannerDeviceDetailReportBand.Bands.AddRange(ReportControl.BuildFrom(width, false, ioScannerDeviceTitleOptions, ioScannerDeviceChannelTableOptions, null, out tmpControl));
                        // Each device band is appended after the device list band, so devices
                        // appear in the order of IoScannerDeviceData.
                        serialLineBands.Add(ioScannerDeviceDetailReportBand);
                    }
                }

                // For example, an IO scanner with two devices yields six bands: the title,
                // physical, protocol, the device list and two device bands, with detail levels 1
                // to 5.
                return serialLineBands.ToArray();
            }
            #endregion
        }
    }
}
