namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel
{
    /// <summary>
    /// An exception of the catalogue for a channel type or scope of a device: allowed or not, and the message that says why.
    /// </summary>
    public class CustomException
    {
        /// <summary>The value of the type or scope it concerns.</summary>
        public int Value { get; set; }

        /// <summary>Whether it concerns an input channel.</summary>
        public bool IsInput { get; set; }

        /// <summary>Whether it concerns a channel type (else a scope).</summary>
        public bool IsType { get; set; }

        /// <summary>Whether the value is allowed.</summary>
        public bool IsAllowed { get; set; }

        /// <summary>The resource key of the message shown where it is not allowed.</summary>
        public string MessageKey { get; set; }

        /// <summary>The catalogue version from which the exception applies.</summary>
        public int InternalCatalogVersion { get; set; }
    }
}
