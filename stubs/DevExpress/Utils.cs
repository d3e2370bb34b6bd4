// Stand-in for DevExpress utilities (DevExpress.Utils): points in floating coordinates, colours and the
// three-state boolean the report code uses. Called members only.
using System;
using System.Collections.Generic;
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

    /// <summary>Orders strings naturally: runs of digits compare by their number ("%M2" before "%M10").</summary>
    public class NaturalStringComparer : IComparer<string>, IDisposable
    {
        /// <summary>Compares <paramref name="x"/> and <paramref name="y"/> naturally, case-insensitively; null first.</summary>
        public int Compare(string x, string y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }
            int i = 0;
            int j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int startX = i;
                    int startY = j;
                    while (i < x.Length && char.IsDigit(x[i]))
                    {
                        i++;
                    }
                    while (j < y.Length && char.IsDigit(y[j]))
                    {
                        j++;
                    }
                    string numberX = x.Substring(startX, i - startX).TrimStart('0');
                    string numberY = y.Substring(startY, j - startY).TrimStart('0');
                    int result = numberX.Length != numberY.Length
                        ? numberX.Length.CompareTo(numberY.Length)
                        : string.CompareOrdinal(numberX, numberY);
                    if (result != 0)
                    {
                        return result;
                    }
                }
                else
                {
                    int result = char.ToUpperInvariant(x[i]).CompareTo(char.ToUpperInvariant(y[j]));
                    if (result != 0)
                    {
                        return result;
                    }
                    i++;
                    j++;
                }
            }
            return (x.Length - i).CompareTo(y.Length - j);
        }

        /// <summary>Releases nothing.</summary>
        public void Dispose()
        {
        }
    }
}
