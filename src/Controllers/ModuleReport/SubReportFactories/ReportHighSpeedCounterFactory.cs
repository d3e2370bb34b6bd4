/*
 * Builds the high-speed counter section of a device report as a DevExpress subreport. The
 * entity-aware Create resolves a device object from the given entity and returns null when it has
 * no counters. Otherwise it wraps a nested HighSpeedCounterReport in a SombSubReport that uses the
 * page setup's paper kind and orientation. The nested report reads counter rows from the
 * repository and lays out a summary table of every row. It then appends a detail band for each
 * counter whose type is not Empty, holding a general-properties table and optional threshold,
 * input and output tables. The table-of-contents title comes only from the summary table.
 */
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using System.Collections.Generic;
using CommonResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources;


namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    public class ReportHighSpeedCounterFactory : IReportFactory2, IReportFactory
    {
        /// <summary>
        /// This overload has no entity to resolve a device from, so it always yields no subreport
        /// and a null tocTitle; output comes only through the overload below.
        /// </summary>
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport,
            XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            tocTitle = null;
            return null;
        }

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
            var deviceObject = EntityHelper.GetDeviceObjectFromBaseEntity(baseEntity);

            // A missing device, a null counter list or an empty one all give null for both the
            // subreport and tocTitle, so callers must handle a null result.
            if (deviceObject == null || deviceObject.HighSpeedCounters == null || deviceObject.HighSpeedCounters.Count == 0)
            {
                tocTitle = null;
                return null;
            }

            // tocTitle is passed straight through to the nested report's constructor, which fills
            // it from the summary table it builds.
            var hscReport = new HighSpeedCounterReport(reportRepository, deviceObject, width, tocParent, out tocTitle, level: level)
            {
                PaperKind = pageSetup.PaperKind,
                Landscape = pageSetup.IsLandscape,
                KeepTogether = true
            };

            var subreport = new SombSubReport { ReportSource = hscReport };

            return subreport;
        }

        /// <summary>
        /// The whole layout is assembled in the constructor, so the bands are complete as soon as
        /// the instance exists.
        /// </summary>
        private class HighSpeedCounterReport : SombReport
        {
            internal HighSpeedCounterReport(IReportRepository repository, DeviceObject deviceObject, float width, 
                XRControl tocParent, out XRControl tocTitle, int level = 1)
            {
                // The same rows feed both the summary table and the per-counter loop below, so the
                // summary lists every row, Empty types included, while only non-Empty rows get a
                // detail band.
                var highSpeedCounterDatas = repository.GetHighSpeedCounterDatas(deviceObject);
                var detailBand = new SombDetailBand();
                var titleBandOptions = new TitleBandOptions(
                    CommonResources.LocalizationResources.HighSpeedCounters, level, tocParent, true, false, true);
                // Used and Address have fixed widths of 70 and 60, while the Type column is sized
                // by WidthPercent instead of a fixed width; the column values are read from the
                // row properties named in PropertyName.
                var tableBandOptions = new TableBandOptions
                {
                    Level = level,
                    Values = highSpeedCounterDatas,
                    FormatOptions = new List<CellFormatOptions>
                    {
                        new CellFormatOptions{ Header = CommonResources.LocalizationResources.Used, Alignment = TextAlignment.MiddleCenter, BorderSide = BorderSide.None, PropertyName = "IsUsed", Width = 70},
                        new CellFormatOptions{ Header = CommonResources.LocalizationResources.Address, Alignment = TextAlignment.MiddleLeft, BorderSide = BorderSide.None, PropertyName = "Address", Width = 60},
                        new CellFormatOptions{ Header = CommonResources.LocalizationResources.Type, Alignment = TextAlignment.MiddleLeft, BorderSide = BorderSide.None, PropertyName = "CompleteType", WidthPercent = 1}
                    }
                };
                // Only this call's tocTitle escapes the constructor, so the table of contents
                // points at the summary heading and not at any single counter.
                var tableBand = ReportControl.TableBand(0, width, tableBandOptions, titleBandOptions, out tocTitle);

                var subDetailReportBand = new SombDetailReportBand { KeepTogether = true };
                subDetailReportBand.Bands.AddRange(tableBand);
                // The bands are added in order: an empty detail band, then the summary. Each
                // counter's band is appended after these in the order of the repository rows, so
                // every detail section follows the summary.
                Bands.AddRange(new Band[] { detailBand, subDetailReportBand });

                foreach (var highSpeedCounterData in highSpeedCounterDatas)
                {
                    // Rows whose type is Empty appear in the summary but have no detail section.
                    if (highSpeedCounterData.HscType != HscTypeEnum.Empty)
                    {
                        var hscDetailReportBand = GetHscDetailReportBand(highSpeedCounterData, level + 1, width);
                        if (hscDetailReportBand != null)
                        {
                            Bands.AddRange(new Band[] { hscDetailReportBand });
                        }
                    }
                }
            }

            /// <summary>
            /// Builds one counter's section at the given level, which the caller sets one deeper
            /// than the summary, and keeps its tables in a single KeepTogether band.
            /// </summary>
            private static SombDetailReportBand GetHscDetailReportBand(ReportHighSpeedCounterData highSpeedCounterData, int level, float width)
            {
                // This receives each TableBand title control and is then discarded, so the
                // per-counter headings are never handed back to the caller.
                XRControl tocTitle;
                var detailReportBand = new SombDetailReportBand { KeepTogether = true };

                // The counter's address serves as the heading of its section. This first table
                // shows the general properties using the shared key/value column layout and passes
                // 10 as the first TableBand argument, where the other tables pass 0.
                var titleOptions = new TitleBandOptions(highSpeedCounterData.Address, level);
                var tableBandOptions = new TableBandOptions
                {
                    Level = level, 
                    Values = highSpeedCounterData.GetGeneralProperties(), 
                    FormatOptions = CellFormatOptions.KeyValueFormatOptions
                };
                var tableBand = ReportControl.TableBand(10, width, tableBandOptions, titleOptions, out tocTitle);
                detailReportBand.Bands.AddRange(tableBand);

                // Each optional table is built only when its list has entries and gets an empty
                // title string, so it sits under the counter's address heading without a heading
                // of its own.
                if (highSpeedCounterData.Thresholds.Count > 0)
                {
                    var titleBandOptions = new TitleBandOptions(string.Empty, level);
                    var tableBandOptions2 = new TableBandOptions
                    {
                        Level = level,
                        Values = highSpeedCounterData.Thresholds,
                        FormatOptions = new List<CellFormatOptions>
                        {
                            new CellFormatOptions{ Font = ReportFont.TableHeader, PropertyName = "Name", Width = KReport.KeyColumnFixedWidth},
                            new CellFormatOptions{ Header = CommonResources.LocalizationResources.lblValue, PropertyName = "Value", Width = 80},
                            new CellFormatOptions{ Header = CommonResources.LocalizationResources.lblEvent, PropertyName = "Event", Width = 70},
                            new CellFormatOptions{ Header = CommonResources.LocalizationResources.lblTrigger, PropertyName = "Trigger", Width = 115},
                            new CellFormatOptions{ Header = CommonResources.LocalizationResources.lblPriority, Alignment = TextAlignment.MiddleCenter, PropertyName = "Priority", Width = 80},
                            new CellFormatOptions{ Header = CommonResources.LocalizationResources.lblSRNumber, Alignment = TextAlignment.MiddleLeft, PropertyName = "Subroutine", WidthPercent = 1 }                       
                        }
                    };
                    var tableBand2 = ReportControl.TableBand(0, width, tableBandOptions2, titleBandOptions, out tocTitle);
                    detailReportBand.Bands.AddRange(tableBand2);
                }

                // Two columns: the input name in the key column and its address in a column sized
                // by WidthPercent.
                if (highSpeedCounterData.Inputs.Count > 0)
                {
                    var titleBandOptions = new TitleBandOptions(string.Empty, level);
                    var tableBandOptions2 = new TableBandOptions
                    {
                        Level = level,
                        Values = highSpeedCounterData.Inputs,
                        FormatOptions = new List<CellFormatOptions>
                        {
                            new CellFormatOptions{ Font = ReportFont.TableHeader, PropertyName = "Name", Width = KReport.KeyColumnFixedWidth},
                            new CellFormatOptions{ Header = CommonResources.LocalizationResources.lblInput, PropertyName = "Address", WidthPercent = 1} 
                        }
                    };
                    var tableBand2 = ReportControl.TableBand(0, width, tableBandOptions2, titleBandOptions, out tocTitle);
                    detailReportBand.Bands.AddRange(tableBand2);
                }

                // The output table always starts with Name, Address and LessThanS0; the columns
                // added below depend on the counter type.
                if (highSpeedCounterData.Outputs.Count > 0)
                {
                    var titleBandOptions = new TitleBandOptions(string.Empty, level);
                    var tableBandOptions2 = new TableBandOptions
                    {
                        Level = level,
                        Values = highSpeedCounterData.Outputs,
                        FormatOptions = new List<CellFormatOptions>
                        {
                            new CellFormatOptions{ Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableHeader, PropertyName = "Name", Width = KReport.KeyColumnFixedWidth},
                            new CellFormatOptions{ Header = CommonResources.LocalizationResources.lblOutput, PropertyName = "Address", Width = 100},
                            new CellFormatOptions{ Header = CommonResources.LocalizationResources.lblLessThanS0, Alignment = TextAlignment.MiddleCenter, PropertyName = "LessThanS0", Width = 100}
                            
                        }
                    };
                    // Period/frequency and the five phase-impulsion modes get one extra column, so
                    // for example an HscPeriodFrequency counter shows four columns: Name, Address,
                    // LessThanS0 and GreaterOrEqualThanS0.
                    if (highSpeedCounterData.HscType == HscTypeEnum.HscPeriodFrequency ||
                        highSpeedCounterData.HscType == HscTypeEnum.HscPhaseImpulsionModeA4X ||
                        highSpeedCounterData.HscType == HscTypeEnum.HscPhaseImpulsionModeB4X ||
                        highSpeedCounterData.HscType == HscTypeEnum.HscPhaseImpulsionModeGeneral1X ||
                        highSpeedCounterData.HscType == HscTypeEnum.HscPhaseImpulsionModeGeneral2X ||
                        highSpeedCounterData.HscType == HscTypeEnum.HscPhaseImpulsionModeGeneral4X
                        )
                        tableBandOptions2.FormatOptions.Add(new CellFormatOptions
                        { Header = CommonResources.LocalizationResources.lblGreaterOrEqualThanS0, Alignment = TextAlignment.MiddleCenter, PropertyName = "GreaterOrEqualThanS0", Width = 100 });
                    else
                    {
                        // Every other type gets two extra columns, five in all. The first of these
                        // reads the same GreaterOrEqualThanS0 property but is headed as the range
                        // from S0 up to S1, followed by a separate GreaterOrEqualThanS1 column.
                        tableBandOptions2.FormatOptions.Add(new CellFormatOptions
                        { Header = CommonResources.LocalizationResources.lblGreaterOrEqualThanS0LowerThanS1, Alignment = TextAlignment.MiddleCenter, PropertyName = "GreaterOrEqualThanS0", Width = 100 });
                        tableBandOptions2.FormatOptions.Add(new CellFormatOptions
                        { Header = CommonResources.LocalizationResources.lblGreaterOrEqualThanS1, Alignment = TextAlignment.MiddleCenter, PropertyName = "GreaterOrEqualThanS1", Width = 100});
                    }

                    var tableBand2 = ReportControl.TableBand(0, width, tableBandOptions2, titleBandOptions, out tocTitle);
                    detailReportBand.Bands.AddRange(tableBand2);
                }

                // The band holds at least the general-properties table even when a counter has no
                // thresholds, inputs or outputs.
                return detailReportBand;
            }
        }
    }
}
