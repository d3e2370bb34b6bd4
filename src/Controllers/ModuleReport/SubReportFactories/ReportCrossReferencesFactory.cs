/*
 * Builds the cross-reference table sub-report. Create wraps a CrossReferencesReport, set to the
 * page setup's paper and orientation, in a SombSubReport. The nested report hands the repository's
 * cross-reference rows to its OneTableReport base and describes four columns bound by property
 * name. In PreUpdate it fills the displayed address, object and rung only where each changes from
 * the previous row, so a repeated value prints once per group. It also pads each new address with
 * dots until the text is wider than the address column.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
	#region Using directives

	using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
	using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
	using JaldeMex.Automation.SoMachineBasic.Entities.Report;
	using JaldeMex.Automation.SoMachineBasic.ReportTool;

	using DevExpress.XtraPrinting;
	using DevExpress.XtraReports.UI;

	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;

	#endregion

	internal class ReportCrossReferencesFactory : IReportFactory
	{
		#region IReportFactory Members

		public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport,
			XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
		{
			// The report constructor sets tocTitle from tocParent. Here subReport, height, level
			// and isFirstChild have no effect on the result.
			var report = new CrossReferencesReport(reportRepository, width, tocParent, out tocTitle)
			{
				PaperKind = pageSetup.PaperKind,
				Landscape = pageSetup.IsLandscape
			};

			var sub = new SombSubReport
			{
				ReportSource = report
			};

			return sub;
		}

		#endregion

		#region Nested type: CrossReferencesReport

		private class CrossReferencesReport : OneTableReport
		{
			#region Constants and Fields

			/// <summary>
			/// These strings must match the row properties each column binds to; the three
			/// Displayed values are the ones PreUpdate assigns, while Code is read as the row holds
			/// it.
			/// </summary>
			private const string DisplayedAddressProperty = "DisplayedAddress";
			private const string ObjectProperty = "DisplayedObject";
			private const string RungProperty = "DisplayedRung";
			private const string CodeProperty = "Code";

			#endregion

			#region Constructors and Destructors

			/// <summary>
			/// The cross-reference rows are fetched from the repository once, while the report is
			/// being constructed.
			/// </summary>
			public CrossReferencesReport(IReportRepository reportRepository, float width, XRControl tocParent,
				out XRControl tocTitle)
				: base(reportRepository.GetCrossReferenceData(), width, tocParent, out tocTitle, 1, true)
			{
			}

			#endregion

			#region Properties

			protected override string Title
			{
				get
				{
					return LocalizationResources.CrossReferenceTable;
				}
			}

			protected override bool AddTableFooterClosingLine
			{
				get
				{
					return true;
				}
			}

			/// <summary>
			/// Widths are fractions of the table width and add up to 1.0 (0.14 + 0.26 + 0.26 +
			/// 0.34). A new array is built on every get. PreUpdate reads element 0 to size the
			/// address padding, so the address column must stay first.
			/// </summary>
			protected override CellFormatOptions[] CellsFormatDescription
			{
				get
				{
					return new[]
					{
						new CellFormatOptions
						{
							Header = LocalizationResources.Address,
							PropertyName = DisplayedAddressProperty,
							WidthPercent = 0.14f,
							BorderSide = BorderSide.Left
						},
						new CellFormatOptions
						{
							Header = LocalizationResources.Object,
							PropertyName = ObjectProperty,
							WidthPercent = 0.26f,
							BorderSide = BorderSide.Left | BorderSide.Right
						},
						new CellFormatOptions
						{
							Header = LocalizationResources.Rung,
							PropertyName = RungProperty,
							WidthPercent = 0.26f,
							BorderSide = BorderSide.Left | BorderSide.Right
						},
						new CellFormatOptions
						{
							Header = LocalizationResources.Code,
							PropertyName = CodeProperty,
							WidthPercent = 0.34f,
							BorderSide = BorderSide.Right
						}
					};
				}
			}

			#endregion

			#region Methods

			protected override IEnumerable<TableListData> PreUpdate(IEnumerable<TableListData> datas, float width)
			{
				// The array holds the same row objects that are mutated below and returned. Cast
				// throws if any item is not a ReportCrossReferenceData.
				ReportCrossReferenceData[] localDatas = datas.Cast<ReportCrossReferenceData>().ToArray();

				// Manage the repetition of the links and objects
				string previousAddress = string.Empty;
				string previousObject = string.Empty;
				string previousRung = string.Empty;


				float maxWidth;
				foreach(ReportCrossReferenceData data in localDatas)
				{
					// For rows with addresses A, A, B, the first A and B set DisplayedAddress and
					// the second A leaves it untouched. A new address clears previousObject and
					// previousRung, so the object and rung show again even if they equal the
					// previous group's.
					if(previousAddress != data.Address)
					{
						previousAddress = data.DisplayedAddress = data.Address;
						previousObject = string.Empty;
						previousRung = string.Empty;

						// For example, a width of 500 gives a limit of 0.14 × 500 = 70.
						maxWidth = CellsFormatDescription[0].WidthPercent * width;

						// Dots are appended one at a time while the measured text still fits, so
						// the loop stops at the first length wider than the column.
						while(ReportControl.TextWidth(data.DisplayedAddress, ReportFont.TableContent) <= maxWidth)
						{
							data.DisplayedAddress = string.Format("{0}.", data.DisplayedAddress);
						}
					}

					// A new object clears previousRung, so the first rung under each object is
					// always shown.
					if(previousObject != data.Object)
					{
						previousRung = string.Empty;
						previousObject = data.DisplayedObject = data.Object;
					}

					if(previousRung != data.Rung)
					{
						previousRung = data.DisplayedRung = data.Rung;
					}
				}

				return localDatas;
			}

			/// <summary>
			/// The header row gets all four borders, the header font and centred text, with 2 units
			/// of horizontal padding.
			/// </summary>
			protected override XRTable CreateHeaderTable(float top, float width, XRControl tocParent)
			{
				return new XRTable
				{
					BookmarkParent = tocParent,
					LocationF = new PointF(0, top),
					WidthF = width,
					Borders = BorderSide.Left | BorderSide.Top | BorderSide.Bottom | BorderSide.Right,
					Padding = new PaddingInfo(2, 2, 0, 0),
					Font = ReportFont.TableHeader,
					TextAlignment = TextAlignment.MiddleCenter,
				};
			}

			#endregion
		}

		#endregion
	}
}
