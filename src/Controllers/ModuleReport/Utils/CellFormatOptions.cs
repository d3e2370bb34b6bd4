/*
 * Holds per-cell formatting for report table columns: header text, alignment, border, font, the
 * bound property name and width values. A lazily built shared list supplies a two-column key/value
 * layout.
 */
using System.Collections.Generic;
using System.Drawing;
using DevExpress.XtraPrinting;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils
{
    public class CellFormatOptions
    {
        /// <summary>
        /// Cache behind KeyValueFormatOptions; it is null until the first read.
        /// </summary>
        private static List<CellFormatOptions> _keyValueFormatOptions;

        /// <summary>
        /// New instances start middle-left aligned, without borders, in the table-content font.
        /// </summary>
        internal CellFormatOptions()
        {
            Alignment = TextAlignment.MiddleLeft;
            BorderSide = BorderSide.None;
            Font = ReportFont.TableContent;
        }

        internal string Header { get; set; }

        internal TextAlignment Alignment { get; set; }

        internal BorderSide BorderSide { get; set; }

        internal Font Font { get; set; }

        internal string PropertyName { get; set; }

        internal float WidthPercent { get; set; }

        internal float Width { get; set; }

        internal static List<CellFormatOptions> KeyValueFormatOptions
        {
            get
            {
                if (null != _keyValueFormatOptions)
                {
                    return _keyValueFormatOptions;
                }

                // Built once on first access. Later reads return the same list and the same option
                // objects, so a change made by one caller is seen by every later caller. The 0.30
                // and 0.70 width fractions add up to 1.0. The key column uses the table-header
                // font and the value column the content font.
                _keyValueFormatOptions = new List<CellFormatOptions>()
                {
                    new CellFormatOptions()
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        BorderSide = BorderSide.None,
                        Font = ReportFont.TableHeader,
                        PropertyName = "Key",
                        WidthPercent = 0.30f
                    },
                    new CellFormatOptions()
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        BorderSide = BorderSide.None,
                        Font = ReportFont.TableContent,
                        PropertyName = "Value",
                        WidthPercent = 0.70f
                    }
                };

                return _keyValueFormatOptions;
            }
        }
    }
}
