/*
 * Converts one serial-line entry of a TwidoSoft project into a SerialLineEntity.
 * ConfigureSerialLine casts the options and sets the protocol first. If ConfigureProtocol returns
 * false (a remote link), it stops. Otherwise it applies response time, address, the sent-frame
 * flag, baud, parity, stop bits, data bits, physical medium, polarization and timeout. Each step
 * reads the TwidoConfiguration record at options.ConfigurationIndex, and several steps read
 * Protocol or Baud written by earlier steps, so the call order matters. IsUploading picks one of
 * two mappings for the same protocol codes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Configurations.Serial.Builders.Options;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Configurations.Serial.Builders
{
    /// <summary>
    /// Serial-line builder for TwidoSoft project files; its only override is ConfigureSerialLine,
    /// which expects SerialLineTwidoSoftConfigurationOptions.
    /// </summary>
    internal class FromTwidoSoftSerialsConfigurationBuilder : FromTwidoSerialsConfigurationBuilder
    {

        #region Ctr

        /// <summary>
        /// Creates Options from the project file, so the cast in ConfigureSerialLine sees the
        /// TwidoSoft options type.
        /// </summary>
        public FromTwidoSoftSerialsConfigurationBuilder(FileInfo projectFileInfo, Entities.ProjectDescriptor descriptor, bool isUploading, List<ReportMessage> report, List<string> mastersSerialLine, bool noz, bool nac, bool nac232)
            : base(descriptor, isUploading, report, mastersSerialLine, noz, nac, nac232)
        {
            Options = new SerialLineTwidoSoftConfigurationOptions(projectFileInfo);
        }

        /// <summary>
        /// Unlike the public constructor, this one does not assign Options.
        /// </summary>
        protected FromTwidoSoftSerialsConfigurationBuilder(Entities.ProjectDescriptor descriptor, bool isUploading, List<ReportMessage> report, List<string> mastersSerialLine, bool noz, bool nac, bool nac232)
            : base(descriptor, isUploading, report, mastersSerialLine, noz, nac, nac232)
        {

        }
        #endregion


        #region Override methods


        /// <summary>
        /// Configure the serial line with the options passed as parameter.
        /// </summary>
        /// <param name="serialLine">The serial line to be configured.</param>
        /// <param name="options"> The configutation options.</param>
        protected override void ConfigureSerialLine(SerialLineEntity serialLine, SerialLineConfigurationOptions options)
        {
            // A direct cast: options of another type throw InvalidCastException, while a null
            // options stays null and takes the early return below.
            SerialLineTwidoSoftConfigurationOptions optionsSoft = (SerialLineTwidoSoftConfigurationOptions)options;

            if (optionsSoft == null)
            {
                return;
            }

            //when we use a remote link or an error trying to configure
            if (!ConfigureProtocol(serialLine, optionsSoft))
            {
                return;
            }

            // ConfigureAddress and ConfigureTimeout branch on serialLine.Protocol, and
            // ConfigureTimeout reads serialLine.Baud. They therefore have to run after
            // ConfigureProtocol and ConfigureBaudRate.
            ConfigureResponse(serialLine, optionsSoft);
            ConfigureAddress(serialLine, optionsSoft);
            ConfigureSentFrame(serialLine, optionsSoft);
            ConfigureBaudRate(serialLine, optionsSoft);
            ConfigureParity(serialLine, optionsSoft);
            ConfigureStopBits(serialLine, optionsSoft);
            ConfigureDataBits(serialLine, optionsSoft);
            // Physical medium and polarization only change the line when IsUploading is true; both
            // methods do nothing otherwise.
            ConfigurePhysical(serialLine, optionsSoft, IsUploading);
            ConfigurePolarization(serialLine, optionsSoft, IsUploading);
            ConfigureTimeout(serialLine, optionsSoft);
        }
        #endregion

        #region Config Methods

        /// <summary>
        /// Maps the numeric TwidoSoft protocol code to the line's protocol. It returns false only
        /// for code 1. Codes outside 0 to 4 leave the line untouched and return true.
        /// </summary>
        protected bool ConfigureProtocol(SerialLineEntity serialLine, SerialLineTwidoSoftConfigurationOptions options)
        {
            bool ok = true;
            int serialLineIndex = options.ConfigurationIndex;

            switch (options.TwidoConfiguration[serialLineIndex].Protocol)
            {
                case 0:
                    if (!IsUploading)
                    {
                        serialLine.Protocol = Entities.PLCObjects.SerialLine.Protocol.Modbus;

                        if ((options.IsSecondConfiguration && (IsMasterCartridge || IsMasterSerialLine2)) ||
                            (!options.IsSecondConfiguration && IsMasterSerialLine1))
                        {
                            serialLine.ModbusEntity.Addressing = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Addressing.Master;
                        }
                        else
                        {
                            serialLine.ModbusEntity.Addressing = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Addressing.Slave;
                        }
                    }
                    break;
                case 1:
                    if (!IsUploading)
                    {
                        // Loads a freshly constructed SerialLineEntity into the line and adds a
                        // warning. Whether or not the project is uploading, ok becomes false, so
                        // ConfigureSerialLine skips every later step.
                        SerialLineEntity remoteLinkSerialLine = new SerialLineEntity();
                        serialLine.Load(remoteLinkSerialLine);
                        Report.Add(
                            new ReportMessage(Common.CommonCore.UserNotification.DeviceMessageLevel.Warning,
                                              LocalizationResources.RemoteLinkNotSupported, true));

                    }
                    ok = false;
                    break;
                case 2:
                    // The first end character is cleared before the ASCII mapping, so it ends up
                    // enabled only when the source EndOfFrame is positive.
                    serialLine.AsciiEntity.FirstEndCharacter = 0;
                    serialLine.AsciiEntity.FirstEndCharacterEnabled = false;
                    ConfigureAsciiProtocol(serialLine, options);
                    break;
                case 3:
                    // When uploading, code 3 is Modbus RTU. It uses the ModbusTwidoSoft protocol
                    // only when the modem reference is exactly "TMH2GDB". When not uploading, the
                    // code is configured as plain ASCII.
                    if (IsUploading)
                    {
                        //we update the serial line
                        if (!string.IsNullOrEmpty(serialLine.ModemReference) &&
                            serialLine.ModemReference.Equals("TMH2GDB"))
                        {
                            serialLine.Protocol = Entities.PLCObjects.SerialLine.Protocol.ModbusTwidoSoft;
                        }
                        else
                        {
                            serialLine.Protocol = Entities.PLCObjects.SerialLine.Protocol.Modbus;
                        }
                        serialLine.ModbusEntity.TransmissionMode = Entities.PLCObjects.SerialLine.TransmissionMode.RTU;
                    }
                    else
                    {
                        ConfigureAsciiProtocol(serialLine, options);
                    }
                    break;
                case 4:
                    // When uploading, code 4 becomes Modbus in ASCII transmission mode; otherwise
                    // it is configured as plain ASCII.
                    if (IsUploading)
                    {
                        serialLine.Protocol = Entities.PLCObjects.SerialLine.Protocol.Modbus;
                        serialLine.ModbusEntity.TransmissionMode = Entities.PLCObjects.SerialLine.TransmissionMode.ASCII;
                    }
                    else
                    {
                        ConfigureAsciiProtocol(serialLine, options);
                    }
                    break;
            }

            return ok;
        }

        /// <summary>
        /// Sets the protocol to ASCII and copies the start character, both end characters and the
        /// received frame length. Each one is enabled only when its source value is greater than
        /// zero; zero or negative values leave the existing setting unchanged.
        /// </summary>
        private static void ConfigureAsciiProtocol(SerialLineEntity serialLine, SerialLineTwidoSoftConfigurationOptions options)
        {
            int serialLineIndex = options.ConfigurationIndex;
            serialLine.Protocol = Entities.PLCObjects.SerialLine.Protocol.ASCII;

            if (options.TwidoConfiguration[serialLineIndex].StartOfFrame > 0)
            {
                serialLine.AsciiEntity.StartCharacterEnabled = true;
                serialLine.AsciiEntity.StartCharacter = options.TwidoConfiguration[serialLineIndex].StartOfFrame;
            }
            if (options.TwidoConfiguration[serialLineIndex].EndOfFrame > 0)
            {
                serialLine.AsciiEntity.FirstEndCharacterEnabled = true;
                serialLine.AsciiEntity.FirstEndCharacter = options.TwidoConfiguration[serialLineIndex].EndOfFrame;
            }
            if (options.TwidoConfiguration[serialLineIndex].EndOfFrameScd > 0)
            {
                serialLine.AsciiEntity.SecondEndCharacterEnabled = true;
                serialLine.AsciiEntity.SecondEndCharacter = options.TwidoConfiguration[serialLineIndex].EndOfFrameScd;
            }
            if (options.TwidoConfiguration[serialLineIndex].SizeFrame > 0)
            {
                serialLine.AsciiEntity.FrameLengthReceivedAvailable = true;
                serialLine.AsciiEntity.FrameLengthReceived = options.TwidoConfiguration[serialLineIndex].SizeFrame;
            }
        }

        /// <summary>
        /// A response of 0 is copied; negative values leave the current ResponseTime in place.
        /// </summary>
        protected static void ConfigureResponse(SerialLineEntity serialLine, SerialLineTwidoSoftConfigurationOptions options)
        {
            int serialLineIndex = options.ConfigurationIndex;
            if (options.TwidoConfiguration[serialLineIndex].Response >= 0)
            {
                serialLine.ResponseTime = options.TwidoConfiguration[serialLineIndex].Response;
            }
        }

        /// <summary>
        /// Address 0 means master. For Modbus that is written to ModbusEntity.Addressing, and for
        /// ModbusTwidoSoft to DisplayEntity.Addressing. Any other address is copied as the slave id
        /// into both ModbusEntity and DisplayEntity. Other protocols are not touched.
        /// </summary>
        protected static void ConfigureAddress(SerialLineEntity serialLine, SerialLineTwidoSoftConfigurationOptions options)
        {
            int serialLineIndex = options.ConfigurationIndex;

            switch (serialLine.Protocol)
            {
                case Entities.PLCObjects.SerialLine.Protocol.Modbus:
                    if (options.TwidoConfiguration[serialLineIndex].Address == 0)
                    {
                        serialLine.ModbusEntity.Addressing = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Addressing.Master;
                    }
                    else
                    {
                        serialLine.ModbusEntity.SlaveId = options.TwidoConfiguration[serialLineIndex].Address;
                        serialLine.DisplayEntity.SlaveId = options.TwidoConfiguration[serialLineIndex].Address;
                    }
                    break;
                case Entities.PLCObjects.SerialLine.Protocol.ModbusTwidoSoft:
                    if (options.TwidoConfiguration[serialLineIndex].Address == 0)
                    {
                        serialLine.DisplayEntity.Addressing = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Addressing.Master;
                    }
                    else
                    {
                        serialLine.ModbusEntity.SlaveId = options.TwidoConfiguration[serialLineIndex].Address;
                        serialLine.DisplayEntity.SlaveId = options.TwidoConfiguration[serialLineIndex].Address;
                    }
                    break;
            }
        }

        protected static void ConfigureSentFrame(SerialLineEntity serialLine, SerialLineTwidoSoftConfigurationOptions options)
        {
            // AsciiEofTx is a bit mask: bit 0 belongs to the first configuration and bit 1 to the
            // second. For example, 3 sets the flag for both and 2 only for the second. An unset
            // bit never clears a flag that is already true.
            if (((options.AsciiEofTx & 0x01) != 0 && !options.IsSecondConfiguration)
                || ((options.AsciiEofTx & 0x02) != 0 && options.IsSecondConfiguration))
            {
                serialLine.AsciiEntity.SendFrameCharacter = true;
            }
        }

        private static void ConfigureBaudRate(SerialLineEntity serialLine, SerialLineTwidoSoftConfigurationOptions options)
        {
            int serialLineIndex = options.ConfigurationIndex;
            // Baud is copied as is; ConfigureTimeout later uses it to compute the minimum time
            // between frames.
            serialLine.Baud = options.TwidoConfiguration[serialLineIndex].Baudrate;
        }

        private static void ConfigureParity(SerialLineEntity serialLine, SerialLineTwidoSoftConfigurationOptions options)
        {
            int serialLineIndex = options.ConfigurationIndex;
            serialLine.Parity = options.TwidoConfiguration[serialLineIndex].Parity;
        }

        private static void ConfigureStopBits(SerialLineEntity serialLine, SerialLineTwidoSoftConfigurationOptions options)
        {
            int serialLineIndex = options.ConfigurationIndex;
            serialLine.StopBits = options.TwidoConfiguration[serialLineIndex].StopBits;
        }

        /// <summary>
        /// Sets data bits from DataBitsFlag and the protocol code. Flag values other than 0 or 1
        /// leave the data bits unchanged.
        /// </summary>
        protected void ConfigureDataBits(SerialLineEntity serialLine, SerialLineTwidoSoftConfigurationOptions options)
        {
            int serialLineIndex = options.ConfigurationIndex;
            int dataBitsFlag = options.TwidoConfiguration[serialLineIndex].DataBitsFlag;

            //Ascii : set data bits
            if (options.TwidoConfiguration[serialLineIndex].Protocol == 2)
            {
                if (dataBitsFlag == 0)
                {
                    serialLine.DataBits = Entities.PLCObjects.SerialLine.DataBits.Seven;
                }
                else if (dataBitsFlag == 1)
                {
                    serialLine.DataBits = Entities.PLCObjects.SerialLine.DataBits.Eight;
                }
            }

            //Handle ASCII RTU & Modbus protocols
            if (!IsUploading)
            {
                // For Modbus when not uploading, the flag also picks the transmission mode: 0
                // gives seven bits with ASCII, and 1 gives eight bits with RTU.
                if (options.TwidoConfiguration[serialLineIndex].Protocol == 0)
                {
                    if (dataBitsFlag == 0)
                    {
                        serialLine.DataBits = Entities.PLCObjects.SerialLine.DataBits.Seven;
                        serialLine.ModbusEntity.TransmissionMode = Entities.PLCObjects.SerialLine.TransmissionMode.ASCII;
                    }
                    else if (dataBitsFlag == 1)
                    {
                        serialLine.DataBits = Entities.PLCObjects.SerialLine.DataBits.Eight;
                        serialLine.ModbusEntity.TransmissionMode = Entities.PLCObjects.SerialLine.TransmissionMode.RTU;
                    }
                }
            }
            else
            {
                // When uploading, codes 3 and 4 set the data bits to match the RTU or ASCII mode
                // chosen in ConfigureProtocol: eight bits for 3 and seven for 4.
                if (options.TwidoConfiguration[serialLineIndex].Protocol == 3)
                {
                    serialLine.DataBits = Entities.PLCObjects.SerialLine.DataBits.Eight;
                }
                else if (options.TwidoConfiguration[serialLineIndex].Protocol == 4)
                {
                    serialLine.DataBits = Entities.PLCObjects.SerialLine.DataBits.Seven;
                }
            }
        }

        protected static void ConfigurePhysical(SerialLineEntity serialLine, SerialLineTwidoSoftConfigurationOptions options, bool isUploading)
        {
            if (isUploading)
            {
                int serialLineIndex = options.ConfigurationIndex;
                // Only a Physical value of 0 means a plain serial line; every other value maps to
                // a modem.
                if (options.TwidoConfiguration[serialLineIndex].Physical == 0)
                {
                    serialLine.PhysicalMedium = Entities.PLCObjects.SerialLine.PhysicalMedium.SerialLine;
                }
                else
                {
                    serialLine.PhysicalMedium = Entities.PLCObjects.SerialLine.PhysicalMedium.Modem;
                }
            }
        }
        protected static void ConfigurePolarization(SerialLineEntity serialLine, SerialLineTwidoSoftConfigurationOptions options, bool isUploading)
        {
            if (isUploading)
            {
				int index = options.ConfigurationIndex;
                // Gets the supported polarizations of the catalogue item for options.Reference
                // through the service locator.
                var serialLineList = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<Catalog.ServicesCatalog.ICatalogueService>().GetCatalogueItem(options.Reference).SupportedPolarizations;
				// Takes the first supported polarization whose Value equals the source code. When
				// none matches, FirstOrDefault gives the type's default value.
				serialLine.Polarization = serialLineList.FirstOrDefault((p) => {return p.Value == options.TwidoConfiguration[index].Polarization;});
            }
        }

        protected static void ConfigureTimeout(SerialLineEntity serialLine, SerialLineTwidoSoftConfigurationOptions options)
        {
            int serialLineIndex = options.ConfigurationIndex;
            // A timeout of zero or less leaves both the ASCII frame timeout and the time between
            // frames unchanged.
            if (options.TwidoConfiguration[serialLineIndex].Timeout > 0)
            {
                // In ASCII, the timeout becomes the received-frame timeout and that timeout is
                // enabled.
                if (serialLine.Protocol == Entities.PLCObjects.SerialLine.Protocol.ASCII)
                {
                    serialLine.AsciiEntity.FrameReceivedTimeoutAvailable = true;
                    serialLine.AsciiEntity.FrameReceivedTimeout = options.TwidoConfiguration[serialLineIndex].Timeout;
                }
                else
                {
                    serialLine.UpdateTimeBetweenFrames(serialLine.Baud);

                    int timeout = options.TwidoConfiguration[serialLineIndex].Timeout;
                    // Modbus timeouts are raised to at least the minimum for the current baud. For
                    // example, with a timeout of 2 and a minimum of 5 the result is 5, while a
                    // timeout of 10 stays 10.
                    serialLine.TimeBetweenFrames = Math.Max(timeout, serialLine.GetMinTimeBetweenFrames(serialLine.Baud));
                }
            }
        }
        #endregion
    }
}
