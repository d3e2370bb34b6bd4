/*
 * Keeps the public read/write properties of the UserSettings singleton in an XML file, one Setting
 * element per property, matched by name. Loading applies each stored setting whose name matches a
 * current property and whose Value its serializer accepts, and leaves every other property
 * unchanged. Saving reads the existing file, replaces or appends only the chosen settings and
 * rewrites the whole file, so settings not named keep their stored text. Serializers are cached
 * per property type with Value as their root element, so one serializer writes the Value child and
 * reads it back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Xml;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.PersistenceLayer
{
    /// <summary>
    /// User settings file: one Setting element per public read/write property of the user settings, named
    /// after it, holding its value in plain XML.
    /// </summary>
    public class UserSettingsPersistence : IUserSettingsPersistence
    {
        /// <summary>
        /// These names are shared by load and save; renaming one orphans settings already stored.
        /// </summary>
        private const string RootNode = "UserSettings";
        private const string SettingNode = "Setting";
        private const string NameAttribute = "Name";
        private const string ValueNode = "Value";

        /// <summary>
        /// Keyed by property type; a null entry records a type that failed to build, so it is not
        /// tried again.
        /// </summary>
        private readonly Dictionary<Type, XmlSerializer> _serializers = new Dictionary<Type, XmlSerializer>();

        /// <summary>
        /// Loads the file into the user settings.
        /// </summary>
        public bool LoadUserSettings(string path)
        {
            // A missing file is a success: every setting keeps its current value.
            if (!File.Exists(path))
            {
                return true;
            }

            XmlDocument document;
            // Only read failures (I/O, access, malformed XML or a wrong root from ReadDocument)
            // become false; any other exception propagates.
            try
            {
                document = ReadDocument(path);
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (XmlException)
            {
                return false;
            }

            object settings = UserSettings.Instance;
            var properties = GetProperties(settings);
            // GetElementsByTagName finds Setting elements at any depth, while SaveUserSettings
            // matches only direct children of the root.
            foreach (XmlElement setting in document.DocumentElement.GetElementsByTagName(SettingNode))
            {
                PropertyInfo property;
                var valueElement = setting[ValueNode];
                // A Setting without a Value child, or one naming a property that is gone or marked
                // XmlIgnore, is skipped.
                if (valueElement == null || !properties.TryGetValue(setting.GetAttribute(NameAttribute), out property))
                {
                    continue;
                }

                var serializer = GetSerializer(property.PropertyType);
                if (serializer == null)
                {
                    continue;
                }

                using (var reader = new XmlNodeReader(valueElement))
                {
                    // CanDeserialize checks that the element is the Value root this serializer
                    // expects; content that then fails to deserialize throws out of this method.
                    if (serializer.CanDeserialize(reader))
                    {
                        property.SetValue(settings, serializer.Deserialize(reader), null);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Writes one setting (every setting when <paramref name="propertyName"/> is empty) into the file.
        /// </summary>
        public void SaveUserSettings(string path, string propertyName)
        {
            // Unlike loading, an unreadable or wrongly rooted file throws here instead of being
            // replaced.
            XmlDocument document = File.Exists(path) ? ReadDocument(path) : new XmlDocumentSecure();
            if (document.DocumentElement == null)
            {
                document.AppendChild(document.CreateElement(RootNode));
            }

            object settings = UserSettings.Instance;
            var properties = GetProperties(settings);
            // An empty name saves every property; a name matching no property gives an empty list,
            // and the file is still rewritten, or created, with its content unchanged.
            var toSave = string.IsNullOrEmpty(propertyName)
                ? properties.Values.ToList()
                : properties.Where(p => p.Key == propertyName).Select(p => p.Value).ToList();

            foreach (var property in toSave)
            {
                var serializer = GetSerializer(property.PropertyType);
                if (serializer == null)
                {
                    continue;
                }

                // Only the first direct child with this name is replaced; any later duplicates
                // stay in the file.
                var existing = document.DocumentElement.ChildNodes.OfType<XmlElement>()
                    .FirstOrDefault(e => e.Name == SettingNode && e.GetAttribute(NameAttribute) == property.Name);
                var setting = document.CreateElement(SettingNode);
                setting.SetAttribute(NameAttribute, property.Name);
                // The value is serialized to a string and reparsed in its own document because a
                // node must be imported before it can join document; the empty namespace mapping
                // keeps the serializer's default namespace declarations out.
                var text = new StringWriter();
                using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    var namespaces = new XmlSerializerNamespaces();
                    namespaces.Add(string.Empty, string.Empty);
                    serializer.Serialize(writer, property.GetValue(settings, null), namespaces);
                }

                var value = new XmlDocumentSecure();
                value.LoadXml(text.ToString());
                setting.AppendChild(document.ImportNode(value.DocumentElement, true));

                // Replacing in place keeps the setting's position among the others.
                if (existing != null)
                {
                    document.DocumentElement.ReplaceChild(setting, existing);
                }
                else
                {
                    document.DocumentElement.AppendChild(setting);
                }
            }

            // The settings folder is created on first save so that creating the file can succeed.
            string directory = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // The whole document is rewritten, indented, as UTF-8 without a BOM.
            using (var writer = XmlWriter.Create(path, new XmlWriterSettings { Indent = true, Encoding = new System.Text.UTF8Encoding(false) }))
            {
                document.DocumentElement.WriteTo(writer);
            }
        }

        private static XmlDocument ReadDocument(string path)
        {
            var document = new XmlDocumentSecure();
            document.Load(path);
            // The XmlException raised here is what LoadUserSettings maps to false.
            if (document.DocumentElement == null || document.DocumentElement.Name != RootNode)
            {
                throw new XmlException(string.Format("{0} is not a user settings file", path));
            }

            return document;
        }

        private static Dictionary<string, PropertyInfo> GetProperties(object settings)
        {
            // Indexers and XmlIgnore properties are excluded, as are properties lacking a public
            // getter or setter, because loading must both read and set them.
            return settings.GetType()
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0
                    && p.GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Length == 0)
                .ToDictionary(p => p.Name);
        }

        /// <summary>
        /// Gets the serializer of a setting type, null for a type XML serialization can't write
        /// (such a setting is not kept in the file).
        /// </summary>
        private XmlSerializer GetSerializer(Type type)
        {
            lock (_serializers)
            {
                XmlSerializer serializer;
                if (!_serializers.TryGetValue(type, out serializer))
                {
                    try
                    {
                        // The Value root is what LoadUserSettings looks up with setting[ValueNode]
                        // and what CanDeserialize checks.
                        serializer = new XmlSerializer(type, new XmlRootAttribute(ValueNode));
                    }
                    catch (InvalidOperationException)
                    {
                        serializer = null;
                    }

                    _serializers.Add(type, serializer);
                }

                return serializer;
            }
        }
    }
}
