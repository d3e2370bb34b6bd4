// Stand-in for the physical controller (a device this tool can't reach here): a controller simulated in
// memory. It holds the link the program configured (USB, Ethernet, serial, modem: nothing leaves the
// process), the application downloaded to it in RAM and in its backup memory, its run/stop/halt state,
// its real-time clock, its memory objects and forced I/O, and the metadata and protection that came with
// the application. Nothing in it is preset: it starts empty and keeps what the program sends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;

namespace Stubs.CodeGenerator
{
    /// <summary>
    /// Kind of link to the simulated controller.
    /// </summary>
    public enum LinkKind
    {
        /// <summary>No link configured.</summary>
        None,
        /// <summary>USB link.</summary>
        Usb,
        /// <summary>Ethernet link.</summary>
        Ethernet,
        /// <summary>Serial link.</summary>
        Serial,
        /// <summary>Modem link.</summary>
        Modem
    }

    /// <summary>
    /// The application as the simulated controller keeps it.
    /// </summary>
    public class StoredApplication
    {
        /// <summary>Gets or sets the project in its XML form.</summary>
        public byte[] Project { get; set; }

        /// <summary>Gets or sets the code sections.</summary>
        public List<IlSection> Code { get; set; }

        /// <summary>Gets or sets the management level of the application.</summary>
        public ManagementLevel Level { get; set; }

        /// <summary>Gets or sets the catalogue version the application was generated with.</summary>
        public Version CatalogVersion { get; set; }

        /// <summary>Gets or sets whether the application protection is active.</summary>
        public bool ProtectionActive { get; set; }

        /// <summary>Gets or sets the read (upload) password as the program stored it.</summary>
        public string ReadPassword { get; set; }

        /// <summary>Gets or sets whether the download protection is active.</summary>
        public bool DownloadProtectionActive { get; set; }

        /// <summary>Gets or sets the download password as the program stored it.</summary>
        public string DownloadPassword { get; set; }

        /// <summary>Gets or sets the commercial reference of the CPU the application was made for.</summary>
        public string CpuReference { get; set; }

        /// <summary>Gets or sets the number of expansion modules the application configures.</summary>
        public int ModuleCount { get; set; }

        /// <summary>Copies the application (the code lines are shared, they are never changed in place).</summary>
        public StoredApplication Clone()
        {
            var copy = (StoredApplication)MemberwiseClone();
            copy.Code = Code == null ? null : new List<IlSection>(Code);
            return copy;
        }
    }

    /// <summary>
    /// A controller simulated in memory.
    /// </summary>
    public class SimulatedController
    {
        private readonly Dictionary<string, string> _memory = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> _forced = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private TimeSpan _clockOffset = TimeSpan.Zero;

        /// <summary>
        /// Creates a controller that holds no application, of <paramref name="programCapacity"/> IL lines
        /// and <paramref name="memorySize"/> bytes of application memory.
        /// </summary>
        public SimulatedController(int programCapacity, int memorySize)
        {
            ProgramCapacity = programCapacity;
            MemorySize = memorySize;
            State = PlcStates.CONFIGURATION;
            PhysicalModuleCount = -1;
        }

        /// <summary>Gets the lock that guards the controller.</summary>
        public object SyncRoot
        {
            get { return _memory; }
        }

        /// <summary>Gets the number of IL lines the controller can hold.</summary>
        public int ProgramCapacity { get; private set; }

        /// <summary>Gets the application memory size in bytes.</summary>
        public int MemorySize { get; private set; }

        /// <summary>Gets the kind of link configured.</summary>
        public LinkKind Link { get; private set; }

        /// <summary>Gets the address of the link (USB key, IP address, COM port, phone number).</summary>
        public string LinkAddress { get; private set; }

        /// <summary>Gets the Modbus unit id of the link.</summary>
        public string UnitId { get; private set; }

        /// <summary>Gets whether the controller is connected.</summary>
        public bool IsConnected { get; private set; }

        /// <summary>Gets the state of the controller.</summary>
        public PlcStates State { get; private set; }

        /// <summary>Gets the reference of the controller, known once a project was connected to it.</summary>
        public string CpuReference { get; private set; }

        /// <summary>Gets the number of modules plugged to the controller, -1 until known.</summary>
        public int PhysicalModuleCount { get; private set; }

        /// <summary>Gets the application in RAM, null when empty.</summary>
        public StoredApplication Application { get; private set; }

        /// <summary>Gets the application in backup memory, null when empty.</summary>
        public StoredApplication BackupApplication { get; private set; }

        /// <summary>Gets or sets the metadata block downloaded with the application.</summary>
        public byte[] Metadata { get; set; }

        /// <summary>Gets or sets whether the metadata is marked out of step with the application.</summary>
        public bool MetadataDesynchronized { get; set; }

        /// <summary>Gets the values of the memory objects written.</summary>
        public IDictionary<string, string> Memory
        {
            get { return _memory; }
        }

        /// <summary>Gets the forced I/O and their forced value.</summary>
        public IDictionary<string, string> Forced
        {
            get { return _forced; }
        }

        /// <summary>Gets the time of the controller's clock.</summary>
        public DateTime Now
        {
            get { return DateTime.Now + _clockOffset; }
        }

        /// <summary>
        /// Configures the link; nothing is opened until <see cref="Connect"/>.
        /// </summary>
        public void ConfigureLink(LinkKind link, string address, string unitId)
        {
            Link = link;
            LinkAddress = address;
            UnitId = unitId;
        }

        /// <summary>
        /// Opens the configured link; the first project connected tells what hardware the controller has.
        /// </summary>
        public bool Connect(string cpuReference, int moduleCount)
        {
            if (Link == LinkKind.None)
            {
                return false;
            }

            if (CpuReference == null)
            {
                CpuReference = cpuReference;
                PhysicalModuleCount = moduleCount;
            }

            IsConnected = true;
            return true;
        }

        /// <summary>Closes the link.</summary>
        public void Disconnect()
        {
            IsConnected = false;
        }

        /// <summary>
        /// Replaces the application in RAM; the controller stops and its data is reset.
        /// </summary>
        public void Download(StoredApplication application)
        {
            Application = application;
            _memory.Clear();
            State = PlcStates.Stopped;
        }

        /// <summary>Replaces the application in RAM by a changed one without stopping it or resetting its data.</summary>
        public void UpdateApplication(StoredApplication application)
        {
            Application = application;
        }

        /// <summary>Copies the application in RAM into backup memory.</summary>
        public bool Backup()
        {
            if (Application == null)
            {
                return false;
            }

            BackupApplication = Application.Clone();
            return true;
        }

        /// <summary>Gets whether the backup memory holds the application in RAM.</summary>
        public bool IsRamSynchronized
        {
            get
            {
                return Application != null && BackupApplication != null && ReferenceEquals(Application.Project, BackupApplication.Project)
                    && Application.Code.Count == BackupApplication.Code.Count
                    && Application.Code.Zip(BackupApplication.Code, (a, b) => ReferenceEquals(a, b)).All(same => same);
            }
        }

        /// <summary>Resets the data of the controller; it stops.</summary>
        public void Initialize()
        {
            _memory.Clear();
            _forced.Clear();
            if (Application != null)
            {
                State = PlcStates.Stopped;
            }
        }

        /// <summary>Runs the application (the run switch of the controller).</summary>
        public bool Run()
        {
            if (Application == null || State == PlcStates.HALT)
            {
                return false;
            }

            State = PlcStates.RUN;
            return true;
        }

        /// <summary>Stops the application (the stop switch of the controller).</summary>
        public bool Stop()
        {
            if (Application == null)
            {
                return false;
            }

            State = PlcStates.Stopped;
            return true;
        }

        /// <summary>Halts the application, as after an error of the controller.</summary>
        public void Halt()
        {
            if (Application != null)
            {
                State = PlcStates.HALT;
            }
        }

        /// <summary>Replaces an online-changed section of the running application.</summary>
        public void ReplaceSection(int sectionIndex, IlSection section)
        {
            var changed = Application.Clone();
            changed.Code[sectionIndex] = section;
            Application = changed;
        }

        /// <summary>
        /// Sets the clock from its BCD words: seconds, hours and minutes, month and day, century and year.
        /// </summary>
        public void SetClock(string secondsBcd, string hoursMinutesBcd, string monthDaysBcd, string centuryYearsBcd)
        {
            int seconds = FromBcd(secondsBcd) % 100;
            int hoursMinutes = FromBcd(hoursMinutesBcd);
            int monthDays = FromBcd(monthDaysBcd);
            int centuryYears = FromBcd(centuryYearsBcd);
            var time = new DateTime(centuryYears, monthDays / 100, monthDays % 100, hoursMinutes / 100, hoursMinutes % 100, seconds);
            _clockOffset = time - DateTime.Now;
        }

        /// <summary>
        /// Gets the clock as its system words: %SW49 day of week, %SW50 seconds, %SW51 hours and minutes,
        /// %SW52 month and day, %SW53 century and year (BCD values written as decimal text, as the program sends them).
        /// </summary>
        public IDictionary<string, string> ClockWords()
        {
            var now = Now;
            return new Dictionary<string, string>
            {
                { "%SW49", (now.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)now.DayOfWeek).ToString(CultureInfo.InvariantCulture) },
                { "%SW50", ToBcd(now.Second) },
                { "%SW51", ToBcd(now.Hour * 100 + now.Minute) },
                { "%SW52", ToBcd(now.Month * 100 + now.Day) },
                { "%SW53", ToBcd(now.Year) }
            };
        }

        /// <summary>
        /// Gets the status words the program reads besides the clock: the scan times as held (%SW30/%SW31/%SW32
        /// current/max/min in ms, %SW70/%SW71/%SW72 the µs below) and the IP address of the Ethernet link
        /// (%SW33 high word, %SW34 low word).
        /// </summary>
        public IDictionary<string, string> StatusWords()
        {
            var words = new[] { "%SW30", "%SW31", "%SW32", "%SW70", "%SW71", "%SW72" }.ToDictionary(word => word, word => Read(word));
            IPAddress ip;
            if (Link == LinkKind.Ethernet && IPAddress.TryParse(LinkAddress.Split(':')[0], out ip) && ip.AddressFamily == AddressFamily.InterNetwork)
            {
                byte[] bytes = ip.GetAddressBytes();
                words["%SW33"] = (bytes[0] << 8 | bytes[1]).ToString(CultureInfo.InvariantCulture);
                words["%SW34"] = (bytes[2] << 8 | bytes[3]).ToString(CultureInfo.InvariantCulture);
            }

            return words;
        }

        /// <summary>
        /// Reads an object: its forced value, else its written value, else 0; an I/O (which may be forced)
        /// as "value;force", force 1 while it is forced, else 0.
        /// </summary>
        public string Read(string address)
        {
            string value;
            bool forced = _forced.TryGetValue(address, out value);
            if (!forced && !_memory.TryGetValue(address, out value))
            {
                value = "0";
            }

            if (address.StartsWith("%I", StringComparison.OrdinalIgnoreCase) || address.StartsWith("%Q", StringComparison.OrdinalIgnoreCase))
            {
                return value + (forced ? ";1" : ";0");
            }

            return value;
        }

        /// <summary>
        /// Writes an object; a double word (%MDn) or a float (%MFn, as its IEEE bits) goes into the two words its
        /// reads answer with, %MWn the low word and %MWn+1 the high word.
        /// </summary>
        public void Write(string address, string value)
        {
            Match wide = Regex.Match(address, @"^%M([DF])(\d+)$", RegexOptions.IgnoreCase);
            if (!wide.Success)
            {
                _memory[address] = value;
                return;
            }

            int bits = string.Equals(wide.Groups[1].Value, "F", StringComparison.OrdinalIgnoreCase)
                ? BitConverter.ToInt32(BitConverter.GetBytes(float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture)), 0)
                : int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
            int index = int.Parse(wide.Groups[2].Value, CultureInfo.InvariantCulture);
            _memory["%MW" + index] = ((short)bits).ToString(CultureInfo.InvariantCulture);
            _memory["%MW" + (index + 1)] = ((short)(bits >> 16)).ToString(CultureInfo.InvariantCulture);
        }

        private static int FromBcd(string bcd)
        {
            return ConversionHelper.FromBcd(int.Parse(bcd.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture));
        }

        private static string ToBcd(int value)
        {
            return ConversionHelper.ToBcd(value).ToString(CultureInfo.InvariantCulture);
        }
    }
}
