using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile
{
    /// <summary>
    /// Offset of an attribute inside a zone object; for a text, the width, alignment and font it is laid out with.
    /// </summary>
    [Serializable]
    public class AttributeOffset
    {
        /// <summary>
        /// Creates an empty instance (used by the serializer).
        /// </summary>
        public AttributeOffset()
        {
        }

        /// <summary>
        /// Creates a plain offset.
        /// </summary>
        public AttributeOffset(int horizontalOffset, int verticalOffset)
        {
            HorizontalOffset = horizontalOffset;
            VerticalOffset = verticalOffset;
        }

        /// <summary>
        /// Creates the offset of a text.
        /// </summary>
        public AttributeOffset(int width, AlignmentType alignment, FontSize fontSize, int horizontalOffset, int verticalOffset)
        {
            Width = width;
            Alignment = alignment;
            FontSize = fontSize;
            HorizontalOffset = horizontalOffset;
            VerticalOffset = verticalOffset;
        }

        /// <summary>
        /// Gets or sets the width of the text (0 when not a text).
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Gets or sets the alignment of the text.
        /// </summary>
        public AlignmentType Alignment { get; set; }

        /// <summary>
        /// Gets or sets the font size of the text.
        /// </summary>
        public FontSize FontSize { get; set; }

        /// <summary>
        /// Gets or sets the horizontal offset.
        /// </summary>
        public int HorizontalOffset { get; set; }

        /// <summary>
        /// Gets or sets the vertical offset.
        /// </summary>
        public int VerticalOffset { get; set; }
    }
}
