/*
 * Moves typed program data between the Windows clipboard and objects as XML strings, stored under
 * a custom clipboard format chosen from T by GetDatasFormat. There are two paths.
 * SetDataFromClipboard and GetDataFromClipboard round-trip T with a plain XmlSerializer.
 * SetXmlDataToClipboard and GetXmlDataFromClipboard wrap each item in a Datas/Data envelope that
 * records its runtime type, and use ITypeSerializerProvider adapters to write and read it. A read
 * only finds data written under the same format name, so writer and reader must use a T that maps
 * to the same format. GetClipboardType goes the other way and maps whichever format is present
 * back to a type; IlDatas reports plain text that carries none of the program formats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer.Adapters.Grafcet;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers.Clipboard
{
    using Clipboard = System.Windows.Clipboard;

    /// <summary>
    /// Static fields of a generic class exist once per closed T, so each T used gets its own
    /// logger. The new() constraint is needed because GetXmlDataFromClipboard starts from a fresh
    /// T, which serves as the list to fill when T is a list.
    /// </summary>
    public static class ClipboardHelper<T> where T : class, new ()
    {
        #region Constants

        /// <summary>
        /// Custom clipboard format names. The same strings are used when writing, when reading and
        /// when GetClipboardType and IlDatas probe the clipboard, so renaming one breaks pasting
        /// data copied earlier.
        /// </summary>
        private const string MotionTaskStepFormat = "MotionTaskStepFormat"; 
        private const string RungFormat = "RungFormat";
        private const string RungsFormat = "RungsFormat";
        private const string Subroutine = "Subroutine";
        private const string LadderFormat = "LadderFormat";
        private const string MastPouIlLadderFormat = "MastPouIlLadderFormat";
        private const string MastPousIlLadderFormat = "MastPousIlLadderFormat";
        private const string MastPouGrafcetFormat = "MastPouGrafcetFormat";
        private const string MastPousGrafcetFormat = "MastPousGrafcetFormat";
        private const string FastPouFormat = "FastPouFormat";
        private const string FastPousFormat = "FastPousFormat";
        private const string EventPouFormat = "EventPouFormat";
        private const string EventPousFormat = "EventPousFormat";
        private const string FreePouFormat = "FreePouFormat";
        private const string FreePousFormat = "FreePousFormat";

        private const string GrafcetElementFormat = "GrafcetFormat";

        #endregion
        #region Attributes

        /// <summary>
        /// Only GetDataWithSpecificFormat logs through it; the adapter-based read swallows its
        /// errors without logging.
        /// </summary>
        private static readonly ILogger _logger = LoggerManager.Get("ClipboardHelper");

        #endregion

        #region Clipboard methods

        /// <summary>
        /// Returns null when the clipboard lacks T's format, or when deserialization fails (that
        /// failure is logged). An unmapped T throws NotImplementedException from GetDatasFormat
        /// before the clipboard is checked.
        /// </summary>
        public static T GetDataFromClipboard()
        {
            string format = GetDatasFormat();
            if (Clipboard.ContainsData(format))
            {
                return GetDataWithSpecificFormat(format);
            }

            return null;
        }

        /// <summary>
        /// Reads the Datas/Data envelope written by SetXmlDataToClipboard. If T is an IList, each
        /// Data element is appended to the new T; otherwise each Data element replaces data, so the
        /// last one wins. Returns null only when the format is absent.
        /// </summary>
        public static T GetXmlDataFromClipboard()
        {
            string format = GetDatasFormat();

            if (Clipboard.ContainsData(format))
            {
                var typeProvider = ServiceLocator.Current.GetInstance<ITypeSerializerProvider>();
                var managementLevelService = ServiceLocator.Current.GetInstance<IManagementLevelService>();
                var data = new T();

                // One link manager is shared by every grafcet adapter in this paste, so references
                // between pasted elements can be resolved once all of them are read.
                var grafcetPersistenceLinkManager = new GrafcetPersistenceLinkManager();
                var dataAdapters = new List<IGrafcetElementAdapter>();

                // Any exception, such as a Type attribute that no longer resolves, is swallowed.
                // Whatever was read up to that point is still returned.
                try
                {
                    string xmlDatas = Clipboard.GetData(format) as string;
                    if (xmlDatas != null)
                    {
                        using (TextReader sr = new StringReader(xmlDatas))
                        {
                            using (XmlReader xmlReader = XmlReader.Create(sr, new XmlReaderSettings { CheckCharacters = false }))
                            {
                                var datas = data as IList;
                                // Stops at the end of the stream or at the closing Datas tag. The
                                // reader moves forward only through Read for non-Data nodes or
                                // through adapter.ReadXml for Data elements.
                                while (!xmlReader.EOF && !(xmlReader.Name == "Datas" && xmlReader.NodeType == XmlNodeType.EndElement))
                                {
                                    if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Data")
                                    {
                                        var type = xmlReader.GetAttribute("Type");
                                        // The assembly-qualified name written by
                                        // SetXmlDataToClipboard is resolved here. The adapter is
                                        // chosen for the highest project version available, the
                                        // same choice the writer makes.
                                        ITypeSerializerAdapter adapter = typeProvider.GetSerializerAdapter(Type.GetType(type), managementLevelService.GetMaxProjectVersionAvailable(), false);
                                        // The writer wraps each item in a Data element itself, so
                                        // the adapter is told that its element has this name.
                                        adapter.XmlNodeName = "Data";
                                        var adapter2 = adapter as IGrafcetElementAdapter;
                                        if (adapter2 != null)
                                        {
                                            adapter2.LinkManager = grafcetPersistenceLinkManager;
                                            dataAdapters.Add(adapter2);
                                        }

                                        adapter.ReadXml(xmlReader);

                                        if (datas != null)
                                        {
                                            datas.Add(adapter.Value);
                                        }
                                        else
                                        {
                                            data = adapter.Value as T;
                                        }
                                    }
                                    else
                                    {
                                        xmlReader.Read();
                                    }
                                }
                            }
                        }
                    }

                    // Links are built only after every element has been read and registered with
                    // the shared link manager. Otherwise a reference to an element that appears
                    // later in the XML could not be found.
                    dataAdapters.ForEach(a => a.BuildLinks());
                }
                catch (Exception)
                {                               
                }

                return data;
            }

            return null;
        }

        #region Text

        public static string GetTextFromClipboard()
        {
            return Clipboard.GetText(TextDataFormat.UnicodeText);
        }

        #endregion

        #endregion

        #region Utils

        /// <summary>
        /// Deserializes the whole clipboard string as one T. CheckCharacters is off so characters
        /// that are illegal in XML do not abort reading; any failure is logged and yields null.
        /// </summary>
        private static T GetDataWithSpecificFormat(string format)
        {
            T result = null;
            try
            {
                var x = new XmlSerializer(typeof (T));
                string xmlDatas = Clipboard.GetData(format) as string;
                if (xmlDatas != null)
                {
                    using (TextReader sr = new StringReader(xmlDatas))
                    {
                        using (XmlReader xmlReader = XmlReader.Create(sr, new XmlReaderSettings { CheckCharacters = false }))
                        {
                            result = x.Deserialize(xmlReader) as T;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError("Unable to deserialize data of format {0}: {1}", format, e.Message);
            }

            return result;
        }

        /// <summary>
        /// Serializes data with XmlSerializer into an invariant-culture writer and stores the
        /// string under T's format. Clear first drops any earlier formats, so GetClipboardType and
        /// IlDatas see only this one.
        /// </summary>
        public static void SetDataFromClipboard(T data)
        {
            using (var sw = new StringWriter(CultureInfo.InvariantCulture))
            {
                var serializer = new XmlSerializer(typeof (T));
                serializer.Serialize(sw, data);

                Clipboard.Clear();
                Clipboard.SetData(GetDatasFormat(), sw.ToString());
            }
        }

        /// <summary>
        /// A value that is an IEnumerable&lt;object&gt;, such as a List of a reference type, is
        /// written element by element. Any other value is written as a single item. For example, a
        /// list of three grafcet elements becomes one Datas root holding three Data children, each
        /// tagged with that element's own runtime type.
        /// </summary>
        public static void SetXmlDataToClipboard(T data)
        {
            var typeProvider = ServiceLocator.Current.GetInstance<ITypeSerializerProvider>();
            var managementLevelService = ServiceLocator.Current.GetInstance<IManagementLevelService>();

            List<object> items = new List<object>();
            var enumerable = data as IEnumerable<object>;

            if (enumerable != null)
            {
                items.AddRange(enumerable);
            }
            else
                items.Add(data);

            StringWriter sw = new StringWriter();
            using (XmlWriter xtw = new XmlTextWriter(sw))
            {
                xtw.WriteStartElement("Datas");
                // Declares the xsi and xsd prefixes on the root so adapters writing those
                // attributes inside Data elements can use them.
                xtw.WriteAttributeString("xmlns", "xsi", null, @"http://www.w3.org/2001/XMLSchema-instance");
                xtw.WriteAttributeString("xmlns", "xsd", null, @"http://www.w3.org/2001/XMLSchema");
                foreach (var item in items)
                {
                    xtw.WriteStartElement("Data");
                    // The assembly-qualified name lets Type.GetType in GetXmlDataFromClipboard
                    // find the type in whichever assembly defines it.
                    xtw.WriteAttributeString("Type", item.GetType().AssemblyQualifiedName);
                    ITypeSerializerAdapter adapter = typeProvider.GetSerializerAdapter(item.GetType(), managementLevelService.GetMaxProjectVersionAvailable(), false);
                    adapter.Value = item; 
                    adapter.WriteXml(xtw);
                    xtw.WriteEndElement();
                }

                // Closing Datas is what ends the read loop in GetXmlDataFromClipboard.
                xtw.WriteEndElement();
            }

            Clipboard.Clear();
            Clipboard.SetData(GetDatasFormat(), sw.ToString());
        }

        /// <summary>
        /// Replaces all clipboard content with Unicode text, which removes any program format still
        /// present.
        /// </summary>
        public static void SetTextFromClipboard(string text)
        {
            Clipboard.Clear();
            Clipboard.SetText(text, TextDataFormat.UnicodeText);
        }

        /// <summary>
        /// Probes formats in a fixed order and returns the type of the first one present. The order
        /// differs from GetDatasFormat, for example ladder is checked before rung. It falls back to
        /// string when none of the formats is present.
        /// </summary>
        public static Type GetClipboardType()
        {
            if (Clipboard.ContainsData(MotionTaskStepFormat))
                return typeof(MotionTaskTableStepLightViewModel);
            
            if (Clipboard.ContainsData(LadderFormat))
                return typeof(List<LadderEntity>);
            
            if (Clipboard.ContainsData(RungFormat))
                return typeof(RungEntity);
            
            if (Clipboard.ContainsData(RungsFormat))
                return typeof(List<RungEntity>);

            if (Clipboard.ContainsData(MastPouIlLadderFormat))
                return typeof(IlLadderPou);

            if (Clipboard.ContainsData(MastPousIlLadderFormat))
                return typeof(List<IlLadderPou>);

            if (Clipboard.ContainsData(MastPouGrafcetFormat))
                return typeof(GrafcetPou);

            if (Clipboard.ContainsData(MastPousGrafcetFormat))
                return typeof(List<GrafcetPou>);

            if (Clipboard.ContainsData(FastPouFormat))
                return typeof(PeriodicPou);

            if (Clipboard.ContainsData(FastPousFormat))
                return typeof(List<PeriodicPou>);

            if (Clipboard.ContainsData(EventPouFormat))
                return typeof(EventPou);

            if (Clipboard.ContainsData(EventPousFormat))
                return typeof(List<EventPou>);

            if (Clipboard.ContainsData(FreePouFormat))
                return typeof(FreePou);

            if (Clipboard.ContainsData(FreePousFormat))
                return typeof(List<FreePou>);

            if (Clipboard.ContainsData(Subroutine))
                return typeof(Subroutine);

            if (Clipboard.ContainsData(GrafcetElementFormat))
                return typeof(List<IGrafcetElement>);

            return typeof (string);
        }

        /// <summary>
        /// Matches T by exact type equality. A subclass, or another collection type such as
        /// IList&lt;RungEntity&gt;, reaches the throw. For example, T = List&lt;RungEntity&gt;
        /// gives "RungsFormat" and T = RungEntity gives "RungFormat".
        /// </summary>
        private static string GetDatasFormat()
        {
            #region Pou / Grid

            if (typeof (T) == typeof (MotionTaskTableStepLightViewModel))
                return MotionTaskStepFormat;

            if (typeof (T) == typeof (List<LadderEntity>))
                return LadderFormat;

            if (typeof (T) == typeof (RungEntity))
                return RungFormat;

            if (typeof (T) == typeof (List<RungEntity>))
                return RungsFormat;

            if (typeof (T) == typeof (IlLadderPou))
                return MastPouIlLadderFormat;

            if (typeof (T) == typeof (List<IlLadderPou>))
                return MastPousIlLadderFormat;

            if (typeof (T) == typeof(GrafcetPou))
                return MastPouGrafcetFormat;

            if (typeof (T) == typeof (List<GrafcetPou>))
                return MastPousGrafcetFormat;

            if (typeof (T) == typeof (PeriodicPou))
                return FastPouFormat;

            if (typeof (T) == typeof(List<PeriodicPou>))
                return FastPousFormat;

            if (typeof (T) == typeof (EventPou))
                return EventPouFormat;

            if (typeof (T) == typeof(List<EventPou>))
                return EventPousFormat;

            if (typeof (T) == typeof (FreePou))
                return FreePouFormat;

            if (typeof (T) == typeof (List<FreePou>))
                return FreePousFormat;

            if (typeof (T) == typeof (Subroutine))
                return Subroutine;

            #endregion

            if (typeof(T) == typeof(List<IGrafcetElement>))
                return GrafcetElementFormat;

            throw new NotImplementedException(string.Format("The type {0} is not defined", typeof(T)));
        }

        /// <summary>
        /// True only when text is present and none of the formats listed below is present, so a
        /// paste of program data is never treated as IL text.
        /// </summary>
        public static bool IlDatas()
        {
            return Clipboard.ContainsText()
                       && !Clipboard.ContainsData(LadderFormat)
                       && !Clipboard.ContainsData(RungFormat)
                       && !Clipboard.ContainsData(RungsFormat)
                       && !Clipboard.ContainsData(MastPouIlLadderFormat)
                       && !Clipboard.ContainsData(MastPousIlLadderFormat)
                       && !Clipboard.ContainsData(MastPouGrafcetFormat)
                       && !Clipboard.ContainsData(MastPousGrafcetFormat)
                       && !Clipboard.ContainsData(FastPouFormat)
                       && !Clipboard.ContainsData(FastPousFormat)
                       && !Clipboard.ContainsData(EventPouFormat)
                       && !Clipboard.ContainsData(EventPousFormat)
                       && !Clipboard.ContainsData(FreePouFormat)
                       && !Clipboard.ContainsData(FreePousFormat)
                       && !Clipboard.ContainsData(Subroutine)
                       && !Clipboard.ContainsData(GrafcetElementFormat);
        }

        #endregion
    }
}
