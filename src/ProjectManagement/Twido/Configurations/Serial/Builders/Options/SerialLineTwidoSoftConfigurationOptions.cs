/*
 * Loads the Twido project XML for a serial-line import and reads its CommObj settings into a
 * TwidoSerialConfig. When a modem link is flagged, it writes the modem settings to an additional
 * serial line instead of the main one. The constructor only locates and parses the file;
 * Initialize must be called afterwards and throws if no document was loaded.
 * UseFirstSerialLineData and UseSecondSerialLineData choose which of the two port entries
 * ConfigurationIndex points to.
 */
using System;
using System.IO;
using System.Xml;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Xml;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Configurations.Serial.Builders.Options
{
    internal class SerialLineTwidoSoftConfigurationOptions : SerialLineConfigurationOptions
    {
        private const string EmptyTwidoField = "$";

        private const string TwidoFilename = "Twido1.xtwd";

        private const string TwidoSuiteExtention = "xtwd";

        private const string TwidoSoftExtension = "twd";

        private const string XPathCommObjNode = "/Resources/SwObjList/CommObj";

        internal SerialLineTwidoSoftConfigurationOptions(FileInfo projectFileInfo)
        {
            // A null file info returns at once, leaving Twido1Xml null, so a later Initialize call
            // throws.
            if (projectFileInfo == null)
            {
                return;
            }

            string projectName = GetProjectName(projectFileInfo);

            string twidoFilePath = projectFileInfo.FullName;
            // A path ending in "twd" is read directly, and that test also matches "xtwd". For any
            // other project file, Twido1.xtwd is read from a folder named after the project in the
            // same directory, so "Plant.abc" resolves to Plant\Twido1.xtwd.
            if (!twidoFilePath.EndsWith(TwidoSuiteExtention) && !twidoFilePath.EndsWith(TwidoSoftExtension))
            {
                twidoFilePath = System.IO.Path.Combine(projectFileInfo.Directory.FullName, projectName, TwidoFilename);
            }

            if (!File.Exists(twidoFilePath))
            {
                // If no file is found, Twido1Xml stays null, and Initialize then throws an
                // InvalidOperationException.
                return;
            }

            XmlDocumentSecure twidoDoc = new XmlDocumentSecure();
            try
            {
                using (TextReader reader = new StreamReader(twidoFilePath))
                {
                    string xml = reader.ReadToEnd();
                    string convertedXml = TwidoProjectHelper.ConvertTwidoFile(xml);
                    convertedXml = convertedXml.Replace("\r\n", "\n");
                    twidoDoc.LoadXml(convertedXml);
                }
            }
            catch (Exception)
            {
                // Any read, conversion or parse failure is replaced by this
                // InvalidOperationException, and the inner exception is not kept.
                throw new InvalidOperationException("Impossible to load Twido soft serial line configuration");
            }

            Twido1Xml = twidoDoc;
        }

        private XmlDocument Twido1Xml { get; set; }

        internal TwidoSerialConfig TwidoConfiguration { get; private set; }

        internal bool IsSecondConfiguration { get; private set; }

        /// <summary>
        /// Returns 0 after construction and after UseFirstSerialLineData, and 1 after
        /// UseSecondSerialLineData. The builder uses it to pick the same entry from
        /// TwidoConfiguration and, in the derived class, GlobalConfiguration.
        /// </summary>
        internal int ConfigurationIndex
        {
            get
            {
                if (!IsSecondConfiguration)
                {
                    return 0;
                }

                return 1;
            }
        }

        internal virtual void Initialize(ProjectDescriptor descriptor, bool loadTwoSerialConfiguration)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            if (Twido1Xml == null)
            {
                throw new InvalidOperationException("Impossible to load Twido soft serial line configuration");
            }

            // Each call starts from a new TwidoSerialConfig and resets AsciiEofTx, so values from
            // an earlier call do not survive when a node is absent.
            TwidoConfiguration = new TwidoSerialConfig();
            AsciiEofTx = 0;
            // The path starts from whatever the root element is called: a root named Project gives
            // "/Project/Resources/SwObjList/CommObj".
            string xPath = string.Format("/{0}{1}", Twido1Xml.DocumentElement.Name, XPathCommObjNode);
            XmlNode xmlNodeCommObj = Twido1Xml.SelectSingleNode(xPath);
            TwidoConfiguration.ReadXmlNodeValues(xmlNodeCommObj);
            SerialLineEntity serialLine = descriptor.HardwareConfiguration.Plc.SerialLineConfiguration;
            ushort modemLinkFlag = 0;
            // Only the last modemLink child counts, and its text must parse as a ushort or
            // ushort.Parse throws.
            foreach (XmlNode xmlNode in xmlNodeCommObj)
            {
                if (xmlNode.Name == "modemLink")
                {
                    modemLinkFlag = ushort.Parse(xmlNode.InnerText);
                }
            }

            // A nonzero flag sends the modem settings below to the first additional serial line
            // found, checking the CPU, then cartridge 1, then cartridge 2. If none exists, they
            // stay on the main serial line.
            if (modemLinkFlag != 0)
            {
                // TWD Project is opened in filesystem so there isn't a configured Hardware in SMB Project, so we cannot use
                // management of sub SerialLine
                if (descriptor.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration != null)
                {
                    serialLine = descriptor.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration;
                }
                else if (descriptor.HardwareConfiguration.Plc.Cartridge1 != null && descriptor.HardwareConfiguration.Plc.Cartridge1.AdditionalSerialLineConfiguration != null)
                {
                    serialLine = descriptor.HardwareConfiguration.Plc.Cartridge1.AdditionalSerialLineConfiguration;
                }
                else if (descriptor.HardwareConfiguration.Plc.Cartridge2 != null && descriptor.HardwareConfiguration.Plc.Cartridge2.AdditionalSerialLineConfiguration != null)
                {
                    serialLine = descriptor.HardwareConfiguration.Plc.Cartridge2.AdditionalSerialLineConfiguration;
                }
            }

            foreach (XmlNode xmlNode in xmlNodeCommObj)
            {
                switch (xmlNode.Name)
                {
                    case "CmAsciiEofTxEnabler":
                        AsciiEofTx = int.Parse(xmlNode.InnerText);
                        break;
                    case "HAYES_INIT_COMMAND":
                        // The "$" marker means the field is empty, so an existing InitCommand is
                        // left unchanged.
                        if (xmlNode.InnerText != EmptyTwidoField)
                        {
                            serialLine.InitCommand = xmlNode.InnerText;
                        }

                        break;

                    case "ModemID":
                        // Hardware id 0 stores the fixed text "No Modem"; any other id is looked
                        // up in the catalog.
                        ushort modemHWId = ushort.Parse(xmlNode.InnerText);
                        string refModem = modemHWId == 0
                                              ? "No Modem"
                                              : CatalogHelper.GetModemReferenceByHarwareId(modemHWId);
                        serialLine.ModemReference = refModem;
                        break;
                }
            }
        }

        /// <summary>
        /// Uses the first serial line data.
        /// </summary>
        internal void UseFirstSerialLineData()
        {
            IsSecondConfiguration = false;
        }

        /// <summary>
        /// Uses the second serial line data.
        /// </summary>
        internal void UseSecondSerialLineData()
        {
            IsSecondConfiguration = true;
        }
    }
}
