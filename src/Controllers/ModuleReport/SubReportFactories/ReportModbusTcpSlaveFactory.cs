/*
 * Builds the Modbus TCP slave or IO scanner section of a printed controller report with DevExpress
 * XtraReports. The factory resolves a controller from the given entity and returns null when there
 * is no Modbus slave configuration or nothing to show. Otherwise it wraps a nested report in a
 * SombSubReport that uses the page's paper size and orientation. The nested report's constructor
 * does all the layout: a title band, an optional key/value settings table and an optional
 * remote-servers table whose columns depend on IsIoScanner. For IO scanners it also adds one
 * detail band per remote server, holding that server's settings, init request and channel tables.
 * The table-of-contents title control of the main title flows back to the caller through the out
 * parameters.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;

using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
using CommonResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    /// <summary>
    /// Implements both Create overloads of IReportFactory2; only the overload that receives a
    /// BaseEntity can produce a section.
    /// </summary>
    class ReportModbusTcpSlaveFactory : IReportFactory2
    {
        /// <summary>
        /// Without an entity there is no controller to read, so this overload always yields no
        /// subreport and no TOC title.
        /// </summary>
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            tocTitle = null;
            return null;
        }

        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, BaseEntity baseEntity, out XRControl tocTitle)
        {
            // A null device means the entity maps to no device, and the section is skipped.
            DeviceObject device = EntityHelper.GetDeviceObjectFromBaseEntity(baseEntity);

            if(device == null)
            {
                tocTitle = null;
                return null;
            }

            ControllerBaseObject controllerBaseObject = device as ControllerBaseObject;
            // The section is skipped when the device is not a controller, lacks Ethernet or Modbus
            // slave configuration, or has the server disabled and zero devices. It is built when
            // either the server is enabled or at least one device exists.
            if(controllerBaseObject == null || controllerBaseObject.EthernetConfiguration == null || controllerBaseObject.EthernetConfiguration.ModbusTcpSlave == null || (controllerBaseObject.EthernetConfiguration.ModbusTcpSlave.ModbusServerEnabled == false && controllerBaseObject.EthernetConfiguration.ModbusTcpSlave.Devices.Count == 0))
            {
                tocTitle = null;
                return null;
            }

            // The nested report sets tocTitle through its out parameter, so the caller receives
            // the TOC entry of the section title.
            ReportModbusTcpSlaveReport report = new ReportModbusTcpSlaveReport(reportRepository, controllerBaseObject.EthernetConfiguration.ModbusTcpSlave, width, tocParent, out tocTitle, level);
            // Paper kind and orientation are copied from the page setup so that the nested report
            // lays out on the same page format as its parent.
            report.PaperKind = pageSetup.PaperKind;
            report.Landscape = pageSetup.IsLandscape;
            report.KeepTogether = true;

            // The built report is only reachable through ReportSource, so the wrapper is what the
            // caller inserts into the parent report.
            SombSubReport subReport2 = new SombSubReport();
            subReport2.ReportSource = report;
            return subReport2;
        }

        class ReportModbusTcpSlaveReport : SombReport
        {
            /// <summary>
            /// Builds every band in the constructor. The level parameter sets the title depth, and
            /// nested titles use level + 1 and level + 2.
            /// </summary>
            internal ReportModbusTcpSlaveReport(IReportRepository repository, ModbusEntity entity, float width, XRControl tocParent, out XRControl tocTitle, int level = 1 )
            {
                // Retrieve data
                ReportModbusTcpSlaveData modbusTcpSlaveData = repository.GetModbusTcpSlave(entity);
                // IO scanners get their own tree name as the section title; plain slaves use the
                // generic Modbus name.
                string titleModbus = entity.IsIoScanner ? CommonResources.LocalizationResources.TreeItemNameModbusIoScanner : CommonResources.LocalizationResources.TreeItemNameModbus;

                TitleOptions titleModbusOptions = new TitleOptions(titleModbus, level, tocParent) { WidthF = width };
                TitleBandOptions titleModbusBandOptions = new TitleBandOptions(titleModbusOptions);

                // Load Title
                XRControl currentTocTitle;
                // CreateBand returns the title band and, through its out parameter, the control
                // that becomes the section's TOC entry.
                Band titleModbusBand = titleModbusBandOptions.CreateBand(out currentTocTitle);
                tocTitle = currentTocTitle;
                // Marks the title band so that it stays with the detail report bands that follow
                // it.
                if (titleModbusBand is SombDetailBand)
                {
                    (titleModbusBand as SombDetailBand).KeepTogetherWithDetailReports = true;
                }

                Bands.AddRange(new[] { titleModbusBand });

                // The key/value settings table appears only when the server is enabled, so a
                // disabled server with devices shows just the title and the devices.
                if(entity.ModbusServerEnabled)
                {
                    TableBandOptions tableBandOptions;
                    SombDetailReportBand table;

                    tableBandOptions = new TableBandOptions { Level = 1, Values = modbusTcpSlaveData.ToValues(), FormatOptions = CellFormatOptions.KeyValueFormatOptions };
                    table = tableBandOptions.CreateBand(width);
                    Bands.AddRange(new Band[] { table });
                }

                // The remote-servers table is built only when the entity has at least one device.
                if (entity.Devices.Count > 0)
                {
                // Remote servers

                    string titleRemoteServers = entity.IsIoScanner ? CommonResources.LocalizationResources.TreeItemNameModbusIoScanner : CommonResources.LocalizationResources.RemoteServerTable;
                    // The subtitle sits one level below the section title and keeps its text as
                    // given instead of title-casing it. For IO scanners it reuses the IO scanner
                    // name; otherwise it uses the remote server table label.
                    TitleOptions titleRemoteServersOptions = new TitleOptions(titleRemoteServers, level + 1, tocParent, useTitleCase: false) {

                        WidthF = width
                    };

                    // Each entry pairs a PropertyName with a header and a width, and columns
                    // appear in list order. DeviceId has a fixed width of 40, and Name uses
                    // WidthPercent instead of a fixed width.
                    List<CellFormatOptions> formatCellBuilder = new List<CellFormatOptions>()
                    {
                        new CellFormatOptions()
                                {
                                    Alignment = TextAlignment.MiddleLeft,
                                    Font = ReportFont.TableContent,
                                    Width = 40,
                                    PropertyName = @"DeviceId",
                                    Header = CommonResources.LocalizationResources.headerFBComId
                                },
                        new CellFormatOptions()
                                {
                                    Alignment = TextAlignment.MiddleLeft,
                                    Font = ReportFont.TableContent,
                                    WidthPercent = 1,
                                    PropertyName = @"Name",
                                    Header = CommonResources.LocalizationResources.headerName
                                }
                   };

                    // Every later column uses this width. IO scanners have nine such columns,
                    // giving 40 + 9 × 60 = 580 fixed units. Plain slaves have five, giving 40 + 5
                    // × 70 = 390.
                    float width2 = entity.IsIoScanner ? 60 : 70;

                    // Adding Address here makes it the third column, right after Name, for IO
                    // scanners only.
                    if (entity.IsIoScanner)
                    {
                        formatCellBuilder.Add(new CellFormatOptions()
                        {
                            Alignment = TextAlignment.MiddleLeft,
                            Font = ReportFont.TableContent,
                            Width = width2,
                            PropertyName = "Address",
                            Header = CommonResources.LocalizationResources.headerAddress
                        });
                    }

                    // DeviceTypeName, Index, SlaveAddress and ResponseTime are added for both
                    // modes.
                    formatCellBuilder.Add(new CellFormatOptions()
                                {
                                    Alignment = TextAlignment.MiddleLeft,
                                    Font = ReportFont.TableContent,
                                    Width = width2,
                                    PropertyName = @"DeviceTypeName",
                                    Header = CommonResources.LocalizationResources.headerType
                                });

                        formatCellBuilder.Add(
                        new CellFormatOptions()
                                {
                                    Alignment = TextAlignment.MiddleLeft,
                                    Font = ReportFont.TableContent,
                                    Width = width2,
                                    PropertyName = @"Index",
                                    Header = CommonResources.LocalizationResources.Index
                                });

                        formatCellBuilder.Add(
                        new CellFormatOptions()
                                {
                                    Alignment = TextAlignment.MiddleLeft,
                                    Font = ReportFont.TableContent,
                                    Width = width2,
                                    PropertyName = @"SlaveAddress",
                                    Header = CommonResources.LocalizationResources.IPAddress
                                });

                        formatCellBuilder.Add(
                        new CellFormatOptions()
                                {
                                    Alignment = TextAlignment.MiddleLeft,
                                    Font = ReportFont.TableContent,
                                    Width = width2,
                                    PropertyName = @"ResponseTime",
                                    Header = CommonResources.LocalizationResources.labelResponseTime
                                });

                    // These three IO-scanner-only columns go between ResponseTime and
                    // ChannelUnitId.
                    if (entity.IsIoScanner)
                    {
                        formatCellBuilder.Add(
                        new CellFormatOptions()
                                {
                                    Alignment = TextAlignment.MiddleLeft,
                                    Font = ReportFont.TableContent,
                                    Width = width2,
                                    PropertyName = "ResetVariable",
                                    Header = CommonResources.LocalizationResources.headerResetVariable
                                });

                        formatCellBuilder.Add(
                        new CellFormatOptions()
                                {
                                    Alignment = TextAlignment.MiddleLeft,
                                    Font = ReportFont.TableContent,
                                    Width = width2,
                                    PropertyName = "Scanned",
                                    Header = CommonResources.LocalizationResources.headerIsScanned
                                });

                        formatCellBuilder.Add(
                        new CellFormatOptions()
                        {
                            Alignment = TextAlignment.MiddleLeft,
                            Font = ReportFont.TableContent,
                            Width = width2,
                            PropertyName = "InitRequestUnitId",
                            Header = CommonResources.LocalizationResources.InitRequestUnitID
                        });
                    }

                        // ChannelUnitId is added last in both modes, so it is always the final
                        // column.
                        formatCellBuilder.Add(
                        new CellFormatOptions()
                        {
                            Alignment = TextAlignment.MiddleLeft,
                            Font = ReportFont.TableContent,
                            Width = width2,
                            PropertyName = "ChannelUnitId",
                            Header = CommonResources.LocalizationResources.ChannelsUnitID
                        });

                        // Rows come from the data's remote server values; formatCellBuilder
                        // decides which properties appear and in what order.
                        TableBandOptions tableRemoteServersBandOptions = new TableBandOptions
                        {
                            Values = modbusTcpSlaveData.RemoteServersValues(),
                            FormatOptions = formatCellBuilder
                        };

                        XRControl currentTocTitleRemoteServers;
                        // BuildFrom combines the subtitle and the table into one band array at the
                        // given width.
                        Band[] titleRemoteServersBand = ReportControl.BuildFrom(width, false, titleRemoteServersOptions, tableRemoteServersBandOptions, null, out currentTocTitleRemoteServers);

                        // Wrapping the bands in a level-2 detail report band nests the
                        // remote-servers block under the section title. The height of 1 leaves the
                        // size to the inner bands.
                        SombDetailReportBand serversBand = new SombDetailReportBand { Height = 1, Level = 2 };
                        serversBand.Bands.AddRange(titleRemoteServersBand);

                        Bands.AddRange(new Band[] { serversBand });
                }
                // Remote Devices

                if (entity.IsIoScanner)
                {
                    // lvl is pre-incremented for each server, so successive server bands get
                    // increasing levels. With level = 1, the first server's band is Level 4 and
                    // the second's is Level 5.
                    int lvl = level + 2;
                    // One key/value format list is shared by the settings tables of all servers.
                    List<CellFormatOptions> kvfb = CellFormatOptions.KeyValueFormatOptions;

                    // This loop runs for IO scanners whenever the data lists remote servers. It is
                    // not gated by the Devices.Count check above.
                    foreach (ReportModbusRemoteServerData remoteServer in modbusTcpSlaveData.RemoteServers)
                    {

                        // The title is the device-id format string filled with this server's
                        // DeviceId. It is given a null TOC parent, unlike the section and subtitle
                        // titles.
                        TitleOptions titleRemoteDevices = new TitleOptions(string.Format(@CommonResources.LocalizationResources.compareDeviceIdFormat, remoteServer.DeviceId), level + 2, null, useTitleCase: false) { WidthF = width };

                        // Each server's own key/value settings are the first table in its band.
                        TableBandOptions tableRemoteDevicesBandOptions = new TableBandOptions { Values = remoteServer.ToValues(false), FormatOptions = kvfb };

                        SombDetailReportBand serverDevicesBand = new SombDetailReportBand { Height = 1, Level = ++lvl };

                        XRControl currentTocTitleRemoteDevices;
                        serverDevicesBand.Bands.AddRange(ReportControl.BuildFrom(width, false, titleRemoteDevices, tableRemoteDevicesBandOptions, null, out currentTocTitleRemoteDevices));

                        // Build table options for InitRequest
                        TableBandOptions tableIoInitBandOptions = new TableBandOptions { Level = level + 3, FormatOptions = KReport.IoScannerInitRequestFormat, Values = remoteServer.IoScannerInitRequestData };
                        // BuildFrom is given the same title options as the settings table, and its
                        // bands are appended to the same server band.
                        serverDevicesBand.Bands.AddRange(ReportControl.BuildFrom(width, false, titleRemoteDevices, tableIoInitBandOptions, null, out currentTocTitleRemoteDevices));

                        // Build table options for Channels
                        TableBandOptions tableChannelBandOptions = new TableBandOptions { Level = level + 3, FormatOptions = KReport.IoScannerChannelFormat, Values = remoteServer.IoScannerChannelData };
                        serverDevicesBand.Bands.AddRange(ReportControl.BuildFrom(width, false, titleRemoteDevices, tableChannelBandOptions, null, out currentTocTitleRemoteDevices));

                        // One detail band per remote server is appended, in the order the data
                        // enumerates the servers.
                        Bands.AddRange(new Band[] { serverDevicesBand });
                    }
                }
            }
        }
    }
}
