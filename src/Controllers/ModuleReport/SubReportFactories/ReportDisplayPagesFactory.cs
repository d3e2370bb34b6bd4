/*
 * Builds the display pages sub-report. The factory checks the current project's display
 * configuration in SoMachineBasicContext and returns null, with a null tocTitle, when there is no
 * configuration or no pages. The page data itself is then read from the repository. The report
 * adds a title band. For each page it adds a detail band holding the page name, with an optional
 * icon, and a key-value info table. It follows that with a second detail band holding an element
 * table when the page's runtime type has a column layout from FormatOptionsFrom. The report keeps
 * the repository data and disposes it in Dispose.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
	internal class ReportDisplayPagesFactory : IReportFactory
	{
		public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
		{
			// The emptiness check reads the project context, not the repository;
			// DisplayPagesReport then fetches the pages separately.
			if (SoMachineBasicContext.Instance.CurrentProject.DisplayConfiguration == null || SoMachineBasicContext.Instance.CurrentProject.DisplayConfiguration.Pages == null || SoMachineBasicContext.Instance.CurrentProject.DisplayConfiguration.Pages.Count == 0)
			{
				tocTitle = null;
				return null;
			}

			var report = new DisplayPagesReport(reportRepository, width, level, tocParent, out tocTitle) { PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape };

			return new SombSubReport { ReportSource = report };
		}

		private class DisplayPagesReport : SombReport
		{
			/// <summary>
			/// Kept as a property so that Dispose can release it when the report is disposed.
			/// </summary>
			private ReportDisplayPagesData Data { get; set; }

			public DisplayPagesReport(IReportRepository reportRepository, float width, int level, XRControl tocParent, out XRControl tocTitle)
			{
				Margins = new Margins(0, 0, 0, 0);
				Version = Business.Controllers.ModuleReport.Utils.KReport.Version;

				// Create title group

				var baseTitleOption = new TitleOptions(LocalizationResources.Pages, level, tocParent, true, true) { WidthF = width, TopF = 20 };
				var titleBandOptions = new TitleBandOptions(baseTitleOption, false);
				var titleBand = titleBandOptions.CreateBand(out tocTitle);
				Bands.AddRange(new Band[] { titleBand });

				// Create pages table

				Data = reportRepository.GetDisplayPages();
				if (Data != null)
				{
					// firstLevel does two jobs. It marks the first page, which gets a top offset
					// of 1 instead of 20. It also numbers every detail band in creation order: two
					// pages that both have element tables give levels 1, 2, 3, 4.
					var firstLevel = 0;
					foreach (var page in Data.Pages)
					{
						var pageTopOffset = firstLevel == 0 ? 1 : 20;
						var reportDisplayPage = new SombDetailReportBand { Height = 1, Level = ++firstLevel };

						// Add title

						var titleOption = new TitleOptions(page.Name, level + 1, tocTitle, true, false) { TopF = pageTopOffset, LeftF = 26, WidthF = width - 26, Alignment = TextAlignment.MiddleLeft };
						XRControl tableTitle;
						XRControl titleImage = null;
						if (string.IsNullOrEmpty(page.ImagePath) == false)
						{
							// The icon sits 5.5 below the title's top, so at 6.5 for the first
							// page and 25.5 for later ones. The title starts at 26 with width
							// reduced by 26, leaving room for the 22-wide icon at the left.
							var imageTopoffset = 5.5f + pageTopOffset;
							var picOptions = new PictureOptions(page.ImagePath, true) { TopF = imageTopoffset, WidthF = 22, HeightF = 22 };
							titleImage = picOptions.CreateControl();
						}

						// Without an image path the title band is built without extra controls.
						var titleBandOpts = (titleImage == null) ? new TitleBandOptions(titleOption, false) : new TitleBandOptions(titleOption, false, new[] { titleImage });

						// tableTitle receives the page title control, which becomes the
						// table-of-contents parent of the element table title below.
						var titleBandInfos = titleBandOpts.CreateBand(out tableTitle);

						reportDisplayPage.Bands.AddRange(new Band[] { titleBandInfos });

						// Add main info of the page

						var pageTableOptions = new TableBandOptions { Values = page.ToPageInfos(), FormatOptions = CellFormatOptions.KeyValueFormatOptions };
						Band detailReportBand = pageTableOptions.CreateBand(width);
						reportDisplayPage.Bands.AddRange(new Band[] { detailReportBand });

						Bands.AddRange(new Band[] { reportDisplayPage });

						// Add element table for the page

						var cellFormatOptions = FormatOptionsFrom(page);
						var elements = page.ToElements();
						Band elementTableReportBand;
						// An element band is added only when the page type has a format and
						// ToElements returns a list. Otherwise the page shows just its title and
						// info table.
						if (cellFormatOptions != null && elements != null)
						{
							// An empty BookmarkText is set on the elements heading, which is
							// placed two levels below the report title.
							var titleOptionSub = new TitleOptions(LocalizationResources.DisplayTreeElements, level + 2, tableTitle, true, true) { TopF = 5, WidthF = width, BookmarkText = string.Empty };
							var elementTableOptions = new TableBandOptions { Values = elements, FormatOptions = cellFormatOptions };
							// BuildFrom reuses tableTitle as an out parameter and overwrites the
							// page title control with the elements table title.
							var elementTableBandInfos = ReportControl.BuildFrom(width, false, titleOptionSub, elementTableOptions, null, out tableTitle);

							// Pre-increment keeps this band's level directly after the page band
							// it belongs to.
							var reportPageSub = new SombDetailReportBand { Height = 1, Level = ++firstLevel };
							reportPageSub.Bands.AddRange(elementTableBandInfos);
							Bands.AddRange(new Band[] { reportPageSub });
						}
					}
				}
			}

			/// <summary>
			/// Chooses the element table columns from the page's runtime type. The checks run in
			/// order, and the first match returns. Types not listed give null, which leaves out the
			/// element table. Bar graph pages reuse the shared key-value format. Double bar graph
			/// pages show two key/value pairs per row, and each value column gets WidthPercent 0.5.
			/// </summary>
			static private List<CellFormatOptions> FormatOptionsFrom(ReportDisplayPageData page)
			{
				if (page is ReportDisplayPageMenuTemplateData)
				{
					return new List<CellFormatOptions>()
				  {
					new CellFormatOptions() { Alignment = TextAlignment.MiddleLeft, Header = LocalizationResources.Text, PropertyName = "Text", Width = KReport.KeyColumnFixedWidth },
					new CellFormatOptions() { Alignment = TextAlignment.MiddleLeft, Header = LocalizationResources.DestinationPropertyName, PropertyName = "Destination", WidthPercent = 1 }
				  };
				}

				if (page is ReportDisplayPageMonitorData)
				{
					return new List<CellFormatOptions>()
					{
						new CellFormatOptions() { Alignment = TextAlignment.MiddleLeft, Header = LocalizationResources.Text, PropertyName = "Text", Width = KReport.KeyColumnFixedWidth },
						new CellFormatOptions() { Alignment = TextAlignment.MiddleLeft, Header = LocalizationResources.Variable, PropertyName = "Variable", Width = 100 },
						new CellFormatOptions() { Alignment = TextAlignment.MiddleCenter, Header = LocalizationResources.WriteAccess, PropertyName = "WriteAccess", Width = 80 },
						new CellFormatOptions() { Alignment = TextAlignment.MiddleCenter, Header = LocalizationResources.HexFlag, PropertyName = "HexFlag", Width = 200 },
					};
				}

				if (page is ReportDisplayPageCtrlTableData)
				{
					return new List<CellFormatOptions>()
					{
						new CellFormatOptions() { Alignment = TextAlignment.MiddleLeft, Header = LocalizationResources.Variable, PropertyName = "Variable", Width = KReport.KeyColumnFixedWidth },
						new CellFormatOptions() { Alignment = TextAlignment.MiddleCenter, Header = LocalizationResources.WriteAccess, PropertyName = "WriteAccess", Width = 100 },
						new CellFormatOptions() { Alignment = TextAlignment.MiddleLeft, Header = LocalizationResources.TextOn, PropertyName = "TextOn",Width=200},
						new CellFormatOptions() { Alignment = TextAlignment.MiddleLeft, Header = LocalizationResources.TextOff,PropertyName = "TextOff", Width=200 }
					};
				}

				if (page is ReportDisplayPageBarGraphData)
				{
					return CellFormatOptions.KeyValueFormatOptions;
				}

				if (page is ReportDisplayPageDoubleBarGraphData)
				{
					return new List<CellFormatOptions>()
					{
						new CellFormatOptions() { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableHeader, Width = KReport.KeyColumnFixedWidth,PropertyName = "Key1"},
						new CellFormatOptions() { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, WidthPercent = 0.5f,PropertyName = "Value1"},
						new CellFormatOptions() { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableHeader, Width = KReport.KeyColumnFixedWidth,PropertyName = "Key2"},
						new CellFormatOptions() { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, WidthPercent = 0.5f,PropertyName = "Value2"},
					};
				}

				// Null here is what makes the constructor skip the element table for this page.
				return null;
			}

			/// <summary>
			/// Data is null when the repository returned no pages data, which the check below
			/// allows.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				// Data is released here, then the base class releases the report resources.
				if (disposing && Data != null)
				{
					Data.Dispose();
				}

				base.Dispose(disposing);
			}
		}
	}
}
