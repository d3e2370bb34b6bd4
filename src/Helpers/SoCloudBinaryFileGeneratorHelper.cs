using System;
using System.Globalization;
using System.IO;
using Microsoft.Practices.ServiceLocation;
using ServicesCatalog = JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    /// <summary>
    /// Turns binaryFile.dat into text of the form "address:HEX|address:HEX" for cloud upload.
    /// </summary>
    public class SoCloudBinaryFileGeneratorHelper
    {
        /// <summary>
        /// Function to create the SoCloud file
        /// </summary>
        /// <param name="plcTarget">Target name</param>
        /// <param name="outputFolderPath">Output folder path</param>
        /// <param name="outputFileName">Output file name</param>
        public static bool CreateSoCloudFile(string plcTarget,
                                                      string outputFolderPath,
                                                      string outputFileName)
        {
            bool returnValue = true;

            if (outputFolderPath != null)
            {
                // A trailing backslash is added so the file names can be joined by plain
                // concatenation; a null folder leaves the names relative.
                if (!outputFolderPath.EndsWith("\\"))
                {
                    outputFolderPath += "\\";
                }
            }

            string filePath = outputFolderPath + "binaryFile.dat";

            if (File.Exists(filePath))
            {
                BinaryReader binaryReader = null;
                FileStream stream = null;

                // Open the binary File
                stream = File.Open(filePath, FileMode.Open);

                // Open the SoCloud file
                StreamWriter streamWriter = new StreamWriter(outputFolderPath + outputFileName);

                // Get the services
                ServicesCatalog.ICliCatalogService cliCatalogService = ServiceLocator.Current.GetInstance<ServicesCatalog.ICliCatalogService>();

                // Get the MAST start address and size
                string mastAddress = string.Empty;
                // The MAST section runs from file offset 0 up to InternalRamSize bytes; the rest
                // of the file is treated as external RAM.
                cliCatalogService.GetStringProperty(plcTarget, "InternalRamAppStart", ref mastAddress);
                int mastSize = 0;
                cliCatalogService.GetIntProperty(plcTarget, "InternalRamSize", ref mastSize);

                streamWriter.Write(mastAddress + ":");

                // Set the begin of the file
                stream.Seek(0, SeekOrigin.Begin);

                // Initialize Binary Reader
                binaryReader = new BinaryReader(stream);

                // Retrieve all of the binary file content for MAST
                while (stream.Position < mastSize && stream.Position < stream.Length)
                {
                    // Each byte becomes two upper-case hex digits, so 10 becomes "0A".
                    streamWriter.Write(binaryReader.ReadByte().ToString("X2", System.Globalization.CultureInfo.InvariantCulture));
                }

                // Write the separator
                streamWriter.Write("|");

                string externalRamStart = string.Empty;
                cliCatalogService.GetStringProperty(plcTarget, "ExternalRamStart", ref externalRamStart);
                streamWriter.Write(externalRamStart + ":");

                // Retrieve all of the binary file content for XRAM
                while (stream.Position < stream.Length)
                {
                    // Writing continues from where the MAST loop stopped, so the two sections
                    // never overlap.
                    streamWriter.Write(binaryReader.ReadByte().ToString("X2", System.Globalization.CultureInfo.InvariantCulture));
                }

                // Close the File
                binaryReader.Close();
                streamWriter.Close();
            }
            else
            {
                // Returns false and writes no output file when the binary input is missing.
                Console.WriteLine("The binary file {0} does not exist", filePath);
                returnValue = false;
            }

            return returnValue;
        }
    }
}
