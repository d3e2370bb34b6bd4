// Stand-in for DevExpress XtraReports (DevExpress.XtraReports.UI), which no registry here serves: a plain object
// tree of report controls holding what the report code sets (bounds, text, font, colours, borders, padding,
// alignment, bookmarks, child controls and data bindings). It renders and prints nothing. Called members only.
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.UI
{
    /// <summary>A report control: its bounds, appearance, children and data bindings.</summary>
    public class XRControl : IDisposable
    {
        private readonly XRControlCollection _controls;
        private readonly XRBindingCollection _dataBindings = new XRBindingCollection();
        private readonly StylePriority _stylePriority = new StylePriority();
        private readonly StyleUsing _parentStyleUsing = new StyleUsing();

        /// <summary>Creates an empty control.</summary>
        public XRControl()
        {
            _controls = new XRControlCollection(this);
            Visible = true;
            CanGrow = true;
            WordWrap = true;
            ForeColor = Color.Black;
            BackColor = Color.Transparent;
            BorderColor = Color.Black;
            BorderWidth = 1f;
            Dpi = 100f;
        }

        /// <summary>Name of the control.</summary>
        public string Name { get; set; }

        /// <summary>Text shown.</summary>
        public virtual string Text { get; set; }

        /// <summary>Font of the text.</summary>
        public Font Font { get; set; }

        /// <summary>Colour of the text.</summary>
        public Color ForeColor { get; set; }

        /// <summary>Background colour.</summary>
        public Color BackColor { get; set; }

        /// <summary>Colour of the borders.</summary>
        public Color BorderColor { get; set; }

        /// <summary>Sides that have a border.</summary>
        public BorderSide Borders { get; set; }

        /// <summary>Width of the borders.</summary>
        public float BorderWidth { get; set; }

        /// <summary>Inner spacing.</summary>
        public PaddingInfo Padding { get; set; }

        /// <summary>Alignment of the text.</summary>
        public TextAlignment TextAlignment { get; set; }

        /// <summary>Whether the text may span several lines.</summary>
        public bool Multiline { get; set; }

        /// <summary>Whether long text wraps.</summary>
        public bool WordWrap { get; set; }

        /// <summary>Whether the control grows to fit its content.</summary>
        public bool CanGrow { get; set; }

        /// <summary>Whether the control is kept on one page.</summary>
        public bool KeepTogether { get; set; }

        /// <summary>Whether the control is shown.</summary>
        public bool Visible { get; set; }

        /// <summary>Vertical anchoring in the parent.</summary>
        public VerticalAnchorStyles AnchorVertical { get; set; }

        /// <summary>Resolution the sizes are given in.</summary>
        public float Dpi { get; set; }

        /// <summary>Entry of the document map (table of contents) for this control.</summary>
        public string Bookmark { get; set; }

        /// <summary>Control whose bookmark is the parent of this one.</summary>
        public XRControl BookmarkParent { get; set; }

        /// <summary>Left edge.</summary>
        public float LeftF { get; set; }

        /// <summary>Top edge.</summary>
        public float TopF { get; set; }

        /// <summary>Width.</summary>
        public float WidthF { get; set; }

        /// <summary>Height.</summary>
        public float HeightF { get; set; }

        /// <summary>Left edge, rounded.</summary>
        public int Left
        {
            get { return (int)Math.Round(LeftF); }
            set { LeftF = value; }
        }

        /// <summary>Top edge, rounded.</summary>
        public int Top
        {
            get { return (int)Math.Round(TopF); }
            set { TopF = value; }
        }

        /// <summary>Width, rounded.</summary>
        public int Width
        {
            get { return (int)Math.Round(WidthF); }
            set { WidthF = value; }
        }

        /// <summary>Height, rounded.</summary>
        public int Height
        {
            get { return (int)Math.Round(HeightF); }
            set { HeightF = value; }
        }

        /// <summary>Top-left corner, rounded.</summary>
        public Point Location
        {
            get { return new Point(Left, Top); }
            set
            {
                LeftF = value.X;
                TopF = value.Y;
            }
        }

        /// <summary>Top-left corner.</summary>
        public PointF LocationF
        {
            get { return new PointF(LeftF, TopF); }
            set
            {
                LeftF = value.X;
                TopF = value.Y;
            }
        }

        /// <summary>Size.</summary>
        public SizeF SizeF
        {
            get { return new SizeF(WidthF, HeightF); }
            set
            {
                WidthF = value.Width;
                HeightF = value.Height;
            }
        }

        /// <summary>Top-left corner.</summary>
        public PointFloat LocationFloat
        {
            get { return new PointFloat(LeftF, TopF); }
            set
            {
                LeftF = value.X;
                TopF = value.Y;
            }
        }

        /// <summary>The control holding this one.</summary>
        public XRControl Parent { get; internal set; }

        /// <summary>Child controls.</summary>
        public XRControlCollection Controls
        {
            get { return _controls; }
        }

        /// <summary>Bindings of the control's properties to data.</summary>
        public XRBindingCollection DataBindings
        {
            get { return _dataBindings; }
        }

        /// <summary>Which of the control's own appearance settings win over its style.</summary>
        public StylePriority StylePriority
        {
            get { return _stylePriority; }
        }

        /// <summary>Which appearance settings the control takes from its parent.</summary>
        public StyleUsing ParentStyleUsing
        {
            get { return _parentStyleUsing; }
        }

        /// <summary>Releases the control and its children.</summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Releases the children.</summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var control in _controls.ToArray())
                {
                    control.Dispose();
                }
                _controls.Clear();
            }
        }
    }

    /// <summary>Which appearance settings of a control win over its style.</summary>
    public class StylePriority
    {
        /// <summary>Creates the priorities, all on.</summary>
        public StylePriority()
        {
            UseFont = true;
            UseTextAlignment = true;
        }

        /// <summary>Whether the control's font wins.</summary>
        public bool UseFont { get; set; }

        /// <summary>Whether the control's text alignment wins.</summary>
        public bool UseTextAlignment { get; set; }
    }

    /// <summary>Which appearance settings a control takes from its parent.</summary>
    public class StyleUsing
    {
        /// <summary>Creates the settings, all taken from the parent.</summary>
        public StyleUsing()
        {
            UseBorders = true;
        }

        /// <summary>Whether the borders are the parent's.</summary>
        public bool UseBorders { get; set; }
    }

    /// <summary>The child controls of a control.</summary>
    public class XRControlCollection : List<XRControl>
    {
        private readonly XRControl _owner;

        /// <summary>Creates the collection of <paramref name="owner"/>.</summary>
        public XRControlCollection(XRControl owner)
        {
            _owner = owner;
        }

        /// <summary>Adds <paramref name="control"/> as a child.</summary>
        public new void Add(XRControl control)
        {
            control.Parent = _owner;
            base.Add(control);
        }

        /// <summary>Moves <paramref name="control"/> to position <paramref name="index"/> among the children.</summary>
        public void SetChildIndex(XRControl control, int index)
        {
            if (Remove(control))
            {
                Insert(Math.Min(Math.Max(index, 0), Count), control);
            }
        }

        /// <summary>Adds every control of <paramref name="controls"/> as a child.</summary>
        public void AddRange(XRControl[] controls)
        {
            foreach (var control in controls)
            {
                Add(control);
            }
        }
    }

    /// <summary>Vertical anchoring of a control.</summary>
    public enum VerticalAnchorStyles
    {
        /// <summary>Not anchored.</summary>
        None = 0,

        /// <summary>Anchored to the top.</summary>
        Top = 1,

        /// <summary>Anchored to the bottom.</summary>
        Bottom = 2,

        /// <summary>Anchored to both.</summary>
        Both = 3
    }
}
