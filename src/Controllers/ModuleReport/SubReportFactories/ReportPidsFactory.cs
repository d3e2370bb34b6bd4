/*
 * Builds the PID section of a module report out of DevExpress report bands. Create constructs a
 * PidsReport with the page's paper kind and orientation and wraps it as the source of a
 * SombSubReport. The PidsReport constructor adds a section title band, whose table-of-content
 * title is handed back through the out parameters of both the constructor and Create. It then adds
 * a table listing the PID entries read from the repository. For each PID whose type is not
 * AutoTuning, it adds a nested detail band holding a title, a rendered summary picture and the
 * General, Input, PID, optional AT and Output tables. The two KeyValueLabel overloads format table
 * cells with the localized key/value template, and the boolean overload substitutes a fallback
 * text when a feature is off.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    #region usings
    using System.Collections.Generic;
    using DevExpress.XtraPrinting;
    using DevExpress.XtraReports.UI;

    using JaldeMex.Automation.SoMachineBasic.Common.CommonControls;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
    using JaldeMex.Automation.SoMachineBasic.Entities.Report;
    using JaldeMex.Automation.SoMachineBasic.ReportTool;
    using Utils;
    #endregion

    /// <summary>
    /// Creation of Pid sub report from factory.
    /// </summary>
    public class ReportPidsFactory : IReportFactory
    {
        /// <summary>
        /// Creation of Pid sub report.
        /// </summary>
        /// <param name="reportRepository">report data repository</param>
        /// <param name="pageSetup">Page setup to use</param>
        /// <param name="subReport">SubReport to create</param>
        /// <param name="tocParent">Parent control for the Table Of Content</param>
        /// <param name="width">Width of the report</param>
        /// <param name="height">Height to report</param>
        /// <param name="level">report level</param>
        /// <param name="isFirstChild">If true, this subreport is the first subreport of his parent</param>
        /// <param name="tocTitle">Title for table of content</param>
        /// <returns>XrSubReport</returns>
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            // Page size and orientation are copied from pageSetup onto the report, and the width
            // is passed to every band built inside it. The tocTitle produced by the constructor
            // flows straight out to the caller unchanged.
            PidsReport pidsReport = new PidsReport(reportRepository, subReport, tocParent, width, level, out tocTitle) { PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape };
            // The built report becomes the ReportSource of a new subreport control, so the caller
            // can place it inside its parent report.
            return new SombSubReport { ReportSource = pidsReport };
        }

        /// <summary>
        /// Report composed with Pids configuration
        /// </summary>
        private class PidsReport : SombReport
        {
            /// <summary>
            /// constructor
            /// </summary>
            /// <param name="reportRepository">report data repository</param>
            /// <param name="subReport">SubReport to create</param>
            /// <param name="tocParent">Parent control for the Table Of Content</param>
            /// <param name="width">Width of the report</param>
            /// <param name="level">report level</param>
            /// <param name="tocTitle">title of the table of content</param>
            internal PidsReport(IReportRepository reportRepository, SubReport subReport, XRControl tocParent, float width, int level, out XRControl tocTitle)
            {
                // The section title uses the localized PID caption at the caller's level. It is
                // the only title in this report created with the tocParent and hasTocParent set to
                // true, so only this title is tied to the table of content.
                TitleOptions titleOptions = new TitleOptions(LocalizationResources.enumPid, level, tocParent, hasTocParent: true) { WidthF = width };
                TitleBandOptions options = new TitleBandOptions(titleOptions);

                // CreateBand returns both the title band and the control used as the
                // table-of-content entry. That control is what this constructor and Create hand
                // back through tocTitle.
                Band title = options.CreateBand(out tocTitle);
                this.Bands.Add(title);

                // The PID data is fetched by the subreport's Guid and disposed when this block
                // ends. Every band and value list that reads from pids is therefore created inside
                // the block.
                using (ReportPidsCollectionData pids = reportRepository.GetPidsData(subReport.Guid))
                {
                    // Overview table with one column per PropertyName read from each row. Four
                    // columns have fixed widths (63 + 63 + 155 + 120 = 401). The Comment column is
                    // given WidthPercent = 1 instead of a fixed width.
                    TableBandOptions tableBandOptions = new TableBandOptions
                    {
                        Level = 1,
                        FormatOptions = new List<CellFormatOptions>
                        {
                            new CellFormatOptions { Alignment = TextAlignment.MiddleCenter, Font = ReportFont.TableContent, Width = 63f, PropertyName = "Used", Header = LocalizationResources.Used },
                            new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, Width = 63f, PropertyName = "Address", Header = LocalizationResources.enumPid },
                            new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, Width = 155f, PropertyName = "Symbol", Header = LocalizationResources.Symbol },
                            new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, Width = 120f, PropertyName = "Type", Header = LocalizationResources.Type },
                            new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, WidthPercent = 1, PropertyName = "Comment", Header = LocalizationResources.Comment }
                        },
                        Values = pids.ToValues()
                    };

                    // The overview table band is added right after the section title, so it
                    // appears before all per-PID detail bands.
                    DetailReportBand headerBand = tableBandOptions.CreateBand(width);
                    this.Bands.Add(headerBand);

                    // Because of the pre-increment below, the first PID detail band gets Level 4,
                    // the second Level 5, and so on. A skipped AutoTuning entry does not use up a
                    // number, because the increment happens after the skip.
                    int nextDetailLevel = 3;
                    foreach (ReportPidData pidGroup in pids.PIDs)
                    {
                        // AutoTuning entries get no detail band of their own.
                        if (pidGroup.Type == PidTypeEnum.AutoTuning)
                        {
                            continue;
                        }

                        // Each PID title shows the PID address one level below the section title.
                        // It has no table-of-content parent.
                        TitleOptions titleOptionsPid = new TitleOptions(pidGroup.Address, level + 1, null, hasTocParent: false) { WidthF = width };
                        TitleBandOptions titleBandPid = new TitleBandOptions(titleOptionsPid);

                        // The PID title goes to a local, so the caller keeps the section title
                        // made from the band options above.
                        XRControl pidTocTitle;
                        // The table-of-content control from this title is kept in a local and not
                        // used further. This keeps tocTitle pointing at the section title.
                        Band detailTitle = titleBandPid.CreateBand(out pidTocTitle);
                        // Every nested table band for this PID is added to detailPid in order:
                        // title, summary picture, General, Input, PID, optional AT, then Output.
                        SombDetailReportBand detailPid = new SombDetailReportBand { Level = ++nextDetailLevel };
                        detailPid.Bands.AddRange(new[] { detailTitle });

                        #region Add sub sub bands

                        // The summary drawing is taller when AT mode is authorized, for example
                        // 360 instead of 230, at a fixed width of 620.
                        int pidSummaryHeight = pidGroup.AtModeAuthorized ? 360 : 230;
                        // The PidSummary is disposed at the end of this using block. Its picture
                        // therefore has to be rendered by CreateSummaryPicture inside the block.
                        using (PidSummary summary = new PidSummary
                        {
                            Width = 620,
                            Height = pidSummaryHeight,
                            AlarmsAuthorized = pidGroup.AlarmsActivated,
                            AtModeAuthorized = pidGroup.AtModeAuthorized,
                            ConversionAuthorized = pidGroup.ConversionAuthorized,
                            FilterAuthorized = pidGroup.FilterAuthorized,
                            IsLimitEnabled = pidGroup.LimitsModeType != PidGenericTypeEnum.Disabled,
                            IsManualModeEnabled = pidGroup.ManualModeType != PidGenericTypeEnum.Disabled,
                            PwmOutputEnabled = pidGroup.PwmOutputEnabled
                        })
                        {
                            // The picture band is added immediately after the PID title, ahead of
                            // the tables.
                            detailPid.Bands.AddRange(new[] { CreateSummaryPicture(summary) });
                        }

                        // The General table always has a Type row. A word address row is added
                        // only when the address is non-empty, and a PID states row only when
                        // states are enabled.
                        List<KeyValueData> generalTableValues = new List<KeyValueData>
                        {
                            new KeyValueData(LocalizationResources.Type, pidGroup.LocalizedType)
                        };

                        if (!string.IsNullOrEmpty(pidGroup.WordAddress))
                        {
                            generalTableValues.Add(new KeyValueData(LocalizationResources.lblWordAddress, pidGroup.WordAddress));
                        }

                        if (pidGroup.PidStatesEnabled)
                        {
                            generalTableValues.Add(new KeyValueData(LocalizationResources.lblPidStates, pidGroup.PidStates));
                        }

                        // All tab titles sit at level + 2, one level below the PID title.
                        TitleOptions titleOptionsPidTabGeneral = new TitleOptions(LocalizationResources.tabGeneral, level + 2, null, hasTocParent: false) { WidthF = width };
                        TableBandOptions tableBandGeneral = new TableBandOptions
                        {
                            FormatOptions = CellFormatOptions.KeyValueFormatOptions,
                            Values = generalTableValues
                        };

                        // Each tab is wrapped in its own detail band with Height 1. BuildFrom
                        // receives the width, the title options and the table options.
                        SombDetailReportBand detailPidTabGeneral = new SombDetailReportBand { Level = 2, Height = 1 };
                        // The grid control returned by BuildFrom is not read afterwards. The same
                        // variable is reused by every later BuildFrom call.
                        XRControl grid;
                        detailPidTabGeneral.Bands.AddRange(ReportControl.BuildFrom(width, false, titleOptionsPidTabGeneral, tableBandGeneral, null, out grid));
                        detailPid.Bands.AddRange(new[] { detailPidTabGeneral });

                        // Input table columns are measure, conversion, filter and alarms. When a
                        // feature is off, the first row shows the localized "No", while the second
                        // row falls back to an empty string. For example, with
                        // ConversionAuthorized false, Value2 is "No" in row one and empty in row
                        // two.
                        List<MultiValueData> input = new List<MultiValueData>
                        {
                            new MultiValueData
                            {
                                // The measurement is shown as-is, with no key or gating.
                                Value1 = pidGroup.Measurement,
                                Value2 = KeyValueLabel(pidGroup.ConversionAuthorized, LocalizationResources.lblMin, pidGroup.ConversionMinValue, LocalizationResources.No),
                                Value3 = KeyValueLabel(pidGroup.FilterAuthorized, LocalizationResources.FilteringValueUnit, pidGroup.FilterValue, LocalizationResources.No),
                                Value4 = KeyValueLabel(pidGroup.AlarmsActivated, LocalizationResources.lblLow, pidGroup.AlarmLowValue, LocalizationResources.No)
                            },
                            new MultiValueData
                            {
                                Value2 = KeyValueLabel(pidGroup.ConversionAuthorized, LocalizationResources.lblMax, pidGroup.ConversionMaxValue),
                                Value4 = KeyValueLabel(pidGroup.AlarmsActivated, LocalizationResources.lblOutput, pidGroup.AlarmLowOutput)
                            }
                        };

                        // The high alarm value and its output get two extra rows only when alarms
                        // are active. Without alarms the table has exactly two rows.
                        if (pidGroup.AlarmsActivated)
                        {
                            // The flag passed here is always true inside this branch, so the keyed
                            // label is always produced.
                            input.Add(new MultiValueData { Value4 = KeyValueLabel(pidGroup.AlarmsActivated, LocalizationResources.lblHigh, pidGroup.AlarmHighValue) });
                            input.Add(new MultiValueData { Value4 = KeyValueLabel(pidGroup.AlarmsActivated, LocalizationResources.lblOutput, pidGroup.AlarmHighOutput) });
                        }

                        // TopF of 10 adds spacing above each tab title after the first tab.
                        TitleOptions titleOptionsPidInput = new TitleOptions(LocalizationResources.lblInput, level + 2, null, hasTocParent: false) { WidthF = width, TopF = 10f };
                        TableBandOptions tableBandPidInput = new TableBandOptions
                        {
                            FormatOptions = new List<CellFormatOptions>
                            {
                                new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, Width = 150f, PropertyName = "Value1", Header = LocalizationResources.lblMeasure },
                                new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, Width = 150f, PropertyName = "Value2", Header = LocalizationResources.lblConversion },
                                new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, Width = 150f, PropertyName = "Value3", Header = LocalizationResources.lblFilter },
                                new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, Width = 150f, PropertyName = "Value4", Header = LocalizationResources.lblAlarms }
                            },
                            Values = input
                        };

                        SombDetailReportBand detailPidTabInput = new SombDetailReportBand { Level = 2, Height = 1 };
                        detailPidTabInput.Bands.AddRange(ReportControl.BuildFrom(width, false, titleOptionsPidInput, tableBandPidInput, null, out grid));
                        detailPid.Bands.AddRange(new[] { detailPidTabInput });

                        // PID regulation table: setpoint, corrector type, proportional coefficient
                        // and sampling period in the first row. The integral and derivative
                        // coefficients follow in column three of the next two rows, leaving the
                        // other cells empty.
                        List<MultiValueData> pidRegulation = new List<MultiValueData>
                        {
                            new MultiValueData
                            {
                                // The setpoint and the localized corrector type are shown as-is.
                                // The coefficients and sampling period are formatted with the
                                // ungated key/value overload.
                                Value1 = pidGroup.Setpoint,
                                Value2 = pidGroup.LocalizedCorrectorType,
                                Value3 = KeyValueLabel(LocalizationResources.lblProportionalCoefficient, pidGroup.ProportionalCoefficient),
                                Value4 = KeyValueLabel(LocalizationResources.lblSampling, pidGroup.SamplingPeriod)
                            },
                            new MultiValueData { Value3 = KeyValueLabel(LocalizationResources.lblIntegralCoefficient, pidGroup.IntegralActionCoefficient) },
                            new MultiValueData { Value3 = KeyValueLabel(LocalizationResources.lblDerivativeCoefficient, pidGroup.DerivativeActionCoefficient) }
                        };

                        // The localized PID caption is used as this tab's title, placed at the
                        // same level as the other tabs.
                        TitleOptions titleOptionsPidTabRegulation = new TitleOptions(LocalizationResources.lblPID, level + 2, null, hasTocParent: false) { WidthF = width, TopF = 10f };
                        TableBandOptions tableBandPid = new TableBandOptions
                        {
                            Values = pidRegulation,
                            FormatOptions = new List<CellFormatOptions>
                            {
                                new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, Width = 150f, PropertyName = "Value1", Header = LocalizationResources.lblSetpoint },
                                new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, Width = 150f, PropertyName = "Value2", Header = LocalizationResources.lblCorrectorType },
                                new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, Width = 150f, PropertyName = "Value3", Header = LocalizationResources.lblParameters },
                                new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, Width = 150f, PropertyName = "Value4", Header = LocalizationResources.lblSamplingPeriod }
                            }
                        };

                        // Built like the other tabs: a Level 2 detail band of height 1, filled by
                        // BuildFrom and appended to detailPid.
                        SombDetailReportBand detailPidTabRegulation = new SombDetailReportBand { Level = 2, Height = 1 };
                        detailPidTabRegulation.Bands.AddRange(ReportControl.BuildFrom(width, false, titleOptionsPidTabRegulation, tableBandPid, null, out grid));
                        detailPid.Bands.AddRange(new[] { detailPidTabRegulation });

                        // Add the AT Mode tab only if isAuthorized is true
                        if (pidGroup.AtModeAuthorized)
                        {
                            // The AT table is built only when AT mode is authorized, the same
                            // condition that selects the taller summary picture. Its first row
                            // shows the measure range minimum (or "No"), the localized corrector
                            // dynamic keyed to its word, and the trigger.
                            List<MultiValueData> atModeType = new List<MultiValueData>
                            {
                                new MultiValueData
                                {
                                    // When the measure range is not authorized, the column shows
                                    // "No" and no maximum row is added below.
                                    Value1 = KeyValueLabel(pidGroup.MeasureRangeAuthorized, LocalizationResources.lblMin, pidGroup.MeasureRangeMinValue, LocalizationResources.No),
                                    Value2 = KeyValueLabel(pidGroup.LocalizedCorrectorDynamic, pidGroup.CorrectorDynamicWord),
                                    Value3 = pidGroup.Trigger
                                }
                            };

                            // The measure range maximum gets a second row only when the range is
                            // authorized.
                            if (pidGroup.MeasureRangeAuthorized)
                            {
                                atModeType.Add(new MultiValueData { Value1 = KeyValueLabel(LocalizationResources.lblMax, pidGroup.MeasureRangeMaxValue) });
                            }

                            TitleOptions titleOptionsPidTabAt = new TitleOptions(LocalizationResources.tabAt, level + 2, null, hasTocParent: false) { WidthF = width, TopF = 10f };
                            TableBandOptions tableBandTabAt = new TableBandOptions
                            {
                                FormatOptions = new List<CellFormatOptions>
                                {
                                    new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, Width = 150f, PropertyName = "Value1", Header = LocalizationResources.lblMeasureRange },
                                    new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, Width = 150f, PropertyName = "Value2", Header = LocalizationResources.lblCorrectorDynamic },
                                    new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, Width = 150f, PropertyName = "Value3", Header = LocalizationResources.lblAtTrigger }
                                },
                                Values = atModeType
                            };
                            // Unlike the other tabs, the AT tab band is created with Level 3.
                            SombDetailReportBand detailPidTabAt = new SombDetailReportBand { Level = 3, Height = 1 };
                            detailPidTabAt.Bands.AddRange(ReportControl.BuildFrom(width, false, titleOptionsPidTabAt, tableBandTabAt, null, out grid));
                            detailPid.Bands.AddRange(new[] { detailPidTabAt });
                        }

                        // Limits and manual mode count as enabled for any type other than
                        // Disabled. These flags decide whether the min, max, bit and output labels
                        // below are shown or left empty.
                        bool isLimitsModeTypeAuthorized = pidGroup.LimitsModeType != PidGenericTypeEnum.Disabled;
                        bool isManualModeTypeAuthorized = pidGroup.ManualModeType != PidGenericTypeEnum.Disabled;
                        // Output table rows. The first row holds the action, the limits and manual
                        // mode types, the analog output and the PWM period (or "No"). The
                        // remaining rows hold the limit and manual mode details plus the PWM
                        // output bit. With manual type Bit, row two shows the bit and row three
                        // shows the output. With any other enabled type, row two shows the output
                        // and row three stays empty.
                        List<MultiValueData> outputType = new List<MultiValueData>
                        {
                            new MultiValueData
                            {
                                // The action bit is keyed by the localized action type through the
                                // ungated overload. The PWM period falls back to "No" when PWM
                                // output is disabled.
                                Value1 = KeyValueLabel(pidGroup.LocalizedActionType, pidGroup.ActionBit),
                                Value2 = pidGroup.LocalizedLimitsModeType,
                                Value3 = pidGroup.LocalizedManualModeType,
                                Value4 = pidGroup.AnalogOutput,
                                Value5 = KeyValueLabel(pidGroup.PwmOutputEnabled, LocalizationResources.lblPeriod01s, pidGroup.PwmPeriod, LocalizationResources.No)
                            },
                            new MultiValueData
                            {
                                Value2 = KeyValueLabel(isLimitsModeTypeAuthorized, LocalizationResources.lblMin, pidGroup.MinLimit),
                                Value3 = pidGroup.ManualModeType == PidGenericTypeEnum.Bit ? KeyValueLabel(isManualModeTypeAuthorized, LocalizationResources.lblBit, pidGroup.ManualModeBit) : KeyValueLabel(isManualModeTypeAuthorized, LocalizationResources.lblOutput, pidGroup.ManualModeOutput),
                                Value5 = KeyValueLabel(pidGroup.PwmOutputEnabled, LocalizationResources.lblOutput, pidGroup.PwmOutputBit)
                            },
                            new MultiValueData
                            {
                                Value2 = pidGroup.LimitsModeType == PidGenericTypeEnum.Bit ? KeyValueLabel(isLimitsModeTypeAuthorized, LocalizationResources.lblBit, pidGroup.LimitsBit) : KeyValueLabel(isLimitsModeTypeAuthorized, LocalizationResources.lblMax, pidGroup.MaxLimit),
                                Value3 = KeyValueLabel(pidGroup.ManualModeType == PidGenericTypeEnum.Bit, LocalizationResources.lblOutput, pidGroup.ManualModeOutput)
                            }
                        };

                        // With limits type Bit, the third row already holds the limits bit, so the
                        // maximum moves to a fourth row. Rows then read min, bit, max. Otherwise
                        // the maximum sits in row three.
                        if (pidGroup.LimitsModeType == PidGenericTypeEnum.Bit)
                        {
                            outputType.Add(new MultiValueData { Value2 = KeyValueLabel(LocalizationResources.lblMax, pidGroup.MaxLimit) });
                        }

                        // The Output tab uses five columns: one 100 wide and four 130 wide.
                        TitleOptions titleOptionsPidTabOutput = new TitleOptions(LocalizationResources.lblOutput, level + 2, null, hasTocParent: false) { WidthF = width, TopF = 10f };
                        TableBandOptions tableBandOutput = new TableBandOptions
                        {
                            FormatOptions = new List<CellFormatOptions>
                            {
                                new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, Width = 100f, PropertyName = "Value1", Header = LocalizationResources.lblAction },
                                new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, Width = 130f, PropertyName = "Value2", Header = LocalizationResources.lblLimits },
                                new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, Width = 130f, PropertyName = "Value3", Header = LocalizationResources.lblManualMode },
                                new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, Width = 130f, PropertyName = "Value4", Header = LocalizationResources.lblOutputAnalog },
                                new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, Width = 130f, PropertyName = "Value5", Header = LocalizationResources.lblOutputPwm }
                            },
                            Values = outputType
                        };

                        // The Output tab band is created with Level 4.
                        SombDetailReportBand detailTabOutput = new SombDetailReportBand() { Level = 4, Height = 1 };
                        detailTabOutput.Bands.AddRange(ReportControl.BuildFrom(width, false, titleOptionsPidTabOutput, tableBandOutput, null, out grid));
                        detailPid.Bands.AddRange(new[] { detailTabOutput });

                        #endregion

                        // The finished PID detail band is appended to the report after the
                        // overview table and after any earlier PID detail bands.
                        this.Bands.Add(detailPid);
                    }
                }
            }

            /// <summary>
            /// Create a image with the scheme of the function block.
            /// </summary>
            /// <param name="summary">Pid function block scheme</param>
            /// <returns>Control containing the image.</returns>
            private static SombDetailReportBand CreateSummaryPicture(PidSummary summary)
            {
                // The picture band is created with Level 2 and holds a single detail band that
                // contains the picture.
                SombDetailReportBand summaryBand = new SombDetailReportBand { Level = 2 };
                SombDetailBand summaryDetail = new SombDetailBand();
                // The picture box is sized to the summary's width and height truncated to
                // integers. It zooms the image rendered by ReportControl.Picture at those same
                // dimensions.
                XRPictureBox summaryPicture = new XRPictureBox
                {
                    Height = (int)summary.Height,
                    Width = (int)summary.Width,
                    Sizing = ImageSizeMode.ZoomImage,
                    Image = ReportControl.Picture(summary, summary.Width, summary.Height)
                };

                summaryDetail.Controls.AddRange(new XRControl[] { summaryPicture });
                // The detail band's height is set to the summary height, so the band matches the
                // picture box it holds.
                summaryDetail.HeightF = (float)summary.Height;
                summaryBand.Bands.AddRange(new[] { summaryDetail });

                // The caller adds the returned band right after the PID title band.
                return summaryBand;
            }

            /// <summary>
            /// Generate a concatenation of key and value
            /// </summary>
            /// <param name="key"> key</param>
            /// <param name="value"> value</param>
            /// <returns> label</returns>
            private string KeyValueLabel(string key, string value)
            {
                // This overload has no gating and always applies the localized template to the key
                // and value.
                return string.Format(LocalizationResources.KeyValueTemplate, key, value);
            }

            /// <summary>
            /// Generate a concatenation of key and value
            /// </summary>
            /// <param name="isAuthorized">true if Autorized</param>
            /// <param name="key">key</param>
            /// <param name="value">value</param>
            /// <param name="notAuthorizedValue">value to be displayed if is not authorized</param>
            /// <returns> label</returns>
            private string KeyValueLabel(bool isAuthorized, string key, string value, string notAuthorizedValue = "")
            {
                // The authorization check comes first. A disabled feature yields the fallback
                // text, which is empty unless a value such as "No" is given, even when key and
                // value are set.
                if (!isAuthorized)
                {
                    return notAuthorizedValue;
                }

                // With an empty or null key, only the value is returned, with no template applied.
                // This is how the corrector dynamic label can be the value alone when its
                // localized text is empty.
                if (string.IsNullOrEmpty(key))
                {
                    return value;
                }

                // An authorized cell with a non-empty key is formatted with the localized
                // key/value template, the same way as the ungated overload.
                return string.Format(LocalizationResources.KeyValueTemplate, key, value);
            }
        }
    }
}
