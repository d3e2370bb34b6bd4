using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace
{
    /// <summary>
    /// A box showing one of two texts after a bit variable: TextOFF while it is 0, TextON while it
    /// is 1. The texts are labels of the terminal's library when IsLabel is set.
    /// </summary>
    public class BitBoxViewModel : ContentBoxViewModel
    {
        /// <summary>
        /// Gets or sets whether the texts are library labels.
        /// </summary>
        public bool IsLabel { get; set; }

        /// <summary>
        /// Gets or sets the text shown while the bit is 0.
        /// </summary>
        public string TextOFF { get; set; }

        /// <summary>
        /// Gets or sets the text shown while the bit is 1.
        /// </summary>
        public string TextON { get; set; }

        /// <summary>
        /// Gets or sets the bit variable.
        /// </summary>
        public DisplayDataObjectViewModel Variable { get; set; }

        /// <summary>
        /// Writes one screen zone, its foreground zone and one page zone holding one object whose
        /// attributes are the variable (Value), the off text (Text) and the on text (Text2).
        /// Nothing is written for a hidden box.
        /// </summary>
        public override void SaveToModel(KP_Page kpPage, ScreenSummary screen)
        {
            if (!IsVisible)
            {
                return;
            }
            var zone = new Zone { ZoneId = screen.Screen.Zones.Count };
            zone.Attributes.Type.TypeAttribute = AttributeTypeEnum.StaticText;
            zone.Attributes.Alignments.Add(new AttributeAlignment(Alignment));
            zone.Attributes.FontsSize.Add(new AttributeFont(FontSize));
            zone.Attributes.Offsets.Add(new AttributeOffset(Width, Alignment, FontSize, 0, 0));
            zone.ObjectsInfo.Add(new ObjectInfo(0, 0, 0));
            screen.Screen.Zones.Add(zone);
            screen.Screen.Configuration.ForegroundZones.Add(new ForegroundZone(Left, Top + Height, Width, Height, 0));

            var kpObject = new KP_Object { Id = 0, IsSelectable = new BitValue(IsSelectable), IsVisible = new BitValue(true) };
            if (Variable != null)
            {
                kpObject.Attributes.Add(new KP_Attribute(KP_AttributeTypeEnum.Value, Variable.SaveToModel()));
            }
            kpObject.Attributes.Add(new KP_Attribute(KP_AttributeTypeEnum.Text, ToDataObject(TextOFF)));
            kpObject.Attributes.Add(new KP_Attribute(KP_AttributeTypeEnum.Text2, ToDataObject(TextON)));

            var kpZone = new KP_Zone { Id = zone.ZoneId, Type = ScrollType.NoScroll, NbVisibleElements = 1 };
            kpZone.Objects.Add(kpObject);
            kpPage.Zones.Add(kpZone);
        }

        private IDataObject ToDataObject(string text)
        {
            if (IsLabel)
            {
                return new Label { Name = LabelTextViewModel.LabelPrefix + text };
            }
            return new Text { TextValue = text };
        }
    }
}
