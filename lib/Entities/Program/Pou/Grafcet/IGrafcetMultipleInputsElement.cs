using System.Collections.ObjectModel;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet
{
    /// <summary>
    /// A grafcet element (junction) linked to several elements above.
    /// </summary>
    public interface IGrafcetMultipleInputsElement : IGrafcetElement
    {
        /// <summary>Elements linked above.</summary>
        new ObservableCollection<IGrafcetElement> From { get; }
    }
}
