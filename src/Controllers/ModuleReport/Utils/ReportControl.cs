using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using Image = System.Drawing.Image;
using Size = System.Drawing.Size;
using TextAlignment = DevExpress.XtraPrinting.TextAlignment;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils
{
    /// <summary>
    /// Helper class to build report controls.
    /// </summary>
    public static class ReportControl
    {
        /// <summary>
        /// Resolution in dots per inch for rendered and converted bitmaps. At 96 the pixel size of
        /// a rendered control equals its WPF size, since WPF units are 1/96 inch.
        /// </summary>
        internal static int DpiImage = 96;

        /// <summary>
        /// Retrieves the size for the specified string using the specified font.
        /// </summary>
        /// <param name="text">The text to measure.</param>
        /// <param name="font">The font to measure.</param>
        /// <returns>A width size.</returns>
        internal static float TextWidth(string text, Font font)
        {
      // http://www.codeproject.com/Articles/15309/Measuring-Text-Accurately
            float textSize = 0;
            // Any measuring failure is swallowed, so the result falls back to the 12px margin
            // alone.
            try
            {
                // A 1x1 bitmap only supplies a Graphics context to measure with; nothing is drawn
                // on it.
                using (var bm = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format16bppRgb565))
                    using (var gfx = Graphics.FromImage(bm))
                    {
                        // Rounded up so the label is never narrower than the text, e.g. 57.2
                        // becomes 58.
                        textSize = (float)Math.Ceiling(gfx.MeasureString(text, font).Width);
                    }
            }
            catch (Exception)
            {
            }

            // Extra width on top of the measured text, e.g. a measured 58 returns 70.
            return textSize + 12; // Set a 12px width margin
        }

        /// <summary>
        /// Builds a simple label.
        /// </summary>
        /// <param name="text">Control text.</param>
        /// <param name="font">Control font.</param>
        /// <param name="rect">Control bounds.</param>
        /// <param name="textAlignment">Control text alignment.</param>
        /// <returns>Created label.</returns>
        public static XRLabel Label(string text, Font font, ReportRect rect, TextAlignment textAlignment)
        {
            // Text is trimmed, so a null text throws here.
            var label = new XRLabel
            {
                Text = text.Trim(),
                Font = font,
                TextAlignment = textAlignment,
                LocationFloat = rect.Point,
                SizeF = rect.SizeF,
                Padding = new PaddingInfo(2, 2, 0, 0, 100),
                Borders = BorderSide.None
            };
            // With style priority off, the font and alignment set here win over any style applied
            // to the label.
            label.StylePriority.UseFont = false;
            label.StylePriority.UseTextAlignment = false;
            return label;
        }

        #region Title methods

        /// <summary>
        /// Creates a label for the specified title level.
        /// </summary>
        /// <param name="level">The title level.</param>
        /// <param name="text">The title caption.</param>
        /// <param name="top">The top of the label.</param>
        /// <param name="width">The width of the label.</param>
        /// <param name="tocParent">The typle of content parent.</param>
        /// <param name="topUpdated">The new top value for next control.</param>
        /// <param name="formatText">if set to <c>true</c> [format text].</param>
        /// <param name="addBookMark">if set to <c>true</c> [add book mark].</param>
        /// <returns>A label.</returns>
        internal static XRLabel Title(int level, string text, float top, float width, XRControl tocParent, out float topUpdated, bool formatText = true, bool addBookMark = true)
        {
            // Levels 1 to 5 map to the heading builders. Any other level gives a plain Normal
            // label 23 high.
            switch (level)
            {
                case 1: return Title1(text, top, width, tocParent, out topUpdated, formatText, addBookMark);
                case 2: return Title2(text, top, width, tocParent, out topUpdated, formatText, addBookMark);
                case 3: return Title3(text, top, width, tocParent, out topUpdated, formatText, addBookMark);
                case 4: return Title4(text, top, width, tocParent, out topUpdated, formatText, addBookMark);
                case 5: return Title5(text, top, width, tocParent, out topUpdated, formatText, addBookMark);
                default:
                    // For an unknown level the next top is reset to 0 rather than advanced past
                    // the label, so callers that chain tops will overlap.
                    topUpdated = 0;
                    return Label(text, ReportFont.Normal, new ReportRect(0, top, width, 23), TextAlignment.MiddleLeft);
            }
        }

        /// <summary>
        /// Creates a title for specified text, height, width, top.
        /// </summary>
        /// <param name="text">The text for this title.</param>
        /// <param name="top">The top of table which this table will be arrange.</param>
        /// <param name="width">The width of this table which will be using.</param>
        /// <param name="tocParent">The toc parent.</param>
        /// <param name="topUpdated">The top updated.</param>
        /// <param name="formatText">if set to <c>true</c> [format text].</param>
        /// <param name="addBookMark">if set to <c>true</c> [add book mark].</param>
        /// <returns>
        /// A label with specified title.
        /// </returns>
        internal static XRLabel Title1(string text, float top, float width, XRControl tocParent, out float topUpdated, bool formatText = true, bool addBookMark = true)
        {
            // Level 1 is built by TitleOptions, unlike levels 2 to 5, which are built inline here.
            var titleOptions = new TitleOptions(text, 1, tocParent, addBookMark, formatText) { TopF = top, WidthF = width };
            var label = titleOptions.CreateControl() as XRLabel;

            // If the control is not an XRLabel, the method returns null and the next top stays at
            // the given top.
            topUpdated = top;
            if (label != null)
            {
                topUpdated += label.HeightF;
            }

            return label;
        }

        /// <summary>
        /// Creates a title for specified text, height, width, top.
        /// </summary>
        /// <param name="text">The text for this title.</param>
        /// <param name="top">The top of table which this table will be arrange.</param>
        /// <param name="width">The width of this table which will be using.</param>
        /// <param name="tocParent">The toc parent.</param>
        /// <param name="topUpdated">The top updated.</param>
        /// <param name="formatText">if set to <c>true</c> [format text].</param>
        /// <param name="addBookMark">if set to <c>true</c> [add book mark].</param>
        /// <returns>
        /// A label with specified title.
        /// </returns>
        internal static XRLabel Title2(string text, float top, float width, XRControl tocParent, out float topUpdated, bool formatText = true, bool addBookMark = true)
        {
            // Levels 2 to 5 differ only in font, and level 2 also gets 20 extra units of space
            // above.
            var rect = ReportRect.Title(top, width);

            if (formatText)
            {
                // The bookmark gets the same formatted text as the label, so the table of contents
                // matches the heading.
                text = FormatBookMarkText(text);
            }

            // The space has to be added before the label is built, because the label copies the
            // rect's location and size when it is created.
            rect.AddTopSpace(20);

            var label = Label(text, ReportFont.Heading2, rect, TextAlignment.MiddleLeft);
            // KeepTogether asks the report not to split the heading across pages.
            label.KeepTogether = true;
            if (addBookMark)
            {
                label.BookmarkParent = tocParent;
                label.Bookmark = text;
            }

            // The next top is read from the rect after the extra space is added, so it includes
            // that space.
            rect.UpdateTopValue(out topUpdated);

            return label;
        }

        /// <summary>
        /// Creates a title for specified text, height, width, top.
        /// </summary>
        /// <param name="text">The text for this title.</param>
        /// <param name="top">The top of table which this table will be arrange.</param>
        /// <param name="width">The width of this table which will be using.</param>
        /// <param name="tocParent">The toc parent.</param>
        /// <param name="topUpdated">The top updated.</param>
        /// <param name="formatText">if set to <c>true</c> [format text].</param>
        /// <param name="addBookMark">if set to <c>true</c> [add book mark].</param>
        /// <returns>
        /// A label with specified title.
        /// </returns>
        internal static XRLabel Title3(string text, float top, float width, XRControl tocParent, out float topUpdated, bool formatText = true, bool addBookMark = true)
        {
            var rect = ReportRect.Title(top, width);

            if (formatText)
            {
                text = FormatBookMarkText(text);
            }
            
            var label = Label(text, ReportFont.Heading3, rect, TextAlignment.MiddleLeft);
            label.KeepTogether = true;
            if (addBookMark)
            {
                label.BookmarkParent = tocParent;
                label.Bookmark = text;
            }

            rect.UpdateTopValue(out topUpdated);

            return label;
        }

        /// <summary>
        /// Formats the book mark text with Title format.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>A new string which is formatted.</returns>
        private static string FormatBookMarkText(string text)
        {
            // The text is lowered first because ToTitleCase leaves all-capital words unchanged.
            // For example, "DIGITAL INPUTS" becomes "Digital Inputs". Casing follows the current
            // culture, and a null text throws.
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text.ToLower(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Creates a title for specified text, height, width, top.
        /// </summary>
        /// <param name="text">The text for this title.</param>
        /// <param name="top">The top of table which this table will be arrange.</param>
        /// <param name="width">The width of this table which will be using.</param>
        /// <param name="tocParent">The toc parent.</param>
        /// <param name="topUpdated">The top updated.</param>
        /// <param name="formatText">if set to <c>true</c> [format text].</param>
        /// <param name="addBookMark">if set to <c>true</c> [add book mark].</param>
        /// <returns>
        /// A label with specified title.
        /// </returns>
        internal static XRLabel Title4(string text, float top, float width, XRControl tocParent, out float topUpdated, bool formatText = true, bool addBookMark = true)
        {
            var rect = ReportRect.Title(top, width);

            if (formatText)
            {
                text = FormatBookMarkText(text);
            }

            var label = Label(text, ReportFont.Heading4, rect, TextAlignment.MiddleLeft);
            label.KeepTogether = true;
            if (addBookMark)
            {
                label.BookmarkParent = tocParent;
                label.Bookmark = text;
            }

            rect.UpdateTopValue(out topUpdated);

            return label;
        }

        /// <summary>
        /// Creates a title for specified text, height, width, top.
        /// </summary>
        /// <param name="text">The text for this title.</param>
        /// <param name="top">The top of table which this table will be arrange.</param>
        /// <param name="width">The width of this table which will be using.</param>
        /// <param name="tocParent">The toc parent.</param>
        /// <param name="topUpdated">The top updated.</param>
        /// <param name="formatText">if set to <c>true</c> [format text].</param>
        /// <param name="addBookMark">if set to <c>true</c> [add book mark].</param>
        /// <returns>
        /// A label with specified title.
        /// </returns>
        internal static XRLabel Title5(string text, float top, float width, XRControl tocParent, out float topUpdated, bool formatText = true, bool addBookMark = true)
        {
            var rect = ReportRect.Title(top, width);

            if (formatText)
            {
                text = FormatBookMarkText(text);
            }

            var label = Label(text, ReportFont.Heading5, rect, TextAlignment.MiddleLeft);
            label.KeepTogether = true;
            if (addBookMark)
            {
                label.BookmarkParent = tocParent;
                label.Bookmark = text;
            }

            rect.UpdateTopValue(out topUpdated);

            return label;
        }
        #endregion

        #region Table methods
        /// <summary>
        /// Creates a band only with a title or a title and a table. The table will be display only if it contains some values.
        /// </summary>
        /// <param name="topTitle">The top of table which this table will be arrange.</param>
        /// <param name="width">The width of this table which will be using.</param>
        /// <param name="tableBandOptions">The band options for the table.</param>
        /// <param name="titleBandOptions">The band options for the title.</param>
        /// <param name="tocTitle">The toc title.</param>
        /// <param name="emptyDataMessage">Message to display when there is no data in the table options.</param>
        /// <param name="topTable">The top of table which this table will be arrange.</param>
        /// <returns>
        /// One or two band.
        /// </returns>
        /// <exception cref="System.ArgumentException">topTitle cannot be negative.
        /// or
        /// width cannot be negative or zero.
        /// or
        /// titleBandOptions cannot be null.
        /// or
        /// tableBandOptions cannot be null.</exception>
        internal static Band[] TableBand(float topTitle, float width, TableBandOptions tableBandOptions, TitleBandOptions titleBandOptions, out XRControl tocTitle, string emptyDataMessage = "", float topTable = 0)
        {
            // All four checks throw ArgumentException, including for the null options.
            if (topTitle < 0)
            {
                throw new ArgumentException("topTitle cannot be negative.");
            }

            if (width <= 0)
            {
                throw new ArgumentException("width cannot be negative or zero.");
            }

            if (titleBandOptions == null)
            {
                throw new ArgumentException("titleBandOptions cannot be null.");
            }

            if (tableBandOptions == null)
            {
                throw new ArgumentException("tableBandOptions cannot be null.");
            }
            
            #region Table title

            // The title position is written into the caller's options object, so those options are
            // changed by this call.
            titleBandOptions.TitleOptions.TopF = topTitle;
            titleBandOptions.TitleOptions.WidthF = width;
            var band = titleBandOptions.CreateBand(out tocTitle);

            // No title band means no result at all: null is returned, not an empty array.
            if (band == null)
            {
                return null;
            }

            #endregion

            #region Table

            // An empty value list gives a single band: the title, a message, and the table header
            // if there is one. A null Values throws here.
            if (!tableBandOptions.Values.Any())
            {
                if (string.IsNullOrEmpty(emptyDataMessage))
                {
                    // An empty or null message falls back to the localized "no data" text.
                    emptyDataMessage = LocalizationResources.NoDataDefine;
                }

                // The message sits at a fixed 33 inside the title band, whatever topTitle was
                // passed in. The header follows one 23-high label row lower, at 56.
                topTitle = 33;
                var label = Label(emptyDataMessage, ReportFont.Normal, new ReportRect(0, topTitle, width, 23), TextAlignment.MiddleLeft);
                band.Controls.AddRange(new XRControl[] { label });

                var header = tableBandOptions.Header(width);
                if (header != null)
                {
                    topTitle += 23;
                    header.TopF = topTitle;
                    band.Controls.AddRange(new XRControl[] { header });
                }

                return new[] { band };
            }

            // topTable positions the table inside its own band, separate from the title band.
            tableBandOptions.TopF = topTable;
            var tableBand = tableBandOptions.CreateBand(width);

            // If the table band cannot be built, only the title band is returned.
            if (tableBand != null)
            {
                return new[] { band, tableBand };
            }

            #endregion

            return new[] { band };
        }

        /// <summary>
        /// Creates band with a title (if exists) and a table. The table will be display only if it contains some values.
        /// </summary>
        /// <param name="width">The width of this table which will be using.</param>
        /// <param name="addPageBreak">if set to <c>true</c> [add page break].</param>
        /// <param name="titleOptions">The title options.</param>
        /// <param name="tableBandOptions">The table band options.</param>
        /// <param name="msgForEmptyDataOptions">Message to display when there is no data in the table options.</param>
        /// <param name="tocTitle">The toc title.</param>
        /// <returns>
        /// A table and/or a title band list.
        /// </returns>
        /// <exception cref="System.ArgumentException">Width cannot be negative or zero.
        /// or
        /// titleOptions cannot be null.
        /// or
        /// tableBandOptions cannot be null.</exception>
        internal static Band[] BuildFrom(float width, bool addPageBreak, TitleOptions titleOptions, TableBandOptions tableBandOptions, LabelOptions msgForEmptyDataOptions, out XRControl tocTitle)
        {
            // Unlike TableBand, there is no top check here. The top comes from titleOptions.TopF.
            if (width <= 0)
            {
                throw new ArgumentException("Width cannot be negative or zero.");
            }

            if (titleOptions == null)
            {
                throw new ArgumentException("titleOptions cannot be null.");
            }

            if (tableBandOptions == null)
            {
                throw new ArgumentException("tableBandOptions cannot be null.");
            }

            #region Table title

            var titleBandOptions = new TitleBandOptions(titleOptions, addPageBreak);
            var band = titleBandOptions.CreateBand(out tocTitle);

            if (band == null)
            {
                return null;
            }

            #endregion

            #region Table

            // Values is checked for null here, so a missing list shows the message instead of
            // throwing.
            if (tableBandOptions != null)
            {
                if (tableBandOptions.Values == null || !tableBandOptions.Values.Any())
                {
                    // The message goes 33 below the title's top. For example, a title at 10 puts
                    // the message at 43 and the header at 66.
                    var topLabel = (titleOptions != null ? titleOptions.TopF : 0) + 33;
                    if (msgForEmptyDataOptions == null)
                    {
                        // A default message is created when none is given, and its position and
                        // width are overwritten in both cases.
                        msgForEmptyDataOptions = new LabelOptions(LocalizationResources.NoDataDefine);
                    }

                    msgForEmptyDataOptions.TopF = topLabel;
                    msgForEmptyDataOptions.WidthF = width;
                    var label = msgForEmptyDataOptions.CreateControl();
                    band.Controls.AddRange(new XRControl[] { label });

                    var header = tableBandOptions.Header(width);
                    if (header != null)
                    {
                        topLabel += 23;
                        header.TopF = topLabel;
                        band.Controls.AddRange(new XRControl[] { header });
                    }

                    return new[] { band };
                }
            }

            if (tableBandOptions == null)
            {
                return new[] { band };
            }

            var tableBand = tableBandOptions.CreateBand(width);
            #endregion
            return new Band[] { band, tableBand };
        }

        /// <summary>
        /// Creates a table with a row header.
        /// </summary>
        /// <param name="labels">The labels. One sub array per row. One element per cell in a row.</param>
        /// <param name="cellWidths">The cells widths.</param>
        /// <param name="alignments">The alignments for each cell of a row.</param>
        /// <param name="borderSide">Table border side.</param>
        /// <param name="left">The left value for FloatLocation.</param>
        /// <param name="top">The top value for FloatLocation.</param>
        /// <param name="width">The width limit for table.</param>
        /// <param name="yUpdate">The y offset of the next block component.</param>
        /// <returns>
        /// A new XRTable with a header row.
        /// </returns>
        internal static XRTable TableWithColHeader(string[][] labels, float[] cellWidths, TextAlignment[] alignments, BorderSide borderSide, float left, float top, float width, out float yUpdate)
        {
            // Every row is 18 high and the table width is fixed. The cells are sized from
            // cellWidths.
            var table = new XRTable
                          {
                              Padding = new PaddingInfo(0, 0, 2, 2),
                              Borders = borderSide,
                              WidthF = width,
                              LocationFloat = new DevExpress.Utils.PointFloat(left, top),
                              TextAlignment = TextAlignment.MiddleCenter
                          };

            // BeginInit and EndInit batch the row and cell additions so layout runs once.
            table.BeginInit();
            const int RowHeight = 18;
            XRTableRow row;
            XRTableCell cell;
            int i;

            // cellWidths and alignments must be at least as long as the longest row. An empty row
            // throws on index 0.
            foreach (var rowLabels in labels)
            {
                row = new XRTableRow { HeightF = RowHeight };
                {
                    // The first cell of each row is the row header, in header font. The other
                    // cells use content font and can wrap.
                    cell = new XRTableCell
                    {
                        WidthF = cellWidths[0],
                        Text = rowLabels[0],
                        TextAlignment = alignments[0],
                        Font = ReportFont.TableHeader
                    };
                    row.Cells.Add(cell);

                    for (i = 1; i < rowLabels.Length; i++)
                    {
                        cell = new XRTableCell
                                   {
                                       WidthF = cellWidths[i],
                                       Text = rowLabels[i],
                                       TextAlignment = alignments[i],
                                       Font = ReportFont.TableContent,
                                       Multiline = true
                                   };
                        row.Cells.Add(cell);
                    }
                }

                table.Rows.Add(row);
            }

            table.EndInit();

            // The next top is read after EndInit so it reflects the built rows. For example, 3
            // rows from top 100 give about 154.
            yUpdate = top + table.HeightF;

            return table;
        }
        #endregion

        /// <summary>
        /// Gets Image from UserControl
        /// </summary>
        /// <param name="uc">UserControl</param>
        /// <param name="width">The requested width (not used).</param>
        /// <param name="height">The requested height (not used).</param>
        /// <returns>The rendered image.</returns>
        internal static Image Picture(Control uc, double width, double height)
        {
            // A zero size would give an empty bitmap, which RenderTargetBitmap rejects, so each
            // side is raised to at least 1.
            if (uc.Height == 0)
            {
                uc.Height = 1;
            }
            if (uc.Width == 0)
            {
                uc.Width = 1;
            }

            // The control is hosted in a Viewbox so it can be measured, arranged and rendered
            // off-screen at its own size.
            var vb = new Viewbox { Child = uc };

            // Measure, Arrange and UpdateLayout must run before Render, or the visual may be drawn
            // empty or unlaid-out.
            vb.Measure(new System.Windows.Size(uc.Width, uc.Height));
            vb.Arrange(new Rect(0, 0, uc.Width, uc.Height)); //Then arrange the Viewbox and update layout
            vb.UpdateLayout();

            //Then take the image from the Viewbox.
            var bmp = new RenderTargetBitmap((int)(uc.Width * DpiImage / 96), (int)(uc.Height * DpiImage / 96), DpiImage, DpiImage, System.Windows.Media.PixelFormats.Pbgra32);

            bmp.Render(vb);

            // Detaching the control releases it from the Viewbox, because a WPF element can have
            // only one parent and may be placed elsewhere later.
            vb.Child = null;    // Prevent ar.CloseDocument  Object reference not set to an instance of an object.

            // The rendered image goes through a BMP stream because that is how it is converted to
            // a System.Drawing bitmap.
            var encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bmp));

            Bitmap newSizeBmp;

            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);

                using (var retBmp = new Bitmap(stream))
                {
                    // The copy is needed because a GDI+ bitmap built from a stream needs that
                    // stream for its whole life. The copy survives the disposal of the stream and
                    // the first bitmap.
                    newSizeBmp = new Bitmap(retBmp);
                    newSizeBmp.SetResolution(DpiImage, DpiImage);
                }
            }

            return newSizeBmp;
        }

        /// <summary>
        /// Convert a BitampSource into bitmap
        /// </summary>
        /// <param name="bitmapsource"> Bitmap source </param>
        /// <returns> Converted bitmap </returns>
        public static System.Drawing.Bitmap BitmapFromSource(BitmapSource bitmapsource)
        {
            // The same BMP round trip as in Picture(Control): the copy stays valid after the
            // stream is disposed, and the resolution is forced to DpiImage.
            var encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmapsource));
            System.Drawing.Bitmap bitmap;

            using (var outStream = new MemoryStream())
            {
                encoder.Save(outStream);

                using (var bmp = new System.Drawing.Bitmap(outStream))
                {
                    bitmap = new System.Drawing.Bitmap(bmp);
                    bitmap.SetResolution(DpiImage, DpiImage);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Creates an image control (image can be or a file path or a Base64 string).
        /// </summary>
        /// <param name="imagePath">The image path or Base64 string.</param>
        /// <param name="rect">The image bounds.</param>
        /// <returns>An XRPictureBox with the selected image, or an empty XRPictureBox if the image or the base64 string is not valid.</returns>
        internal static XRPictureBox Picture(string imagePath, ReportRect rect)
        {
            Image image;
            try
            {
                // A path is tried as given first, then relative to the application directory.
                // Anything else is treated as base64 image data.
                var imageFullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, imagePath);
                if (File.Exists(imagePath))
                {
                    using (var originalBmp = new System.Drawing.Bitmap(imagePath))
                    using (var originalBmpClone = (System.Drawing.Bitmap)originalBmp.Clone())
                    {
                        // File images are asked for at half their pixel size before the 1000 cap.
                        // For example, 800x600 becomes 400x300.
                        image = ResizeImage(originalBmpClone, new Size(Convert.ToInt32(originalBmpClone.Width / 2), Convert.ToInt32(originalBmpClone.Height / 2)));
                        originalBmpClone.Dispose();
                    }
                }
                else if (File.Exists(imageFullPath))
                {
                    using (var originalBmp = new System.Drawing.Bitmap(imageFullPath))
                    using (var originalBmpClone = (System.Drawing.Bitmap)originalBmp.Clone())
                    {
                        image = ResizeImage(originalBmpClone, new Size(Convert.ToInt32(originalBmpClone.Width / 2), Convert.ToInt32(originalBmpClone.Height / 2)));
                        originalBmpClone.Dispose();
                    }
                }
                else
                {
                    // Since we're using the same resizeImage method, we need to use a temporary bitmap
                    var newImage = new BitmapImage();
                    newImage.BeginInit();
                    // A string that is not valid base64 throws FormatException, which gives an
                    // empty picture box.
                    newImage.StreamSource = new MemoryStream(Convert.FromBase64String(imagePath));
                    newImage.EndInit();
                    using (var outStream = new MemoryStream())
                    {
                        BitmapEncoder encoder = new BmpBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(newImage));
                        encoder.Save(outStream);
                        using (var bmp = new System.Drawing.Bitmap(outStream))
                        {
                            // Half size is taken from the WPF Width and Height, which are in 1/96
                            // inch and match pixels only at 96 DPI.
                            image = ResizeImage(bmp, new Size(Convert.ToInt32(newImage.Width / 2), Convert.ToInt32(newImage.Height / 2)));
                        }
                    }
                }
            }
            catch (OutOfMemoryException)
            {
                image = new Bitmap((int)rect.Width, (int)rect.Height);
            }
            catch (FormatException)
            {
                image = new Bitmap((int)rect.Width, (int)rect.Height);
            }

            return new XRPictureBox
            {
                LocationFloat = rect.Point,
                SizeF = rect.SizeF,
                Sizing = ImageSizeMode.ZoomImage,
                Image = image,
                Borders = BorderSide.None
            };
        }

        /// <summary>
        /// Resize a image.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="size">The new size.</param>
        /// <param name="preserveAspectRatio">The preserve aspect ratio.</param>
        /// <returns>A resized bitmap.</returns>
        internal static Bitmap ResizeImage(Image image, Size size, bool preserveAspectRatio = true)
        {
            int newWidth;
            int newHeight;
            // With the ratio kept, the smaller scale factor wins so the result fits inside size.
            // For example, 800x600 into 400x400 scales by 0.5 to 400x300.
            if (preserveAspectRatio)
            {
                var originalWidth = image.Width;
                var originalHeight = image.Height;
                var percentWidth = (float)size.Width / originalWidth;
                var percentHeight = (float)size.Height / originalHeight;
                var percent = percentHeight < percentWidth ? percentHeight : percentWidth;
                newWidth = Convert.ToInt32(originalWidth * percent);
                newHeight = Convert.ToInt32(originalHeight * percent);
            }
            else
            {
                newWidth = size.Width;
                newHeight = size.Height;
            }

            // Sttrong recommendation of DevExpress
            if (newWidth > 1000 || newHeight > 1000)
            {
                double biggestVal = 1;

                if (newWidth / 1000d >= newHeight / 1000d)
                {
                    biggestVal = newWidth / 1000d;
                }
                else if (newWidth / 1000d < newHeight / 1000d)
                {
                    biggestVal = newHeight / 1000d;
                }

                newWidth = Convert.ToInt32(newWidth / biggestVal);
                newHeight = Convert.ToInt32(newHeight / biggestVal);
            }

            // A zero width or height here, for example from a zero-size request, makes the Bitmap
            // constructor throw.
            var newImage = new Bitmap(newWidth, newHeight);
            using (Graphics graphicsHandle = Graphics.FromImage(newImage))
            {
                // High quality bicubic interpolation gives smoother scaling at the cost of speed.
                graphicsHandle.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphicsHandle.DrawImage(image, 0, 0, newWidth, newHeight);
            }

            return newImage;
        }

        #region Rect extensions

        /// <summary>
        /// Check if a rect is intersecting another one
        /// </summary>
        /// <param name="me"> Rects</param>
        /// <param name="other"> Other rect</param>
        /// <returns> True if the rects intersect.</returns>
        public static bool IsIntersecting(this Rect me, Rect other)
        {
            // The positions are compared against the other rect's right and bottom edges.
            if (me.X + me.Width < other.X || me.X > other.X + other.Width)
            {
                return false;
            }
            if (me.Y + me.Height < other.Y || me.Y > other.Y + other.Height)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Check if one of two rect is smaller than the other
        /// </summary>
        /// <param name="me"> Rect 1</param>
        /// <param name="other"> Rect 2</param>
        /// <returns> A bolean that telle if smaller is smaller than other rect</returns>
        public static bool IsSmallerInWidth(this Rect me, Rect other)
        {
            // Compares right edges. Equal edges count as smaller, so IsBiggerInWidth is true only
            // when strictly further right.
            return me.X + me.Width <= other.X + other.Width;
        }

        /// <summary>
        /// Checks if a rect is bigger than a rect and smaller than another in width
        /// </summary>
        /// <param name="me"> Rect to test </param>
        /// <param name="smaller"> Smaller rect </param>
        /// <param name="bigger"> Bigger rect </param>
        /// <returns> A bolean that telle if me rect is bigger than smaller and smaller than bigger</returns>
        public static bool IsBetweenInWidth(this Rect me, Rect smaller, Rect bigger)
        {
            return me.IsBiggerInWidth(smaller) && me.IsSmallerInWidth(bigger);
        }

        /// <summary>
        /// Checks if a rect is bigger than the other
        /// </summary>
        /// <param name="me"> Rect to test </param>
        /// <param name="other"> The other rect to test </param>
        /// <returns> A bolean that telle if me rect is bigger than the other</returns>
        public static bool IsBiggerInWidth(this Rect me, Rect other)
        {
            return !me.IsSmallerInWidth(other);
        }

        /// <summary>
        /// Checks if a rect is smaller than the other in height
        /// </summary>
        /// <param name="me"> Rect </param>
        /// <param name="other"> Rect to compare </param>
        /// <returns> A bolean that telle if me rect is smaller than the other </returns>
        public static bool IsSmallerInHeight(this Rect me, Rect other)
        {
            // Compares bottom edges. Equal edges count as smaller.
            return me.Y + me.Height <= other.Y + other.Height;
        }

        /// <summary>
        /// Checks if a rect is bigger than a rect and smaller than another in Height
        /// </summary>
        /// <param name="me"> Rect to test </param>
        /// <param name="smaller"> Smaller rect </param>
        /// <param name="bigger"> Bigger rect </param>
        /// <returns> A bolean that telle if me rect is bigger than smaller and smaller than bigger</returns>
        public static bool IsBetweenInHeight(this Rect me, Rect smaller, Rect bigger)
        {
            return me.IsBiggerInHeight(smaller) && me.IsSmallerInHeight(bigger);
        }

        /// <summary>
        /// Checks if a rect is bigger than the other in Height
        /// </summary>
        /// <param name="me"> Rect to test </param>
        /// <param name="other"> The other rect to test </param>
        /// <returns> A bolean that telle if me rect is bigger than the other</returns>
        public static bool IsBiggerInHeight(this Rect me, Rect other)
        {
            return !me.IsSmallerInHeight(other);
        }

        /// <summary>
        /// Checks if a rect is smaller than the other
        /// </summary>
        /// <param name="me"> Rect </param>
        /// <param name="other"> Rect to compare </param>
        /// <returns> A bolean that telle if me rect is smaller than the other </returns>
        public static bool IsSmaller(this Rect me, Rect other)
        {
            // Every one of the four fields must be less than or equal to the other's. IsBigger is
            // just its negation, so a single larger field makes a rect "bigger".
            return me.X <= other.X && me.Y <= other.Y && me.Width <= other.Width && me.Height <= other.Height;
        }

        /// <summary>
        /// Checks if a rect is bigger than a rect and smaller than another
        /// </summary>
        /// <param name="me"> Rect to test </param>
        /// <param name="smallRect"> Smaller rect </param>
        /// <param name="bigRect"> Bigger rect </param>
        /// <returns> A bolean that telle if me rect is bigger than smaller and smaller than bigger</returns>
        public static bool IsBetween(this Rect me, Rect smallRect, Rect bigRect)
        {
            return me.IsBigger(smallRect) && me.IsSmaller(bigRect);
        }

        /// <summary>
        /// Checks if a rect is bigger than the other
        /// </summary>
        /// <param name="me"> Rect to test </param>
        /// <param name="other"> The other rect to test </param>
        /// <returns> A bolean that telle if me rect is bigger than the other</returns>
        public static bool IsBigger(this Rect me, Rect other)
        {
            return !me.IsSmaller(other);
        }
        #endregion
    }
}
