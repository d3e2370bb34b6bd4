using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonUtility.SevenZip
{
    /// <summary>
    /// Unpacks archives with the external 7-Zip program: "7z.exe" beside the program when it is
    /// there, else "7z" found on the path.
    /// </summary>
    public static class SevenZipHelper
    {
        /// <summary>
        /// Extracts every file of <paramref name="archive"/> into the folder
        /// <paramref name="destination"/>, which is created when missing.
        /// </summary>
        /// <exception cref="IOException">The archive is missing, the program can't be started or it
        /// reports an error.</exception>
        public static void Uncompress(FileInfo archive, FileInfo destination)
        {
            if (archive == null || !archive.Exists)
            {
                throw new IOException("Archive not found");
            }

            string folder = destination.FullName;
            Directory.CreateDirectory(folder);

            string program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");
            if (!File.Exists(program))
            {
                program = "7z";
            }

            ProcessStartInfo startInfo = new ProcessStartInfo(program, string.Format("x -y \"-o{0}\" \"{1}\"", folder, archive.FullName))
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };

            try
            {
                using (Process process = Process.Start(startInfo))
                {
                    process.StandardOutput.ReadToEnd();
                    string error = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        throw new IOException(string.Format("7-Zip failed ({0}): {1}", process.ExitCode, error));
                    }
                }
            }
            catch (Win32Exception exception)
            {
                throw new IOException("7-Zip can't be started", exception);
            }
        }
    }
}
