using System.Collections.Generic;
using System.IO;
using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Configurations.Serial.Builders.Options;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Configurations.Serial.Builders
{
    /// <summary>
    /// Reads a legacy project's serial settings and applies them to the new serial lines. Values
    /// from the Global.dsc.xml file win over the project file wherever the two differ and the dsc
    /// value was actually present.
    /// </summary>
    internal class FromTwidoSuiteSerialsConfigurationBuilder : FromTwidoSoftSerialsConfigurationBuilder
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FromTwidoSuiteSerialsConfigurationBuilder" /> class.
        /// </summary>
        /// <param name="projectFileInfo">project file information</param>
        /// <param name="descriptor">SoMachineBasic project descriptor</param>
        /// <param name="isUploading">value to specify if uploading</param>
        /// <param name="report">reporting</param>
        /// <param name="mastersSerialLine">masterserialline</param>
        /// <param name="noz">noz</param>
        /// <param name="nac">nac</param>
        /// <param name="nac232">nac232</param>
        public FromTwidoSuiteSerialsConfigurationBuilder(
            FileInfo projectFileInfo,
            ProjectDescriptor descriptor,
            bool isUploading,
            List<ReportMessage> report,
            List<string> mastersSerialLine,
            bool noz,
            bool nac,
            bool nac232)
            : base(descriptor, isUploading, report, mastersSerialLine, noz, nac, nac232)
        {
            // Replaces the options created by the base class. The suite options read both the
            // project file and the dsc file, so the checks below can compare the two.
            Options = new SerialLineTwidoSuiteConfigurationOptions(projectFileInfo);
        }

        /// <summary>
        /// Configures the serialline.
        /// </summary>
        /// <param name="serialLine">The serial line.</param>
        /// <param name="options">The options.</param>
        protected override void ConfigureSerialLine(
            SerialLineEntity serialLine, SerialLineConfigurationOptions options)
        {
            // The class SerialLineTwidoSuiteConfigurationOptions can't be null here.
            // It inherits from SerialLineTwidoSoftConfigurationOptions.
            // During the configuration process, an object is always instanciated with FromTwidoSuiteSerialsConfigurationBuilder,
            // ie for every main serialline, with or without simulator selected
            var twidoSuite = (SerialLineTwidoSuiteConfigurationOptions)options;
            // The "as"-style null check never triggers, since a direct cast throws on a wrong type
            // instead. A false result from ConfigureProtocol stops every later step, so an
            // unsupported protocol leaves the line untouched.
            if (twidoSuite == null || !ConfigureProtocol(serialLine, twidoSuite))
            {
                return;
            }

            // Protocol must be set first, because it decides whether the remaining settings are
            // applied at all.
            ConfigureResponse(serialLine, twidoSuite);
            ConfigureAddress(serialLine, twidoSuite);
            ConfigureSentFrame(serialLine, twidoSuite);
            ConfigureBaudRate(serialLine, twidoSuite);
            ConfigureParity(serialLine, twidoSuite);
            ConfigureStopBits(serialLine, twidoSuite);
            ConfigureDataBits(serialLine, twidoSuite);
            // Physical and polarization take IsUploading, so during an upload they may follow
            // different rules than during an open.
            ConfigurePhysical(serialLine, twidoSuite, IsUploading);
            ConfigurePolarization(serialLine, twidoSuite, IsUploading);
            ConfigureTimeout(serialLine, twidoSuite);
        }

        /// <summary>
        /// Cforigures the baud rate.
        /// </summary>
        /// <param name="serialLine">The serial line.</param>
        /// <param name="options">The options.</param>
        private static void ConfigureBaudRate(SerialLineEntity serialLine, SerialLineTwidoSuiteConfigurationOptions options)
        {
            int index = options.ConfigurationIndex;
            Baud twidoBaud = options.TwidoConfiguration[index].Baudrate;
            Baud dscBaud = options.GlobalConfiguration[index].Baudrate;
            // Takes the project value unless the dsc value was explicitly read and differs from
            // it. A default-constructed dsc entry, at 9600, never overrides the project value.
            serialLine.Baud = twidoBaud == dscBaud || !options.GlobalConfiguration[index].IsBaudrateInitialize ? twidoBaud : dscBaud;
        }

        /// <summary>
        /// Cforigures the parity.
        /// </summary>
        /// <param name="serialLine">The serial line.</param>
        /// <param name="options">The options.</param>
        private static void ConfigureParity(SerialLineEntity serialLine, SerialLineTwidoSuiteConfigurationOptions options)
        {
            int index = options.ConfigurationIndex;
            Parity twidoParity = options.TwidoConfiguration[index].Parity;
            Parity dscParity = options.GlobalConfiguration[index].Parity;
            // Same rule as for baud rate: a dsc parity overrides the project only when it was
            // present in the file.
            serialLine.Parity = twidoParity == dscParity || !options.GlobalConfiguration[index].IsParityInitialize ? twidoParity : dscParity;
        }

        /// <summary>
        /// Cforigures the stop bits.
        /// </summary>
        /// <param name="serialLine">The serial line.</param>
        /// <param name="options">The options.</param>
        private static void ConfigureStopBits(SerialLineEntity serialLine, SerialLineTwidoSuiteConfigurationOptions options)
        {
            int index = options.ConfigurationIndex;
            StopBits twidoStopBits = options.TwidoConfiguration[index].StopBits;
            StopBits dscStopBits = options.GlobalConfiguration[index].StopBits;
            // Same override rule, gated by IsStopBitsInitialize.
            serialLine.StopBits = twidoStopBits == dscStopBits || !options.GlobalConfiguration[index].IsStopBitsInitialize ? twidoStopBits : dscStopBits;
        }

        /// <summary>
        /// Configures the data bits.
        /// </summary>
        /// <param name="serialLine">The serial line.</param>
        /// <param name="options">The options.</param>
        private void ConfigureDataBits(SerialLineEntity serialLine, SerialLineTwidoSuiteConfigurationOptions options)
        {
            // The base sets the data bits from the project data first. The dsc value may then
            // replace it.
            base.ConfigureDataBits(serialLine, options);

            int index = options.ConfigurationIndex;
            DataBits dscDataBits = options.GlobalConfiguration[index].DataBits;
            if (serialLine.DataBits != dscDataBits && options.GlobalConfiguration[index].IsDataBitsInitialize)
            {
                // To simulate New TwidoSuite Behaviour
                // Only Dsc "dataByte" attribut (dsc.xml file) is updated
                // The Twido Project (geHMI980.twd extracted file) is not updated.
                serialLine.DataBits = dscDataBits;
            }
        }
    }
}
