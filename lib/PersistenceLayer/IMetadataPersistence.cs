using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Metadatas;

namespace JaldeMex.Automation.SoMachineBasic.PersistenceLayer
{
    /// <summary>
    /// Converts the project metadata between its PC form and the block stored in the controller.
    /// </summary>
    public interface IMetadataPersistence
    {
        /// <summary>
        /// Converts the metadata into the block for a controller of <paramref name="firmwareVersion"/>.
        /// </summary>
        byte[] ConvertMetadatasPcToCompilo(MetaDataEntity metadatas, Version firmwareVersion);

        /// <summary>
        /// Converts a block read from the controller back into metadata.
        /// </summary>
        MetaDataEntity ConvertMetadatasCompiloToPc(byte[] metadatas);
    }
}
