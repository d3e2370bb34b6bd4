using System;

namespace JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Objects
{
    /// <summary>
    /// Firmware version of a connected device ("1.2.3.4"); unknown when none was read.
    /// </summary>
    public class FirmwareVersion : IComparable<FirmwareVersion>
    {
        /// <summary>
        /// Creates an unknown version.
        /// </summary>
        public FirmwareVersion()
        {
        }

        /// <summary>
        /// Creates the version from its text; text that is not a version gives an unknown version.
        /// </summary>
        public FirmwareVersion(string version)
        {
            Version parsed;
            if (!string.IsNullOrEmpty(version) && System.Version.TryParse(version.Trim(), out parsed))
            {
                Version = parsed;
            }
        }

        /// <summary>
        /// Creates the version from its parts.
        /// </summary>
        public FirmwareVersion(int major, int minor)
        {
            Version = new Version(major, minor);
        }

        /// <summary>
        /// Gets the version, null when unknown.
        /// </summary>
        public Version Version { get; protected set; }

        /// <summary>
        /// Gets whether the version is unknown.
        /// </summary>
        public bool Unknown
        {
            get { return Version == null; }
        }

        /// <summary>
        /// Compares two versions; an unknown version is lower than any known one.
        /// </summary>
        public int CompareTo(FirmwareVersion other)
        {
            if (ReferenceEquals(other, null) || other.Version == null)
            {
                return Version == null ? 0 : 1;
            }

            return Version == null ? -1 : Version.CompareTo(other.Version);
        }

        /// <summary>
        /// Tests whether both are the same version.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as FirmwareVersion;
            return !ReferenceEquals(other, null) && Equals(Version, other.Version);
        }

        /// <summary>
        /// Gets the hash code of the version.
        /// </summary>
        public override int GetHashCode()
        {
            return Version == null ? 0 : Version.GetHashCode();
        }

        /// <summary>
        /// Returns the version text, empty when unknown.
        /// </summary>
        public override string ToString()
        {
            return Version == null ? string.Empty : Version.ToString();
        }

        /// <summary>Greater-than on versions.</summary>
        public static bool operator >(FirmwareVersion left, FirmwareVersion right)
        {
            return !ReferenceEquals(left, null) && left.CompareTo(right) > 0;
        }

        /// <summary>Lower-than on versions.</summary>
        public static bool operator <(FirmwareVersion left, FirmwareVersion right)
        {
            return ReferenceEquals(left, null) ? !ReferenceEquals(right, null) : left.CompareTo(right) < 0;
        }
    }
}
