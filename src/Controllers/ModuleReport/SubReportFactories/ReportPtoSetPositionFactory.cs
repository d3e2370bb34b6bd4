/*
 * Builds the PTO set-position section of the report. Create reads the set-position collection from
 * the repository and returns no section when it has no rows. Otherwise it passes a one-row
 * allocation table and the rows themselves to SetPositionPtoReport. That report stacks a title
 * band, the allocation table, a summary table of all rows, and then one detail band per row, each
 * holding an address title and a table for that row alone. The section title control comes back
 * through tocTitle, and each per-row address title is parented on it.
 */
using System.Globalization;
using System.Linq;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using CommonResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    /// <summary>The ReportPtoSetPositionFactory class.</summary>
    internal class ReportPtoSetPositionFactory : IReportFactory
    {
        #region IReport Members

        /// <summary>The create.</summary>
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
            // The collection is disposed when this block ends, so everything the report needs is
            // read from it inside the block.
            using (ReportPtoSetPositionCollection data = reportRepository.GetPtoSetPositionData())
            {
                var tableListDatas = data.ToValues().ToArray();
                // With no rows the method returns null and a null tocTitle, so no title or
                // allocation table appears for an empty PTO section, and callers must accept a
                // null sub-report.
                if (tableListDatas.Length == 0)
                {
                    tocTitle = null;
                    return null;
                }

                // A single key/value row with the allocated count. The invariant culture keeps the
                // number's text the same whatever the UI locale is.
                var properties = new[]
                                     {
                                         new KeyValueData(
                                             CommonResources.LocalizationResources.Allocated,
                                             data.Allocated.ToString(CultureInfo.InvariantCulture))
                                     };

                // The constructor assigns tocTitle, so the out value is set on this path as well
                // as on the empty path above.
                var report = new SetPositionPtoReport(tocParent, width, level, properties, tableListDatas, out tocTitle)
                {
                    PaperKind = pageSetup.PaperKind,
                    Landscape = pageSetup.IsLandscape
                };

                return new SombSubReport { ReportSource = report };
            }
        }
        #endregion

        /// <summary>The set position pto report.</summary>
        private class SetPositionPtoReport : SombReport
        {
            #region Constructors

            /// <summary>Initializes a new instance of the <see cref="SetPositionPtoReport"/> class.</summary>
            /// <param name="tocParent">The toc parent.</param>
            /// <param name="width">The width.</param>
            /// <param name="level">The level.</param>
            /// <param name="properties">The properties.</param>
            /// <param name="values">The values.</param>
            /// <param name="tocTitle">The toc title.</param>
            internal SetPositionPtoReport(XRControl tocParent, float width, int level, System.Collections.Generic.IEnumerable<TableListData> properties, TableListData[] values, out XRControl tocTitle)
            {
                TitleBandOptions title = new TitleBandOptions(new TitleOptions(CommonResources.LocalizationResources.lblSetPositionPto, level, tocParent) { WidthF = width });
                Bands.AddRange(new[] { title.CreateBand(out tocTitle) });

                TableBandOptions propertyTable = new TableBandOptions { Level = 1, FormatOptions = CellFormatOptions.KeyValueFormatOptions, Values = properties };
                TableBandOptions valueTitle = new TableBandOptions { Level = 2, FormatOptions = KReport.PTOFormat, Values = values };

                Bands.AddRange(new Band[]
                                   {
                                       propertyTable.CreateBand(width),
                                       valueTitle.CreateBand(width),
                                   });

                // The counter is pre-incremented, so per-row detail bands take levels 4, 5, 6 and
                // so on, after the level 1 and 2 tables. For example, three rows get levels 4, 5
                // and 6.
                var tmpLevel = 3;
                // Cast throws if any value is not a ReportPtoSetPosition. Create passes the
                // collection's ToValues output here.
                foreach (var model in values.Cast<ReportPtoSetPosition>())
                {
                    // The address heading sits one level below the section title and is parented
                    // on tocTitle, so it nests under that title.
                    TitleBandOptions ptoAddressTitle = new TitleBandOptions(new TitleOptions(model.Address, level + 1, tocTitle) { WidthF = width, BookmarkText = string.Empty });

                    // The address title's own control is not used afterwards.
                    XRControl tmpControl;
                    Band ptoAddressTitleBand = ptoAddressTitle.CreateBand(out tmpControl);
                    // The table holds only the current row, in the set-position layout rather than
                    // the summary layout used above.
                    SombDetailReportBand setPositionTable = new TableBandOptions { FormatOptions = KReport.SetPositionPtoFormat, Values = new[] { model } }.CreateBand(width);

                    var detailSetPosition = new SombDetailReportBand { Level = ++tmpLevel };
                    detailSetPosition.Bands.AddRange(new Band[]
                                                     {
                                                         ptoAddressTitleBand,
                                                         setPositionTable
                                                     });

                    Bands.AddRange(new Band[] { detailSetPosition });
                }
            }
            #endregion
        }
    }
}
