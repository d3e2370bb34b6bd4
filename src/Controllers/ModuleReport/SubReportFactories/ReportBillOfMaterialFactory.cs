/*
 * Builds the bill-of-materials subreport for a controller project. The factory wraps a nested
 * report whose constructor reads the BOM data from the repository once, adds a title band, and
 * then appends up to four detail sections in a fixed order: controller, cartridges, bus couplers,
 * modules. A section is left out only when its list is null. Each section is a titled, bordered
 * table with one 135-high row per device; the row pairs a picture cell with a details cell of
 * label/value pairs, chosen by the device's runtime type. The module and bus coupler sections use
 * a nested band layout with a header that repeats on every page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using DevExpress.XtraReports.UI;
using System.Drawing.Printing;
using DevExpress.XtraPrinting;
using DevExpress.Utils;
using CommonResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    internal class ReportBillOfMaterialFactory : IReportFactory
    {
        /// <summary>
        /// Paper kind and orientation come from pageSetup and are set on the nested report after
        /// its constructor has built all bands; tocTitle is the title control created by that
        /// constructor, handed back to the caller.
        /// </summary>
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            ReportBillOfMaterialFactory.BillOfMaterialReport report = new ReportBillOfMaterialFactory.BillOfMaterialReport(reportRepository, width, level, tocParent, isFirstChild, out tocTitle){PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape};
            return new SombSubReport { ReportSource = report };
        }

        private class BillOfMaterialReport : SombReport
        {
            /// <summary>
            /// Order matters here: BomData must be loaded before any Section method runs, because
            /// each one dereferences it; tocTitle, set by CreateBand, is then passed to every
            /// section as the parent for its own table-of-contents entry.
            /// </summary>
            public BillOfMaterialReport(IReportRepository reportRepository, float width, int level, XRControl tocParent, bool isFirstChild, out XRControl tocTitle)
            {
                // Only the top margin is non-zero (10); left, right and bottom are 0.
                this.Margins = new System.Drawing.Printing.Margins(0, 0, 10, 0);
                this.Version = KReport.Version;
                ReadBomDataFromRepository(reportRepository);
                
                // Title section
                TitleOptions opt = new TitleOptions(ReportBillOfMaterialData.Title, level, tocParent, true, true);
                opt.WidthF = width;
                opt.TopF = 1;
                // The second argument is the negation of isFirstChild, so the title band is
                // configured differently when this subreport is not the first child.
                TitleBandOptions titleOpt = new TitleBandOptions(opt, !isFirstChild);
                Band titleBand = titleOpt.CreateBand(out tocTitle);
                this.Bands.AddRange(new Band[] { titleBand });

                // CPU section
                SombDetailReportBand cpuSection = SectionCpu(tocTitle, width);
                // A null section means its device list was null; bands are appended in the order
                // controller, cartridges, bus couplers, modules, whatever order the methods are
                // declared in.
                if (cpuSection != null)
                    this.Bands.AddRange(new Band[] { cpuSection });
                SombDetailReportBand catridgesSection = SectionCartridges(tocTitle, width);
                if (catridgesSection != null)
                    this.Bands.AddRange(new Band[] { catridgesSection });
                SombDetailReportBand busCouplersSection = SectionBusCouplers(tocTitle, width);
                if (busCouplersSection != null)
                    this.Bands.AddRange(new Band[] { busCouplersSection });
                SombDetailReportBand modulesSection = SectionModules(tocTitle, width);
                if (modulesSection != null)
                    this.Bands.AddRange(new Band[] { modulesSection });
            }

            #region Sections

            private SombDetailReportBand SectionCpu(XRControl toc, float width)
            {
                // Only a null list skips the section; an empty list still yields a title and a
                // table with no rows, and Count > 1 selects the plural title.
                if (BomData.Cpu == null)
                    return null;
                float titleHeight = 0;
                string title = ReportBillOfMaterialData.ControllerTitle(BomData.Cpu.Count > 1);
                // titleHeight goes in as 0 for the title's top and is overwritten through the out
                // parameter with the title's height, which then becomes the table's top; for
                // example, a 20-high title puts the table at top 20, directly beneath it.
                XRLabel titleControl = ReportControl.Title2(title, titleHeight, width, toc, out titleHeight, true, true);
                XRTable cpuTable = CreateSectionTable(titleHeight, width);
                cpuTable.BeginInit();
                foreach (ReportBillOfMaterialData.CpuData cpu in BomData.Cpu)
                    cpuTable.Rows.Add(CreateDeviceRow(cpu, width));
                cpuTable.EndInit();
                return CreateDetailReportBand(titleControl, cpuTable, width);
            }

            private SombDetailReportBand SectionCartridges(XRControl toc, float width)
            {
                // Same pattern as the controller section: null skips it, more than one cartridge
                // gives the plural title.
                if (BomData.Cartridges == null)
                    return null;
                float titleHeight = 0;
                string title = ReportBillOfMaterialData.CartridgeTitle(BomData.Cartridges.Count > 1);
                XRLabel titleControl = ReportControl.Title2(title, titleHeight, width, toc, out titleHeight, true, true);
                XRTable cartridgesTable = CreateSectionTable(titleHeight, width);
                cartridgesTable.BeginInit();
                foreach (ReportBillOfMaterialData.CartridgeData car in BomData.Cartridges)
                    cartridgesTable.Rows.Add(CreateDeviceRow(car, width));
                cartridgesTable.EndInit();
                return CreateDetailReportBand(titleControl, cartridgesTable, width);
            }

            private SombDetailReportBand SectionModules(XRControl toc, float width)
            {
                if (BomData.Modules == null)
                    return null;
                float titleHeight = 0;
                string title = ReportBillOfMaterialData.ModuleTitle(BomData.Modules.Count > 1);
                XRLabel titleControl = ReportControl.Title2(title, titleHeight, width, toc, out titleHeight, true, true);
                XRTable modulesTable = CreateSectionTable(titleHeight, width);
                modulesTable.BeginInit();
                foreach (ReportBillOfMaterialData.ModuleData mod in BomData.Modules)
                    modulesTable.Rows.Add(CreateDeviceRow(mod, width));
                modulesTable.EndInit();
                // Passing true selects the multi-page layout, whose header repeats on each page
                // the module table spans.
                return CreateDetailReportBand(titleControl, modulesTable, width, true);
            }

            private SombDetailReportBand SectionBusCouplers(XRControl toc, float width)
            {
                // Same pattern as the module section, including the multi-page layout for the
                // returned band.
                if (BomData.BusCouplers == null)
                    return null;
                float titleHeight = 0;
                string title = ReportBillOfMaterialData.BusCouplerTitle(BomData.BusCouplers.Count > 1);
                XRLabel titleControl = ReportControl.Title2(title, titleHeight, width, toc, out titleHeight, true, true);
                XRTable couplersTable = CreateSectionTable(titleHeight, width);
                couplersTable.BeginInit();
                foreach (ReportBillOfMaterialData.BusCouplerData bus in BomData.BusCouplers)
                    couplersTable.Rows.Add(CreateDeviceRow(bus, width));
                couplersTable.EndInit();
                return CreateDetailReportBand(titleControl, couplersTable, width, true);
            }

            #endregion Sections

            #region Device specific functions

            /// <summary>
            /// Every device row is fixed at 135 high; the image cell takes 155 of the width and the
            /// details cell the rest, so the two fill the section width (width 700 gives a 545-wide
            /// details cell).
            /// </summary>
            private static XRTableRow CreateDeviceRow(ReportBillOfMaterialData.DeviceData deviceData, float width)
            {
                XRTableRow row = new XRTableRow() { HeightF = 135 };

                row.Cells.AddRange(new XRTableCell[] {
                    CreateImageTableCell(deviceData, width, row.HeightF),
                    CreateDetailsTableCell(deviceData, width) });
                return row;
            }

            private static XRTableCell CreateImageTableCell(ReportBillOfMaterialData.DeviceData deviceData, float width, float height)
            {
                float iconWidth = 155F;
                // Index 0 holds the width and index 1 the height, the layout Column1Table expects.
                float[] column1Size = { iconWidth, height };
                XRTableCell cell = new XRTableCell()
                {
                    WidthF = iconWidth,
                    HeightF = 135,
                    Padding = new PaddingInfo(5, 5, 5, 5)
                };

                cell.Controls.Add(Column1Table(deviceData, column1Size));
                return cell;
            }

            /// <summary>
            /// Produces two rows, the picture at 98% of the height and a thin empty spacer row at
            /// 1.7%; with the 155 x 135 cell this gives a 132.3-high picture, 148.8 wide (96%),
            /// offset 3.1 from the left (2%), and a spacer about 2.3 high.
            /// </summary>
            private static XRTable Column1Table(ReportBillOfMaterialData.DeviceData deviceData, float[] columnSize)
            {
                float picturePaddingBottom = columnSize[1] * 0.017f; // 2.3 px when 135 height
                float pictureHeight = columnSize[1] * 0.98f;
                float pictureLeft = columnSize[0] * 0.02f;   // 4 px when 200 width
                float picturePaddingTop = columnSize[1] * 0.017f;  // 2.3 px when 135 height
                XRTable column1Table = new XRTable();
                column1Table.BeginInit();

                XRTableRow pictureRow = new XRTableRow() { WidthF = columnSize[0], HeightF = pictureHeight , Borders = BorderSide.None };
                XRTableCell pictureCell = new XRTableCell() { WidthF = columnSize[0], HeightF = pictureHeight, Borders = BorderSide.None };
                pictureCell.Controls.Add(
                    ReportControl.Picture(deviceData.ImagePath, new ReportRect(pictureLeft, picturePaddingTop, columnSize[0] * 0.96f, pictureHeight))
                );

                pictureRow.Cells.AddRange(new XRTableCell[] {
                    pictureCell
                });
                column1Table.Rows.Add(pictureRow);

                // This row holds only an empty cell and serves as bottom spacing under the
                // picture.
                XRTableRow textRow = new XRTableRow() { WidthF = columnSize[0], HeightF = picturePaddingBottom, Borders = BorderSide.None };
                XRTableCell textCell = new XRTableCell() { WidthF = columnSize[0], HeightF = picturePaddingBottom, Borders = BorderSide.None };

                textRow.Cells.AddRange(new XRTableCell[] {
                    textCell
                });
                column1Table.Rows.Add(textRow);

                column1Table.EndInit();

                return column1Table;
            }

            private static XRTableCell CreateDetailsTableCell(ReportBillOfMaterialData.DeviceData deviceData, float width)
            {
                // Must stay equal to the icon width in CreateImageTableCell so the two cells add
                // up to the full row width.
                float iconWidth = 155F;
                float detailsWidth = width - iconWidth;

                XRTableCell cell = new XRTableCell() { WidthF = detailsWidth, HeightF = 135 };
                cell.Controls.AddRange(new XRControl[] {
                    Column2Table(deviceData, detailsWidth)
                });

                return cell;
            }

            /// <summary>
            /// One alignment per column: the label column and the value column, both top-left.
            /// </summary>
            static DevExpress.XtraPrinting.TextAlignment[] Column2Alignments = new DevExpress.XtraPrinting.TextAlignment[] { TextAlignment.TopLeft, TextAlignment.TopLeft };

            /// <summary>
            /// The type checks run in the order controller, module, cartridge, bus coupler, and
            /// only the first matching branch adds rows; a device of none of these types yields an
            /// empty label/value table. Controllers show reference, description and power supply;
            /// modules show reference, description and power consumption, plus power supply when
            /// IsExpander and the Optional text as a label with an empty value when it is
            /// non-empty; cartridges and bus couplers show only reference and description.
            /// </summary>
            private static XRTable Column2Table(ReportBillOfMaterialData.DeviceData deviceData, float columnWidth)
            {
                List<string[]> columnData = new List<string[]>();
                var deviceCpu = deviceData as ReportBillOfMaterialData.CpuData;
                var deviceModule = deviceData as ReportBillOfMaterialData.ModuleData;
                var deviceCartridge = deviceData as ReportBillOfMaterialData.CartridgeData;
                var deviceBusCoupler = deviceData as ReportBillOfMaterialData.BusCouplerData;

                // Add content - cpu school book
                if( deviceCpu != null )
                {
                    columnData.AddRange(new string[][]{
                        new string[]{ CommonResources.LocalizationResources.Reference, deviceCpu.Reference },
                        new string[]{ CommonResources.LocalizationResources.Description, deviceCpu.Description },
                        new string[]{ CommonResources.LocalizationResources.BomPowerSupply, deviceCpu.PowerCapacity }
                    });
                }

                // Add content - module school book
                else if (deviceModule != null)
                {
                    columnData.AddRange(new string[][]{
                        new string[]{ CommonResources.LocalizationResources.Reference, deviceModule.Reference },
                        new string[]{ CommonResources.LocalizationResources.Description, deviceModule.Description },
                        new string[]{ CommonResources.LocalizationResources.BomPowerConsumption, deviceModule.PowerConsumption }
                    });
                    if (deviceModule.IsExpander)
                        columnData.Add(new string[] { CommonResources.LocalizationResources.BomPowerSupply, deviceModule.PowerCapacity });
                    if (!string.IsNullOrEmpty(deviceModule.Optional))
                        columnData.Add(new string[] { deviceModule.Optional, string.Empty });
                }

                // Add content - catridge school book
                else if (deviceCartridge != null)
                {
                    columnData.AddRange(new string[][]{
                        new string[]{ CommonResources.LocalizationResources.Reference, deviceCartridge.Reference },
                        new string[]{ CommonResources.LocalizationResources.Description, deviceCartridge.Description },
                    });
                }

                // Add content - bus coupler school book
                else if (deviceBusCoupler != null)
                {
                    columnData.AddRange(new string[][]{
                        new string[]{ CommonResources.LocalizationResources.Reference, deviceBusCoupler.Reference },
                        new string[]{ CommonResources.LocalizationResources.Description, deviceBusCoupler.Description }
                    });
                }

                // Transform List<string[]> to string[][]
                float tableWidth = columnWidth * 0.98f;
                // The label column is fixed at 250 and the value column takes what remains of 98%
                // of the width; with columnWidth 545 the table is 534.1 wide, the value column
                // 284.1, and the padding (1%) 5.45.
                float[] columnsSizes = { 250F, tableWidth - 250F };
                float tableHeight = 0;
                float tablePadding = columnWidth * 0.01f;

                // tableHeight goes in as 0 for the top and is overwritten through the out
                // parameter; only the returned table is used.
                return ReportControl.TableWithColHeader(columnData.ToArray(), columnsSizes, Column2Alignments, BorderSide.None, tablePadding, tableHeight, columnWidth, out tableHeight);
            }

            #endregion Device specific functions

            /// <summary>
            /// Set once by the constructor and read by every Section method afterwards.
            /// </summary>
            private ReportBillOfMaterialData BomData { get; set; }

            private void ReadBomDataFromRepository(IReportRepository reportRepository)
            {
                this.BomData = reportRepository.GetBomData();
            }

            /// <summary>
            /// top places the table directly under the section title; all four sides get a 1-wide
            /// border.
            /// </summary>
            private static XRTable CreateSectionTable(float top, float width)
            {
                return new XRTable()
                {
                    WidthF = width,
                    Borders = BorderSide.All,
                    BorderWidth = 1F,
                    LocationFloat = new DevExpress.Utils.PointFloat(0, top),
                    Padding = new PaddingInfo(1, 1, 1, 1)
                };
            }

            /// <summary>
            /// The outer band is cleared so it holds only the bands added here. With
            /// isAccrossPages, the title and table sit in a detail band inside an inner detail
            /// report whose group header repeats on every page. The header holds a near-zero-height
            /// borderless label and is preceded by a tiny top band. Otherwise the title and table
            /// go into a single plain detail band.
            /// </summary>
            private SombDetailReportBand CreateDetailReportBand(XRLabel title, XRTable table, float width, bool isAccrossPages=false)
            {
                SombDetailReportBand subReport = new SombDetailReportBand();
                subReport.Bands.Clear();
                if (isAccrossPages)
                {
                    SombDetailBand topBand = new SombDetailBand() { HeightF = 0.05F };
                    SombDetailReportBand innerSubReport = new SombDetailReportBand() { HeightF = 0.05F };
                    innerSubReport.Bands.Clear();
                    
                    GroupHeaderBand innerSubReportGroupHeader = new GroupHeaderBand()
                    {
                        HeightF = 0.025F, // One pixel
                        RepeatEveryPage = true, // It will be repeated on each page
                        WidthF = width,
                    };
                    // The handler cancels only the header's first printing, so it appears on the
                    // following pages but not above the section's opening title.
                    innerSubReportGroupHeader.BeforePrint += GroupBandBeforePrint;
                    innerSubReportGroupHeader.Controls.AddRange(new XRControl[]{
                        new XRLabel() {
                            LeftF = 0,
                            TopF = 0,
                            WidthF = width - 0.25F,
                            HeightF = 0.05F,
                            BorderWidth = 1,
                            Borders = BorderSide.None
                            }
                    });

                    SombDetailBand detailBand = new SombDetailBand()
                    {
                        HeightF = 0.015F
                    };
                    detailBand.Controls.AddRange(new XRControl[] { title, table });

                    innerSubReport.Bands.AddRange(new Band[]{
                        innerSubReportGroupHeader,
                        detailBand
                    });

                    subReport.Bands.AddRange(new Band[]{
                        topBand,
                        innerSubReport
                    });
                }
                else
                {
                    SombDetailBand detailBand = new SombDetailBand();
                    detailBand.Controls.AddRange(new XRControl[] { title, table });
                    subReport.Bands.AddRange(new Band[] { 
                        detailBand
                    });
                }
                return subReport;
            }

            /// <summary>
            /// Cancels printing of the band once and then detaches itself from that band, so later
            /// repeats of the header print normally; a sender that is not a GroupHeaderBand is
            /// ignored.
            /// </summary>
            private static void GroupBandBeforePrint(object sender, PrintEventArgs e)
            {
                GroupHeaderBand band = sender as GroupHeaderBand;
                if (band == null)
                    return;
                e.Cancel = true;
                band.BeforePrint -= GroupBandBeforePrint;
            }
        }
    }
}
