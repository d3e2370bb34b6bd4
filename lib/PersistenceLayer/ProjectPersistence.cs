/*
 * Reads and writes project files as one XML document: a header in clear (CPU reference, management
 * level, protection flags), then a Project element that holds the serialized project either inline
 * or, when protection is active, encrypted and base64-encoded. Every reader (the header queries
 * and Load) goes through ReadDocument, which takes the bytes from the reserved stream when it
 * names the same file. Write serializes the project with the provider marked as writing, then
 * wraps it in the header. OptimizedSave builds the whole file in memory before releasing the
 * reservation, writing the bytes and reserving the file again.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Xml;
using JaldeMex.Automation.SoMachineBasic.Common.CommonUtility.Cryptography;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer.Helpers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;

namespace JaldeMex.Automation.SoMachineBasic.PersistenceLayer
{
    /// <summary>
    /// Project files. A file holds a header (CPU reference, management level, protection) that can be read
    /// without the key, then the project in the plain XML form of its serializer adapter; when the project
    /// protection is active that XML is encrypted with the key set in <see cref="EncryptionHelper"/>.
    /// </summary>
    public class ProjectPersistence : IProjectPersistence
    {
        #region Constants

        /// <summary>
        /// These element and attribute names are the file layout shared by Write and every reader;
        /// renaming one makes files saved before the change unreadable.
        /// </summary>
        private const string RootNode = "SoMachineBasicProject";
        private const string CpuReferenceNode = "CpuReference";
        private const string ManagementLevelNode = "ManagementLevel";
        private const string ProtectionNode = "ProjectProtection";
        private const string ProjectNode = "Project";
        private const string EncryptedAttribute = "Encrypted";
        private const string ActiveAttribute = "Active";
        private const string CanViewAttribute = "CanView";

        #endregion

        /// <summary>
        /// Shared by SerializeProject and DeserializeProject; its write-in-progress mark is raised
        /// only around serialization.
        /// </summary>
        private readonly ITypeSerializerProvider _serializerProvider;

        /// <summary>
        /// Creates the persistence over its own serializer provider.
        /// </summary>
        public ProjectPersistence()
            : this(new TypeSerializerProvider())
        {
        }

        /// <summary>
        /// Creates the persistence over <paramref name="serializerProvider"/>.
        /// </summary>
        public ProjectPersistence(ITypeSerializerProvider serializerProvider)
        {
            _serializerProvider = serializerProvider;
        }

        #region IProjectPersistence

        /// <summary>
        /// Tells whether the file is encrypted and whether its protection lets it be viewed.
        /// </summary>
        public Tuple<bool, bool> IsCryptedProject(string fullName)
        {
            // A file with no ProjectProtection element counts as viewable; an element without a
            // CanView attribute makes XmlConvert.ToBoolean throw on the empty string.
            var root = ReadDocument(fullName, null).DocumentElement;
            var protection = root[ProtectionNode];
            // Item1 comes from the Encrypted attribute of Project, not from the Active attribute
            // of the protection element, although Write sets both from the same flag.
            bool canView = protection == null || XmlConvert.ToBoolean(protection.GetAttribute(CanViewAttribute));
            return Tuple.Create(IsEncrypted(root), canView);
        }

        /// <summary>
        /// Reads the whole project.
        /// </summary>
        public ProjectDescriptor Load(string fullName, FileStream reservedFile)
        {
            var root = ReadDocument(fullName, reservedFile).DocumentElement;
            var projectElement = root[ProjectNode];
            if (projectElement == null)
            {
                throw new XmlException(string.Format("{0} holds no project", fullName));
            }

            byte[] projectXml;
            // The Encrypted attribute picks the form: base64 text of the encrypted UTF-8 project
            // XML, or a ProjectDescriptor child element kept as plain XML.
            if (IsEncrypted(root))
            {
                projectXml = EncryptionHelper.Decrypt(Convert.FromBase64String(projectElement.InnerText));
            }
            else
            {
                var projectDescriptorElement = projectElement[typeof(ProjectDescriptor).Name];
                if (projectDescriptorElement == null)
                {
                    throw new XmlException(string.Format("{0} holds no project", fullName));
                }

                // Re-encoding OuterXml as UTF-8 without a BOM gives DeserializeProject bytes of
                // the same shape in both branches.
                projectXml = new UTF8Encoding(false).GetBytes(projectDescriptorElement.OuterXml);
            }

            // With the default adapter, an empty ProjectDescriptor element or content its
            // serializer can't read gives null rather than an exception.
            return DeserializeProject(projectXml);
        }

        /// <summary>
        /// Reads the CPU reference and the management level.
        /// </summary>
        public Tuple<string, ManagementLevel> GetInfosFromProjectLoading(string fullName)
        {
            return GetInfosFromProjectLoading(fullName, null);
        }

        /// <summary>
        /// Reads the CPU reference and the management level, through the reserved file when given.
        /// </summary>
        public Tuple<string, ManagementLevel> GetInfosFromProjectLoading(string fullName, FileStream reservedFile)
        {
            // Only the header elements are read, so an encrypted project answers without the key
            // being set.
            var root = ReadDocument(fullName, reservedFile).DocumentElement;
            var cpuReference = root[CpuReferenceNode];
            var managementLevel = root[ManagementLevelNode];
            // A file without ManagementLevel gives null instead of a tuple; a missing CpuReference
            // just gives an empty string.
            if (managementLevel == null)
            {
                return null;
            }

            // Enum.Parse needs the text to match a ManagementLevel name exactly, as written by
            // ToString in Write; anything else throws ArgumentException.
            return Tuple.Create(
                cpuReference == null ? string.Empty : cpuReference.InnerText,
                (ManagementLevel)Enum.Parse(typeof(ManagementLevel), managementLevel.InnerText));
        }

        /// <summary>
        /// Reads the protection of the file; null when the file has none recorded.
        /// </summary>
        public ProjectProtection GetProjectProtection(string fullName, FileStream reservedFile)
        {
            var protection = ReadDocument(fullName, reservedFile).DocumentElement[ProtectionNode];
            if (protection == null)
            {
                return null;
            }

            // Both attributes must be present: an empty attribute value makes XmlConvert.ToBoolean
            // throw a FormatException.
            return new ProjectProtection
            {
                Active = XmlConvert.ToBoolean(protection.GetAttribute(ActiveAttribute)),
                CanView = XmlConvert.ToBoolean(protection.GetAttribute(CanViewAttribute))
            };
        }

        /// <summary>
        /// Reads the project; the project built for its CPU is returned when the file holds no project.
        /// </summary>
        public ProjectDescriptor OptimizedLoad(string fullName, ProjectDescriptor cpuProject)
        {
            // Load throws when the Project or ProjectDescriptor element is missing, so cpuProject
            // is used only when deserialization itself yields null.
            return Load(fullName, null) ?? cpuProject;
        }

        /// <summary>
        /// Saves the project to its file (the file is written once the whole content is ready); the
        /// reservation of the file is taken back once written.
        /// </summary>
        public void OptimizedSave(ProjectDescriptor project, ProjectDescriptor cpuProject)
        {
            // The file content is built completely before the file is touched, so a failure while
            // serializing leaves the file on disk as it was.
            byte[] content;
            using (var memoryStream = new MemoryStream())
            {
                Write(memoryStream, project);
                content = memoryStream.ToArray();
            }

            // The reservation is dropped only when one is held, and the finally block takes it
            // again even when the write throws.
            bool wasReserved = project.ReservedFile != null;
            if (wasReserved)
            {
                project.ReleaseProject();
            }

            try
            {
                File.WriteAllBytes(project.FullName, content);
            }
            finally
            {
                if (wasReserved)
                {
                    project.ReserveProject(project.FullName);
                }
            }
        }

        /// <summary>
        /// Loads the project saved in <paramref name="fullName"/> into <paramref name="project"/>, which keeps
        /// its name and file.
        /// </summary>
        public void OptimizedReload(ProjectDescriptor project, ProjectDescriptor newCpuProject, ProjectDescriptor oldCpuProject, string fullName)
        {
            // A null reserved stream makes ReadDocument open fullName by path.
            var reloaded = Load(fullName, null);
            // Name and FullName are captured before project.Load and restored after it, so the
            // project keeps its own identity whatever the reloaded content carries.
            string name = project.Name;
            string projectFullName = project.FullName;
            project.Load(reloaded);
            project.Name = name;
            project.FullName = projectFullName;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Writes the file form of <paramref name="project"/> to <paramref name="stream"/>.
        /// </summary>
        public void Write(Stream stream, ProjectDescriptor project)
        {
            // A null protection means neither encrypted nor restricted: Active and Encrypted are
            // written as false and CanView as true.
            var protection = project.GlobalProperties.ProjectProtection;
            bool encrypted = protection != null && protection.Active;
            // The project XML is produced in full first, because the same bytes are then either
            // encrypted or copied inline.
            byte[] projectXml = SerializeProject(project);

            // Disposing the XmlTextWriter also closes stream; OptimizedSave still calls ToArray
            // afterwards, which a closed MemoryStream allows.
            using (var writer = new XmlTextWriter(stream, new UTF8Encoding(false)))
            {
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement(RootNode);
                writer.WriteElementString(CpuReferenceNode, GetCpuReference(project));
                writer.WriteElementString(ManagementLevelNode, project.ManagementLevel.ToString());
                writer.WriteStartElement(ProtectionNode);
                writer.WriteAttributeString(ActiveAttribute, XmlConvert.ToString(encrypted));
                writer.WriteAttributeString(CanViewAttribute, XmlConvert.ToString(protection == null || protection.CanView));
                writer.WriteEndElement();

                writer.WriteStartElement(ProjectNode);
                writer.WriteAttributeString(EncryptedAttribute, XmlConvert.ToString(encrypted));
                if (encrypted)
                {
                    // The encrypted bytes are not valid XML text, so they are stored as base64
                    // inside the Project element.
                    writer.WriteString(Convert.ToBase64String(EncryptionHelper.Encrypt(projectXml)));
                }
                else
                {
                    // The plain XML is parsed back and copied with WriteNode, so the project sits
                    // as a child element rather than escaped text, and Load can find it by name.
                    using (var reader = new XmlTextReaderSecure(new MemoryStream(projectXml)))
                    {
                        reader.MoveToContent();
                        writer.WriteNode(reader, true);
                    }
                }

                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }

        /// <summary>
        /// Any missing link in hardware, PLC or CPU, or a null reference, gives an empty string,
        /// which GetInfosFromProjectLoading later returns as it is.
        /// </summary>
        private static string GetCpuReference(ProjectDescriptor project)
        {
            var hardware = project.HardwareConfiguration;
            if (hardware == null || hardware.Plc == null || hardware.Plc.Cpu == null)
            {
                return string.Empty;
            }

            return hardware.Plc.Cpu.Reference ?? string.Empty;
        }

        /// <summary>
        /// A missing Project element or a missing Encrypted attribute both count as not encrypted.
        /// </summary>
        private static bool IsEncrypted(XmlElement root)
        {
            var projectElement = root[ProjectNode];
            return projectElement != null && projectElement.HasAttribute(EncryptedAttribute)
                && XmlConvert.ToBoolean(projectElement.GetAttribute(EncryptedAttribute));
        }

        private static XmlDocument ReadDocument(string fullName, FileStream reservedFile)
        {
            var document = new XmlDocumentSecure();
            // The reserved stream is used only when it is readable, seekable and resolves to the
            // same full path as fullName (case-insensitive); otherwise the file is opened by name.
            if (reservedFile != null && reservedFile.CanRead && reservedFile.CanSeek
                && string.Equals(Path.GetFullPath(reservedFile.Name), Path.GetFullPath(fullName), StringComparison.OrdinalIgnoreCase))
            {
                // The stream is rewound so parsing starts at the beginning wherever earlier reads
                // left it; the copy leaves it at its end.
                reservedFile.Position = 0;
                var content = new MemoryStream();
                reservedFile.CopyTo(content);
                content.Position = 0;
                document.Load(content);
            }
            else
            {
                document.Load(fullName);
            }

            // An XML file whose root is not SoMachineBasicProject is rejected here, before any
            // caller looks at its children.
            if (document.DocumentElement == null || document.DocumentElement.Name != RootNode)
            {
                throw new XmlException(string.Format("{0} is not a project file", fullName));
            }

            return document;
        }

        private byte[] SerializeProject(ProjectDescriptor project)
        {
            // The write mark is raised only for the duration of serialization; the finally block
            // lowers it even when serialization throws.
            _serializerProvider.SetWriteUsed();
            try
            {
                using (var memoryStream = new MemoryStream())
                {
                    using (var writer = new XmlTextWriter(memoryStream, new UTF8Encoding(false)))
                    {
                        // A null version is passed, and DeserializeProject also reads with null,
                        // so both sides ask the provider for the same form.
                        ReadWriteXmlHelper.WriteObjectCustom(writer, _serializerProvider, null, false, typeof(ProjectDescriptor).Name, project);
                    }

                    // Disposing the writer flushed it into memoryStream and closed it; ToArray
                    // still returns the bytes of a closed MemoryStream.
                    return memoryStream.ToArray();
                }
            }
            finally
            {
                _serializerProvider.UnsetWriteUsed();
            }
        }

        private ProjectDescriptor DeserializeProject(byte[] projectXml)
        {
            // A new adapter is requested for each read, so Value never carries over from an
            // earlier load.
            var adapter = _serializerProvider.GetSerializerAdapter(typeof(ProjectDescriptor), null, false);
            using (var reader = new XmlTextReaderSecure(new MemoryStream(projectXml)))
            {
                reader.MoveToContent();
                adapter.ReadXml(reader);
            }

            return adapter.Value as ProjectDescriptor;
        }

        #endregion
    }
}
