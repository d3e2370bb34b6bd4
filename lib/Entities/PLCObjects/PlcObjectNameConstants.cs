namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects
{
    /// <summary>
    /// Address prefixes of the object families whose addresses are built from an index.
    /// </summary>
    public static class PlcObjectNameConstants
    {
        /// <summary>Prefix of the Grafcet step bits (%X1 …).</summary>
        public const string GrafcetStepNameConstant = "%X";

        /// <summary>Prefix of the system words (%SW0 …).</summary>
        public const string SystemWordNameConstant = "%SW";

        /// <summary>Prefix of the motion task tables (%MT0 …).</summary>
        public const string MotionTaskTableNameConstant = "%MT";
    }
}
