// Stand-in for DevExpress XtraReports (DevExpress.XtraReports.UI): reports and their bands. A report is a tree
// of bands holding controls; detail report bands repeat their bands over a data source. Plain holders: nothing
// is laid out, rendered or printed. Called members only.
using System.Collections.Generic;
using System.Drawing.Printing;

namespace DevExpress.XtraReports.UI
{
    /// <summary>A horizontal band of a report, holding controls.</summary>
    public abstract class Band : XRControl
    {
        /// <summary>Raised before the band is printed.</summary>
        public event PrintEventHandler BeforePrint;

        /// <summary>Raises <see cref="BeforePrint"/>.</summary>
        protected virtual void OnBeforePrint(PrintEventArgs e)
        {
            var handler = BeforePrint;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }

    /// <summary>The bands of a report or detail report band.</summary>
    public class BandCollection : List<Band>
    {
        private readonly XRControl _owner;

        /// <summary>Creates the bands of <paramref name="owner"/>.</summary>
        public BandCollection(XRControl owner)
        {
            _owner = owner;
        }

        /// <summary>Adds <paramref name="band"/>.</summary>
        public new void Add(Band band)
        {
            band.Parent = _owner;
            base.Add(band);
        }

        /// <summary>Adds every band of <paramref name="bands"/> (each must be a band).</summary>
        public void AddRange(XRControl[] bands)
        {
            foreach (var band in bands)
            {
                Add((Band)band);
            }
        }
    }

    /// <summary>The band printed once per data row.</summary>
    public class DetailBand : Band
    {
        /// <summary>Whether the band is kept on the page of its detail reports.</summary>
        public bool KeepTogetherWithDetailReports { get; set; }
    }

    /// <summary>The header of a group; may repeat on every page.</summary>
    public class GroupHeaderBand : Band
    {
        /// <summary>Whether the band is printed again on every page the group spans.</summary>
        public bool RepeatEveryPage { get; set; }
    }

    /// <summary>The footer of a group; may repeat on every page.</summary>
    public class GroupFooterBand : Band
    {
        /// <summary>Whether the band is printed again on every page the group spans.</summary>
        public bool RepeatEveryPage { get; set; }
    }

    /// <summary>A band holding its own bands, repeated over its data source.</summary>
    public class DetailReportBand : Band
    {
        private readonly BandCollection _bands;

        /// <summary>Creates an empty detail report band.</summary>
        public DetailReportBand()
        {
            _bands = new BandCollection(this);
        }

        /// <summary>The band's own bands.</summary>
        public BandCollection Bands
        {
            get { return _bands; }
        }

        /// <summary>Data the bands repeat over.</summary>
        public object DataSource { get; set; }

        /// <summary>Order among the detail report bands of the same parent.</summary>
        public int Level { get; set; }

        /// <summary>Releases the band and its bands.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var band in _bands.ToArray())
                {
                    band.Dispose();
                }
                _bands.Clear();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>A report: bands over a data source, on pages of a given paper.</summary>
    public class XtraReport : Band
    {
        private readonly BandCollection _bands;

        /// <summary>Creates an empty report.</summary>
        public XtraReport()
        {
            _bands = new BandCollection(this);
            Margins = new Margins(100, 100, 100, 100);
            PaperKind = PaperKind.Letter;
        }

        /// <summary>The report's bands.</summary>
        public BandCollection Bands
        {
            get { return _bands; }
        }

        /// <summary>Data the detail band repeats over.</summary>
        public object DataSource { get; set; }

        /// <summary>Page margins.</summary>
        public Margins Margins { get; set; }

        /// <summary>Paper size.</summary>
        public PaperKind PaperKind { get; set; }

        /// <summary>Whether pages are printed in landscape.</summary>
        public bool Landscape { get; set; }

        /// <summary>Version of the report layout.</summary>
        public string Version { get; set; }

        /// <summary>
        /// Writes the report to <paramref name="path"/>. Stand-in for the PDF export: the document is written as
        /// plain text, one line per printed text and one line per data row of a band.
        /// </summary>
        public void ExportToPdf(string path)
        {
            using (var writer = new System.IO.StreamWriter(path, false, System.Text.Encoding.UTF8))
            {
                ReportTextWriter.Write(this, writer);
            }
        }

        /// <summary>Releases the report and its bands.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var band in _bands.ToArray())
                {
                    band.Dispose();
                }
                _bands.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
