namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    using System;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// Starts the firmware loader program that writes a firmware file into the controller found on USB.
    /// </summary>
    public static class FirmwareUpdateHelper
    {
        private static readonly string _loaderFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FirmwareLoader.exe");

        /// <summary>
        /// Starts the loader on <paramref name="firmwareFile"/> (the loader asks for the file when it is null).
        /// </summary>
        /// <param name="firmwareFile">The firmware file, or null.</param>
        /// <param name="exited">Called with the loader's process when it ends, or null.</param>
        /// <param name="outputReceived">Receives the loader's output lines, or null.</param>
        /// <returns>False when the loader can't be started.</returns>
        public static bool Update(string firmwareFile, EventHandler exited, DataReceivedEventHandler outputReceived)
        {
            if (!File.Exists(_loaderFilePath))
            {
                return false;
            }

            var startInfo = new ProcessStartInfo(_loaderFilePath, firmwareFile == null ? string.Empty : "\"" + firmwareFile + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = outputReceived != null
            };
            var process = new Process { StartInfo = startInfo, EnableRaisingEvents = true };
            if (exited != null)
            {
                process.Exited += exited;
            }

            if (outputReceived != null)
            {
                process.OutputDataReceived += outputReceived;
            }

            if (!process.Start())
            {
                return false;
            }

            if (outputReceived != null)
            {
                process.BeginOutputReadLine();
            }

            return true;
        }
    }
}
