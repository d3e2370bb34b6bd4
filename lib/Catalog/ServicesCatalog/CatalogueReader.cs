/*
 * Turns the catalogue XML file into objects. Read loads the document, takes the root's Version and
 * ExpanderReference attributes, and sends each Device child through ReadDevice and each
 * IoScannerDevice child through ReadIoScannerDevice. ReadDevice fills a Device from its attributes
 * and child elements, handing analog mappings, pulse-train mappings, prenaming and supported lists
 * to the private helpers. Attribute and IntAttribute are the shared accessors: a missing attribute
 * gives null or 0. Each Read builds a new reader and keeps no state between calls, and a parse
 * failure such as an unknown enum name, bad hex or a bad version throws out of Read.
 */
using JaldeMex.CustomerSoftware.IdqsFoundations.Internationalization;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.CliCatalogEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog
{
    /// <summary>
    /// Reads the catalogue file (XML): its version, devices, expander reference and I/O scanner devices.
    /// </summary>
    public class CatalogueReader
    {
        #region Properties

        /// <summary>Gets the version written in the catalogue file.</summary>
        public Version Version { get; private set; }

        /// <summary>Gets the reference of the bus expander module.</summary>
        public string ExpanderReference { get; private set; }

        /// <summary>Gets the devices read, in file order.</summary>
        public List<Device> Devices { get; private set; }

        /// <summary>Gets the I/O scanner devices read; each one holds its attributes and its supported configurations.</summary>
        public List<ExpandoObject> IoScannerDevices { get; private set; }

        #endregion

        #region Methods / Public

        /// <summary>
        /// Reads a catalogue file.
        /// </summary>
        public static CatalogueReader Read(string filePath)
        {
            // Reads the whole file first, so a missing file or malformed XML throws here and the
            // caller never gets a partly filled reader.
            XDocument document = XDocument.Load(filePath);
            XElement root = document.Root;
            var reader = new CatalogueReader
            {
                Version = new Version(Attribute(root, "Version") ?? "1.0.0.0"),
                ExpanderReference = Attribute(root, "ExpanderReference"),
                Devices = root.Elements("Device").Select(ReadDevice).ToList(),
                IoScannerDevices = root.Elements("IoScannerDevice").Select(ReadIoScannerDevice).ToList()
            };
            return reader;
        }

        #endregion

        #region Methods / Private

        /// <summary>
        /// Returns null rather than throwing when the attribute is absent, so callers can apply
        /// defaults with ??, as done for Version, Description and Access.
        /// </summary>
        private static string Attribute(XElement element, string name)
        {
            XAttribute attribute = element.Attribute(name);
            return attribute == null ? null : attribute.Value;
        }

        /// <summary>
        /// Reads decimal or "0x"/"0X"-prefixed hexadecimal. For example, "0x1F" becomes "1F", which
        /// is 31, and "12" is 12. A missing attribute or decimal text that does not parse ("abc",
        /// "1.5") quietly gives 0, while bad hex text makes int.Parse throw. Eight hex digits with
        /// the top bit set, such as 0xFFFFFFFF, come back negative (-1).
        /// </summary>
        private static int IntAttribute(XElement element, string name)
        {
            string text = Attribute(element, name);
            int value;
            if (text == null)
            {
                return 0;
            }
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return int.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        /// <summary>
        /// A null value stays null, so an absent attribute leaves the target property null instead
        /// of holding an empty text.
        /// </summary>
        private static GlobalObject<string> Text(string value)
        {
            return value == null ? null : new GlobalObject<string>(CultureInfo.InvariantCulture, value);
        }

        /// <summary>
        /// Builds the name/value pair used for supported lists, modules, channel types, scopes and
        /// samplings; a missing Value gives 0.
        /// </summary>
        private static DynamiqueEnumType EnumValue(XElement element)
        {
            return new DynamiqueEnumType { Name = Attribute(element, "Name"), Value = IntAttribute(element, "Value") };
        }

        private static Device ReadDevice(XElement element)
        {
            // Enum.Parse is case-sensitive and throws on a missing or unknown Kind; it also
            // accepts numeric text such as "3".
            var device = new Device
            {
                Reference = Attribute(element, "Reference"),
                Kind = (DeviceKind)Enum.Parse(typeof(DeviceKind), Attribute(element, "Kind"))
            };
            // The display name is the reference itself, not a separate attribute.
            device.Informations.Name = Text(device.Reference);
            // Description falls back to an empty text, unlike Image, which stays null when absent.
            device.Informations.Description = Text(Attribute(element, "Description") ?? string.Empty);
            device.Informations.Image = Text(Attribute(element, "Image"));
            string family = Attribute(element, "Family");
            if (!string.IsNullOrEmpty(family))
            {
                // Family is comma-separated: "Cpu, Logic," yields "Cpu" and "Logic", because empty
                // parts are dropped and spaces are trimmed.
                device.Informations.Family.AddRange(family.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(f => f.Trim()));
            }
            device.Identification.Id = Attribute(element, "Id");

            string minLevel = Attribute(element, "MinLevel");
            string maxLevel = Attribute(element, "MaxLevel");
            // CatalogVersion is set only when both levels are present; a device with one of them
            // alone gets none from here.
            if (minLevel != null && maxLevel != null)
            {
                device.CatalogVersion = new DeviceCatalogVersion
                {
                    MinLevel = (ManagementLevel)Enum.Parse(typeof(ManagementLevel), minLevel),
                    MaxLevel = (ManagementLevel)Enum.Parse(typeof(ManagementLevel), maxLevel)
                };
            }

            foreach (XElement detail in element.Elements("Detail"))
            {
                device.Details[Attribute(detail, "Name")] = Attribute(detail, "Value");
            }

            // Each Supported element is routed by its List attribute, and one unknown list name
            // makes GetSupportedList throw, which aborts the whole read.
            foreach (XElement supported in element.Elements("Supported"))
            {
                GetSupportedList(device, Attribute(supported, "List")).Add(EnumValue(supported));
            }

            foreach (XElement value in element.Elements("SerialLineDefault"))
            {
                // Access defaults to ReadWrite when the attribute is absent.
                device.DefaultSerialLineValues.Add(new PropertyValueAccess
                {
                    Name = Attribute(value, "Name"),
                    Value = Attribute(value, "Value"),
                    Access = (Access)Enum.Parse(typeof(Access), Attribute(value, "Access") ?? "ReadWrite")
                });
            }

            foreach (XElement systemObject in element.Elements("SystemBit"))
            {
                // System bits and words are keyed by their Address text.
                device.SystemBitPrenaming[Attribute(systemObject, "Address")] = ReadPrenaming(systemObject);
            }

            foreach (XElement systemObject in element.Elements("SystemWord"))
            {
                device.SystemWordPrenaming[Attribute(systemObject, "Address")] = ReadPrenaming(systemObject);
            }

            // Input and output prenaming have no address key, unlike system bits and words, so
            // they keep file order.
            device.DigitalInputPrenaming.AddRange(element.Elements("InputPrenaming").Select(ReadPrenaming));
            device.DigitalOutputPrenaming.AddRange(element.Elements("OutputPrenaming").Select(ReadPrenaming));
            device.PrenamingSymbolPrefix = Attribute(element, "PrenamingSymbolPrefix");
            foreach (XElement field in element.Elements("Structure"))
            {
                device.ConfigurationStructure[Attribute(field, "Name")] = Attribute(field, "Value");
            }

            // Each ReadOnly, Template and Twido child contributes one attribute value, and a child
            // without it adds null. GetCatalogueTwidoItem matches legacy references against
            // TwidoReferences.
            device.SystemObjectsReadOnly.AddRange(element.Elements("ReadOnly").Select(r => Attribute(r, "Address")));
            device.AssociatedTemplates.AddRange(element.Elements("Template").Select(t => Attribute(t, "Name")));
            device.TwidoReferences.AddRange(element.Elements("Twido").Select(t => Attribute(t, "Reference")));

            foreach (XElement connectorElement in element.Elements("Connector"))
            {
                var connector = new Connector { Name = Attribute(connectorElement, "Name") };
                foreach (XElement parameterElement in connectorElement.Elements("Parameter"))
                {
                    // The Default value object is always created, so Default is not null even when
                    // its Text is.
                    connector.HostParameterSet.Parameters.Add(new Parameter
                    {
                        Name = Attribute(parameterElement, "Name"),
                        Default = new ParameterValue { Text = Attribute(parameterElement, "Default") }
                    });
                }
                device.Connectors.Add(connector);
            }

            // Element returns only the first matching child, so any further Mapping elements are
            // ignored, and the same holds for OperationMode below.
            XElement mapping = element.Element("Mapping");
            if (mapping != null)
            {
                device.ConfigurationMapping = ReadMapping(mapping);
            }

            XElement operationMode = element.Element("OperationMode");
            if (operationMode != null)
            {
                var setting = new OperationModeSetting();
                foreach (XElement parameter in operationMode.Elements("Parameter"))
                {
                    // Parameters is a plain dictionary: a repeated Name replaces the earlier
                    // value, and a missing Name throws.
                    setting.Parameters[Attribute(parameter, "Name")] = Attribute(parameter, "Value");
                }
                device.ConfForSpecialModule = new ConfForSpecialModule { OperationModeSetting = setting };
            }

            device.PtoMappings.AddRange(element.Elements("PtoMapping").Select(ReadPtoMapping));

            return device;
        }

        private static PulseTrainOutputMapping ReadPtoMapping(XElement element)
        {
            var type = (PtoTypeEnum)Enum.Parse(typeof(PtoTypeEnum), Attribute(element, "Type"));
            PulseTrainOutputMapping mapping;
            // Pto, Pls and Pwm each get their own class; every other PtoTypeEnum member falls
            // through to FreqGenMapping.
            switch (type)
            {
                case PtoTypeEnum.Pto:
                    mapping = new PtoMapping();
                    break;
                case PtoTypeEnum.Pls:
                    mapping = new PlsMapping();
                    break;
                case PtoTypeEnum.Pwm:
                    mapping = new PwmMapping();
                    break;
                default:
                    mapping = new FreqGenMapping();
                    break;
            }
            mapping.Type = type;
            mapping.Index = IntAttribute(element, "Index");
            mapping.SharedIndex = IntAttribute(element, "SharedIndex");
            foreach (XElement io in element.Elements("Io"))
            {
                string name = Attribute(io, "Name");
                // The property is looked up by the Name attribute on the runtime class, so a name
                // declared only on one mapping class works for entries of that type. An unknown
                // name makes GetProperty return null, and the call on it throws. Mask and Default
                // accept hex. Access defaults to Write, and Required is true for "true" in any
                // case.
                mapping.GetType().GetProperty(name).SetValue(mapping, new PropertyMapping
                {
                    Mask = IntAttribute(io, "Mask"),
                    Access = (AccessRight)Enum.Parse(typeof(AccessRight), Attribute(io, "Access") ?? "Write"),
                    Required = string.Equals(Attribute(io, "Required"), "true", StringComparison.OrdinalIgnoreCase),
                    DefaultValue = IntAttribute(io, "Default")
                }, null);
                // Records which property names the file set, in file order.
                mapping.Properties.Add(name);
            }
            return mapping;
        }

        private static List<DynamiqueEnumType> GetSupportedList(Device device, string list)
        {
            // Matching is exact and case-sensitive. A null or unknown name, for example
            // "inputtypes", reaches the default branch and throws FormatException.
            switch (list)
            {
                case "InputTypes":
                    return device.SupportedInputTypes;
                case "OutputTypes":
                    return device.SupportedOutputTypes;
                case "InputScopes":
                    return device.SupportedInputScopes;
                case "OutputScopes":
                    return device.SupportedOutputScopes;
                case "Polarizations":
                    return device.SupportedPolarizations;
                case "PhysicalMediums":
                    return device.SupportedPhysicalMediums;
                case "Modes":
                    return device.SupportedModes;
                default:
                    throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Unknown supported list '{0}' for device {1}.", list, device.Reference));
            }
        }

        private static IoPrenaming ReadPrenaming(XElement element)
        {
            // Both Symbol and Comment stay null when their attributes are absent.
            return new IoPrenaming { Symbol = Text(Attribute(element, "Symbol")), Comment = Text(Attribute(element, "Comment")) };
        }

        private static ConfigurationMapping ReadMapping(XElement element)
        {
            // The default module names are copied as text and not checked against the Module
            // elements read below.
            var mapping = new ConfigurationMapping
            {
                DefaultInputModuleName = Attribute(element, "DefaultInput"),
                DefaultOutputModuleName = Attribute(element, "DefaultOutput")
            };
            foreach (XElement moduleElement in element.Elements("Module"))
            {
                var module = new ModuleType
                {
                    Name = Attribute(moduleElement, "Name"),
                    ValueModule = EnumValue(moduleElement),
                    Io = (ModuleIOEnum)Enum.Parse(typeof(ModuleIOEnum), Attribute(moduleElement, "Io")),
                    DefaultTypeName = Attribute(moduleElement, "DefaultType")
                };
                foreach (XElement typeElement in moduleElement.Elements("Type"))
                {
                    var channelType = new ChannelType
                    {
                        Name = Attribute(typeElement, "Name"),
                        ValueType = EnumValue(typeElement),
                        DefaultScopeName = Attribute(typeElement, "DefaultScope"),
                        DefaultSamplingName = Attribute(typeElement, "DefaultSampling"),
                        Scopes = new Dictionary<string, Scope>(),
                        Samplings = new Dictionary<string, Sampling>()
                    };
                    foreach (XElement scopeElement in typeElement.Elements("Scope"))
                    {
                        // A repeated scope name replaces the earlier scope. Changeable is true
                        // only for exact lowercase "true", unlike Required in ReadPtoMapping,
                        // which ignores case.
                        channelType.Scopes[Attribute(scopeElement, "Name")] = new Scope
                        {
                            Name = Attribute(scopeElement, "Name"),
                            ValueScope = EnumValue(scopeElement),
                            Minimum = IntAttribute(scopeElement, "Min"),
                            Maximum = IntAttribute(scopeElement, "Max"),
                            DefaultMinimum = IntAttribute(scopeElement, "DefaultMin"),
                            DefaultMaximum = IntAttribute(scopeElement, "DefaultMax"),
                            Changeable = Attribute(scopeElement, "Changeable") == "true"
                        };
                    }
                    XElement filterElement = typeElement.Element("Filter");
                    if (filterElement != null)
                    {
                        channelType.InputFiltering = new InputFiltering
                        {
                            IsEnabled = Attribute(filterElement, "Enabled") != "false",
                            Minimum = IntAttribute(filterElement, "Min"),
                            Maximum = IntAttribute(filterElement, "Max"),
                            DefaultValue = IntAttribute(filterElement, "Default")
                        };
                    }
                    foreach (XElement samplingElement in typeElement.Elements("Sampling"))
                    {
                        channelType.Samplings[Attribute(samplingElement, "Name")] = new Sampling { ValueSampling = EnumValue(samplingElement) };
                    }
                    // Types is a dictionary, so a repeated channel type name replaces the earlier
                    // one and a missing Name throws.
                    module.Types[channelType.Name] = channelType;
                }
                mapping.Modules[module.Name] = module;
            }
            return mapping;
        }

        /// <summary>
        /// Copies every attribute into the ExpandoObject as a string keyed by its local name,
        /// dropping any namespace, and child elements are not read. CatalogueService reads
        /// "Configurations" and "DeviceTypeId" from these entries and compares them as text.
        /// </summary>
        private static ExpandoObject ReadIoScannerDevice(XElement element)
        {
            var item = new ExpandoObject();
            var attributes = (IDictionary<string, object>)item;
            foreach (XAttribute attribute in element.Attributes())
            {
                attributes[attribute.Name.LocalName] = attribute.Value;
            }
            return item;
        }

        #endregion
    }
}
