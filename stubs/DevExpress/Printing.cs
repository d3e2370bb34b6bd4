// Stand-in for DevExpress printing (DevExpress.XtraPrinting): the value types the report code sets on report
// controls (text alignment, borders, padding, picture sizing, page information). Called members only.
using System;

namespace DevExpress.XtraPrinting
{
    /// <summary>Alignment of text in a control.</summary>
    public enum TextAlignment
    {
        /// <summary>Top, left.</summary>
        TopLeft = 1,

        /// <summary>Top, centred.</summary>
        TopCenter = 2,

        /// <summary>Middle, left.</summary>
        MiddleLeft = 16,

        /// <summary>Middle, centred.</summary>
        MiddleCenter = 32,

        /// <summary>Middle, right.</summary>
        MiddleRight = 64
    }

    /// <summary>Sides of a control that have a border.</summary>
    [Flags]
    public enum BorderSide
    {
        /// <summary>No border.</summary>
        None = 0,

        /// <summary>Left side.</summary>
        Left = 1,

        /// <summary>Top side.</summary>
        Top = 2,

        /// <summary>Right side.</summary>
        Right = 4,

        /// <summary>Bottom side.</summary>
        Bottom = 8,

        /// <summary>All four sides.</summary>
        All = Left | Top | Right | Bottom
    }

    /// <summary>How a picture fits its control.</summary>
    public enum ImageSizeMode
    {
        /// <summary>Drawn at its size from the top-left corner.</summary>
        Normal = 0,

        /// <summary>Scaled to fit, keeping its proportions.</summary>
        ZoomImage = 4
    }

    /// <summary>What a page information control prints.</summary>
    public enum PageInfo
    {
        /// <summary>Nothing.</summary>
        None = 0,

        /// <summary>"page / total pages".</summary>
        NumberOfTotal = 2,

        /// <summary>The date and time of printing.</summary>
        DateTime = 5
    }

    /// <summary>Inner spacing of a control, per side, at a resolution.</summary>
    public struct PaddingInfo
    {
        /// <summary>Creates the padding, at 100 dots per inch.</summary>
        public PaddingInfo(int left, int right, int top, int bottom)
            : this(left, right, top, bottom, 100f)
        {
        }

        /// <summary>Creates the padding at <paramref name="dpi"/>.</summary>
        public PaddingInfo(int left, int right, int top, int bottom, float dpi)
            : this()
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
            Dpi = dpi;
        }

        /// <summary>Left spacing.</summary>
        public int Left { get; set; }

        /// <summary>Right spacing.</summary>
        public int Right { get; set; }

        /// <summary>Top spacing.</summary>
        public int Top { get; set; }

        /// <summary>Bottom spacing.</summary>
        public int Bottom { get; set; }

        /// <summary>Resolution the spacing is given in.</summary>
        public float Dpi { get; set; }
    }
}
