using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects
{
    /// <summary>
    /// Names the I/O mapping property of a pulse generator mapping, so that code can find it by that name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class PropertyIdentifierAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyIdentifierAttribute"/> class.
        /// </summary>
        public PropertyIdentifierAttribute(string identifier)
        {
            Identifier = identifier;
        }

        /// <summary>
        /// Gets the name of the mapping property.
        /// </summary>
        public string Identifier { get; private set; }
    }
}
