/*
 * Builds the page header from the repository's header data and places it at the page setup's top
 * offset. Without a logo, a single full-width cell holds stacked name, address and contact labels.
 * With a logo, a 20% cell holding the picture comes before an 80% label cell. maxHeight starts at
 * the top offset and grows by the label height plus one text line; empty header data returns null
 * and leaves maxHeight at the top offset.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraReports.UI;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    internal static class ReportHeaderFactory
    {
        /// <summary>
        /// Callers must handle a null result, which is returned when the header data is empty;
        /// maxHeight is still set in that case.
        /// </summary>
        internal static XRControl[] CreateControls(IReportRepository reportRepository, PageSetup pageSetup, float width, out float maxHeight)
        {
            var reportHeaderData = reportRepository.GetHeaderData();

            var topF = (float)pageSetup.Top;

            // Assigned before the empty check, so even with no header the caller learns where
            // content may start.
            maxHeight = topF;

            if (reportHeaderData.IsEmpty)
            {
                return null;
            }

            float labelHeight;

            XRTable headerTable;

            // The logo is given as a string; a null or empty value selects the text-only layout.
            if (string.IsNullOrEmpty(reportHeaderData.Logo))
            {
                var labelControls = CreateLabels(reportHeaderData, width, out labelHeight);

                headerTable = new XRTable
                {
                    WidthF = width,
                    TopF = topF,
                    Borders = BorderSide.Bottom,
                    ParentStyleUsing = { UseBorders = false },
                    HeightF = labelHeight
                };

                headerTable.BeginInit();

                var headerRow = new XRTableRow();
                headerTable.Rows.Add(headerRow);

                var headerCell = new XRTableCell
                {
                    WidthF = width
                };
                headerCell.Controls.AddRange(labelControls);

                headerRow.Cells.Add(headerCell);

                headerTable.EndInit();
            }
            else
            {
                // Labels take 80% of the width and the logo takes 20%: a width of 500 gives 400
                // for labels and 100 for the logo cell.
                var labelWidth = width * 80 / 100;

                var labelControls = CreateLabels(reportHeaderData, labelWidth, out labelHeight);

                headerTable = new XRTable
                                  {
                                      TopF = topF,
                                      WidthF = width,
                                      HeightF = labelHeight,
                                      Borders = BorderSide.Bottom
                                  };

                headerTable.BeginInit();

                var headerRow = new XRTableRow();
                headerTable.Rows.Add(headerRow);

                #region Logo cell 20% 

                var logoCellWidth = width * 20 / 100;
                // The logo cell height follows the label block height, so the picture scales with
                // the amount of header text.
                var logoCellHeightF = labelHeight;

                // The picture is inset by 2% on each side and sized at 96% of the cell: a 100 by
                // 60 cell places it at (2, 1.2) with a size of 96 by 57.6.
                var logoLeftF = logoCellWidth * 0.02f;
                var logoTopF = logoCellHeightF * 0.02f;
                var logoWidthF = logoCellWidth * 0.96f;
                var logoHeightF = logoCellHeightF * 0.96f;
                var logoRect = new ReportRect(logoLeftF, logoTopF, logoWidthF, logoHeightF);

                var logoPictureBox = ReportControl.Picture(reportHeaderData.Logo, logoRect);

                var logoCell = new XRTableCell
                {
                    WidthF = logoCellWidth,
                    HeightF = logoCellHeightF
                };
 
                logoCell.Controls.AddRange(new XRControl[] { logoPictureBox });

                #endregion

                var labelCell = new XRTableCell
                {
                    WidthF = labelWidth,
                    HeightF = logoCellHeightF
                };

                labelCell.Controls.AddRange(labelControls);

                headerRow.Cells.AddRange(new[] { logoCell, labelCell });

                headerTable.EndInit();
            }

            // For example, with a top offset of 30 and a label height of 50, maxHeight becomes 80
            // plus one line of the header/footer font.
            maxHeight += labelHeight + TextFormatter.CalculateHeightOfLines(ReportFont.HeaderFooter, 1, GraphicsUnit.Pixel);

            return new XRControl[] {headerTable};
        }

        /// <summary>
        /// Stacks the name, the address joined with ", " and the contact details joined with " - ".
        /// The height is read from the layout builder after UpdateControlsLayout has positioned the
        /// controls.
        /// </summary>
        private static XRControl[] CreateLabels(ReportHeaderData data, float width, out float height)
        {
            var name = new LabelBuilder(FormatName(data), string.Empty, 0, width, TextAlignment.MiddleLeft, ReportFont.HeaderFooter, Color.Black, BorderSide.None);
            var address = new LabelBuilder(FormatAddress(data), ", ", 0, width, TextAlignment.MiddleLeft, ReportFont.HeaderFooter, Color.Black, BorderSide.None);
            var communicate = new LabelBuilder(FormatCommunicate(data), " - ", 0, width, TextAlignment.MiddleLeft, ReportFont.HeaderFooter, Color.Black, BorderSide.None);

            var builders = new[]{name, address, communicate};

            var layoutBuilder = new VerticalFlowLayoutBuilder(builders);

            var controls = layoutBuilder.UpdateControlsLayout().ToArray();
            height = layoutBuilder.HeightF;

            return controls;
        }

        /// <summary>
        /// Always returns exactly one element, an empty string when there is no name, so the name
        /// line is always built even when the address and contact lines are empty.
        /// </summary>
        private static string[] FormatName(ReportHeaderData data)
        {
            var resultHashSet = new HashSet<string>
            {
                string.IsNullOrEmpty(data.Name) ? string.Empty : data.Name
            };

            return resultHashSet.ToArray();
        }

        /// <summary>
        /// Empty address fields are skipped, and a value repeated across fields appears only once.
        /// </summary>
        private static string[] FormatAddress(ReportHeaderData data)
        {
            var resultHashSet = new HashSet<string>();

            if (!string.IsNullOrEmpty(data.Street))
            {
                resultHashSet.Add(data.Street);
            }

            if (!string.IsNullOrEmpty(data.ZipCode))
            {
                resultHashSet.Add(data.ZipCode);
            }

            if (!string.IsNullOrEmpty(data.City))
            {
                resultHashSet.Add(data.City);
            }

            if (!string.IsNullOrEmpty(data.State))
            {
                resultHashSet.Add(data.State);
            }

            if (!string.IsNullOrEmpty(data.Country))
            {
                resultHashSet.Add(data.Country);
            }

            return resultHashSet.ToArray();

        }

        /// <summary>
        /// The header's contact line uses only the phone number and website; empty values are
        /// dropped, and identical values appear once.
        /// </summary>
        private static string[] FormatCommunicate(ReportHeaderData data)
        {
            var resultHashSet = new HashSet<string>();

            if (!string.IsNullOrEmpty(data.PhoneNumber))
            {
                resultHashSet.Add(data.PhoneNumber);
            }

            if (!string.IsNullOrEmpty(data.WebSite))
            {
                resultHashSet.Add(data.WebSite);
            }

            return resultHashSet.ToArray();
        }
    }
}
