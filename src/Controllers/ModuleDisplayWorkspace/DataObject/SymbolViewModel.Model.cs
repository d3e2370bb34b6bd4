using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject
{
    /// <summary>
    /// Saving of a setup-application symbol.
    /// </summary>
    public partial class SymbolViewModel
    {
        /// <summary>
        /// Saves the symbol as a label of the terminal reached by the symbol's name.
        /// </summary>
        public override IDataObject SaveToModel()
        {
            return new Label { Name = SymbolName };
        }
    }
}
