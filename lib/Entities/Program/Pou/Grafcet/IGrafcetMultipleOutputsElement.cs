using System.Collections.ObjectModel;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet
{
    /// <summary>
    /// A grafcet element (fork) linked to several elements below.
    /// </summary>
    public interface IGrafcetMultipleOutputsElement : IGrafcetElement
    {
        /// <summary>Elements linked below.</summary>
        new ObservableCollection<IGrafcetElement> To { get; }
    }
}
