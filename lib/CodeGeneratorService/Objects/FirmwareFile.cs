using System;
using System.IO;

namespace JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Objects
{
    /// <summary>
    /// A controller firmware package file. Its first line holds the revision it carries ("4.1.0.0");
    /// a file that can't be read or has no such line is not valid.
    /// </summary>
    public class FirmwareFile
    {
        /// <summary>
        /// Reads the header of the firmware file.
        /// </summary>
        public FirmwareFile(string path)
        {
            Path = path;
            try
            {
                using (var reader = new StreamReader(path))
                {
                    Version parsed;
                    string header = reader.ReadLine();
                    if (header != null && Version.TryParse(header.Trim().TrimStart('V', 'v'), out parsed))
                    {
                        revision = parsed;
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// Gets the path of the file.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Gets the revision the file carries, null when not valid.
        /// </summary>
        public Version revision { get; private set; }

        /// <summary>
        /// Gets whether the file could be read and carries a revision.
        /// </summary>
        public bool IsValid
        {
            get { return revision != null; }
        }
    }
}
