using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Metadatas
{
    /// <summary>
    /// Turns the metadata of a project into the block stored in the controller, in the format
    /// of a firmware version.
    /// </summary>
    public interface IMetadataPersistence
    {
        /// <summary>
        /// The bytes of <paramref name="metadatas"/> in the format of <paramref name="firmwareVersion"/>.
        /// </summary>
        byte[] ConvertMetadatasPcToCompilo(MetaDataEntity metadatas, Version firmwareVersion);
    }
}
