using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;

using Microsoft.Practices.Prism.Events;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
    /// <summary>
    /// Manages all interactions with the report view.
    /// </summary>
    public class ReportViewController : BaseController<IModuleReportView>
    {
        #region Properties
        /// <summary>
        /// Gets or sets the Current Report View Model
        /// </summary>
        public IDirtyViewModel CurrentReportViewModel { get; set; }
        #endregion

        /// <summary>
        /// Creates the controller with the current project's report settings as the view model that
        /// Apply and Cancel act on.
        /// </summary>
        public ReportViewController()
        {
            CurrentReportViewModel = new ReportSettingsViewModel(ReportConfiguration.SubReports);
        }

        /// <summary>
        /// Reads the report settings of the project just loaded.
        /// </summary>
        protected override void OnCurrentProjectLoaded(object sender, ProjectLoadedEventArgs args)
        {
            if (CurrentReportViewModel != null)
            {
                CurrentReportViewModel.CleanCurrentViewModel();
            }
        }

        #region Apply commands

        /// <summary>
        /// Applies changes.
        /// </summary>
        public void ApplyCommandExecute()
        {
            if (ApplyCommandCanExecute())
            {
                CurrentReportViewModel.SaveCurrentViewModel();
            }
        }

        /// <summary>
        /// Verifies whether the operation can be executed or not.
        /// </summary>
        /// <returns>True if the command can be executed.</returns>
        public bool ApplyCommandCanExecute()
        {
            // Apply needs pending changes anywhere in the view model tree and a valid state; with
            // no view model set, the command stays disabled.
            return CurrentReportViewModel != null && CurrentReportViewModel.DeepDirty && CurrentReportViewModel.IsValid;
        }
        #endregion

        #region CancelCommand
        /// <summary>
        /// Cancels changes.
        /// </summary>
        public void CancelCommandExecute()
        {
            // Cleaning is skipped when nothing is dirty, matching CancelCommandCanExecute so a
            // direct call without changes does nothing.
            if (CurrentReportViewModel != null && CurrentReportViewModel.DeepDirty)
            {
                CurrentReportViewModel.CleanCurrentViewModel();
            }
        }

        /// <summary>
        /// Verifies whether the operation can be executed or not.
        /// </summary>
        /// <returns>True if the command can be executed.</returns>
        public bool CancelCommandCanExecute()
        {
            // Unlike apply, cancelling does not require the view model to be valid, so invalid
            // edits can still be discarded.
            return CurrentReportViewModel != null && CurrentReportViewModel.DeepDirty;
        }
        #endregion

        #region Report generation

        /// <summary>
        /// File name of the report configuration shipped with the program.
        /// </summary>
        public const string ConfigurationFileName = "ReportConfiguration.xml";

        private readonly Dictionary<string, IReportFactory> _factories = new Dictionary<string, IReportFactory>();

        private IReportRepository _reportRepository;

        private ReportConfiguration _reportConfiguration;

        private PageSetup _pageSetup = new PageSetup();

        /// <summary>
        /// Gets or sets the configuration of the report (its sections and their factories); the one shipped
        /// with the program when none is set.
        /// </summary>
        public ReportConfiguration ReportConfiguration
        {
            get { return _reportConfiguration ?? (_reportConfiguration = LoadDefaultConfiguration()); }
            set { _reportConfiguration = value; }
        }

        /// <summary>
        /// Gets or sets the paper the report is laid out on.
        /// </summary>
        public PageSetup PageSetup
        {
            get { return _pageSetup; }
            set { _pageSetup = value; }
        }


        /// <summary>
        /// Reads a report configuration.
        /// </summary>
        public static ReportConfiguration LoadConfiguration(Stream stream)
        {
            return (ReportConfiguration)new XmlSerializer(typeof(ReportConfiguration)).Deserialize(stream);
        }

        /// <summary>
        /// Reads the report configuration shipped beside the program (lib/ReportTool/ReportConfiguration.xml).
        /// </summary>
        public static ReportConfiguration LoadDefaultConfiguration()
        {
            string directory = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            using (Stream stream = File.OpenRead(Path.Combine(Path.Combine(Path.Combine(directory, "lib"), "ReportTool"), ConfigurationFileName)))
            {
                return LoadConfiguration(stream);
            }
        }

        /// <summary>
        /// Whether the project prints the section <paramref name="subReport"/> (a section the project has no
        /// setting for is printed).
        /// </summary>
        public bool IsSelected(SubReport subReport)
        {
            SubReportConfiguration setting = GetSetting(subReport.Guid);
            return setting == null || setting.IsSelected;
        }

        private SubReportConfiguration GetSetting(Guid id)
        {
            Entities.Report.ReportConfiguration settings = CurrentProject == null ? null : CurrentProject.ReportConfiguration;
            return settings == null || settings.SubReportConfigurations == null
                ? null
                : settings.SubReportConfigurations.FirstOrDefault(s => s.Id == id);
        }

        private IReportFactory GetFactory(string factoryId)
        {
            IReportFactory factory;
            if (_factories.TryGetValue(factoryId, out factory))
            {
                return factory;
            }

            Factory description = ReportConfiguration.Factories.FirstOrDefault(f => f.Id == factoryId);
            if (description == null)
            {
                throw new InvalidOperationException(string.Format("The report configuration has no factory '{0}'.", factoryId));
            }

            Assembly assembly = string.IsNullOrEmpty(description.AssemblyName) ? Assembly.GetExecutingAssembly() : Assembly.Load(description.AssemblyName);
            Type type = assembly.GetType(description.TypeName, true);
            factory = (IReportFactory)Activator.CreateInstance(type, true);
            _factories[factoryId] = factory;
            return factory;
        }

        /// <summary>
        /// Builds the report of the current project: the cover, the table of contents, then for each sub report of
        /// the report configuration the project prints, the part its factory builds from the project's data, with
        /// the header and footer repeated on every page.
        /// </summary>
        public SombReport GenerateReport()
        {
            _reportRepository = new ReportRepositoryBase();
            _factories.Clear();
            SizeF page = GetPrintableSize(PageSetup);
            float width = page.Width;
            float height = page.Height;

            var report = new SombReport
            {
                PaperKind = PageSetup.PaperKind,
                Landscape = PageSetup.IsLandscape,
                Margins = new Margins(PageSetup.Left, PageSetup.Right, PageSetup.Top, PageSetup.Bottom)
            };

            // Header and footer, printed again on every page.
            float headerHeight;
            XRControl[] header = ReportHeaderFactory.CreateControls(_reportRepository, PageSetup, width, out headerHeight);
            if (header != null)
            {
                var headerBand = new GroupHeaderBand { RepeatEveryPage = true, HeightF = headerHeight, WidthF = width };
                headerBand.Controls.AddRange(header);
                report.Bands.Add(headerBand);
            }

            // Cover, alone on its page.
            var cover = new SombDetailBand { HeightF = height };
            XRControl[] coverControls = ReportCoverFactory.CreateControls(_reportRepository, PageSetup, width, height);
            if (coverControls != null)
            {
                cover.Controls.AddRange(coverControls);
            }
            cover.Controls.Add(new XRPageBreak { TopF = height });
            report.Bands.Add(cover);

            // Table of contents, filled once the sections are built.
            var tableOfContents = new SombDetailBand { WidthF = width };
            report.Bands.Add(tableOfContents);

            foreach (Band band in CreateSections(ReportConfiguration.SubReports, null, width, height, 1))
            {
                report.Bands.Add(band);
            }

            FillTableOfContents(report, tableOfContents, width);

            float footerHeight;
            XRControl[] footer = ReportFooterFactory.CreateControls(_reportRepository, PageSetup, width, out footerHeight);
            if (footer != null)
            {
                var footerBand = new GroupFooterBand { RepeatEveryPage = true, HeightF = footerHeight, WidthF = width };
                footerBand.Controls.AddRange(footer);
                report.Bands.Add(footerBand);
            }

            return report;
        }

        /// <summary>
        /// Builds the report of the current project and writes it to <paramref name="path"/> as PDF.
        /// </summary>
        public void ExportReport(string path)
        {
            SombReport report = GenerateReport();
            report.ExportToPdf(path);
            report.Dispose();
        }

        /// <summary>
        /// Builds the sections of <paramref name="subReports"/> the project prints, each followed by its children;
        /// a section that hides when empty is left out with its children when none of them prints anything.
        /// </summary>
        private List<Band> CreateSections(IEnumerable<SubReport> subReports, XRControl tocParent, float width, float height, int level)
        {
            var bands = new List<Band>();
            if (subReports == null)
            {
                return bands;
            }

            bool isFirstChild = true;
            foreach (SubReport subReport in subReports.Where(IsSelected))
            {
                IReportFactory factory = GetFactory(subReport.FactoryId);
                var own = new List<Band>();
                var children = new List<Band>();

                var reportFactory2 = factory as IReportFactory2;
                if (reportFactory2 != null && subReport.SubReportElements != null && subReport.SubReportElements.Count > 0)
                {
                    // One part for each element of the project the section is about (controller, cartridges, modules …).
                    foreach (BaseEntity element in subReport.SubReportElements.SelectMany(e => _reportRepository.GetSubReportElement(e)))
                    {
                        XRControl tocTitle;
                        SombSubReport part = reportFactory2.Create(_reportRepository, PageSetup, subReport, tocParent, width, height, level, isFirstChild, element, out tocTitle);
                        AddPart(own, part, width);
                        children.AddRange(CreateSections(subReport.Children, tocTitle ?? tocParent, width, height, level + 1));
                    }
                }
                else
                {
                    XRControl tocTitle;
                    SombSubReport part = factory.Create(_reportRepository, PageSetup, subReport, tocParent, width, height, level, isFirstChild, out tocTitle);
                    AddPart(own, part, width);
                    children.AddRange(CreateSections(subReport.Children, tocTitle ?? tocParent, width, height, level + 1));
                }

                if (subReport.HideWhenEmpty && children.Count == 0 && subReport.Children != null && subReport.Children.Count > 0)
                {
                    foreach (Band band in own)
                    {
                        band.Dispose();
                    }
                    continue;
                }

                bands.AddRange(own);
                bands.AddRange(children);
                isFirstChild = false;
            }

            return bands;
        }

        private static void AddPart(List<Band> bands, SombSubReport part, float width)
        {
            if (part == null)
            {
                return;
            }

            part.WidthF = width;
            var band = new SombDetailBand();
            band.Controls.Add(part);
            bands.Add(band);
        }

        /// <summary>
        /// Lists every bookmarked title of the report in <paramref name="tableOfContents"/>, indented by its
        /// depth below its table-of-contents parent.
        /// </summary>
        private static void FillTableOfContents(XtraReport report, Band tableOfContents, float width)
        {
            var titles = new List<XRControl>();
            CollectBookmarks(report, titles);

            float top = 0;
            foreach (XRControl title in titles)
            {
                int depth = 0;
                for (XRControl parent = title.BookmarkParent; parent != null && depth < 10; parent = parent.BookmarkParent)
                {
                    depth++;
                }

                XRTableOfContentsLevel style = ReportFont.TocLevels[Math.Min(depth, ReportFont.TocLevels.Length - 1)];
                tableOfContents.Controls.Add(new XRLabel
                {
                    Text = title.Bookmark,
                    Font = style.Font,
                    LeftF = depth * 20f,
                    TopF = top,
                    WidthF = width - depth * 20f,
                    HeightF = style.Height
                });
                top += style.Height;
            }

            tableOfContents.HeightF = top;
            tableOfContents.Controls.Add(new XRPageBreak { TopF = top });
        }

        private static void CollectBookmarks(XRControl control, List<XRControl> titles)
        {
            if (!string.IsNullOrEmpty(control.Bookmark))
            {
                titles.Add(control);
            }

            var xtraReport = control as XtraReport;
            if (xtraReport != null)
            {
                foreach (Band band in xtraReport.Bands)
                {
                    CollectBookmarks(band, titles);
                }
            }

            var detailReport = control as DetailReportBand;
            if (detailReport != null)
            {
                foreach (Band band in detailReport.Bands)
                {
                    CollectBookmarks(band, titles);
                }
            }

            var subreport = control as XRSubreport;
            if (subreport != null && subreport.ReportSource != null)
            {
                CollectBookmarks(subreport.ReportSource, titles);
            }

            foreach (XRControl child in control.Controls)
            {
                CollectBookmarks(child, titles);
            }
        }

        /// <summary>
        /// The printable size (hundredths of an inch) of a page of <paramref name="pageSetup"/>.
        /// </summary>
        public static SizeF GetPrintableSize(PageSetup pageSetup)
        {
            SizeF paper;
            switch (pageSetup.PaperKind)
            {
                case PaperKind.Letter:
                    paper = new SizeF(850, 1100);
                    break;
                case PaperKind.Legal:
                    paper = new SizeF(850, 1400);
                    break;
                case PaperKind.A3:
                    paper = new SizeF(1169, 1654);
                    break;
                default:
                    paper = new SizeF(827, 1169);
                    break;
            }

            if (pageSetup.IsLandscape)
            {
                paper = new SizeF(paper.Height, paper.Width);
            }

            return new SizeF(paper.Width - pageSetup.Left - pageSetup.Right, paper.Height - pageSetup.Top - pageSetup.Bottom);
        }

        #endregion
    }
}
