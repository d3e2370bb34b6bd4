using System;

namespace JaldeMex.Automation.SoMachineBasic.PersistenceLayer
{
    /// <summary>
    /// Gives the adapter that reads and writes values of a type in the XML form of a project version.
    /// </summary>
    public interface ITypeSerializerProvider
    {
        /// <summary>
        /// Gets the adapter for <paramref name="type"/> in the form of <paramref name="projectVersion"/>.
        /// </summary>
        ITypeSerializerAdapter GetSerializerAdapter(Type type, Version projectVersion, bool forCompilation);

        /// <summary>
        /// Marks a write in progress.
        /// </summary>
        void SetWriteUsed();

        /// <summary>
        /// Marks the write ended.
        /// </summary>
        void UnsetWriteUsed();
    }
}
