namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore
{
    /// <summary>
    /// A value of an enumeration whose members come from data (the hardware catalogue): a name and
    /// its number.
    /// </summary>
    public class DynamiqueEnumType
    {
        /// <summary>
        /// Gets or sets the name of the value.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the number of the value.
        /// </summary>
        public int Value { get; set; }

        /// <inheritdoc />
        /// <summary>
        /// Tells whether <paramref name="other"/> stands for the same value.
        /// </summary>
        public bool IsSame(DynamiqueEnumType other)
        {
            return other != null && other.Value == Value;
        }

        /// <summary>
        /// The name of the value.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
