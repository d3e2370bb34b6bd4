/*
 * Extension methods that append titled sections and key/value tables to a SombReport. They build
 * each band through option objects and add it to the report's Bands collection, so sections appear
 * in call order. The titled variants return, through an out parameter, the control created for the
 * table of contents, and a caller can pass it as tocParent to nest later titles under it.
 */
using DevExpress.XtraReports.UI;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using System.Windows;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils
{
    public static class SombReportExtension
    {
        public static void AddTitle<T>(this T report, string title, int level, float width, bool addPageBreak, XRControl tocParent, out XRControl tocTitle) where T : SombReport
        {
            // The title is placed at top 1 with the given width; level and tocParent decide where
            // it sits in the table of contents.
            var titleParams = new TitleOptions(title, level, tocParent, true, true)
            {
                WidthF = width,
                TopF = 1
            };

            var concreteTitleParams = new TitleBandOptions(titleParams, addPageBreak);

            var titleBand = concreteTitleParams.CreateBand(out tocTitle);

            report.Bands.AddRange(new Band[] { titleBand });
        }

        public static void AddKeyValueTable<T>(this T report, float width, IEnumerable<KeyValueData> data) where T : SombReport
        {
             var valuesParams = new TableBandOptions
             {
                 Values = data,
                 FormatOptions = CellFormatOptions.KeyValueFormatOptions
             };

            var tableBand = valuesParams.CreateBand(width);

            report.Bands.AddRange(new Band[] { tableBand });
        }

        public static void AddKeyValueTable<T>(this T report, float width, IEnumerable<KeyValueData> data, string title, int titleLevel,  int bandLevel, XRControl tocParent, out XRControl tocTitle) where T : SombReport
        {
            var titleParams = new TitleOptions(title, titleLevel, tocParent, true, false)
            {
                TopF = 5,
                WidthF = width
            };

            var valuesParams = new TableBandOptions
            {
                Values = data,
                FormatOptions = CellFormatOptions.KeyValueFormatOptions
            };

            // Title and table are combined into one container with the title at top 5. The
            // container is then wrapped in a detail report band whose Level, bandLevel, orders it
            // among sibling detail bands.
            var container = ReportControl.BuildFrom(width, false, titleParams, valuesParams, null, out tocTitle);

            var detailBand = new SombDetailReportBand
            {
                Level = bandLevel
            };

            detailBand.Bands.AddRange(container);
            report.Bands.AddRange(new Band[] { detailBand });
        }

        public static void AddKeyValueTable<T>(this T report, float width, IEnumerable<KeyValueData> data, string title, int titleLevel, int bandLevel, XRControl tocParent) where T : SombReport
        {
            // Overload for callers that don't need the table-of-contents control; the out value is
            // discarded.
            XRControl dummy;
            report.AddKeyValueTable(width, data, title, titleLevel, bandLevel, tocParent, out dummy);
        }
    }
}
