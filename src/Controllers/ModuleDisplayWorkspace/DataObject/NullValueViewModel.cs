using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject
{
    /// <summary>
    /// No value: shows nothing and saves a NullValue.
    /// </summary>
    public class NullValueViewModel : DisplayDataObjectViewModel
    {
        /// <summary>
        /// Gets the kind of content.
        /// </summary>
        public override ContentType TypeContent
        {
            get { return ContentType.NullValue; }
        }

        /// <summary>
        /// Saves a NullValue.
        /// </summary>
        public override IDataObject SaveToModel()
        {
            return new NullValue();
        }

        /// <summary>
        /// Creates another empty value.
        /// </summary>
        public override DisplayDataObjectViewModel GetCopy()
        {
            return new NullValueViewModel();
        }
    }
}
