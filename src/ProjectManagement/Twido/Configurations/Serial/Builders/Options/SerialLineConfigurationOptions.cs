/*
 * Holds per-port serial settings from two sources: the Twido project XML and the global dsc XML.
 * Each source fills a two-entry table, indexed 0 for the first port and 1 for the second.
 * TwidoSerialConfig fills TwidoSerialData from CmPort1/CmPort2 nodes, and each entry decodes baud,
 * parity and stop bits from the bits of one packed configuration integer. GlobalDscSerialConfig
 * fills SerialGlobalDscData from configParam nodes, whose setters record which fields the file
 * supplied. The builder compares the two tables entry by entry and uses a dsc value only where it
 * differs from the project value and its flag is set.
 */
using System.Collections.Generic;
using System.IO;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Configurations.Serial.Builders.Options
{
    internal abstract class SerialLineConfigurationOptions
    {
        internal int AsciiEofTx { get; set; }

        internal string Reference { get; set; }

        /// <summary>
        /// Strips the extension from the file name to get the folder name the derived options look
        /// in, for example "Plant.xtwd" gives "Plant". Replace removes every occurrence of the
        /// extension text, not only the trailing one.
        /// </summary>
        protected static string GetProjectName(FileInfo projectFileInfo)
        {
            return projectFileInfo.Name.Replace(projectFileInfo.Extension, string.Empty);
        }

        /// <summary>
        /// One serial port as stored in the Twido project; any field that no node sets keeps -1.
        /// </summary>
        internal class TwidoSerialData
        {
            internal TwidoSerialData()
            {
                // With the default -1 every bit is set, so until an LnCfg node is read the
                // decoders return Baud115K (bits 0 to 2 give 7), Even parity (bits 4 and 5 give 3)
                // and two stop bits (bit 6 set).
                ConfigurationByte = -1;
                Protocol = -1;
                Address = -1;
                Response = -1;
                StartOfFrame = -1;
                EndOfFrame = -1;
                EndOfFrameScd = -1;
                SizeFrame = -1;
                Physical = -1;
                Polarization = -1;
                Timeout = -1;
            }

            /// <summary>
            /// Callers cannot read this directly; it is exposed only through the decoded Baudrate,
            /// Parity, DataBitsFlag and StopBits properties.
            /// </summary>
            internal int ConfigurationByte { private get; set; }

            public int Protocol { get; set; }

            public int Address { get; set; }

            public int Response { get; set; }

            public int StartOfFrame { get; set; }

            public int EndOfFrame { get; set; }

            public int EndOfFrameScd { get; set; }

            public int SizeFrame { get; set; }

            public int Physical { get; set; }

            public int Polarization { get; set; }

            public int Timeout { get; set; }

            /// <summary>
            /// Bits 0, 1 and 2 form a code from 0 to 7 and higher bits are ignored; for example
            /// 0x0B (binary 1011) gives 1 + 2 = 3, because bit 3 is not tested.
            /// </summary>
            private int ReadBaud()
            {
                int convertResult = 0;
                if (IsBitSet(ConfigurationByte, 0))
                {
                    convertResult++;
                }

                if (IsBitSet(ConfigurationByte, 1))
                {
                    convertResult += 2;
                }

                if (IsBitSet(ConfigurationByte, 2))
                {
                    convertResult += 4;
                }

                return convertResult;
            }

            /// <summary>
            /// Maps the three-bit code to rates in ascending order, from 0 for 1200 up to 7 for
            /// 115K; code 3, for example, yields Baud9600.
            /// </summary>
            public Entities.PLCObjects.SerialLine.Baud Baudrate
            {
                get
                {
                    int convertResult = ReadBaud();
                    switch (convertResult)
                    {
                        case 0:
                            return Entities.PLCObjects.SerialLine.Baud.Baud1200;
                        case 1:
                            return Entities.PLCObjects.SerialLine.Baud.Baud2400;
                        case 2:
                            return Entities.PLCObjects.SerialLine.Baud.Baud4800;
                        case 3:
                            return Entities.PLCObjects.SerialLine.Baud.Baud9600;
                        case 4:
                            return Entities.PLCObjects.SerialLine.Baud.Baud19K;
                        case 5:
                            return Entities.PLCObjects.SerialLine.Baud.Baud38K;
                        case 6:
                            return Entities.PLCObjects.SerialLine.Baud.Baud57K;
                        case 7:
                            return Entities.PLCObjects.SerialLine.Baud.Baud115K;
                        default:
                            return Entities.PLCObjects.SerialLine.Baud.Baud9600;
                    }
                }
            }

            /// <summary>
            /// Bit 4 adds 1 and bit 5 adds 2, giving a code from 0 to 3; a value of 0x30 sets both
            /// bits and gives 3.
            /// </summary>
            private int ReadParity()
            {
                int convertResult = 0;
                if (IsBitSet(ConfigurationByte, 4))
                {
                    convertResult++;
                }

                if (IsBitSet(ConfigurationByte, 5))
                {
                    convertResult += 2;
                }

                return convertResult;
            }

            /// <summary>
            /// Code 2 (bit 5 only) is Odd and code 3 (bits 4 and 5) is Even; codes 0 and 1 both
            /// give None, so bit 4 set alone has no effect.
            /// </summary>
            public Entities.PLCObjects.SerialLine.Parity Parity
            {
                get
                {
                    int convertResult = ReadParity();
                    switch (convertResult)
                    {
                        case 2:
                            return Entities.PLCObjects.SerialLine.Parity.Odd;
                        case 3:
                            return Entities.PLCObjects.SerialLine.Parity.Even;
                        default:
                            return Entities.PLCObjects.SerialLine.Parity.None;
                    }
                }
            }

            /// <summary>
            /// Returns 1 when bit 7 is set and 0 otherwise; this is a raw flag, not a DataBits
            /// value.
            /// </summary>
            public int DataBitsFlag
            {
                get
                {
                    // Always 8 bits for Twido
                    // Incorrect value in geHMI980 extracted twd file
                    int convertResult = 0;
                    if (IsBitSet(ConfigurationByte, 7))
                    {
                        convertResult++;
                    }

                    return convertResult;
                }
            }

            private int ReadStopBits()
            {
                int convertResult = 0;
                if (IsBitSet(ConfigurationByte, 6))
                {
                    convertResult++;
                }

                return convertResult;
            }

            /// <summary>
            /// Bit 6 set selects two stop bits; bit 6 clear selects one.
            /// </summary>
            public Entities.PLCObjects.SerialLine.StopBits StopBits
            {
                get
                {
                    int convertResult = ReadStopBits();
                    switch (convertResult)
                    {
                        case 1:
                            return Entities.PLCObjects.SerialLine.StopBits.SerialStopBits2;
                        default:
                            return Entities.PLCObjects.SerialLine.StopBits.SerialStopBits1;
                    }
                }
            }

            /// <summary>
            /// Masks the value with 1 shifted left by pos; pos 5, for example, uses mask 32.
            /// </summary>
            private static bool IsBitSet(int b, int pos)
            {
                return (b & (1 << pos)) != 0;
            }
        }

        /// <summary>
        /// One port's settings from the global dsc file. The defaults are 9600 baud, 8 data bits, 1
        /// stop bit, parity "none" and 10 for both times. The constructor writes the baud, data
        /// bit, stop bit and parity defaults to the backing fields directly, so their
        /// Is...Initialize flags stay false until a setter runs.
        /// </summary>
        internal class SerialGlobalDscData
        {
            private int _intValueBaudrate;
            private int _intValueDataBits;
            private int _intValueStopBit;
            private string _stringValueParity;

            internal SerialGlobalDscData()
            {
                _intValueBaudrate = 9600;
                _intValueDataBits = 8;
                _intValueStopBit = 1;
                IntValueResponseTime = 10;
                IntValueBreakoutTime = 10;
                _stringValueParity = "none";
            }

            internal int IntValueBaudrate
            {
                get
                {
                    return _intValueBaudrate;
                }

                // Any assignment, even of 9600, marks the baud rate as supplied. ConfigureBaudRate
                // in the builder lets a dsc value replace the project value only when this flag is
                // true.
                set
                {
                    _intValueBaudrate = value;
                    IsBaudrateInitialize = true;
                }
            }

            internal int IntValueDataBits
            {
                get
                {
                    return _intValueDataBits;
                }

                set
                {
                    _intValueDataBits = value;
                    IsDataBitsInitialize = true;
                }
            }

            internal int IntValueStopBit
            {
                get
                {
                    return _intValueStopBit;
                }

                set
                {
                    _intValueStopBit = value;
                    IsStopBitsInitialize = true;
                }
            }

            /// <summary>
            /// Response and breakout times have no supplied flag.
            /// </summary>
            internal int IntValueResponseTime { get; set; }

            internal int IntValueBreakoutTime { get; set; }

            internal string StringValueParity
            {
                get
                {
                    return _stringValueParity;
                }

                set
                {
                    _stringValueParity = value;
                    IsParityInitialize = true;
                }
            }

            /// <summary>
            /// Each flag is false after construction and is set to true by the matching setter;
            /// this class never sets it back to false.
            /// </summary>
            public bool IsBaudrateInitialize { get; set; }

            public bool IsDataBitsInitialize { get; set; }

            public bool IsStopBitsInitialize { get; set; }

            public bool IsParityInitialize { get; set; }

            public Entities.PLCObjects.SerialLine.Baud Baudrate
            {
                get
                {
                    return ParseBaud(IntValueBaudrate);
                }
            }

            public Entities.PLCObjects.SerialLine.DataBits DataBits
            {
                get
                {
                    return ParseDataBits(IntValueDataBits);
                }
            }

            public Entities.PLCObjects.SerialLine.StopBits StopBits
            {
                get
                {
                    return ParseStopBits(IntValueStopBit);
                }
            }

            public Entities.PLCObjects.SerialLine.Parity Parity
            {
                get
                {
                    return ParseParity(StringValueParity);
                }
            }

            /// <summary>
            /// Joins the prefix and value into a member name and parses it with Enum.TryParse. If
            /// no member matches, it returns default(TOut), the enum's zero value, instead of
            /// throwing.
            /// </summary>
            private static TOut ParseForSerial<TIn, TOut>(string prefix, TIn value) where TOut : struct
            {
                TOut theType;
                return System.Enum.TryParse(string.Format("{0}{1}", prefix, value), out theType) ? theType : default(TOut);
            }

            /// <summary>
            /// Rates from 19200 up are written in thousands with a K suffix, and integer division
            /// drops the remainder: 19200 gives "Baud19K", 38400 "Baud38K" and 115200 "Baud115K".
            /// Lower rates keep their digits, so 9600 gives "Baud9600".
            /// </summary>
            private static Entities.PLCObjects.SerialLine.Baud ParseBaud(int value)
            {
                return ParseForSerial<string, Entities.PLCObjects.SerialLine.Baud>("Baud", value >= 19200 ? (value / 1000) + "K" : value.ToString());
            }

            /// <summary>
            /// For example, 8 gives "Data8".
            /// </summary>
            private static Entities.PLCObjects.SerialLine.DataBits ParseDataBits(int value)
            {
                return ParseForSerial<int, Entities.PLCObjects.SerialLine.DataBits>("Data", value);
            }

            private static Entities.PLCObjects.SerialLine.StopBits ParseStopBits(int value)
            {
                // For example, 1 gives "SerialStopBits1".
                return ParseForSerial<int, Entities.PLCObjects.SerialLine.StopBits>("SerialStopBits", value);
            }

            private static Entities.PLCObjects.SerialLine.Parity ParseParity(string value)
            {
                // The file value is normalized to a capitalized word before parsing, for example
                // "EVEN" becomes "Even". A null parity string throws here.
                return ParseForSerial<string, Entities.PLCObjects.SerialLine.Parity>(string.Empty, JaldeMex.Automation.SoMachineBasic.Common.CommonHelper.StringExt.CapitalizeFirstLetter(value.ToLower()));
            }
        }

        /// <summary>
        /// Project-file settings for both ports, held as exactly two entries: index 0 for port 1
        /// and index 1 for port 2. The indexer returns null for any other index instead of
        /// throwing.
        /// </summary>
        internal class TwidoSerialConfig
        {
            private readonly List<TwidoSerialData> _datas = new List<TwidoSerialData>();

            internal TwidoSerialConfig()
            {
                _datas.Add(new TwidoSerialData());
                _datas.Add(new TwidoSerialData());
            }

            internal TwidoSerialData this[int index]
            {
                get
                {
                    if (index >= 0 && _datas.Count > index)
                    {
                        return _datas[index];
                    }

                    return null;
                }
            }

            /// <summary>
            /// Reads each child of the CommObj node, routing CmPort1 names to entry 0 and CmPort2
            /// names to entry 1. Unknown names are ignored, a repeated name overwrites the earlier
            /// value, and a null node leaves every field at -1. int.Parse throws FormatException on
            /// text that is not an integer.
            /// </summary>
            public void ReadXmlNodeValues(System.Xml.XmlNode node)
            {
                if (node == null)
                {
                    return;
                }

                foreach (System.Xml.XmlNode subNode in node.ChildNodes)
                {
                    string nodeValue = subNode.InnerText;

                    switch (subNode.Name)
                    {
                        case "CmPort1MbTimeout":
                            _datas[0].Timeout = int.Parse(nodeValue);
                            break;
                        case "CmPort1LnCfg":
                            // The packed line configuration from which baud, parity, the data-bit
                            // flag and stop bits are decoded.
                            _datas[0].ConfigurationByte = int.Parse(nodeValue);
                            break;

                        case "CmPort1Protocol":
                            _datas[0].Protocol = int.Parse(nodeValue);
                            break;

                        case "CmPort1Address":
                            _datas[0].Address = int.Parse(nodeValue);
                            break;

                        case "CmPort1RespTimeout":
                            _datas[0].Response = int.Parse(nodeValue);
                            break;

                        case "CmPort1StartOfFrame":
                            _datas[0].StartOfFrame = int.Parse(nodeValue);
                            break;

                        case "CmPort1EndOfFrame":
                            _datas[0].EndOfFrame = int.Parse(nodeValue);
                            break;

                        case "CmPort1SecondEndOfFrame":
                            _datas[0].EndOfFrameScd = int.Parse(nodeValue);
                            break;

                        case "CmPort1SizeASCIIFrame":
                            _datas[0].SizeFrame = int.Parse(nodeValue);
                            break;

                        case "CmPort1Physical":
                            _datas[0].Physical = int.Parse(nodeValue);
                            break;

                        case "CmPort1Polarization":
                            _datas[0].Polarization = int.Parse(nodeValue);
                            break;
                        case "CmPort2MbTimeout":
                            _datas[1].Timeout = int.Parse(nodeValue);
                            break;
                        case "CmPort2LnCfg":
                            _datas[1].ConfigurationByte = int.Parse(nodeValue);
                            break;

                        case "CmPort2Protocol":
                            _datas[1].Protocol = int.Parse(nodeValue);
                            break;

                        case "CmPort2Address":
                            _datas[1].Address = int.Parse(nodeValue);
                            break;

                        case "CmPort2RespTimeout":
                            _datas[1].Response = int.Parse(nodeValue);
                            break;

                        case "CmPort2StartOfFrame":
                            _datas[1].StartOfFrame = int.Parse(nodeValue);
                            break;

                        case "CmPort2EndOfFrame":
                            _datas[1].EndOfFrame = int.Parse(nodeValue);
                            break;

                        case "CmPort2SecondEndOfFrame":
                            _datas[1].EndOfFrameScd = int.Parse(nodeValue);
                            break;

                        case "CmPort2SizeASCIIFrame":
                            _datas[1].SizeFrame = int.Parse(nodeValue);
                            break;

                        case "CmPort2Physical":
                            _datas[1].Physical = int.Parse(nodeValue);
                            break;

                        case "CmPort2Polarization":
                            _datas[1].Polarization = int.Parse(nodeValue);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Dsc settings for both ports in the same two-entry layout as TwidoSerialConfig. Entries
        /// keep their defaults and false flags until ReadXmlNodeValues writes to them.
        /// </summary>
        internal class GlobalDscSerialConfig
        {
            private readonly List<SerialGlobalDscData> _datas = new List<SerialGlobalDscData>();

            internal GlobalDscSerialConfig()
            {
                _datas.Add(new SerialGlobalDscData());
                _datas.Add(new SerialGlobalDscData());
            }

            internal SerialGlobalDscData this[int index]
            {
                get
                {
                    if (index >= 0 && _datas.Count > index)
                    {
                        return _datas[index];
                    }

                    return null;
                }
            }

            /// <summary>
            /// Writes to entry 1 when isSecondSerial is true, otherwise to entry 0. The node is not
            /// checked for null. Convert.ToInt32 throws FormatException on non-numeric text, while
            /// parity is stored as raw text and only interpreted when Parity is read.
            /// </summary>
            public void ReadXmlNodeValues(System.Xml.XmlNode node, bool isSecondSerial)
            {
                int index = isSecondSerial ? 1 : 0;
                foreach (System.Xml.XmlNode subNode in node.ChildNodes)
                {
                    string nodeValue = subNode.InnerText;
                    switch (subNode.Name)
                    {
                        case "baudrate":
                            _datas[index].IntValueBaudrate = System.Convert.ToInt32(nodeValue);
                            break;

                        case "dataByte":
                            _datas[index].IntValueDataBits = System.Convert.ToInt32(nodeValue);
                            break;

                        case "stopBit":
                            _datas[index].IntValueStopBit = System.Convert.ToInt32(nodeValue);
                            break;

                        case "parity":
                            _datas[index].StringValueParity = nodeValue;
                            break;

                        case "breakOutTime":
                            _datas[index].IntValueBreakoutTime = System.Convert.ToInt32(nodeValue);
                            break;

                        case "responseTime":
                            _datas[index].IntValueResponseTime = System.Convert.ToInt32(nodeValue);
                            break;
                    }
                }
            }
        }
    }
}
