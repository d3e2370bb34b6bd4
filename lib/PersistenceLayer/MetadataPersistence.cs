using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Xml;
using JaldeMex.Automation.SoMachineBasic.Entities.Metadatas;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer.Helpers;

namespace JaldeMex.Automation.SoMachineBasic.PersistenceLayer
{
    /// <summary>
    /// Metadata blocks: a header (magic "SMBM", the firmware version the block was made for) followed by
    /// the metadata in its plain XML form, compressed with deflate.
    /// </summary>
    public class MetadataPersistence : IMetadataPersistence
    {
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("SMBM");
        private readonly ITypeSerializerProvider _serializerProvider;

        /// <summary>
        /// Creates the persistence over its own serializer provider.
        /// </summary>
        public MetadataPersistence()
            : this(new TypeSerializerProvider())
        {
        }

        /// <summary>
        /// Creates the persistence over <paramref name="serializerProvider"/>.
        /// </summary>
        public MetadataPersistence(ITypeSerializerProvider serializerProvider)
        {
            _serializerProvider = serializerProvider;
        }

        /// <summary>
        /// Converts the metadata into a block.
        /// </summary>
        public byte[] ConvertMetadatasPcToCompilo(MetaDataEntity metadatas, Version firmwareVersion)
        {
            using (var block = new MemoryStream())
            {
                var header = new BinaryWriter(block);
                header.Write(Magic);
                header.Write(firmwareVersion == null ? string.Empty : firmwareVersion.ToString());
                header.Flush();
                using (var deflate = new DeflateStream(block, CompressionMode.Compress, true))
                {
                    using (var writer = new XmlTextWriter(deflate, new UTF8Encoding(false)))
                    {
                        ReadWriteXmlHelper.WriteObjectCustom(writer, _serializerProvider, firmwareVersion, false, typeof(MetaDataEntity).Name, metadatas);
                    }
                }

                return block.ToArray();
            }
        }

        /// <summary>
        /// Converts a block back into metadata; a block that is not a metadata block gives null.
        /// </summary>
        public MetaDataEntity ConvertMetadatasCompiloToPc(byte[] metadatas)
        {
            if (metadatas == null || metadatas.Length < Magic.Length)
            {
                return null;
            }

            using (var block = new MemoryStream(metadatas))
            {
                var header = new BinaryReader(block);
                var magic = header.ReadBytes(Magic.Length);
                for (int i = 0; i < Magic.Length; i++)
                {
                    if (magic[i] != Magic[i])
                    {
                        return null;
                    }
                }

                string version = header.ReadString();
                Version firmwareVersion;
                Version.TryParse(version, out firmwareVersion);
                using (var deflate = new DeflateStream(block, CompressionMode.Decompress))
                {
                    using (var reader = new XmlTextReaderSecure(deflate))
                    {
                        reader.MoveToContent();
                        var adapter = _serializerProvider.GetSerializerAdapter(typeof(MetaDataEntity), firmwareVersion, false);
                        adapter.ReadXml(reader);
                        return adapter.Value as MetaDataEntity;
                    }
                }
            }
        }
    }
}
