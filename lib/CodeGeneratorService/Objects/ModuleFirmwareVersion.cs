namespace JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Objects
{
    /// <summary>
    /// Firmware version of an expansion module or cartridge.
    /// </summary>
    public class ModuleFirmwareVersion : FirmwareVersion
    {
        /// <summary>
        /// Creates an unknown version.
        /// </summary>
        public ModuleFirmwareVersion()
        {
        }

        /// <summary>
        /// Creates the version from its major and minor parts.
        /// </summary>
        public ModuleFirmwareVersion(int major, int minor)
            : base(major, minor)
        {
        }
    }
}
