namespace JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Objects
{
    /// <summary>
    /// Memory the application uses in the controller, area by area.
    /// </summary>
    public class ApplicationMemoryUsages
    {
        /// <summary>
        /// Gets or sets the size in bytes used by FastUserLogic in internal (fast) memory.
        /// </summary>
        public int SizeIntFastUserLogic { get; set; }

        /// <summary>
        /// Gets or sets the size in bytes used by ConfigTable in internal (fast) memory.
        /// </summary>
        public int SizeIntConfigTable { get; set; }

        /// <summary>
        /// Gets or sets the size in bytes used by ModBuffer in internal (fast) memory.
        /// </summary>
        public int SizeIntModBuffer { get; set; }

        /// <summary>
        /// Gets or sets the size in bytes used by MastUserLogic in external memory.
        /// </summary>
        public int SizeExtMastUserLogic { get; set; }

        /// <summary>
        /// Gets or sets the size in bytes used by Labels in external memory.
        /// </summary>
        public int SizeExtLabels { get; set; }

        /// <summary>
        /// Gets or sets the size in bytes used by SrTable in external memory.
        /// </summary>
        public int SizeExtSrTable { get; set; }

        /// <summary>
        /// Gets or sets the size in bytes used by FbProcessing in external memory.
        /// </summary>
        public int SizeExtFbProcessing { get; set; }

        /// <summary>
        /// Gets or sets the size in bytes used by GrafcetSteps in external memory.
        /// </summary>
        public int SizeExtGrafcetSteps { get; set; }

        /// <summary>
        /// Gets or sets the size in bytes used by ObjectsRtCfg in external memory.
        /// </summary>
        public int SizeExtObjectsRtCfg { get; set; }

        /// <summary>
        /// Gets or sets the size in bytes used by BackupTable in external memory.
        /// </summary>
        public int SizeExtBackupTable { get; set; }

        /// <summary>
        /// Gets or sets the size in bytes used by MemBits in external memory.
        /// </summary>
        public int SizeExtMemBits { get; set; }

        /// <summary>
        /// Gets or sets the size in bytes used by MemBitsEdges in external memory.
        /// </summary>
        public int SizeExtMemBitsEdges { get; set; }

        /// <summary>
        /// Gets or sets the size in bytes used by MemWords in external memory.
        /// </summary>
        public int SizeExtMemWords { get; set; }

        /// <summary>
        /// Gets or sets the size in bytes used by ConstantWords in external memory.
        /// </summary>
        public int SizeExtConstantWords { get; set; }

        /// <summary>
        /// Gets or sets the size in bytes used by UdfParams in external memory.
        /// </summary>
        public int SizeExtUdfParams { get; set; }

        /// <summary>
        /// Gets or sets the size in bytes used by UdfVars in external memory.
        /// </summary>
        public int SizeExtUdfVars { get; set; }

        /// <summary>
        /// Gets or sets the size in bytes used by UdfRets in external memory.
        /// </summary>
        public int SizeExtUdfRets { get; set; }

        /// <summary>
        /// Gets or sets the size in bytes used by Display in external memory.
        /// </summary>
        public int SizeExtDisplay { get; set; }

        /// <summary>
        /// Gets or sets the size in bytes used by MetaDataUsed in external memory.
        /// </summary>
        public int SizeExtMetaDataUsed { get; set; }

        /// <summary>
        /// Gets or sets the size in bytes used by MetaData in external memory.
        /// </summary>
        public int SizeExtMetaData { get; set; }

        /// <summary>
        /// Gets or sets the size in bytes used by ModBuffer in external memory.
        /// </summary>
        public int SizeExtModBuffer { get; set; }
    }
}
