/*
 * Builds the pulse generator section for one device. The factory turns the entity into a
 * DeviceObject and stops with null when the device has no PulseTrainOutputs. PulseGeneratorReport
 * then fetches one row per pulse generator and shows them in a summary table (configured, address,
 * type) under a titled repeater. After that it appends one detail block for each row whose PtoType
 * is not PTO. Only the summary title is returned as the TOC entry; detail titles get no tocParent.
 */
using System.Linq;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
  /// <summary>
  /// This factory creates the subreport for the pulse generators of a deviceObject
  /// </summary>
  public class ReportPulseGeneratorFactory : IReportFactory2, IReportFactory
  {
    /// <summary>
    /// The overload without an entity never produces content and always returns null with a null
    /// tocTitle; the entity-aware overload below builds the report.
    /// </summary>
    public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
    {
      tocTitle = null;
      return null;
    }

    public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent,
                                float width, float height, int level, bool isFirstChild, BaseEntity baseEntity, out XRControl tocTitle)
    {
      // The device is taken from the entity passed by the caller, so one report is built per
      // device.
      DeviceObject deviceObject = EntityHelper.GetDeviceObjectFromBaseEntity(baseEntity);
      // The order of these checks matters: deviceObject is tested before PulseTrainOutputs is
      // read, and PulseTrainOutputs before Count. An empty list gives no section at all.
      if (deviceObject == null || deviceObject.PulseTrainOutputs == null || deviceObject.PulseTrainOutputs.Count == 0)
      {
        tocTitle = null;
        return null;
      }

      // KeepTogether is set on the whole sub-report and also on the repeaters inside it.
      var report = new PulseGeneratorReport(reportRepository, deviceObject, width, tocParent, out tocTitle, level)
                                {
                                  PaperKind = pageSetup.PaperKind,
                                  Landscape = pageSetup.IsLandscape,
                                  KeepTogether = true
                                };
      return new SombSubReport { ReportSource = report };
    }

    private class PulseGeneratorReport : SombReport
    {
      internal PulseGeneratorReport(IReportRepository repository, DeviceObject deviceObject, float width,
                                    XRControl tocParent, out XRControl tocTitle, int level = 1)
      {

        // The repository may return null. In that case the constructor stops with tocTitle null
        // and no bands, and Create still wraps the empty report.
        var reportPulseGeneratorDataCollection = repository.GetPulseGeneratorData(deviceObject);
        if (reportPulseGeneratorDataCollection == null)
        {
          tocTitle = null;
          return;
        }
        SombDetailBand detail = new SombDetailBand();
        // The repeater holds the title band and the summary table, so KeepTogether keeps them on
        // one page.
        SombDetailReportBand repeater = new SombDetailReportBand { KeepTogether = true };
        // This title is created with tocParent, unlike the detail titles, so it is the one entry
        // returned to the caller for the table of contents.
        TitleBandOptions titleBandOptions = new TitleBandOptions(LocalizationResources.PulseGenerators, level, tocParent, true, false, true);

        // If there are some PTO Object
        const int columnWidth = 120;
        // The Address column is widened when any row is a PTO. For example, with three rows of
        // which one is a PTO it is 200; with no PTO rows it is 120.
        const int columnWidthWithMark = 200;
        float addressColumnWidth = reportPulseGeneratorDataCollection.Any(p=>p.PtoType == PtoTypeEnum.PTO)?columnWidthWithMark: columnWidth;
        TableBandOptions tableBandOptions = new TableBandOptions
                                              {
                                                Level = level,
                                                Values = reportPulseGeneratorDataCollection,
                                                FormatOptions = new System.Collections.Generic.List<CellFormatOptions>
                                                                  {
                                                                    new CellFormatOptions
                                                                      {
                                                                        // The first column has a fixed width of 70, with
                                                                        // centred text, and shows the IsConfigured value.
                                                                        Header = LocalizationResources.headerConfigured,
                                                                        Alignment = TextAlignment.MiddleCenter,
                                                                        PropertyName = "IsConfigured",
                                                                        Width = 70F
                                                                      },
                                                                    new CellFormatOptions
                                                                      {
                                                                        Header = LocalizationResources.Address,
                                                                        PropertyName = "Address",
                                                                        Width = addressColumnWidth
                                                                      },
                                                                    new CellFormatOptions
                                                                      {
                                                                        Header = LocalizationResources.Type,
                                                                        PropertyName = "Type",
                                                                        WidthPercent = 1F
                                                                      }
                                                                  }
                                              };


        // The offset argument is 0 here and 10 for the per-generator tables. The out tocTitle set
        // by this call is the one handed back to the factory.
        var titleReportBand = ReportControl.TableBand(0, width, tableBandOptions,  titleBandOptions, out tocTitle);
        repeater.Bands.AddRange(titleReportBand);

        // Bands print in the order they are added: the empty detail band, then the summary
        // repeater, then each per-generator block appended by the loop below.
        Bands.AddRange(new Band[] { detail, repeater });


        // Detail blocks follow the same order as the summary rows.
        foreach (var reportPulseGeneratorData in reportPulseGeneratorDataCollection)
        {
          // Rows whose PtoType is PTO get only their summary line. Every other row gets a detail
          // block one level deeper (level + 1).
          if (reportPulseGeneratorData.PtoType != PtoTypeEnum.PTO)
          {
            var pulseDetailReportBand = GetPulseDetailReportBand(reportPulseGeneratorData, level + 1, width);
            if (pulseDetailReportBand != null)
            {
              Bands.AddRange(new Band[] { pulseDetailReportBand });
            }
          }
        }

      }

      /// <summary>
      /// Builds one generator's detail block: a title with its Address over a key/value table of
      /// its general properties, then an inputs table and an outputs table, each added only when
      /// its list has entries. The block has no tocParent, and the local tocTitle is overwritten
      /// and then dropped, so nothing here enters the table of contents.
      /// </summary>
      private SombDetailReportBand GetPulseDetailReportBand(ReportPulseGeneratorData pulseGeneratorData, int level, float width)
      {
        SombDetailReportBand repeater = new SombDetailReportBand { KeepTogether = true };
        XRControl tocTitle;
        TitleBandOptions generalTitle = new TitleBandOptions(pulseGeneratorData.Address, level, null, false, false, false);
        TableBandOptions generalTable = new TableBandOptions { Level = level, Values = pulseGeneratorData.GetGeneralProperties(), FormatOptions = CellFormatOptions.KeyValueFormatOptions };
        // Offset 10 here, against 0 for the input and output tables that follow inside the same
        // repeater.
        var detailReportBandes = ReportControl.TableBand(10, width, generalTable,  generalTitle, out tocTitle);
        repeater.Bands.AddRange(detailReportBandes);

        // Inputs and Outputs must not be null, because Count is read without a null check.
        if (pulseGeneratorData.Inputs.Count > 0)
        {
          // The title text is empty; the column headers label the table instead.
          TitleBandOptions inputTitle = new TitleBandOptions("", level, null, true, false, true);
          TableBandOptions inputTable = new TableBandOptions
                                          {
                                            Level = level,
                                            Values = pulseGeneratorData.Inputs,
                                            FormatOptions = new System.Collections.Generic.List<CellFormatOptions>
                                                              {
                                                                new CellFormatOptions
                                                                  {
                                                                    // The Name column has no header and uses the header
                                                                    // font, so each name reads as a row label. The
                                                                    // widths 0.3 + 0.4 + 0.3 add up to the full width.
                                                                    Font = ReportFont.TableHeader,
                                                                    PropertyName = "Name",
                                                                    WidthPercent = 0.3F
                                                                  },
                                                                new CellFormatOptions
                                                                  {
                                                                    Header = LocalizationResources.lblInput,
                                                                    PropertyName = "Address",
                                                                    WidthPercent = 0.4F
                                                                  },
                                                                new CellFormatOptions
                                                                  {
                                                                    Header = LocalizationResources.Type,
                                                                    PropertyName = "Type",
                                                                    WidthPercent = 0.3F
                                                                  }
                                                              }
                                          };
          var titleInputBand = ReportControl.TableBand(0, width, inputTable, inputTitle, out tocTitle);
          repeater.Bands.AddRange(titleInputBand);
        }

        if (pulseGeneratorData.Outputs.Count > 0)
        {
          TitleBandOptions outputTitle = new TitleBandOptions("", level, null, true, false, true);
          TableBandOptions outputTable = new TableBandOptions
                                           {
                                             Level = level,
                                             Values = pulseGeneratorData.Outputs,
                                             FormatOptions = new System.Collections.Generic.List<CellFormatOptions>
                                                               {
                                                                 new CellFormatOptions
                                                                   {
                                                                     // As for inputs, but with two columns: 0.3 + 0.7
                                                                     // fill the full width.
                                                                     Font = ReportFont.TableHeader,
                                                                     PropertyName = "Name",
                                                                     WidthPercent = 0.3F
                                                                   },
                                                                 new CellFormatOptions
                                                                   {
                                                                     Header = LocalizationResources.lblOutput,
                                                                     PropertyName = "Address",
                                                                     WidthPercent = 0.7F
                                                                   }
                                                               }
                                           };
          var titleOutputBand = ReportControl.TableBand(0, width, outputTable, outputTitle, out tocTitle);
          repeater.Bands.AddRange(titleOutputBand);
        }
        return repeater;
      }
    }
  }
}
