/*
 * Saves a copy-paste object to an indented UTF-8 XML file and reads one back, using a serializer
 * adapter picked for the declared type and the highest project version the management-level
 * service reports. Both services are resolved once from the service locator when the class is
 * first used. Before an import, IsImportAvailable scans for an element named after the requested
 * type and answers WrongType when another known copy-paste element comes first or none is found.
 * If the element is found, a full trial Import tells Ok from CorruptedFile.
 */
#region

using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using Microsoft.Practices.ServiceLocation;

using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Xml;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    public static class ImportExportHelper
    {
        #region Static Members

        /// <summary>
        /// Resolved in the static initializer, so the service locator must be set up before any
        /// member of this class is touched.
        /// </summary>
        private static readonly ITypeSerializerProvider SerializerProvider = ServiceLocator.Current.GetInstance<ITypeSerializerProvider>();
        private static readonly IManagementLevelService ManagementLevelService = ServiceLocator.Current.GetInstance<IManagementLevelService>();

        /// <summary>
        /// Names of the known copy-paste types; IsImportAvailable stops scanning at the first of
        /// these met before the requested type's element.
        /// </summary>
        private static readonly HashSet<string> AvailableType = new HashSet<string>
          {
              typeof(MastPouCopyPaste).Name,
              typeof(MastGrafcetPouCopyPaste).Name,
              typeof(MastIlLadderPouCopyPaste).Name,
              typeof(PeriodicPouCopyPaste).Name,
              typeof(EventPouCopyPaste).Name,
              typeof(FreePouCopyPaste).Name,
              typeof(UserFunctionPouCopyPaste).Name,
              typeof(UserFunctionBlockPouCopyPaste).Name,
              typeof(WatchListCopyPaste).Name
          };

        #endregion

        #region Public Methods

        public static void Export<T>(string path, T pous)
        {
            using (var writer = new XmlTextWriter(path, Encoding.UTF8))
            {
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                // The root element is named after T's simple type name, the same name that Import
                // and IsImportAvailable search for, so the two sides must keep matching.
                ReadWriteXmlHelper.WriteObjectWithNamespaceAttributes(writer, SerializerProvider, ManagementLevelService.GetMaxProjectVersionAvailable(), false, typeof(T).Name, pous);
            }
        }

        public static ImportState IsImportAvailable<T>(string path) where T : class
        {
            try
            {
                using (XmlReader reader = new XmlTextReaderSecure(path))
                {
                    // Every node the reader passes is checked, so a file holding, say, a
                    // WatchListCopyPaste root while MastPouCopyPaste is requested returns
                    // WrongType at that root.
                    while (!reader.EOF && (reader.NodeType != XmlNodeType.Element || reader.Name != typeof(T).Name))
                    {
                        if (AvailableType.Contains(reader.Name))
                        {
                            return ImportState.WrongType;
                        }
                        reader.Read();
                    }

                    // At end of file the name no longer matches, so a file without the element
                    // falls through to WrongType.
                    if (reader.Name == typeof(T).Name)
                    {
                        // Deserializes the whole file once here, and the real import reads it
                        // again.
                        return IsFileCorrupted<T>(path) ? ImportState.CorruptedFile : ImportState.Ok;
                    }
                }
                return ImportState.WrongType;
            }
            catch (XmlException exception)
            {
                // Only DTD-related failures warn the user; any other parse error is reported just
                // as a corrupted file.
                if (!string.IsNullOrEmpty(exception.Message) && XmlTextReaderSecure.IsDtdExceptionMessage(exception.Message))
                {
                    ServiceLocator.Current.GetInstance<INotifyUser>().Display(LocalizationResources.DtdProhibitedErrorMessage, InformationLevel.Warning);
                }
                return ImportState.CorruptedFile;
            }
            catch (Exception)
            {
                return ImportState.CorruptedFile;
            }
        }

        /// <summary>
        /// Any exception from a trial import counts as corruption.
        /// </summary>
        private static bool IsFileCorrupted<T>(string path) where T : class
        {
            try
            {
                Import<T>(path);
                return false;
            }
            catch (XmlException exception)
            {
                if (!string.IsNullOrEmpty(exception.Message) && XmlTextReaderSecure.IsDtdExceptionMessage(exception.Message))
                {
                    ServiceLocator.Current.GetInstance<INotifyUser>().Display(LocalizationResources.DtdProhibitedErrorMessage, InformationLevel.Warning);
                }
                return true;
            }
            catch (Exception)
            {
                return true;
            }
        }

        public static T Import<T>(string path) where T : class
        {
            using (XmlReader reader = new XmlTextReaderSecure(path))
            {
                // Skips everything before the first element named after T; other copy-paste types
                // are not rejected here.
                while (!reader.EOF && (reader.NodeType != XmlNodeType.Element || reader.Name != typeof(T).Name))
                {
                    reader.Read();
                }

                // Uses the same version as Export so both sides use the same format.
                ITypeSerializerAdapter serializer = SerializerProvider.GetSerializerAdapter(typeof(T), ManagementLevelService.GetMaxProjectVersionAvailable(), false);
                ((IXmlSerializable)serializer).ReadXml(reader);

                // Gives null if the adapter's value is not a T.
                return serializer.Value as T;
            }
        }

        #endregion
    }
}
