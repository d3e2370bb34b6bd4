using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile
{
    /// <summary>
    /// Rectangle of a zone drawn in the foreground; the position given is the bottom-left corner.
    /// </summary>
    [Serializable]
    public class ForegroundZone
    {
        /// <summary>
        /// Creates an empty instance (used by the serializer).
        /// </summary>
        public ForegroundZone()
        {
        }

        /// <summary>
        /// Creates a foreground zone.
        /// </summary>
        public ForegroundZone(int horizontalPosition, int verticalPosition, int width, int height, int index)
        {
            HorizontalPosition = horizontalPosition;
            VerticalPosition = verticalPosition;
            Width = width;
            Height = height;
            Index = index;
        }

        /// <summary>
        /// Gets or sets the left position.
        /// </summary>
        public int HorizontalPosition { get; set; }

        /// <summary>
        /// Gets or sets the bottom position.
        /// </summary>
        public int VerticalPosition { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        public int Index { get; set; }
    }
}
