/*
 * Holds editable modem serial-line settings copied from a SerialLineConfigurationEntity, validates
 * them through IDataErrorInfo, and either writes them back with SaveAllCurrent or reloads them
 * with CancelAllCurrent. Numeric settings are kept as text so the view can hold input that is not
 * yet valid; they are parsed only when validated or saved. Both constructors end in
 * InitializeValues, which builds a map from each non-manually-added serial device's Details to its
 * ExposedName, taken from ConnectionPollingService. That map feeds the port list, the
 * ModemReference lookup done whenever ModemPort is set, and the consistency check that sets
 * IsConfigurationConsistent and TooltipMessage. The Get* methods turn the current values into
 * plain strings such as "57600" or "1".
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using JaldeMex.Automation.SoMachineBasic.Business.Services;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

    /// <summary>Model of configuration serial line modem.</summary>
    /// <seealso cref="T:JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel.SerialDeviceViewModel"/>
    /// <seealso cref="T:System.ComponentModel.IDataErrorInfo"/>
    public class ModemDeviceViewModel : SerialDeviceViewModel, IDataErrorInfo
    {
        /// <summary>Min time out.</summary>
        private const int MinTimeOut = 1;

        /// <summary>Max time out.</summary>
        private const int MaxTimeOut = 65535;

        /// <summary>Min break time out.</summary>
        private const int MinBreakTimeOut = 1;

        /// <summary>Max break time out.</summary>
        private const int MaxBreakTimeOut = 10000;

        /// <summary>Default initialize AT command.</summary>
        private const string DefaultAtInitCommand = "AT&D0";

        /// <summary>Default escape characters.</summary>
        private const string DefaultEscapeChars = "+";

        /// <summary>Default time out.</summary>
        private const string DefaultTimeOut = "30000";

        /// <summary>Configuration modems.</summary>
        private Dictionary<string, string> configurationModems;

        /// <summary>The serial line entiy.</summary>
        private readonly SerialLineConfigurationEntity serialLineEntiy;

        /// <summary>The phone number.</summary>
        private string phoneNumber;

        /// <summary>The modem port.</summary>
        private string modemPort;

        /// <summary>The baud.</summary>
        private Baud baud;

        /// <summary>The modem reference.</summary>
        private string modemReference;

        /// <summary>The parity.</summary>
        private Parity parity;

        /// <summary>The data bits.</summary>
        private ModemDataBits dataBits;

        /// <summary>The stop bits.</summary>
        private StopBits stopBits;

        /// <summary>Name of the exposed.</summary>
        private string exposedName;

        /// <summary>The response time.</summary>
        private string responseTime;

        /// <summary>The time between frames.</summary>
        private string timeBetweenFrames;

        /// <summary>The at initialize command.</summary>
        private string atInitCommand;

        /// <summary>The escape chars.</summary>
        private string escapeChars;

        /// <summary>The automatic time between frames.</summary>
        private bool automaticTimeBetweenFrames;

        /// <summary>Gets the modem port list.</summary>
        /// <value>The modem port list.</value>
        public IEnumerable<string> ModemPortList
        {
            get
            {
                // The values are the exposed names of the detected devices, sorted with the
                // default string comparer. A new list is built on every read. Names can repeat,
                // because only the keys (Details) are unique. The map is never null here, since
                // both constructors run InitializeValues.
                return this.configurationModems.Values.OrderBy(e => e).ToList();
            }
        }

        /// <summary>Gets or sets the baud.</summary>
        /// <value>The baud.</value>
        public Baud Baud
        {
            get
            {
                return this.baud;
            }

            set
            {
                // Raises PropertyChanged even when the value is unchanged. Like most setters here,
                // it does not rerun UpdateExposedName or CheckConfiguration; those run only at
                // construction and in SaveAllCurrent.
                this.baud = value;
                this.OnPropertyChanged("Baud");
            }
        }

        /// <summary>Gets or sets the modem reference.</summary>
        /// <value>The modem reference.</value>
        public string ModemReference
        {
            get
            {
                return this.modemReference;
            }

            set
            {
                this.modemReference = value;
                this.OnPropertyChanged("ModemReference");
            }
        }

        /// <summary>Gets or sets the phone number.</summary>
        /// <value>The phone number.</value>
        public string PhoneNumber
        {
            get
            {
                return this.phoneNumber;
            }

            set
            {
                this.phoneNumber = value;
                this.OnPropertyChanged("PhoneNumber");
            }
        }

        /// <summary>Gets or sets the AT initialize command.</summary>
        /// <value>The AT initialize command.</value>
        public string AtInitCommand
        {
            get
            {
                return this.atInitCommand;
            }

            set
            {
                this.atInitCommand = value;
                this.OnPropertyChanged("AtInitCommand");
            }
        }

        /// <summary>Gets or sets the escape chars.</summary>
        /// <value>The escape chars.</value>
        public string EscapeChars
        {
            get
            {
                return this.escapeChars;
            }

            set
            {
                this.escapeChars = value;
                this.OnPropertyChanged("EscapeChars");
            }
        }

        /// <summary>Gets or sets the modem port.</summary>
        /// <value>The modem port.</value>
        public string ModemPort
        {
            get
            {
                return this.modemPort;
            }

            set
            {
                // ModemReference must be derived from the new port before listeners hear about
                // ModemPort, so the reference is already current when they react. The
                // ModemReference setter raises its own change notification.
                this.modemPort = value;
                this.UpdateModemReference();
                this.OnPropertyChanged("ModemPort");
            }
        }

        /// <summary>Gets or sets the parity.</summary>
        /// <value>The parity.</value>
        public Parity Parity
        {
            get
            {
                return this.parity;
            }

            set
            {
                this.parity = value;
                this.OnPropertyChanged("Parity");
            }
        }

        /// <summary>Gets or sets the data bits.</summary>
        /// <value>The data bits.</value>
        public ModemDataBits DataBits
        {
            get
            {
                return this.dataBits;
            }

            set
            {
                this.dataBits = value;
                this.OnPropertyChanged("DataBits");
            }
        }

        /// <summary>Gets or sets the stop bits.</summary>
        /// <value>The stop bits.</value>
        public StopBits StopBits
        {
            get
            {
                return this.stopBits;
            }

            set
            {
                this.stopBits = value;
                this.OnPropertyChanged("StopBits");
            }
        }

        /// <summary>Gets or sets the response time.</summary>
        /// <value>The response time.</value>
        public string ResponseTime
        {
            get
            {
                return this.responseTime;
            }

            set
            {
                this.responseTime = value;
                this.OnPropertyChanged("ResponseTime");
            }
        }

        /// <summary>Gets or sets the time between frames.</summary>
        /// <value>The time between frames.</value>
        public string TimeBetweenFrames
        {
            get
            {
                return this.timeBetweenFrames;
            }

            set
            {
                this.timeBetweenFrames = value;
                this.OnPropertyChanged("TimeBetweenFrames");
            }
        }

        /// <summary>Gets or sets a value indicating whether [automatic time between frames].</summary>
        /// <value>true if [automatic time between frames], false if not.</value>
        public bool AutomaticTimeBetweenFrames
        {
            get
            {
                return this.automaticTimeBetweenFrames;
            }

            set
            {
                this.automaticTimeBetweenFrames = value;
                this.OnPropertyChanged("AutomaticTimeBetweenFrames");
            }
        }

        /// <summary>Gets the entity.</summary>
        /// <value>The entity.</value>
        public SerialLineConfigurationEntity Entity
        {
            get
            {
                return this.serialLineEntiy;
            }
        }

        /// <summary>Gets a value indicating whether this instance is valid.</summary>
        /// <value>true if this instance is valid, false if not.</value>
        public bool IsValid
        {
            // Error joins all five per-field messages, so the object counts as valid only when
            // every field check returns an empty string.
            get { return string.IsNullOrEmpty(this.Error); }
        }

        /// <summary>Name of the exposed.</summary>
        /// <value>Name of the exposed.</value>
        public string ExposedName
        {
            get
            {
                return this.exposedName;
            }

            private set
            {
                // Unlike the other setters, this one raises PropertyChanged only on an actual
                // change.
                if (this.exposedName != value)
                {
                    this.exposedName = value;
                    this.OnPropertyChanged("ExposedName");
                }
            }
        }

        /// <summary>Initializes a new instance of the <see cref="ModemDeviceViewModel"/> class.</summary>
        public ModemDeviceViewModel()
        {
            // The default constructor starts from a fresh entity. modemPort stays null, stopBits
            // keeps its enum default and automaticTimeBetweenFrames stays false until set.
            this.serialLineEntiy = new SerialLineConfigurationEntity();
            this.phoneNumber = string.Empty;
            this.baud = Baud.Baud57600;
            // "30000" lies inside the accepted ResponseTime range of 1..65535, and "10" lies
            // inside the TimeBetweenFrames range of 1..10000, so a new instance passes both range
            // checks.
            this.responseTime = DefaultTimeOut;
            this.timeBetweenFrames = "10";
            this.parity = Parity.Even;
            this.dataBits = ModemDataBits.Eight;
            this.atInitCommand = DefaultAtInitCommand;
            this.escapeChars = DefaultEscapeChars;
            this.InitializeValues();
        }

        /// <summary>Initializes a new instance of the <see cref="ModemDeviceViewModel"/> class.</summary>
        /// <param name="entity">The entity.</param>
        /// <exception cref="ArgumentNullException">entity.</exception>
        public ModemDeviceViewModel(SerialLineConfigurationEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            this.serialLineEntiy = entity;
            this.phoneNumber = entity.PhoneNumber;
            this.modemPort = entity.ModemPort;
            this.baud = entity.Baud;
            this.dataBits = entity.ModemDataBits;
            this.parity = entity.Parity;
            this.stopBits = entity.StopBits;
            this.atInitCommand = entity.AtInitCommand;
            // An empty or null AT command from the entity becomes "AT&D0", and an empty escape
            // string becomes "+". CancelAllCurrent does not apply these fallbacks.
            if (string.IsNullOrEmpty(this.atInitCommand))
            {
                this.atInitCommand = DefaultAtInitCommand;
            }

            this.escapeChars = entity.EscapeChars;
            if (string.IsNullOrEmpty(this.escapeChars))
            {
                this.escapeChars = DefaultEscapeChars;
            }

            this.automaticTimeBetweenFrames = entity.AutomaticTimeBetweenFrames;
            // Numbers are turned into invariant-culture text. The indexer parses them back for
            // validation, and SaveAllCurrent parses them back for storage.
            this.responseTime = entity.ResponseTime.ToString(CultureInfo.InvariantCulture);
            this.timeBetweenFrames = entity.TimeBetweenFrames.ToString(CultureInfo.InvariantCulture);
            this.InitializeValues();
        }

        /// <summary>Saves all current.</summary>
        public void SaveAllCurrent()
        {
            this.serialLineEntiy.PhoneNumber = this.phoneNumber;
            this.serialLineEntiy.ModemPort = this.modemPort;
            this.serialLineEntiy.Baud = this.baud;
            this.serialLineEntiy.ModemDataBits = this.dataBits;
            this.serialLineEntiy.Parity = this.parity;
            this.serialLineEntiy.StopBits = this.stopBits;
            this.serialLineEntiy.AtInitCommand = this.atInitCommand;
            this.serialLineEntiy.EscapeChars = this.escapeChars;
            this.serialLineEntiy.AutomaticTimeBetweenFrames = this.automaticTimeBetweenFrames;
            int numValue;
            // If the text does not parse, TryParse sets numValue to 0 and 0 is stored. For
            // example, "abc" is saved as 0. The same variable is reused for both fields, and each
            // TryParse overwrites it.
            int.TryParse(this.responseTime, out numValue);
            this.serialLineEntiy.ResponseTime = numValue;
            int.TryParse(this.timeBetweenFrames, out numValue);
            this.serialLineEntiy.TimeBetweenFrames = numValue;
            // The exposed name is refreshed first, which also sets TooltipMessage to that name.
            // CheckConfiguration then overwrites the tooltip with an error message when the
            // configuration is inconsistent, so this order decides which text is shown.
            this.UpdateExposedName();
            this.CheckConfiguration();
        }

        /// <summary>Cancels all current.</summary>
        public void CancelAllCurrent()
        {
            // Fields are assigned directly, so no PropertyChanged is raised here. ModemReference,
            // ExposedName and IsConfigurationConsistent keep their current values.
            this.phoneNumber = this.serialLineEntiy.PhoneNumber;
            this.modemPort = this.serialLineEntiy.ModemPort;
            this.baud = this.serialLineEntiy.Baud;
            this.dataBits = this.serialLineEntiy.ModemDataBits;
            this.parity = this.serialLineEntiy.Parity;
            this.stopBits = this.serialLineEntiy.StopBits;
            this.responseTime = this.serialLineEntiy.ResponseTime.ToString(CultureInfo.InvariantCulture);
            this.timeBetweenFrames = this.serialLineEntiy.TimeBetweenFrames.ToString(CultureInfo.InvariantCulture);
            this.atInitCommand = this.serialLineEntiy.AtInitCommand;
            this.escapeChars = this.serialLineEntiy.EscapeChars;
            this.automaticTimeBetweenFrames = this.serialLineEntiy.AutomaticTimeBetweenFrames;
        }

        /// <summary>Gets the COM port number.</summary>
        /// <returns>COM port number.</returns>
        public string GetComPortNumber()
        {
            // Returns the first run of digits in the port name. For example, "COM12" gives "12",
            // and a name with no digits gives an empty string. Regex.Matches throws on a null
            // input, so ModemPort must be set before this is called.
            var matchesSplit = Regex.Matches(this.modemPort, "[0-9]+");
            if (matchesSplit.Count > 0)
            {
                return matchesSplit[0].Value;
            }

            return string.Empty;
        }

        /// <summary>Gets the baud rate.</summary>
        /// <returns>Baud rate.</returns>
        public string GetBaudRate()
        {
            // Removes "Baud" from the enum member name, so Baud.Baud57600 becomes "57600".
            return this.baud.ToString().Replace("Baud", string.Empty);
        }

        /// <summary>Gets the parity.</summary>
        /// <returns>Parity.</returns>
        public string GetParity()
        {
            // Even maps to "1" and Odd to "2". Any other Parity value keeps the initial "0".
            string parityValue = "0";
            if (this.parity == Parity.Even)
            {
                parityValue = "1";
            }
            else if (this.parity == Parity.Odd)
            {
                parityValue = "2";
            }

            return parityValue;
        }

        /// <summary>Gets the stop bits.</summary>
        /// <returns>Stop bits.</returns>
        public string GetStopBits()
        {
            // Removes the text "StopBits" from the enum member's name and returns what remains.
            return this.stopBits.ToString().Replace("StopBits", string.Empty);
        }

        /// <summary>Gets the data bits.</summary>
        /// <returns>Data bits.</returns>
        public string GetDataBits()
        {
            // Only Seven and Eight have numeric forms. Any other value yields an empty string.
            switch (this.dataBits)
            {
                case ModemDataBits.Seven:
                    return "7";
                case ModemDataBits.Eight:
                    return "8";
                default:
                    return string.Empty;
            }
        }

        /// <summary>Gets the AT initialize command.</summary>
        /// <returns>AT Init Command.</returns>
        public string GetAtInitCommand()
        {
            // The constructors already replace an empty command with "AT&D0". This bare "AT"
            // fallback is therefore reached only when the field was emptied later, for example by
            // the setter or by CancelAllCurrent.
            if (string.IsNullOrEmpty(this.atInitCommand))
            {
                return "AT";
            }

            return this.atInitCommand;
        }

        /// <summary>Initializes the values.</summary>
        private void InitializeValues()
        {
            // The map is rebuilt from scratch on each call from the devices
            // ConnectionPollingService knows at that moment.
            this.configurationModems = new Dictionary<string, string>();
            // Keeps only serial devices. The cast on the next line relies on this filter.
            foreach (ConnectedDeviceViewModel deviceViewModel in ConnectionPollingService.Instance.Devices.Where(e => e is SerialDeviceViewModel))
            {
                var device = (SerialDeviceViewModel)deviceViewModel;
                // Manually added devices never enter the map, so they can neither be chosen from
                // ModemPortList nor make a configuration consistent.
                if (device.IsManuallyAdded)
                {
                    continue;
                }

                var deviceKey = device.Details;
                var deviceValue = device.ExposedName;
                // When two devices share the same Details, the first one seen wins and later ones
                // are dropped.
                if (!this.configurationModems.ContainsKey(deviceKey))
                {
                    this.configurationModems.Add(deviceKey, deviceValue);
                }
            }

            // The reference must exist before UpdateExposedName and CheckConfiguration, which
            // use it.
            this.UpdateModemReference();
            this.UpdateExposedName();
            this.CheckConfiguration();
        }

        /// <summary>Checks the configuration against the installed modems.</summary>
        private void CheckConfiguration()
        {
            // The configuration is consistent when some map entry's key equals ModemReference, or
            // ModemReference starts with that key plus " #", and the entry's value equals
            // modemPort exactly, case-sensitively. For example, key "A", reference "A #2", value
            // "COM3" and port "COM3" is consistent. A null ModemReference never matches.
            bool isConfigurationConsitent = false;
            bool isConfigurationModemsAny = false;
            foreach (var configurationModem in this.configurationModems)
            {
                isConfigurationModemsAny = true;
                var modemKey = configurationModem.Key;
                var modemValue = configurationModem.Value;
                if (this.modemReference != null
                    && (modemKey == this.modemReference || this.modemReference.StartsWith(modemKey + " #")))
                {
                    if (modemValue == this.modemPort)
                    {
                        isConfigurationConsitent = true;
                        break;
                    }
                }
            }

            // Picks the error text: the incompatibility message if at least one modem is listed,
            // otherwise the no-modem message. When the configuration is consistent, the tooltip is
            // left as it was.
            if (!isConfigurationConsitent)
            {
                this.TooltipMessage = isConfigurationModemsAny
                    ? Resources.LocalizationResources.ConfigurationNotCompatibleErrorMsg
                    : Resources.LocalizationResources.NoModemInstalledErrorMsg;
            }

            this.IsConfigurationConsistent = isConfigurationConsitent;
        }

        /// <summary>Updates the name of the exposed.</summary>
        private void UpdateExposedName()
        {
            // Builds "port@phone,reference" and leaves out empty parts. For example: "COM3",
            // "123", "R" gives "COM3@123,R"; "COM3", "", "R" gives "COM3@R"; "COM3", "", "" gives
            // "COM3". The comma appears only when both phone and reference are present.
            var exposedName = this.modemPort;
            if (!string.IsNullOrEmpty(this.phoneNumber) || !string.IsNullOrEmpty(this.modemReference))
            {
                exposedName += "@";
                if (!string.IsNullOrEmpty(this.phoneNumber))
                {
                    exposedName += this.phoneNumber;
                    if (!string.IsNullOrEmpty(this.modemReference))
                    {
                        exposedName += ",";
                    }
                }

                exposedName += this.modemReference;
            }

            this.ExposedName = exposedName;
            this.TooltipMessage = exposedName;
        }

        /// <summary>Updates the modem reference.</summary>
        private void UpdateModemReference()
        {
            // ContainsValue compares case-sensitively, but the key is then taken from the first
            // entry whose value matches case-insensitively. A port that is not listed gives an
            // empty reference, not null.
            this.ModemReference = this.configurationModems.ContainsValue(this.modemPort)
                                      ? this.configurationModems.FirstOrDefault(
                                          e => e.Value.Equals(this.modemPort, StringComparison.InvariantCultureIgnoreCase)).Key
                                      : string.Empty;
        }

        #region Member of IDataErrorInfo

        /// <summary>Gets the <see cref="System.String"/> with the specified column name.</summary>
        /// <value>The <see cref="System.String"/>.</value>
        /// <param name="columnName">Name of the column.</param>
        /// <returns>Errors.</returns>
        public string this[string columnName]
        {
            get
            {
                // Returns a localized message for a failing field, or an empty string. Column
                // names not listed here always count as valid.
                switch (columnName)
                {
                    case "ModemPort":
                        {
                            return string.IsNullOrEmpty(this.ModemPort) ? Resources.LocalizationResources.ModemPortErrorMsg : string.Empty;
                        }

                    case "ResponseTime":
                    {
                        int value;
                        // Accepts whole numbers from 1 to 65535. For example, "0", "70000" and
                        // "1.5" all return the range message.
                        if (!string.IsNullOrEmpty(this.responseTime) && int.TryParse(this.responseTime, out value) && value <= MaxTimeOut
                             && value >= MinTimeOut)
                        {
                            return string.Empty;
                        }

                        return string.Format(CultureInfo.CurrentCulture, Resources.LocalizationResources.IntegerRangeErrorMsg, MinTimeOut, MaxTimeOut);
                    }

                    case "TimeBetweenFrames":
                    {
                        int value;
                        // Accepts whole numbers from 1 to 10000. A valid value falls through to
                        // the break and then returns an empty string at the end. The check runs
                        // whatever AutomaticTimeBetweenFrames is set to.
                        if (string.IsNullOrEmpty(this.timeBetweenFrames) || !int.TryParse(this.timeBetweenFrames, out value)
                             || value > MaxBreakTimeOut || value < MinBreakTimeOut)
                        {
                            return string.Format(CultureInfo.CurrentCulture, Resources.LocalizationResources.IntegerRangeErrorMsg, MinBreakTimeOut, MaxBreakTimeOut);
                        }
                    }

                    break;
                    case "PhoneNumber":
                    {
                        // The phone number is required; any non-empty text passes.
                        return string.IsNullOrEmpty(this.phoneNumber) ? Resources.LocalizationResources.PhoneNumberErrorMsg : string.Empty;
                    }

                    case "AtInitCommand":
                    {
                        return string.IsNullOrEmpty(this.atInitCommand) ? Resources.LocalizationResources.AtInitCommandErrorMsg : string.Empty;
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>Gets an error message indicating what is wrong with this object.</summary>
        /// <value>An error message indicating what is wrong with this object. The default is an empty string ("").</value>
        /// <returns>Error.</returns>
        public string Error
        {
            get
            {
                // The messages are joined without separators. The result is empty only when all
                // five checks pass, and IsValid relies on that.
                return this["ModemPort"] + this["ResponseTime"] + this["TimeBetweenFrames"] + this["PhoneNumber"] + this[
                    "AtInitCommand"];
            }
        }

        #endregion
    }
}
