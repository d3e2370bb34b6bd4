namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// A row of the cross references: where an address is used (object, rung, code). The displayed values are
    /// left empty when they repeat the row above.
    /// </summary>
    public class ReportCrossReferenceData : TableListData
    {
        /// <summary>Gets or sets the address used.</summary>
        public string Address { get; set; }

        /// <summary>Gets or sets the code using the address.</summary>
        public string Code { get; set; }

        /// <summary>Gets or sets the POU or object using the address.</summary>
        public string Object { get; set; }

        /// <summary>Gets or sets the rung using the address.</summary>
        public string Rung { get; set; }

        /// <summary>Gets or sets the position of the use in its rung.</summary>
        public int Index { get; set; }

        /// <summary>Gets or sets the address as printed.</summary>
        public string DisplayedAddress { get; set; }

        /// <summary>Gets or sets the object as printed.</summary>
        public string DisplayedObject { get; set; }

        /// <summary>Gets or sets the rung as printed.</summary>
        public string DisplayedRung { get; set; }

        /// <summary>
        /// Rows are equal when they name the same use.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ReportCrossReferenceData;
            return other != null && other.Address == Address && other.Code == Code && other.Object == Object
                && other.Rung == Rung && other.Index == Index;
        }

        /// <summary>
        /// Hash of the address, object and rung.
        /// </summary>
        public override int GetHashCode()
        {
            return (Address ?? string.Empty).GetHashCode() ^ (Object ?? string.Empty).GetHashCode() ^ (Rung ?? string.Empty).GetHashCode() ^ Index;
        }
    }
}
