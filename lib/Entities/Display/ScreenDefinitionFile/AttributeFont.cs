using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile
{
    /// <summary>
    /// Font of an attribute of a zone.
    /// </summary>
    [Serializable]
    public class AttributeFont
    {
        /// <summary>
        /// Creates an empty instance (used by the serializer).
        /// </summary>
        public AttributeFont()
        {
        }

        /// <summary>
        /// Creates a font.
        /// </summary>
        public AttributeFont(FontSize fontSize)
        {
            FontSize = fontSize;
        }

        /// <summary>
        /// Gets or sets the font size.
        /// </summary>
        public FontSize FontSize { get; set; }
    }
}
