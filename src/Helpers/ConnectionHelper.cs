namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    /// <summary>
    /// Connection figures shared by the connection kinds.
    /// </summary>
    public static class ConnectionHelper
    {
        /// <summary>Longest time (ms) the controller takes to answer a request.</summary>
        private const int UmasMaxTimeout = 2000;

        /// <summary>Margin (ms) added for the link.</summary>
        private const int UmasTimeoutOffset = 1000;

        /// <summary>
        /// Gets the response timeout (ms) given to the code generator: the longest answer time plus the margin.
        /// </summary>
        public static int GetUmasMaxTimeoutWithOffset()
        {
            return UmasMaxTimeout + UmasTimeoutOffset;
        }
    }
}
