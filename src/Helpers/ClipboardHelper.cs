/*
 * Moves application objects to and from the Windows clipboard as XML text stored under custom
 * named formats, with each format name tied to exactly one type by a lookup table. Writers
 * serialize either with XmlSerializer or with version-aware serializer adapters wrapped in a
 * Datas/Data envelope, and then replace the clipboard contents. After each clipboard change,
 * ClipboardContentChanged must be called so it can probe the formats, deserialize the first one
 * that is present, and cache that object and its type in shared static state. The Get methods
 * return data only when the requested type equals the cached type. The plain getters hand back the
 * cached instance, while the Clone getters read the clipboard again to build a new one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer.Adapters.Grafcet;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    /// <summary>
    /// All members are static, so the cache below is shared by every caller in the process.
    /// </summary>
    public static class ClipboardHelper
    {
        #region Properties
        /// <summary>
        /// Format names under which data is placed on the clipboard; a format is usable by the
        /// generic setters and getters only if it appears in DictionnaryFormatType.
        /// </summary>
        private const string MotionTaskStepFormat = "MotionTaskStepFormat";
        private const string LadderFormat = "LadderFormat";
        private const string GrafcetElementFormat = "GrafcetFormat";
        private const string PouCopyPasteFormat = "PouCopyPasteFormat";
        private const string FreePouCopyPasteFormat = "FreePouCopyPasteFormat";
        private const string EventPouCopyPasteFormat = "EventPouCopyPasteFormat";
        private const string PeriodicPouCopyPasteFormat = "PeriodicPouCopyPasteFormat";
        private const string RungCopyPasteFormat = "RungCopyPasteFormat";
        private const string GrafcetPouCopyPasteFormat = "GrafcetPouCopyPasteFormat";
        private const string UserFunctionPouCopyPasteFormat = "UserFunctionPouCopyPasteFormat";
        private const string UserFunctionBlockCopyPasteFormat = "UserFunctionBlockCopyPasteFormat";
        private const string RungEntityFormat = "RungEntityFormat";
        private const string FunctionBlockConfigurationFormat = "FunctionBlockConfigurationFormat";
        private const string WatchListCopyPasteFormat = "WatchListCopyPasteFormat";

        private const string AnalogIoCopyPasteFormat = "AnalogIOCopyPasteFormat";
        private const string HighSpeedCounterCopyPasteFormat = "HighSpeedCounterCopyPasteFormat";
        private const string PulseTrainOutputCopyPasteFormat = "PulseTrainOutputCopyPasteFormat";
        private const string EthernetCopyPasteFormat = "EthernetCopyPasteFormat";
        private const string SerialLineCopyPasteFormat = "SerialLineCopyPasteFormat";

        private static readonly ILogger Logger = LoggerManager.Get("ClipboardHelper");

        /// <summary>
        /// Maps each clipboard format to the single type stored under it; every type appears once,
        /// so the reverse lookup in GetDatasFormat is unambiguous. The switch in
        /// ClipboardContentChanged must list the same formats: a format present here but missing
        /// there leaves value null and is skipped.
        /// </summary>
        private static readonly Dictionary<string, Type> DictionnaryFormatType = new Dictionary<string, Type>
                                                                                     {
                                                                                         { MotionTaskStepFormat, typeof( MotionTaskTableStepLightViewModel ) },
                                                                                         { LadderFormat, typeof( List<LadderEntity> ) },
                                                                                         { GrafcetElementFormat, typeof( List<IGrafcetElement> ) },
                                                                                         { AnalogIoCopyPasteFormat, typeof( AnalogIoCopyPaste ) },
                                                                                         { HighSpeedCounterCopyPasteFormat, typeof( HighSpeedCounterCopyPaste ) },
                                                                                         { PulseTrainOutputCopyPasteFormat, typeof( PulseTrainOutputCopyPaste ) },
                                                                                         { EthernetCopyPasteFormat, typeof( EthernetCopyPaste ) },
                                                                                         { SerialLineCopyPasteFormat, typeof( SerialLineCopyPaste ) },
                                                                                         { RungCopyPasteFormat, typeof( RungCopyPaste ) },
                                                                                         { PouCopyPasteFormat, typeof( MastIlLadderPouCopyPaste ) },
                                                                                         { FreePouCopyPasteFormat, typeof( FreePouCopyPaste ) },
                                                                                         { EventPouCopyPasteFormat, typeof( EventPouCopyPaste ) },
                                                                                         { PeriodicPouCopyPasteFormat, typeof( PeriodicPouCopyPaste ) },
                                                                                         { GrafcetPouCopyPasteFormat, typeof( MastGrafcetPouCopyPaste ) },
                                                                                         { UserFunctionPouCopyPasteFormat, typeof( UserFunctionPouCopyPaste ) },
                                                                                         { UserFunctionBlockCopyPasteFormat, typeof( UserFunctionBlockPouCopyPaste ) },
                                                                                         { RungEntityFormat, typeof( RungEntity ) },
                                                                                         { FunctionBlockConfigurationFormat, typeof(List<BasePlcObject> ) },
                                                                                         { WatchListCopyPasteFormat, typeof(WatchListCopyPaste)}
                                                                                     };

        /// <summary>
        /// Cache filled by ClipboardContentChanged with the deserialized object and the table type
        /// of its format; both become null when no mapped format could be read, which is what
        /// IlDatas tests.
        /// </summary>
        private static object ClipboardContent = null;
        private static Type ClipboardType = typeof(string);

        /// <summary>
        /// Tries per format in ClipboardContentChanged; only an exception causes another try, since
        /// clipboard access can fail while another process has the clipboard open.
        /// </summary>
        private const int ClipboardAttempts = 10;
        #endregion

        /// <summary>
        /// Must run after every clipboard change before the getters are used, because they read
        /// only the cache. Resets the cache first, then walks the table and stops at the first
        /// format whose data is present and deserializes to non-null.
        /// </summary>
        internal static void ClipboardContentChanged()
        {
            ClipboardContent = null;
            ClipboardType = null;
            foreach (var format in DictionnaryFormatType)
            {
                // Each format gets up to ClipboardAttempts tries; an exception falls into the
                // empty catch and loops, and after ten failures the next format is tried.
                for (int i = ClipboardAttempts; i > 0; --i)
                {
                    try
                    {
                        if (System.Windows.Clipboard.ContainsData(format.Key))
                        {
                            object value = null;
                            // Each case must use the same reader as the writer that produced the
                            // format: MotionTaskStep and Ladder are plain XmlSerializer output,
                            // and all the others use the Datas/Data envelope.
                            switch (format.Key)
                            {
                                case MotionTaskStepFormat:
                                    value = ReadDataWithSpecificFormat<MotionTaskTableStepLightViewModel>(format.Key);
                                    break;
                                case LadderFormat:
                                    value = ReadDataWithSpecificFormat<List<LadderEntity>>(format.Key);
                                    break;
                                case GrafcetElementFormat:
                                    value = ReadXmlDataFromClipboard<List<IGrafcetElement>>(format.Key);
                                    break;
                                case AnalogIoCopyPasteFormat:
                                    value = ReadXmlDataFromClipboard<AnalogIoCopyPaste>(format.Key);
                                    break;
                                case HighSpeedCounterCopyPasteFormat:
                                    value = ReadXmlDataFromClipboard<HighSpeedCounterCopyPaste>(format.Key);
                                    break;
                                case PulseTrainOutputCopyPasteFormat:
                                    value = ReadXmlDataFromClipboard<PulseTrainOutputCopyPaste>(format.Key);
                                    break;
                                case EthernetCopyPasteFormat:
                                    value = ReadXmlDataFromClipboard<EthernetCopyPaste>(format.Key);
                                    break;
                                case SerialLineCopyPasteFormat:
                                    value = ReadXmlDataFromClipboard<SerialLineCopyPaste>(format.Key);
                                    break;
                                case RungCopyPasteFormat:
                                    value = ReadXmlDataFromClipboard<RungCopyPaste>(format.Key);
                                    break;
                                case PouCopyPasteFormat:
                                    value = ReadXmlDataFromClipboard<MastIlLadderPouCopyPaste>(format.Key);
                                    break;
                                case FreePouCopyPasteFormat:
                                    value = ReadXmlDataFromClipboard<FreePouCopyPaste>(format.Key);
                                    break;
                                case EventPouCopyPasteFormat:
                                    value = ReadXmlDataFromClipboard<EventPouCopyPaste>(format.Key);
                                    break;
                                case PeriodicPouCopyPasteFormat:
                                    value = ReadXmlDataFromClipboard<PeriodicPouCopyPaste>(format.Key);
                                    break;
                                case GrafcetPouCopyPasteFormat:
                                    value = ReadXmlDataFromClipboard<MastGrafcetPouCopyPaste>(format.Key);
                                    break;
                                case UserFunctionPouCopyPasteFormat:
                                    value = ReadXmlDataFromClipboard<UserFunctionPouCopyPaste>(format.Key);
                                    break;
                                case UserFunctionBlockCopyPasteFormat:
                                    value = ReadXmlDataFromClipboard<UserFunctionBlockPouCopyPaste>(format.Key);
                                    break;
                                case RungEntityFormat:
                                    value = ReadXmlDataFromClipboard<RungEntity>(format.Key);
                                    break;
                                case FunctionBlockConfigurationFormat:
                                    value = ReadXmlDataFromClipboard<List<BasePlcObject>>(format.Key);
                                    break;
                                case WatchListCopyPasteFormat:
                                    value = ReadXmlDataFromClipboard<WatchListCopyPaste>(format.Key);
                                    break;
                            }

                            // Both readers catch their own errors and return null on failure, so a
                            // null here moves the scan on to the next format rather than retrying.
                            if (value != null)
                            {
                                ClipboardContent = value;
                                ClipboardType = format.Value;
                                return;
                            }
                        }

                        // Reached after any read that did not throw, whether or not the format was
                        // present or produced a value, so retries happen only on exceptions.
                        break;
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Returns the cached instance itself, so changes the caller makes are seen by later
        /// callers; the type must match exactly, so asking for a base type of the cached type
        /// yields null.
        /// </summary>
        public static T GetDataFromClipboard<T>() where T : class
        {
            return ClipboardType == typeof(T) ? ClipboardContent as T : null;
        }

        /// <summary>
        /// Re-reads the clipboard with XmlSerializer to produce an independent copy; this only
        /// suits types written by SetDataFromClipboard.
        /// </summary>
        public static T GetCloneDataFromClipboard<T>() where T : class
        {
            if (ClipboardType == typeof(T))
            {
                var format = GetDatasFormat<T>();
                return ReadDataWithSpecificFormat<T>(format);
            }

            return null;
        }

        /// <summary>
        /// Same exact-type check as GetDataFromClipboard; the cached instance is returned without
        /// re-reading the clipboard.
        /// </summary>
        public static T GetXmlDataFromClipboard<T>() where T : class, new()
        {
            return ClipboardType == typeof(T) ? ClipboardContent as T : null;
        }

        /// <summary>
        /// Rebuilds a fresh object from the envelope XML, so repeated pastes do not share
        /// instances.
        /// </summary>
        public static T GetCloneXmlDataFromClipboard<T>() where T : class, new()
        {
            if (ClipboardType == typeof(T))
            {
                var format = GetDatasFormat<T>();
                return ReadXmlDataFromClipboard<T>(format);
            }
            return null;
        }

        /// <summary>
        /// Reads the Datas envelope written by SetXmlDataToClipboard. Each Data element names its
        /// runtime type in the Type attribute; Type.GetType resolves it, and the provider supplies
        /// an adapter for the newest project version available. When T is an IList, each element is
        /// appended; otherwise each Data element overwrites data, so the last one wins. Returns new
        /// T() when the format holds no string, and null when anything throws.
        /// </summary>
        private static T ReadXmlDataFromClipboard<T>(string format) where T : class, new()
        {
            var serializerProvider = ServiceLocator.Current.GetInstance<ITypeSerializerProvider>();
            var client = ServiceLocator.Current.GetInstance<IManagementLevelService>();

            var data = new T();
            // One link manager is shared by every Grafcet adapter in this read, so links between
            // elements can be resolved across the whole list.
            var linkManager = new GrafcetPersistenceLinkManager();
            var adapters = new List<IGrafcetElementAdapter>();

            try
            {
                var text = System.Windows.Clipboard.GetData(format) as string;

                if (text != null)
                {
                    using (TextReader sr = new StringReader(text))
                    using (XmlReader reader = XmlReader.Create(sr, new XmlReaderSettings { CheckCharacters = false }))
                    {
                        var list = data as System.Collections.IList;

                        // Stops at the closing Datas tag or at end of input; non-Data nodes are
                        // skipped one Read at a time, while ReadXml is relied on to move the
                        // reader past the Data element it consumes.
                        while (!reader.EOF && !(reader.Name == "Datas" && reader.NodeType == XmlNodeType.EndElement))
                        {
                            if (reader.NodeType == XmlNodeType.Element && reader.Name == "Data")
                            {
                                var typeName = reader.GetAttribute("Type");
                                var adapter = serializerProvider.GetSerializerAdapter(Type.GetType(typeName), client.GetMaxProjectVersionAvailable(), false);
                                // The reader is positioned on a Data element here, so the adapter
                                // is given that element name to read.
                                adapter.XmlNodeName = "Data";

                                var grafcetElementAdapter = adapter as IGrafcetElementAdapter;
                                if (grafcetElementAdapter != null)
                                {
                                    grafcetElementAdapter.LinkManager = linkManager;
                                    adapters.Add(grafcetElementAdapter);
                                }

                                ((IXmlSerializable)adapter).ReadXml(reader);
                                if (list != null)
                                {
                                    list.Add(adapter.Value);
                                }
                                else
                                {
                                    data = (T)adapter.Value;
                                }
                            }
                            else
                            {
                                reader.Read();
                            }
                        }
                    }
                }
                // Links are built only after every element is loaded, so an element can refer to
                // one that appears later in the XML.
                adapters.ForEach(a => a.BuildLinks());
                return data;
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static string GetTextFromClipboard()
        {
            return System.Windows.Clipboard.GetText(TextDataFormat.UnicodeText);
        }

        /// <summary>
        /// Plain XmlSerializer reader for formats written by SetDataFromClipboard; CheckCharacters
        /// is off so characters that are invalid in XML do not stop parsing. Errors are logged and
        /// yield null.
        /// </summary>
        private static T ReadDataWithSpecificFormat<T>(string format) where T : class
        {
            T dataFromClipboard = null;
            try
            {
                var serializer = new XmlSerializer(typeof(T));
                var data = System.Windows.Clipboard.GetData(format) as string;

                if (data != null)
                {
                    using (TextReader sr = new StringReader(data))
                    using (var reader = XmlReader.Create(sr, new XmlReaderSettings { CheckCharacters = false }))
                    {
                        dataFromClipboard = serializer.Deserialize(reader) as T;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogError("Unable to deserialize data of format {0}: {1}", format, e.Message);
            }

            return dataFromClipboard;
        }

        /// <summary>
        /// Writes to the clipboard: serializes data with XmlSerializer and stores the text under
        /// the format mapped to T, replacing everything else on the clipboard. T must be listed in
        /// the table, or GetDatasFormat throws.
        /// </summary>
        public static void SetDataFromClipboard<T>(T data)
        {
            using (var sw = new StringWriter(CultureInfo.InvariantCulture))
            {
                var serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(sw, data);

                System.Windows.Clipboard.Clear();
                System.Windows.Clipboard.SetData(GetDatasFormat<T>(), sw.ToString());
            }
        }

        /// <summary>
        /// Writes data in the envelope format: a sequence is flattened into one Data element per
        /// item, and anything else becomes a single Data element. The format key comes from T, not
        /// from the items, so T must be the mapped type, for example List&lt;IGrafcetElement&gt;
        /// for Grafcet elements. When txt is given, it is placed as plain text in the same data
        /// object so text-only targets can paste it.
        /// </summary>
        public static void SetXmlDataToClipboard<T>(T data, string txt = null)
        {
            var serializerProvider = ServiceLocator.Current.GetInstance<ITypeSerializerProvider>();
            var client = ServiceLocator.Current.GetInstance<IManagementLevelService>();
            var dataToCopy = new List<object>();

            // Lists of reference types such as List<LadderEntity> match through covariance; a
            // string or a list of value types does not, and is written as one item.
            if (data is IEnumerable<object>)
            {
                dataToCopy.AddRange((IEnumerable<object>)data);
            }
            else
            {
                dataToCopy.Add(data);
            }

            var sw = new StringWriter();
            using (var xw = new XmlTextWriter(sw))
            {
                xw.WriteStartElement("Datas");
                xw.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                xw.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");

                foreach (var item in dataToCopy)
                {
                    xw.WriteStartElement("Data");
                    // The assembly-qualified name lets the reader recreate each concrete type, so
                    // a list of mixed element types round-trips item by item.
                    xw.WriteAttributeString("Type", item.GetType().AssemblyQualifiedName);
                    var adapter = serializerProvider.GetSerializerAdapter(item.GetType(), client.GetMaxProjectVersionAvailable(), false);
                    adapter.Value = item;

                    ((IXmlSerializable)adapter).WriteXml(xw);

                    xw.WriteEndElement();
                }
                xw.WriteEndElement();
            }

            // Clear plus SetDataObject replaces all previous formats, so the cache must be
            // refreshed through ClipboardContentChanged before reading back.
            System.Windows.Clipboard.Clear();
            var dataObject = new DataObject();
            if (!string.IsNullOrEmpty(txt))
            {
                dataObject.SetText(txt);
            }
            dataObject.SetData(GetDatasFormat<T>(), sw.ToString());
            System.Windows.Clipboard.SetDataObject(dataObject);
        }

        public static void SetTextFromClipboard(string text)
        {
            System.Windows.Clipboard.Clear();
            System.Windows.Clipboard.SetText(text, TextDataFormat.UnicodeText);
        }

        public static Type GetClipboardType()
        {
            return ClipboardType;
        }

        /// <summary>
        /// Reverse lookup from type to format name. It needs the exact type, so a derived type or a
        /// list with a different element type throws NotImplementedException.
        /// </summary>
        private static string GetDatasFormat<T>()
        {
            if (DictionnaryFormatType.Values.Contains(typeof(T)))
            {
                return DictionnaryFormatType.First(type => type.Value == typeof(T)).Key;
            }

            throw new NotImplementedException(string.Format("The type {0} is not defined", typeof(T)));
        }

        /// <summary>
        /// True when the clipboard holds text and the last scan found none of the mapped formats,
        /// for example after SetTextFromClipboard or a copy from another application, once the scan
        /// has run.
        /// </summary>
        public static bool IlDatas()
        {
            return System.Windows.Clipboard.ContainsText() && ClipboardType == null;
        }
    }
}
