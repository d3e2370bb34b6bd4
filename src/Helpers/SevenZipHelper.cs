using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    /// <summary>
    /// Unpacks archives by running the 7-Zip command line program (7z.exe beside the application, else
    /// 7z found on the path).
    /// </summary>
    public static class SevenZipHelper
    {
        private const string ProgramName = "7z";

        /// <summary>
        /// Extracts every file of an archive into a folder (created when missing), overwriting what is there.
        /// </summary>
        /// <param name="archive">The archive file.</param>
        /// <param name="destination">The folder the files go to.</param>
        /// <exception cref="IOException">The program can't be started, or it reports a failure.</exception>
        public static void Uncompress(FileInfo archive, FileInfo destination)
        {
            Directory.CreateDirectory(destination.FullName);
            var startInfo = new ProcessStartInfo
            {
                FileName = GetProgramPath(),
                Arguments = string.Format("x \"{0}\" -o\"{1}\" -y", archive.FullName, destination.FullName.TrimEnd('\\', '/')),
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            try
            {
                using (var process = Process.Start(startInfo))
                {
                    process.StandardOutput.ReadToEnd();
                    var error = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        throw new IOException(string.Format("7-Zip could not extract {0} (exit code {1}): {2}", archive.FullName, process.ExitCode, error.Trim()));
                    }
                }
            }
            catch (Win32Exception exception)
            {
                throw new IOException(string.Format("7-Zip could not be started to extract {0}.", archive.FullName), exception);
            }
        }

        private static string GetProgramPath()
        {
            var besideApplication = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ProgramName + ".exe");
            return File.Exists(besideApplication) ? besideApplication : ProgramName;
        }
    }
}
