namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The controller memory the compiled application uses: program lines, fast and main memory, metadata.
    /// </summary>
    public class ReportMemoryConsumption
    {
        /// <summary>Gets or sets the program lines used.</summary>
        public int ProgramLinesUsed { get; set; }

        /// <summary>Gets or sets the program lines still available.</summary>
        public int ProgramLinesAvailable { get; set; }

        /// <summary>Gets or sets the fast memory taken by the program (bytes).</summary>
        public int FastProgramData { get; set; }

        /// <summary>Gets or sets the fast memory taken by the configuration and system data (bytes).</summary>
        public int FastConfigurationSystemData { get; set; }

        /// <summary>Gets or sets the fast data memory still available (bytes).</summary>
        public int FastDataMemoryAvailable { get; set; }

        /// <summary>Gets or sets the main memory taken by the program (bytes).</summary>
        public long ProgramData { get; set; }

        /// <summary>Gets or sets the main memory taken by the objects' configuration (bytes).</summary>
        public long ObjectsConfiguration { get; set; }

        /// <summary>Gets or sets the main memory taken by the simple objects (bytes).</summary>
        public long SimpleObjects { get; set; }

        /// <summary>Gets or sets the main memory taken by the display (bytes).</summary>
        public long Display { get; set; }

        /// <summary>Gets or sets the main data memory still available (bytes).</summary>
        public long DataMemoryAvailable { get; set; }

        /// <summary>Gets or sets the metadata the controller always needs (bytes).</summary>
        public long MetadataMandatory { get; set; }

        /// <summary>Gets or sets the metadata used besides the mandatory part (bytes).</summary>
        public long MetadataUsed { get; set; }

        /// <summary>Gets or sets the metadata still available (bytes).</summary>
        public long MetadataAvailable { get; set; }

        /// <summary>Gets or sets whether the metadata used exceeds the space available.</summary>
        public bool MetadataExceeds { get; set; }
    }
}
