using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace JaldeMex.Automation.SoMachineBasic.Entities
{
    /// <summary>
    /// Copies serializable objects with everything they hold, so the copy shares nothing with the source.
    /// </summary>
    public static class DeepCopyHelper
    {
        /// <summary>
        /// Returns a deep copy of a serializable object (null for null); callable as an extension.
        /// </summary>
        /// <typeparam name="T">The type of the object.</typeparam>
        /// <param name="source">The object to copy.</param>
        public static T DeepCopy<T>(this T source)
        {
            if (ReferenceEquals(source, null))
            {
                return default(T);
            }
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, source);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
