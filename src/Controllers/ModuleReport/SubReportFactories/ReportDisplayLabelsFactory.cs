/*
 * Builds the labels sub-report. The factory asks the repository for display label data and returns
 * no sub-report when that data is null. Otherwise it wraps a DisplayLabelsReport, set to the page
 * setup's paper kind and orientation, in a SombSubReport. The nested report adds a title, a
 * key-value table of the activated languages, and then one labels table per language. Both passes
 * sort the languages by value, so the list and the tables come out in the same order.
 */
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
	internal class ReportDisplayLabelsFactory : IReportFactory
	{
		public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
		{
			var data = reportRepository.GetDisplayLabels();

			if (data == null)
			{
				// tocTitle is an out parameter, so it must be assigned before the early return;
				// callers get null for both results.
				tocTitle = null;
				return null;
			}

			var report = new DisplayLabelsReport(data, width, level, tocParent, isFirstChild, out tocTitle) { PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape, };

			return new SombSubReport { ReportSource = report };
		}

		private class DisplayLabelsReport : SombReport
		{
			public DisplayLabelsReport(ReportDisplayLabelsData data, float width, int level, XRControl tocParent, bool isFirstChild, out XRControl tocTitle)
			{
				Margins = new Margins(0, 0, 10, 0);
				Version = Business.Controllers.ModuleReport.Utils.KReport.Version;

				// Add title

				this.AddTitle(LocalizationResources.Labels, level, width, !isFirstChild, tocParent, out tocTitle);

				// Add activate language

				var activatedLanguages = new List<KeyValueData>();
				foreach (var language in data.ActivatedLanguages.OrderBy(l => l.Value))
				{
					// Only the first row carries the languages caption as its key; later rows get
					// an empty key. With three languages, the keys are caption, empty, empty.
					activatedLanguages.Add(new KeyValueData(activatedLanguages.Count == 0 ? LocalizationResources.DisplayTreeItemLanguagesSupport : string.Empty, language.Value));
				}

				this.AddKeyValueTable(width, activatedLanguages);

				// Add label table table for each languages

				var i = 2;
				// The counter passed as the fifth argument starts at 2 and grows by one per
				// language. Each table is placed one level below the title and under tocTitle.
				foreach (var language in data.ActivatedLanguages.OrderBy(l => l.Value))
				{
					var labels = data.GetLabelByCodeLanguage(language.Key);
					this.AddKeyValueTable(width, labels, language.Value, level + 1, i++, tocTitle);
				}
			}
		}
	}
}
