using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile
{
    /// <summary>
    /// A data object the terminal allocates itself: its kind, the memory space it is declared in,
    /// the memory space it is stored in and its size.
    /// </summary>
    [Serializable]
    public class AllocatedDataObject : KP_DataObject
    {
        /// <summary>
        /// Creates an empty object (used by the serializer).
        /// </summary>
        public AllocatedDataObject()
        {
        }

        /// <summary>
        /// Creates an allocated object.
        /// </summary>
        public AllocatedDataObject(DataObjectType objectType, MemorySpace declarationSpace, MemorySpace storageSpace, uint size)
        {
            ObjectType = objectType;
            DeclarationSpace = declarationSpace;
            StorageSpace = storageSpace;
            Size = size;
        }

        /// <summary>
        /// Gets the kind of data object.
        /// </summary>
        public override DataObjectType Type
        {
            get { return ObjectType; }
        }

        /// <summary>
        /// Gets or sets the kind of data allocated.
        /// </summary>
        public DataObjectType ObjectType { get; set; }

        /// <summary>
        /// Gets or sets the memory space the object is declared in.
        /// </summary>
        public MemorySpace DeclarationSpace { get; set; }

        /// <summary>
        /// Gets or sets the memory space the object is stored in.
        /// </summary>
        public MemorySpace StorageSpace { get; set; }

        /// <summary>
        /// Gets or sets the size (0 for a bit).
        /// </summary>
        public uint Size { get; set; }
    }
}
