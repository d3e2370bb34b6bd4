/*
 * Builds the page footer: an optional red error banner above a one-row table with a top border.
 * The left cell (60% of the width) stacks author, address and contact lines, and the right cell
 * (40%) stacks an optional project name, the print date and the page number as current/total. Each
 * column is laid out by a vertical flow builder that reports its height. CreateControls returns
 * the banner and table in that order and, through maxHeight, the total height the caller needs for
 * the footer band.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraReports.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Drawing;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    internal static class ReportFooterFactory
    {
        /// <summary>
        /// Returns one control, or two when the error banner is shown, and sets maxHeight to the
        /// table height plus the banner height plus one header/footer text line.
        /// </summary>
        internal static XRControl[] CreateControls(IReportRepository reportRepository, PageSetup pageSetup, float width,
            out float maxHeight)
        {
            var reportFooterData = reportRepository.GetFooterData();

            XRControl errorLabel = null;

            if (reportFooterData.ShowErrorMessage)
            {
                // The banner text is upper-cased using the current culture and spans the full
                // width.
                var labelOption = new LabelOptions(LocalizationResources.InErrorStatus.ToUpper(CultureInfo.CurrentCulture))
                {
                    Alignment = TextAlignment.MiddleCenter,
                    Font = ReportFont.TableContent,
                    TopF = 1,
                    WidthF = width,
                    ForeColor = DXColor.Red
                };

                errorLabel = labelOption.CreateControl();
            }

            // The footer is split 60/40 between the two columns: for a width of 500, the left cell
            // gets 300 and the right cell gets 200.
            var widthLeft = width * 0.6f;

            float heightLeft;
            var leftControls = CreateLeftLabels(reportFooterData, widthLeft, out heightLeft);

            var widthRight = width * 0.4f;

            float heightRight;
            var rightControls = CreateRightLabels(reportFooterData, widthRight, out heightRight);

            // The table takes the taller column's height so that neither column is clipped: a left
            // height of 45 and a right height of 60 gives 60.
            maxHeight = Math.Max(heightLeft, heightRight);

            var footerTable = new XRTable
            {
                Top = errorLabel == null ? 1 : errorLabel.Height,
                Borders = BorderSide.Top,
                WidthF = width,
                HeightF = maxHeight,
                ParentStyleUsing = { UseBorders = false }
            };

            // Table layout is suspended while the row and cells are added and is applied at
            // EndInit.
            footerTable.BeginInit();

            var leftTableCell = new XRTableCell
            {
                WidthF = widthLeft
            };

            leftTableCell.Controls.AddRange(leftControls);

            var rightTableCell = new XRTableCell
            {
                WidthF = widthRight
            };

            rightTableCell.Controls.AddRange(rightControls);

            var footerRow = new XRTableRow();
            footerRow.Cells.AddRange(new[] {leftTableCell, rightTableCell});
            footerTable.Rows.Add(footerRow);

            footerTable.EndInit();

            // The returned height adds the banner and one extra text line to the column height: a
            // column of 60 with a banner of 20 yields 80 plus one line of the header/footer font.
            maxHeight += errorLabel == null ? 0 : errorLabel.HeightF;
            maxHeight += TextFormatter.CalculateHeightOfLines(ReportFont.HeaderFooter, 1, GraphicsUnit.Pixel);

            return errorLabel == null
                ? new XRControl[] { footerTable }
                : new[] { errorLabel, footerTable };
        }

        #region Left labels

        /// <summary>
        /// Stacks three labels: author parts joined with ", ", address parts joined with ", ", and
        /// contact parts joined with " - ". The height is read from the layout builder only after
        /// UpdateControlsLayout has run.
        /// </summary>
        private static XRControl[] CreateLeftLabels(ReportFooterData data, float width, out float heightLeft)
        {
            var font = ReportFont.HeaderFooter;
            var foreColor = Color.Black;
            const BorderSide borders = BorderSide.None;
            var alignment = TextAlignment.MiddleLeft;

            var authorLabel = new LabelBuilder(GetAuthorStrings(data), ", ", 0, width, alignment, font, foreColor, borders);
            var addressLabel = new LabelBuilder(GetAddressStrings(data), ", ", 0, width, alignment, font, foreColor, borders);
            var communicationLabel = new LabelBuilder(GetCommunicateStrings(data), " - ", 0, width, alignment, font, foreColor, borders);

            var builders = new[] { authorLabel, addressLabel, communicationLabel };

            var layoutBuilder = new VerticalFlowLayoutBuilder(builders);

            var controls = layoutBuilder.UpdateControlsLayout().ToArray();
            heightLeft = layoutBuilder.HeightF;

            return controls;
        }

        /// <summary>
        /// Empty name parts are skipped, and the set keeps identical first and last names from
        /// being shown twice; with neither set, the result is empty.
        /// </summary>
        private static string[] GetAuthorStrings(ReportFooterData data)
        {
            var authorHashSet = new HashSet<string>();

            if (!string.IsNullOrEmpty(data.FirstName))
            {
                authorHashSet.Add(data.FirstName);
            }

            if (!string.IsNullOrEmpty(data.LastName))
            {
                authorHashSet.Add(data.LastName);
            }
            return authorHashSet.ToArray();
        }

        /// <summary>
        /// The same rules apply to the address: empty parts are dropped, and a value repeated
        /// across fields (for example a city equal to the state) appears once.
        /// </summary>
        private static string[] GetAddressStrings(ReportFooterData data)
        {
            var addressHashSet = new HashSet<string>();

            if (!string.IsNullOrEmpty(data.Street))
            {
                addressHashSet.Add(data.Street);
            }

            if (!string.IsNullOrEmpty(data.ZipCode))
            {
                addressHashSet.Add(data.ZipCode);
            }

            if (!string.IsNullOrEmpty(data.City))
            {
                addressHashSet.Add(data.City);
            }

            if (!string.IsNullOrEmpty(data.State))
            {
                addressHashSet.Add(data.State);
            }

            if (!string.IsNullOrEmpty(data.Country))
            {
                addressHashSet.Add(data.Country);
            }
            return addressHashSet.ToArray();
        }

        /// <summary>
        /// A phone number equal to the cell number, or any other repeated contact value, is added
        /// only once; empty values are left out.
        /// </summary>
        private static string[] GetCommunicateStrings(ReportFooterData data)
        {
            var phoneFormat = GetFormatPhone(data);
            var cellFormat = GetFormatCell(data);
            var emailFormat = GetFormatEmail(data);

            var communicationSet = new HashSet<string>();

            if (!string.IsNullOrEmpty(phoneFormat))
            {
                communicationSet.Add(phoneFormat);
            }

            if (!string.IsNullOrEmpty(cellFormat))
            {
                communicationSet.Add(cellFormat);
            }

            if (!string.IsNullOrEmpty(emailFormat))
            {
                communicationSet.Add(emailFormat);
            }
            return communicationSet.ToArray();
        }

        /// <summary>
        /// Null becomes an empty string, so the caller's IsNullOrEmpty check treats missing and
        /// empty values the same way.
        /// </summary>
        private static string GetFormatPhone(ReportFooterData data)
        {
            var phone = string.IsNullOrEmpty(data.PhoneNumber) ? string.Empty : data.PhoneNumber;

            return phone;
        }

        private static string GetFormatCell(ReportFooterData data)
        {
            var cell = string.IsNullOrEmpty(data.CellNumber) ? string.Empty : data.CellNumber;

            return cell;
        }

        private static string GetFormatEmail(ReportFooterData data)
        {
            var email = string.IsNullOrEmpty(data.Email) ? string.Empty : data.Email;

            return email;
        }

        #endregion

        #region Right Labels

        /// <summary>
        /// The right column has three lines when a project name is set and two otherwise, all
        /// right-aligned in the table content font.
        /// </summary>
        private static XRControl[] CreateRightLabels(ReportFooterData data, float width, out float heightRight)
        {
            LabelBuilder projectNameLabel = null;

            var projectNameString = GetProjectName(data);

            if (!string.IsNullOrEmpty(projectNameString))
            {
                projectNameLabel = new LabelBuilder(
                    new[] {projectNameString},
                    string.Empty,
                    0,
                    width,
                    TextAlignment.MiddleRight,
                    ReportFont.TableContent,
                    Color.Black,
                    BorderSide.None);
            }

            // Shows the date and time of printing, formatted with the report's date format
            // resource.
            var printDateLabel = new XRPageInfo
            {
                WidthF = width,
                HeightF = ReportFont.TableContent.Height,
                PageInfo = PageInfo.DateTime,
                Borders = BorderSide.None,
                Font = ReportFont.TableContent,
                TextAlignment = TextAlignment.MiddleRight,
                Padding = new PaddingInfo(2, 2, 0, 0, 100f),
                Format = ReportResources.ReportFormatDate
            };

            var printDateBuilder = new XRControlBuilder(printDateLabel);

            // Shows the current page and the total page count, numbered from 1, for example "3/7".
            var pageInfoLabel = new XRPageInfo
            {
                WidthF = width,
                HeightF = ReportFont.TableContent.Height,
                PageInfo = PageInfo.NumberOfTotal,
                Borders = BorderSide.None,
                Font = ReportFont.TableContent,
                TextAlignment = TextAlignment.MiddleRight,
                Padding = new PaddingInfo(2, 2, 0, 0, 100f),
                Format = "{0}/{1}",
                StartPageNumber = 1
            };

            var pageInfoBuilder = new XRControlBuilder(pageInfoLabel);

            // Builders are stacked top to bottom in array order, so the project name appears above
            // the date and the page number.
            var builders = projectNameLabel != null
                ? new AbstractXrControlBuilder[] { projectNameLabel, printDateBuilder, pageInfoBuilder }
                : new AbstractXrControlBuilder[] { printDateBuilder, pageInfoBuilder };

            var layoutBuilder = new VerticalFlowLayoutBuilder(builders);

            var controls = layoutBuilder.UpdateControlsLayout().ToArray();
            heightRight = layoutBuilder.HeightF;

            return controls;
        }

        /// <summary>
        /// Returns the localized label and the name as "label: name", or an empty string when there
        /// is no project name, which tells CreateRightLabels to omit that line.
        /// </summary>
        private static string GetProjectName(ReportFooterData data)
        {
            if (!string.IsNullOrEmpty(data.ProjectName))
            {
                return string.Format("{0}: {1}", LocalizationResources.ProjectName, data.ProjectName);
            }
            return string.Empty;
        }

        #endregion
    }
}
