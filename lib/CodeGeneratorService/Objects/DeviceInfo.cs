namespace JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Objects
{
    /// <summary>
    /// Identity of a physical device read from the controller.
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        /// Gets or sets the hardware id.
        /// </summary>
        public ushort HardwareId { get; set; }

        /// <summary>
        /// Gets or sets the version, meaningful when <see cref="HasVersion"/> is set.
        /// </summary>
        public ushort Version { get; set; }

        /// <summary>
        /// Gets or sets whether the device reports a version.
        /// </summary>
        public bool HasVersion { get; set; }
    }
}
