using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Metadatas
{
    /// <summary>
    /// Comment of the IL line of index <see cref="Index"/> of a rung, as kept in the controller's metadata.
    /// </summary>
    [Serializable]
    public class ObjectMetadata
    {
        /// <summary>Index of the line among the rung's non-empty lines.</summary>
        public int Index { get; set; }

        /// <summary>Comment of the line.</summary>
        public string Coment { get; set; }
    }
}
