using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.PersistenceLayer
{
    /// <summary>
    /// Gives plain XML serializer adapters; the serializer of each type is built once and kept.
    /// The XML form is the same for every project version.
    /// </summary>
    public class TypeSerializerProvider : ITypeSerializerProvider
    {
        private readonly Dictionary<Type, XmlSerializer> _serializers = new Dictionary<Type, XmlSerializer>();
        private int _writeUsed;

        /// <summary>
        /// Gets whether a write is in progress.
        /// </summary>
        public bool IsWriteUsed
        {
            get { return _writeUsed > 0; }
        }

        /// <summary>
        /// Gets the adapter for <paramref name="type"/>.
        /// </summary>
        public ITypeSerializerAdapter GetSerializerAdapter(Type type, Version projectVersion, bool forCompilation)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            return new TypeSerializerAdapter(type, GetSerializer(type));
        }

        /// <summary>
        /// Marks a write in progress.
        /// </summary>
        public void SetWriteUsed()
        {
            System.Threading.Interlocked.Increment(ref _writeUsed);
        }

        /// <summary>
        /// Marks the write ended.
        /// </summary>
        public void UnsetWriteUsed()
        {
            if (System.Threading.Interlocked.Decrement(ref _writeUsed) < 0)
            {
                System.Threading.Interlocked.Exchange(ref _writeUsed, 0);
            }
        }

        /// <summary>
        /// Gets the serializer of <paramref name="type"/>, building it on first use.
        /// </summary>
        public XmlSerializer GetSerializer(Type type)
        {
            lock (_serializers)
            {
                XmlSerializer serializer;
                if (!_serializers.TryGetValue(type, out serializer))
                {
                    serializer = new XmlSerializer(type);
                    _serializers.Add(type, serializer);
                }

                return serializer;
            }
        }
    }
}
