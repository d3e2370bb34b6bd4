/*
 * Builds the report cover as a single bordered table, placed one fifth of the page height from the
 * top. The first row always shows the project-name label. When the cover data is empty, a blank
 * row of the same height follows. Otherwise a photo row follows, but only if a photo path is set;
 * with neither, the table has only the name row.
 */
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using DevExpress.XtraReports.UI;
using System.Drawing;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    internal static class ReportCoverFactory
    {
        /// <summary>
        /// Create the cover page of the report
        /// </summary>
        /// <param name="reportRepository">The report repository</param>
        /// <param name="pageSetup">The pageSetup</param>
        /// <param name="width">The width</param>
        /// <param name="height">The height</param>
        /// <returns>The XRControls corresponding to the report</returns>
        internal static XRControl[] CreateControls(IReportRepository reportRepository, PageSetup pageSetup, float width, float height)
        {
            ReportCoverData cover = reportRepository.GetCoverData();

            // Used both as the table's vertical offset and as each row's height; a height of 1000
            // gives an offset of 200 and 200-high rows.
            float topMargin = height / 5.0F;

            XRTable table = new XRTable()
            {
                WidthF = width,
                LocationF = new PointF(0, topMargin),
                Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 5, 5),
                Borders = DevExpress.XtraPrinting.BorderSide.All
            };

            table.BeginInit();
            var projectNameRow = new DevExpress.XtraReports.UI.XRTableRow() { HeightF = topMargin };
            var projectNameCell = new DevExpress.XtraReports.UI.XRTableCell() { HeightF = topMargin };

            // When the cover is empty, only the project-name caption and colon are shown, even if
            // a name is set; a null or empty name gives the same text.
            string projectName = (cover.IsEmpty) ? (string.Format("{0}{1}", LocalizationResources.ProjectName, LocalizationResources.Colon))
                : string.Format("{0}{1}{2}", LocalizationResources.ProjectName, LocalizationResources.Colon,
                            (string.IsNullOrEmpty(cover.Name) ? string.Empty : cover.Name));
            var projectNameControl = new LabelOptions(projectName) { Alignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter, Font = ReportFont.Cover, WidthF = width, HeightF = topMargin, IsMultiline=true }.CreateControl();
            projectNameCell.Controls.Add(projectNameControl);

            projectNameRow.Cells.Add(projectNameCell);

            table.Rows.AddRange(new DevExpress.XtraReports.UI.XRTableRow[] { projectNameRow });

            if (cover.IsEmpty)
            {
                // Cover Empty, no tagets present in the project

                var coverEmptyRow = new DevExpress.XtraReports.UI.XRTableRow() { HeightF = topMargin };
                // This cell holds no controls, so the row shows only as an empty bordered area of
                // topMargin height.
                var coverEmptyCell = new DevExpress.XtraReports.UI.XRTableCell() { HeightF = topMargin, WidthF = width };

                
                coverEmptyRow.Cells.Add(coverEmptyCell);

                table.Rows.AddRange(new DevExpress.XtraReports.UI.XRTableRow[] { coverEmptyRow });
            }
            else if (!string.IsNullOrEmpty(cover.Photo))
            {
                // Display the customized image only if the content is not empty
                // Photo
                 
                var photoRow = new DevExpress.XtraReports.UI.XRTableRow() { HeightF = topMargin };
                var photoCell = new DevExpress.XtraReports.UI.XRTableCell() { WidthF = width, HeightF = topMargin };

                // The picture fills the full cell width and the topMargin height, with 5 of
                // padding on each side.
                var photo = ReportControl.Picture(cover.Photo, new ReportRect(0, 0, width, topMargin));
                photo.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 5, 5);
                photoCell.Controls.AddRange(new XRControl[] { photo });

                photoRow.Cells.Add(photoCell);

                table.Rows.AddRange(new DevExpress.XtraReports.UI.XRTableRow[] { photoRow });
            }
            table.EndInit();
                // Returns a one-element array holding just the table; the caller places it.
                return new XRControl[] { table };
        }
    }
}
