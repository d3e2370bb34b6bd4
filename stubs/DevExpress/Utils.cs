// Stand-in for DevExpress utilities (DevExpress.Utils): points in floating coordinates, colours and the
// three-state boolean the report code uses. Called members only.
using System.Drawing;

namespace DevExpress.Utils
{
    /// <summary>A point in floating coordinates.</summary>
    public struct PointFloat
    {
        /// <summary>Creates the point (<paramref name="x"/>, <paramref name="y"/>).</summary>
        public PointFloat(float x, float y)
            : this()
        {
            X = x;
            Y = y;
        }

        /// <summary>Horizontal coordinate.</summary>
        public float X { get; set; }

        /// <summary>Vertical coordinate.</summary>
        public float Y { get; set; }
    }

    /// <summary>Named colours.</summary>
    public static class DXColor
    {
        /// <summary>Black.</summary>
        public static Color Black
        {
            get { return Color.Black; }
        }

        /// <summary>Red.</summary>
        public static Color Red
        {
            get { return Color.Red; }
        }
    }

    /// <summary>A boolean that may also take its default.</summary>
    public enum DefaultBoolean
    {
        /// <summary>True.</summary>
        True = 0,

        /// <summary>False.</summary>
        False = 1,

        /// <summary>The default of the setting.</summary>
        Default = 2
    }
}
