namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore
{
    /// <summary>
    /// An object told that it is being thrown away, before it is disposed.
    /// </summary>
    public interface IDisposing
    {
        /// <summary>
        /// Called when the object is being thrown away.
        /// </summary>
        void Disposing();
    }
}
