/*
 * Builds the PTO power sub-report. It reads the PTO power collection from the repository and
 * flattens it into table rows. If there are no rows it returns null and no TOC title, so the
 * section is left out. Otherwise it puts a title band, a one-row "Allocated" key/value table and
 * the rows table into a report that follows the page setup.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
  internal class ReportPtoPowerFactory : IReportFactory
  {
    public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level,bool isFirstChild, out XRControl tocTitle)
    {
      // The collection is disposed when this block ends, after its rows and its Allocated value
      // have been copied out.
      using (ReportPtoPowerCollection ptoPowerCollection = reportRepository.GetPtoPowerData())
      {
        // ToArray copies the rows before the collection is disposed, and gives the emptiness check
        // a Length to test.
        TableListData[] dataSource = (ptoPowerCollection as ReportBasePlcObjectCollection).ToValues().ToArray();
        // With no rows there is no sub-report: the caller gets null and a null tocTitle.
        if (dataSource.Length == 0)
        {
          tocTitle = null;
          return null;
        }
        // The collection's Allocated value becomes a single key/value row, formatted with the
        // invariant culture so the text does not depend on the machine's regional settings.
        TableListData[] keyValueDatas ={ new KeyValueData(LocalizationResources.Allocated, (ptoPowerCollection as ReportBasePlcObjectCollection).Allocated.ToString(CultureInfo.InvariantCulture)) };
        var report = new PowerPtoReport(tocParent, width, level, keyValueDatas, dataSource, out tocTitle)
        {
          PaperKind = pageSetup.PaperKind,
          Landscape = pageSetup.IsLandscape
        };
        return new SombSubReport { ReportSource = report };
      }
    }

    private class PowerPtoReport : SombReport
    {
      internal PowerPtoReport(XRControl tocParent, float width, int level, IEnumerable<TableListData> properties, TableListData[] values, out XRControl tocTitle)
      {
        // The title is registered under tocParent, and its control comes back through tocTitle so
        // the caller can nest later entries under it.
        TitleOptions titleOptions = new TitleOptions(LocalizationResources.lblPowerPto, level, tocParent, true, false) { WidthF = width };
        TitleBandOptions titleBandOptions = new TitleBandOptions(titleOptions, false);
        Band titleBand = titleBandOptions.CreateBand(out tocTitle);
        Bands.AddRange(new Band[] { titleBand });

        // The allocated summary table at Level 1 comes first, and the PTO rows table at Level 2
        // follows it.
        TableBandOptions detailBandOptions = new TableBandOptions { Level = 1, FormatOptions = CellFormatOptions.KeyValueFormatOptions, Values = properties };
        SombDetailReportBand detailBand = detailBandOptions.CreateBand(width);
        TableBandOptions detailBand1Options = new TableBandOptions { Level = 2, FormatOptions = KReport.PTOFormat, Values = values };
        SombDetailReportBand detailBand1 = detailBand1Options.CreateBand(width);
        Bands.AddRange(new Band[] { detailBand, detailBand1 });
      }
    }
  }
}
