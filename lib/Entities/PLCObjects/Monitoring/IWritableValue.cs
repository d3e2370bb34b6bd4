using System.ComponentModel;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Monitoring
{
    /// <summary>
    /// A PLC object whose monitored value of type <typeparamref name="T"/> can be read (and written)
    /// online, and that tells when it changes.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    public interface IWritableValue<T> : INotifyPropertyChanged where T : struct
    {
        /// <summary>
        /// Gets the value read from the controller, or null while none was read.
        /// </summary>
        T? Value { get; }

        /// <summary>
        /// Gets the name of the property whose change tells that the value changed.
        /// </summary>
        string MonitorableObjectPropertyName { get; }
    }
}
