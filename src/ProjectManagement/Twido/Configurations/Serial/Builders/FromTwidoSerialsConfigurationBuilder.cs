using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Configurations.Serial.Builders.Options;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Configurations.Serial.Builders
{
    /// <summary>
    /// Applies the serial settings read from a legacy project to the serial lines of a project:
    /// the first port's data to the main serial line, the second port's data to the second line
    /// (the controller's own, else that of a serial cartridge or left module).
    /// </summary>
    internal abstract class FromTwidoSerialsConfigurationBuilder
    {
        #region Fields

        private readonly List<string> _mastersSerialLine;

        private readonly bool _noz;

        private readonly bool _nac;

        private readonly bool _nac232;

        #endregion

        #region Ctr

        /// <summary>
        /// Initializes a new instance of the <see cref="FromTwidoSerialsConfigurationBuilder" /> class.
        /// </summary>
        /// <param name="descriptor">The project whose serial lines are configured.</param>
        /// <param name="isUploading">True when the legacy data comes from an upload.</param>
        /// <param name="report">The conversion report the messages go to.</param>
        /// <param name="mastersSerialLine">The ports set as Modbus master ("SL1", "SL2", "Cartridge").</param>
        /// <param name="noz">The legacy project holds a NOZ left module.</param>
        /// <param name="nac">The legacy project holds a NAC cartridge.</param>
        /// <param name="nac232">The NAC cartridge is an RS232 one.</param>
        protected FromTwidoSerialsConfigurationBuilder(ProjectDescriptor descriptor, bool isUploading, List<ReportMessage> report, List<string> mastersSerialLine, bool noz, bool nac, bool nac232)
        {
            Descriptor = descriptor;
            IsUploading = isUploading;
            Report = report ?? new List<ReportMessage>();
            _mastersSerialLine = mastersSerialLine ?? new List<string>();
            _noz = noz;
            _nac = nac;
            _nac232 = nac232;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the project whose serial lines are configured.
        /// </summary>
        protected ProjectDescriptor Descriptor { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the legacy data comes from an upload.
        /// </summary>
        protected bool IsUploading { get; private set; }

        /// <summary>
        /// Gets the conversion report.
        /// </summary>
        protected List<ReportMessage> Report { get; private set; }

        /// <summary>
        /// Gets or sets the legacy serial settings.
        /// </summary>
        protected SerialLineConfigurationOptions Options { get; set; }

        /// <summary>
        /// Gets a value indicating whether the first port is a Modbus master.
        /// </summary>
        protected bool IsMasterSerialLine1
        {
            get { return _mastersSerialLine.Contains("SL1"); }
        }

        /// <summary>
        /// Gets a value indicating whether the second port is a Modbus master.
        /// </summary>
        protected bool IsMasterSerialLine2
        {
            get { return _mastersSerialLine.Contains("SL2"); }
        }

        /// <summary>
        /// Gets a value indicating whether the cartridge port is a Modbus master.
        /// </summary>
        protected bool IsMasterCartridge
        {
            get { return _mastersSerialLine.Contains("Cartridge"); }
        }

        /// <summary>
        /// Gets a value indicating whether the legacy project has a second serial port.
        /// </summary>
        protected bool HasSecondSerialLine
        {
            get { return _noz || _nac || _nac232 || Descriptor.HardwareConfiguration.Plc.GetSL2Entity() != null; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Configures the main serial line with the first port's data and, when present, the
        /// second serial line with the second port's data.
        /// </summary>
        internal void ConfigureAll()
        {
            SerialLineTwidoSoftConfigurationOptions options = Options as SerialLineTwidoSoftConfigurationOptions;
            if (options == null || Descriptor == null)
            {
                return;
            }

            options.Initialize(Descriptor, HasSecondSerialLine);

            options.UseFirstSerialLineData();
            ConfigureSerialLine(Descriptor.HardwareConfiguration.Plc.SerialLineConfiguration, options);

            SerialLineEntity secondSerialLine = Descriptor.HardwareConfiguration.Plc.GetSL2Entity();
            if (secondSerialLine != null)
            {
                options.UseSecondSerialLineData();
                ConfigureSerialLine(secondSerialLine, options);
            }
        }

        /// <summary>
        /// Configure the serial line with the options passed as parameter.
        /// </summary>
        /// <param name="serialLine">The serial line to be configured.</param>
        /// <param name="options">The configuration options.</param>
        protected abstract void ConfigureSerialLine(SerialLineEntity serialLine, SerialLineConfigurationOptions options);

        #endregion
    }
}
