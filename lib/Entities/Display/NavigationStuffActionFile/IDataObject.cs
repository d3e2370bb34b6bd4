using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile
{
    /// <summary>
    /// A value the terminal reads or writes: a constant, a PLC variable, a temporary variable, a text...
    /// </summary>
    public interface IDataObject
    {
        /// <summary>
        /// Gets the kind of data object.
        /// </summary>
        DataObjectType Type { get; }
    }
}
