using System.Collections.Generic;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Objects
{
    /// <summary>
    /// Firmware version of a controller.
    /// </summary>
    public class CpuFirmwareVersion : FirmwareVersion
    {
        /// <summary>
        /// Creates an unknown version.
        /// </summary>
        public CpuFirmwareVersion()
        {
        }

        /// <summary>
        /// Creates the version from its text.
        /// </summary>
        public CpuFirmwareVersion(string version)
            : base(version)
        {
        }

        /// <summary>
        /// Gets whether this is a first-step firmware (major version 1), which the tool no longer supports.
        /// </summary>
        public bool IsStep1
        {
            get { return Version != null && Version.Major <= 1; }
        }

        /// <summary>
        /// Returns the highest of the versions, null for an empty list.
        /// </summary>
        public static CpuFirmwareVersion Max(List<CpuFirmwareVersion> versions)
        {
            return versions == null ? null : versions.Where(v => v != null).OrderByDescending(v => v).FirstOrDefault();
        }
    }
}
