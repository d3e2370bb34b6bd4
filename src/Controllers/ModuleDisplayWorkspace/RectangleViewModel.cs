using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;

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
            // Starts at thickness 0 with no bounds set, so any int is accepted.
            _thickness = new IntProperty("Thickness", 0);

            // Registering the property exposes it among the element's editable properties.
            AddAbstractProperty(_thickness);
        }
        #endregion

        #region Public Methods
        public int Thickness
        {
            get { return _thickness.Value; }
            set { _thickness.Value = value; }
        }

        #endregion
    }
}
