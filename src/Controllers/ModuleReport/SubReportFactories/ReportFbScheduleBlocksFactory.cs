/*
 * Builds the schedule-blocks section of a module report as a DevExpress subreport. Create hands
 * its arguments to a private SombReport subclass whose constructor does all the work, then wraps
 * that report in a SombSubReport. The constructor first adds a title band, which also yields the
 * title control returned through tocTitle. It then loads the schedule block collection for the sub
 * report's Guid and adds a key/value summary table. When the collection yields any configured
 * values, it also adds a table of those values and one nested detail band per configured schedule,
 * each holding a title, a key/value table and a weekday table.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    using System;
    using System.Linq;
    using System.Collections.Generic;

    using DevExpress.XtraReports.UI;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities.Report;
    using JaldeMex.Automation.SoMachineBasic.ReportTool;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;

    /// <summary>
    /// Stateless factory for schedule-block subreports: it keeps no fields, so each Create call
    /// builds a fresh report from its arguments alone.
    /// </summary>
    public class ReportFbScheduleBlocksFactory : IReportFactory
    {
        #region Methods (1) 

        // Public Methods (1) 

        public JaldeMex.Automation.SoMachineBasic.ReportTool.SombSubReport Create(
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
            // The constructor assigns tocTitle itself. Paper kind and orientation are set in the
            // object initializer, which runs only after the constructor has built every band.
            ScheduleBlocksReport report = new ScheduleBlocksReport(reportRepository, 
                subReport, 
                tocParent, 
                width, 
                level, 
                out tocTitle)
                {
                    PaperKind = pageSetup.PaperKind,
                    Landscape = pageSetup.IsLandscape
                };

            // The wrapper carries only the report as its source; placing and sizing the subreport
            // is left to the caller.
            return new SombSubReport
                {
                    ReportSource = report
                };
        }
        #endregion Methods 

        /// <summary>
        /// All content is built in the constructor, so a report instance is complete as soon as it
        /// exists, and it has no other members to call afterwards.
        /// </summary>
        private class ScheduleBlocksReport : SombReport
        {
            internal ScheduleBlocksReport(
                IReportRepository reportRepository,
                SubReport subReport,
                XRControl tocParent,
                float width,
                int level,
                out XRControl tocTitle)
            {
                // The section title takes the caller's heading level and TOC parent. WidthF is set
                // to the same width later given to every table, so the title and tables line up.
                TitleOptions title = new TitleOptions(LocalizationResources.ScheduleBlocks, level, tocParent, true, false)
                                         {
                                             WidthF = width
                                         };
                // The second argument to TitleBandOptions is false here and again for each
                // schedule's title band below.
                var titleBand = new TitleBandOptions(title, false);
                // This is the only place the out parameter tocTitle is assigned, so it must stay
                // ahead of any early exit from the constructor, or the constructor will not
                // compile.
                Band band = titleBand.CreateBand(out tocTitle);
                // The title band is added before the repository is read, so it is already in the
                // report even if loading the schedule blocks throws.
                this.Bands.AddRange(new[] { band });

                // The collection is disposed at the end of this block, so every read from it
                // (ToAlloc, ToValues, ConfiguredSchedules) has to stay inside it. Moving a read
                // after the block would use a disposed object.
                using (ReportFbScheduleBlocksCollection fbScheduleBlocks = reportRepository.GetFbScheduleBlocks(subReport.Guid))
                {

                    // The level-1 summary table uses the shared key/value column layout and is
                    // added whether or not any schedules are configured.
                    var repMemAlToTable = new TableBandOptions
                                              {
                                                  Level = 1,
                                                  FormatOptions = CellFormatOptions.KeyValueFormatOptions,
                                                  Values = fbScheduleBlocks.ToAlloc()
                                              };
                    // Each table band is created at the full report width passed in by the caller.
                    SombDetailReportBand memberAllocationSummaryTable = repMemAlToTable.CreateBand(width);
                    this.Bands.AddRange(new Band[] { memberAllocationSummaryTable });

                    // ToArray materialises the values once, so the Length test and the table below
                    // see the same snapshot rather than enumerating ToValues twice.
                    var configSchedulesValues = fbScheduleBlocks.ToValues().ToArray();
                    // Only this array is tested: if it is empty, no configured-values table and no
                    // per-schedule detail bands are added, even if ConfiguredSchedules would have
                    // returned items.
                    if (configSchedulesValues.Length > 0)
                    {
                        // Level-2 table of configured values. Each column reads the member named
                        // by its PropertyName from every row, so renaming those members on the row
                        // type means updating these strings.
                        var configSchedule = new TableBandOptions
                            {
                                Level = 2,
                                FormatOptions = new List<CellFormatOptions>()
                                                    {
                                                        new CellFormatOptions
                                                            {
                                                                // The first three columns have fixed widths of 63,
                                                                // 60 and 110. The Comment column uses WidthPercent
                                                                // instead of a fixed width.
                                                                Alignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                                                                Font = ReportFont.TableContent,
                                                                Width = 63,
                                                                PropertyName = "Used",
                                                                Header = LocalizationResources.Used,
                                                            },
                                                        new CellFormatOptions
                                                            {
                                                                Alignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
                                                                Font = ReportFont.TableContent,
                                                                Width = 60,
                                                                PropertyName = "Address",
                                                                Header = LocalizationResources.Address,
                                                            },
                                                        new CellFormatOptions
                                                            {
                                                                Alignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                                                                Font = ReportFont.TableContent,
                                                                Width = 110,
                                                                PropertyName = "ConfiguredStr",
                                                                Header = LocalizationResources.headerConfigured
                                                            },
                                                        new CellFormatOptions
                                                            {
                                                                Alignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
                                                                Font = ReportFont.TableContent,
                                                                WidthPercent = 1.0f,
                                                                PropertyName = "Comment",
                                                                Header = LocalizationResources.Comment
                                                            }
                                                    },
                                Values = configSchedulesValues
                            };
                        // The band is built from width, so the fixed column widths above must fit
                        // inside it.
                        SombDetailReportBand configTable = configSchedule.CreateBand(width);
                        // The configured-values table is added right after the level-1 summary,
                        // ahead of any per-schedule bands.
                        this.Bands.AddRange(new Band[] { configTable });

                        // Each item here gets its own detail band. This is independent of the rows
                        // in the level-2 table, which come from ToValues.
                        var configSchedules = fbScheduleBlocks.ConfiguredSchedules;
                        // The counter is pre-incremented before use, so detail levels start at 4.
                        // Three schedules, for example, get levels 4, 5 and 6, each distinct from
                        // the summary (1) and configured-values (2) tables.
                        int currentLevel = 3;
                        foreach (ReportFbScheduleBlock schedule in configSchedules)
                        {
                            // The schedule's Address is the title text, at one level below the
                            // section title. A null TOC parent is passed instead of the caller's
                            // tocParent.
                            TitleOptions detailReportBandTitle = new TitleOptions(schedule.Address, level + 1, null, false, false)
                            {
                                WidthF = width
                            };
                            var detailReportBandTitleBand = new TitleBandOptions(detailReportBandTitle, false);
                            // The title control produced here is received but not passed to
                            // anything else in this method.
                            XRControl detailTocTitle;
                            Band detailReportBandTitleCreated = detailReportBandTitleBand.CreateBand(out detailTocTitle);

                            // Key/value table of this schedule's own values. It sets no Level
                            // because it is nested inside the detail band created below.
                            var ioConfiguration = new TableBandOptions
                                {
                                    FormatOptions = CellFormatOptions.KeyValueFormatOptions,
                                    Values = schedule.ToValues()
                                };
                            SombDetailReportBand ioConfigurationTable = ioConfiguration.CreateBand(width);

                            // Weekday table: seven centred columns of 80 each (560 in total). It
                            // has exactly one row, the schedule itself, so Monday through Sunday
                            // are read from that ReportFbScheduleBlock.
                            var configSchedule1 = new TableBandOptions
                                {
                                    FormatOptions = new List<CellFormatOptions>()
                                                        {
                                                            new CellFormatOptions
                                                                {
                                                                    // Every weekday column uses the same alignment, font
                                                                    // and width; only the bound property name and the
                                                                    // localised header change.
                                                                    Alignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                                                                    Font = ReportFont.TableContent,
                                                                    Width = 80,
                                                                    PropertyName = "Monday",
                                                                    Header = LocalizationResources.headerMonday
                                                                },
                                                            new CellFormatOptions
                                                                {
                                                                    Alignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                                                                    Font = ReportFont.TableContent,
                                                                    Width = 80,
                                                                    PropertyName = "Tuesday",
                                                                    Header = LocalizationResources.headerTuesday
                                                                },
                                                            new CellFormatOptions
                                                                {
                                                                    Alignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                                                                    Font = ReportFont.TableContent,
                                                                    Width = 80,
                                                                    PropertyName = "Wednesday",
                                                                    Header = LocalizationResources.headerWednesday
                                                                },
                                                            new CellFormatOptions
                                                                {
                                                                    Alignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                                                                    Font = ReportFont.TableContent,
                                                                    Width = 80,
                                                                    PropertyName = "Thursday",
                                                                    Header = LocalizationResources.headerThursday
                                                                },
                                                            new CellFormatOptions
                                                                {
                                                                    Alignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                                                                    Font = ReportFont.TableContent,
                                                                    Width = 80,
                                                                    PropertyName = "Friday",
                                                                    Header = LocalizationResources.headerFriday
                                                                },
                                                            new CellFormatOptions
                                                                {
                                                                    Alignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                                                                    Font = ReportFont.TableContent,
                                                                    Width = 80,
                                                                    PropertyName = "Saturday",
                                                                    Header = LocalizationResources.headerSaturday
                                                                },
                                                            new CellFormatOptions
                                                                {
                                                                    Alignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                                                                    Font = ReportFont.TableContent,
                                                                    Width = 80,
                                                                    PropertyName = "Sunday",
                                                                    Header = LocalizationResources.headerSunday
                                                                }
                                                        },
                                    Values = new ReportFbScheduleBlock[] { schedule }
                                };
                            // Like the key/value table, this band is built at the full width but
                            // only gets a place in the report through the detail band below.
                            SombDetailReportBand configTable1 = configSchedule1.CreateBand(width);

                            // A new detail band is created per schedule, with the next unique
                            // level from the counter.
                            SombDetailReportBand detailReportBand = new SombDetailReportBand { Level = ++currentLevel };
                            // The three inner bands go in as title, key/value table, then weekday
                            // table, so each schedule's heading comes before its data.
                            detailReportBand.Bands.AddRange(
                                new Band[] {
                                detailReportBandTitleCreated, 
                                ioConfigurationTable, 
                                configTable1
                            });

                            // The detail band is added to the report's own Bands while the
                            // repository collection is still open.
                            this.Bands.AddRange(new Band[] { detailReportBand });
                        }
                    }
                }
            }
        }
    }
}
