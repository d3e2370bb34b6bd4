/*
 * Models a display rectangle with an adjustable line thickness held in an IntProperty. Saving
 * writes the rectangle as four background lines built from its position, size and thickness.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace
{

    public class RectangleViewModel : DisplayGraphicsBaseViewModel
    {

        #region Private Member Variables


        protected IntProperty _thickness;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor of the RectangleViewModel view model. 
        /// </summary>
        public RectangleViewModel()
        {
            // Starts at zero with no bounds beyond the int range, so a negative thickness is not
            // rejected here.
            _thickness = new IntProperty("Thickness", 0);

            // The same instance is passed to AddAbstractProperty and backs Thickness, so both
            // refer to one value object.
            AddAbstractProperty(_thickness);
        }
        #endregion

        #region Public Methods
        public int Thickness
        {
            get { return _thickness.Value; }
            set { _thickness.Value = value; }
        }

        /// <summary>
        /// Saves the rectangle as its four sides, background lines of its thickness; as for
        /// LineViewModel, a line's vertical position is its bottom edge.
        /// </summary>
        public override void SaveToModel(KP_Page kpPage, ScreenSummary screen)
        {
            // Lines are appended to what the screen already holds, and nothing is cleared first.
            // With Left 10, Top 20, Width 100, Height 50 and Thickness 2, the top line sits at y
            // 22 (covering 20–22) and the bottom line at y 70. The sides are at x 10 and x 108,
            // each 2 wide and 50 tall.
            var lines = screen.Screen.Configuration.BackgroundLines;
            lines.Add(new BackgroundLine { HorizontalPosition = Left, VerticalPosition = Top + Thickness, Width = Width, Height = Thickness });
            lines.Add(new BackgroundLine { HorizontalPosition = Left, VerticalPosition = Top + Height, Width = Width, Height = Thickness });
            lines.Add(new BackgroundLine { HorizontalPosition = Left, VerticalPosition = Top + Height, Width = Thickness, Height = Height });
            lines.Add(new BackgroundLine { HorizontalPosition = Left + Width - Thickness, VerticalPosition = Top + Height, Width = Thickness, Height = Height });
        }

        #endregion
    }
}
