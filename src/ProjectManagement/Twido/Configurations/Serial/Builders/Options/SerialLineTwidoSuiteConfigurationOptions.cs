/*
 * Adds settings from a Global.dsc.xml file in the project's folder, filling a second two-entry
 * table, GlobalConfiguration, alongside TwidoConfiguration. The constructor loads the dsc file
 * only if it exists. Initialize runs the base reading first, then reads configParam values for the
 * first port and, when requested, the second.
 */
using System;
using System.IO;
using System.Xml;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Xml;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Configurations.Serial.Builders.Options
{
    internal class SerialLineTwidoSuiteConfigurationOptions : SerialLineTwidoSoftConfigurationOptions
    {
        internal SerialLineTwidoSuiteConfigurationOptions(FileInfo projectFileInfo)
            : base(projectFileInfo)
        {
            string projectName = GetProjectName(projectFileInfo);

            // The dsc file sits in the folder named after the project, for example
            // Plant\Global.dsc.xml next to Plant.xtwd.
            string dscFilepath = System.IO.Path.Combine(projectFileInfo.Directory.FullName, projectName, "Global.dsc.xml");

            if (!File.Exists(dscFilepath))
            {
                // If the dsc file is missing, GlobalDscXml stays null, and Initialize then keeps
                // the project values only.
                return;
            }

            XmlDocumentSecure dscDoc = new XmlDocumentSecure();
            try
            {
                using (TextReader reader = new StreamReader(dscFilepath))
                {
                    string xml = reader.ReadToEnd();
                    string convertedXml = TwidoProjectHelper.ConvertTwidoFile(xml);
                    convertedXml = convertedXml.Replace("\r\n", "\n");
                    dscDoc.LoadXml(convertedXml);
                }
            }
            catch (Exception)
            {
                // As in the base class, any load failure becomes this InvalidOperationException.
                throw new InvalidOperationException("Impossible to load Twido suite serial line configuration");
            }

            GlobalDscXml = dscDoc;
        }

        private XmlDocument GlobalDscXml { get; set; }

        internal GlobalDscSerialConfig GlobalConfiguration { get; private set; }

        internal override void Initialize(ProjectDescriptor descriptor, bool loadTwoSerialConfiguration)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.Initialize(descriptor, loadTwoSerialConfiguration);

            // GlobalConfiguration is created before the null check, so the builder can always
            // index it. Without a dsc file, every entry keeps its defaults with all flags false,
            // and the project values are used.
            GlobalConfiguration = new GlobalDscSerialConfig();

            if (GlobalDscXml == null)
            {
                return;
            }

            XmlNodeList xmlNodeListAnchorPoint = GlobalDscXml.SelectNodes("//anchorPoint");
            // A later matching anchor overwrites only the fields its configParam contains, so
            // values from an earlier anchor for the same port stay unless repeated.
            foreach (XmlNode xmlNodeAnchorPoint in xmlNodeListAnchorPoint)
            {
                // "Twido1_Base_Port" anchor contents the first serial line configuration.
                // "Twido1_Base_LeftModule" or "Twido1_Base_Option" anchor contents the second serial line configuration.
                string strID = xmlNodeAnchorPoint.Attributes["strID"].Value;
                if (string.IsNullOrEmpty(strID))
                {
                    continue;
                }

                if (strID.Contains("Twido1_Base_Port")) // Port_serie
                {
                    // The configParam is taken four ancestor levels above the anchor point; if
                    // that path finds nothing, the port keeps its defaults.
                    XmlNode nodeConfigParam = xmlNodeAnchorPoint.SelectSingleNode(@"../../../../configParam");
                    if (nodeConfigParam != null)
                    {
                        GlobalConfiguration.ReadXmlNodeValues(nodeConfigParam, false);
                    }
                }
                else if (loadTwoSerialConfiguration)
                {
                    // Second-port anchors are read only when loadTwoSerialConfiguration is true,
                    // and only when their strID contains LeftModule or Option.
                    if (strID.Contains("Twido1_Base_LeftModule") || strID.Contains("Twido1_Base_Option"))
                    {
                        // TWD Project is opened in filesystem so there isn't a configured Hardware in SMB Project, so we cannot use
                        // management of sub SerialLine
                        XmlNode nodeConfigParam = xmlNodeAnchorPoint.SelectSingleNode(@"../../../../configParam");
                        if (nodeConfigParam != null)
                        {
                            GlobalConfiguration.ReadXmlNodeValues(nodeConfigParam, true);
                        }
                    }
                }
            }
        }
    }
}
