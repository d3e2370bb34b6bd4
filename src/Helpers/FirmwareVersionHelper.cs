/*
 * Finds the firmware packages installed for a controller reference and reports either the newest
 * version or the full path of a package file. A reference is first resolved to a family. It is
 * tried as a catalogue part number and otherwise parsed as a USB vendor/product id. The family
 * picks both a root folder and a firmware file name. GetAllFirmwares scans the version folders
 * under that root and builds a map from file to version, and each public method picks from that
 * map, by default the highest version. Nothing is cached, so every public call repeats the lookup
 * and the disk scan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Objects;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files;

using ServiceLocator = Microsoft.Practices.ServiceLocation.ServiceLocator;
using EntitiesCatalog = JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using ServicesCatalog = JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    internal class FirmwareVersionHelper
    {
        /// <summary>
        /// Unknown is returned for any reference that neither the catalogue nor the USB id pattern
        /// recognises, and it maps to an empty folder and an empty file name.
        /// </summary>
        private enum Family { Unknown, M221, M100, M200 }

        /// <summary>
        /// Folder names under the firmware path; M100 and M200 share the second folder, and they
        /// also share one file name.
        /// </summary>
        private static string _M221Dir = "M221";
        private static string _XintuDir = "M200M100";

        private static Family FamilyFromReference(string reference)
        {
            // try as part number
            EntitiesCatalog.Device item = ServiceLocator.Current.GetInstance<ServicesCatalog.ICatalogueService>().GetCatalogueItem(reference);
            if (item != null)
            {
                // Only the first entry of the device's Family list decides the result; any other
                // family string gives Unknown, and a catalogue hit never falls through to the USB
                // parse below.
                string fam = item.Informations.Family[0];
                switch (fam)
                {
                    case "4122:1007":
                        return Family.M221;

                    case "4122:1008":
                        return Family.M100;

                    case "4122:1009":
                        return Family.M200;

                    default:
                        return Family.Unknown;
                }
            }

            // if not, try as a USB id
            // VID_16DE&PID_0039&mi_00
            if (!string.IsNullOrEmpty(reference))
            {
                // Captures the hex digits after VID_ and after PID_, ignoring case; the key is
                // upper-cased, so "vid_16de&pid_0039&mi_00" yields "16DE:0039" and thus M200.
                Regex _deviceProductId = new Regex("VID_([0-9A-F]+).+PID_([0-9A-F]+)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                Match match = _deviceProductId.Match(reference);
                if (match.Success)
                {
                    switch ((match.Groups[1].Value + ":" + match.Groups[2]).ToUpperInvariant())
                    {
                        case "16DE:0035":
                            return Family.M221;

                        case "16DE:003A":
                            return Family.M100;

                        case "16DE:0039":
                            return Family.M200;

                        default:
                            return Family.Unknown;
                    }
                }
            }

            return Family.Unknown;
        }

        private static string FirmwareRootDir(string reference)
        {
            switch (FamilyFromReference(reference))
            {
                case Family.M221:
                    return _M221Dir;

                case Family.M100:
                case Family.M200:
                    return _XintuDir;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Names the file looked for inside each version folder; it is the same for M100 and M200.
        /// </summary>
        private static string FirmwareFileName(string reference)
        {
            switch (FamilyFromReference(reference))
            {
                case Family.M221:
                    return "M221.mfw";

                case Family.M100:
                    return "M200M100.mfw";

                case Family.M200:
                    return "M200M100.mfw";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Only top-level subfolders whose names start with V are visited. A folder counts when its
        /// firmware file exists, FirmwareFile marks the file valid, and the folder's version equals
        /// the file's revision. Each FileInfo is a new object, so Add never meets an existing key.
        /// </summary>
        private static Dictionary<FileInfo, CpuFirmwareVersion> GetAllFirmwares(string reference)
        {
            Dictionary<FileInfo, CpuFirmwareVersion> allFirmware = new Dictionary<FileInfo, CpuFirmwareVersion>();

            string serverPath = ApplicationPathHelper.GetFirmwarePath(FirmwareRootDir(reference));
            if (Directory.Exists(serverPath))
            {
                string[] packages = Directory.GetDirectories(serverPath, "V*", SearchOption.TopDirectoryOnly);

                if (packages.Any())
                {
                    foreach (string package in packages)
                    {
                        // For an Unknown family the file name is empty, so Path.Combine returns
                        // the package folder itself; File.Exists is false for a directory, so
                        // nothing is added.
                        string file = Path.Combine(package, FirmwareFileName(reference));
                        if (File.Exists(file))
                        {
                            FirmwareFile firmware = new FirmwareFile(file);

                            if (firmware.IsValid)
                            {
                                // Drops the leading V, so folder V1.2.3 gives "1.2.3"; this text
                                // must parse as a System.Version or the constructor throws.
                                string firmwareVersion = Path.GetFileName(package).Substring(1);
                                Version folderFirmwareVersion = new Version(firmwareVersion);

                                // Skips a package whose folder name disagrees with the revision
                                // read from the file inside it.
                                if (folderFirmwareVersion.Equals(firmware.revision))
                                {
                                    CpuFirmwareVersion version = new CpuFirmwareVersion(firmwareVersion);
                                    FileInfo fileinfo = new FileInfo(file);
                                    allFirmware.Add(fileinfo, version);
                                }
                            }
                        }
                    }
                }
            }

            return allFirmware;
        }

        public static CpuFirmwareVersion GetLastFirmwareVersion(string reference)
        {
            var allFirmware = GetAllFirmwares(reference);
            if (allFirmware.Any())
            {
                // Picks the entry whose version == the value CpuFirmwareVersion.Max returns for
                // all collected versions. If none compares equal, Find returns a default pair
                // whose Value is null, so null is returned.
                KeyValuePair<FileInfo, CpuFirmwareVersion> maxKeyValue = allFirmware.ToList().Find(key => key.Value == CpuFirmwareVersion.Max(allFirmware.Values.ToList()));
                return maxKeyValue.Value;
            }

            // No file found: no value
            return null;
        }

        /// <summary>
        /// Returns an empty string rather than null when no package is found.
        /// </summary>
        public static string GetLastFirmwareVersionString(string reference)
        {
            CpuFirmwareVersion firmware = GetLastFirmwareVersion(reference);
            if (firmware != null)
            {
                return firmware.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// With no version given, the highest found version is used. The match uses Equals.
        /// FirstOrDefault on a dictionary yields a pair with a null Key when nothing matches, hence
        /// the empty-string return.
        /// </summary>
        public static string GetFirmwareFullName(string reference, CpuFirmwareVersion firmwareVersion = null)
        {
            var allFirmware = GetAllFirmwares(reference);
            if (allFirmware.Any())
            {
                CpuFirmwareVersion firmware = firmwareVersion != null ? firmwareVersion : CpuFirmwareVersion.Max(allFirmware.Values.ToList());
                var pair = allFirmware.FirstOrDefault(key => key.Value.Equals(firmware));
                if (pair.Key == null)
                    return string.Empty;

                return pair.Key.FullName;
            }

            // No file found: no value
            return string.Empty;
        }

        /// <summary>
        /// Passes no version, so the result is the full path of the highest version found, or an
        /// empty string.
        /// </summary>
        public static string GetLastFirmwareFullName(string reference)
        {
            return GetFirmwareFullName(reference);
        }
    }
}
