// Stand-in for the maker's Ethernet discovery service (Elau.Netmanage.Core.*): the controllers it knows are held
// in memory (none by default: nothing listens on the network), and every command sent to it is recorded, not
// transmitted. Called members only, plus the in-memory hand-over of a controller's data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elau.Netmanage.Core.Commands;
using Elau.Netmanage.Core.Controller;
using ControllerDataItem = Elau.Netmanage.Core.Controller.ControllerData.ControllerData;

namespace Elau.Netmanage.Core
{
    /// <summary>Entry point of the discovery service.</summary>
    public class CoreEntry : IDisposable
    {
        private static readonly ControllersDataArchive SharedArchive = new ControllersDataArchive();

        /// <summary>The controllers known, shared by every entry.</summary>
        public ControllersDataArchive ControllersDataArchive { get; private set; }

        /// <summary>Starts listening for controllers: here, hands out the in-memory archive.</summary>
        public void StartListening()
        {
            ControllersDataArchive = SharedArchive;
        }

        /// <summary>Stops listening: the archive is no longer handed out.</summary>
        public void StopListening()
        {
            ControllersDataArchive = null;
        }

        /// <summary>Releases the entry.</summary>
        public void Dispose()
        {
            StopListening();
        }
    }

    /// <summary>The data of the controllers known, by controller ID.</summary>
    public class ControllersDataArchive
    {
        private readonly List<ControllerDataItem> _data = new List<ControllerDataItem>();

        /// <summary>Raised when a controller's data is added or changed.</summary>
        public event EventHandler ControllerDataChanged;

        /// <summary>The data of every controller known.</summary>
        public IList<ControllerDataItem> Data
        {
            get
            {
                lock (_data)
                {
                    return _data.ToList();
                }
            }
        }

        /// <summary>The data of the controller <paramref name="id"/>, or null.</summary>
        public ControllerDataItem GetControllerData(string id)
        {
            lock (_data)
            {
                return _data.FirstOrDefault(d => d.Controller.ID == id);
            }
        }

        /// <summary>Adds or replaces the data of a controller (by ID) and raises <see cref="ControllerDataChanged"/>.</summary>
        public void SetControllerData(ControllerDataItem data)
        {
            lock (_data)
            {
                _data.RemoveAll(d => d.Controller.ID == data.Controller.ID);
                _data.Add(data);
            }
            var handler = ControllerDataChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}

namespace Elau.Netmanage.Core.Controller.ControllerData
{
    using Elau.Netmanage.Core.Controller;

    /// <summary>What the service knows of one controller.</summary>
    public class ControllerData
    {
        /// <summary>Creates the data of <paramref name="controller"/>, reached at <paramref name="macAddress"/>.</summary>
        public ControllerData(Controller controller, string macAddress)
        {
            Controller = controller;
            ConnectionInformation = new ConnectionInformation { MacAddress = macAddress };
        }

        /// <summary>The controller.</summary>
        public Controller Controller { get; private set; }

        /// <summary>How the controller is reached.</summary>
        public ConnectionInformation ConnectionInformation { get; private set; }
    }

    /// <summary>How a controller is reached.</summary>
    public class ConnectionInformation
    {
        /// <summary>MAC address (null if unknown).</summary>
        public string MacAddress { get; set; }
    }
}

namespace Elau.Netmanage.Core.Controller
{
    /// <summary>Life state of a controller.</summary>
    public enum LifeState
    {
        /// <summary>Not answering.</summary>
        eOffline,

        /// <summary>Answering.</summary>
        eOnline
    }

    /// <summary>Parameters a controller reports.</summary>
    public enum ControllerParameter
    {
        /// <summary>MAC address.</summary>
        MAC_Address,

        /// <summary>Subnet mask.</summary>
        SubnetMask,

        /// <summary>Gateway address.</summary>
        GatewayAddress,

        /// <summary>IP allocation mode (1 static, 2 DHCP, 3 BOOTP).</summary>
        IPMode,

        /// <summary>Network name.</summary>
        NetWorkName,

        /// <summary>NetBIOS name.</summary>
        NetBiosName,

        /// <summary>Firmware version.</summary>
        FirmwareVersion,

        /// <summary>Name of the project in the controller.</summary>
        ProjectName,

        /// <summary>Version of the boot project.</summary>
        BootProjectVersion
    }

    /// <summary>A controller seen by the service, with the parameter values it reported.</summary>
    public class Controller
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        /// <summary>Creates the controller <paramref name="id"/> reached at <paramref name="connectionIpAddress"/>.</summary>
        public Controller(string id, string connectionIpAddress, LifeState lifeState)
        {
            ID = id;
            ConnectionIpAddress = connectionIpAddress;
            ControllerLifeState = lifeState;
        }

        /// <summary>Identifier of the controller.</summary>
        public string ID { get; private set; }

        /// <summary>IP address the controller is reached at.</summary>
        public string ConnectionIpAddress { get; private set; }

        /// <summary>Life state.</summary>
        public LifeState ControllerLifeState { get; private set; }

        /// <summary>The raw value of the named parameter (null if not reported); setting records it.</summary>
        public string this[string name]
        {
            get
            {
                string value;
                return _values.TryGetValue(name, out value) ? value : null;
            }
            set { _values[name] = value; }
        }

        /// <summary>The raw value of <paramref name="parameter"/> (null if not reported).</summary>
        public string GetValue(ControllerParameter parameter)
        {
            return this[parameter.ToString()];
        }

        /// <summary>The value of <paramref name="parameter"/> for display (empty if not reported).</summary>
        public string GetFormattedValue(ControllerParameter parameter)
        {
            return GetValue(parameter) ?? string.Empty;
        }
    }

    /// <summary>The controllers of a set of controller data.</summary>
    public class ControllerCollection
    {
        private readonly IEnumerable<ControllerDataItem> _data;

        /// <summary>Creates the collection over <paramref name="data"/>.</summary>
        public ControllerCollection(IEnumerable<ControllerDataItem> data)
        {
            _data = data;
        }

        /// <summary>All the controllers.</summary>
        public ArrayList GetAllController()
        {
            return new ArrayList(_data.Select(d => d.Controller).ToList());
        }
    }
}

namespace Elau.Netmanage.Core.Commands
{
    /// <summary>A command sent to the discovery service.</summary>
    public interface INetmanageCommand
    {
        /// <summary>Name of the command.</summary>
        string Name { get; }
    }

    /// <summary>Asks the service to look for controllers again.</summary>
    public class RefreshCommunicationCommand : INetmanageCommand
    {
        /// <summary>Creates the command for the controller <paramref name="id"/> (null: all).</summary>
        public RefreshCommunicationCommand(string id)
        {
            Id = id;
        }

        /// <summary>Controller aimed at (null: all).</summary>
        public string Id { get; private set; }

        /// <summary>Name of the command.</summary>
        public string Name
        {
            get { return "RefreshCommunication"; }
        }
    }

    /// <summary>Makes a controller signal itself (blink its LEDs) or stop.</summary>
    public class NetmanageSignalCommand : INetmanageCommand
    {
        /// <summary>Creates the command for the controller <paramref name="id"/> at <paramref name="macAddress"/>.</summary>
        public NetmanageSignalCommand(string id, string macAddress, int signalMode, bool acceptMode)
        {
            Id = id;
            MacAddress = macAddress;
            SignalMode = signalMode;
            AcceptMode = acceptMode;
        }

        /// <summary>Controller aimed at.</summary>
        public string Id { get; private set; }

        /// <summary>Its MAC address.</summary>
        public string MacAddress { get; private set; }

        /// <summary>Signal mode (0 stop, 1 blink).</summary>
        public int SignalMode { get; private set; }

        /// <summary>Whether the controller accepts the signal.</summary>
        public bool AcceptMode { get; private set; }

        /// <summary>Name of the command.</summary>
        public string Name
        {
            get { return "Signal"; }
        }
    }

    /// <summary>Changes the communication settings of a controller; each value comes with its save flag.</summary>
    public class NetmanageEditCommunicationCommand : INetmanageCommand
    {
        /// <summary>Creates the command for the controller <paramref name="id"/> at <paramref name="macAddress"/>.</summary>
        public NetmanageEditCommunicationCommand(string id, string macAddress, string user, string password,
            string ipAddress, int ipAddressSave, string subnetMask, int subnetMaskSave, string gateway, int gatewaySave,
            string netbiosName, int netbiosNameSave, int ipMode, int ipModeSave, string networkName, int networkNameSave,
            string extra, int extraSave)
        {
            Id = id;
            MacAddress = macAddress;
            User = user;
            Password = password;
            IpAddress = ipAddress;
            IpAddressSave = ipAddressSave;
            SubnetMask = subnetMask;
            SubnetMaskSave = subnetMaskSave;
            Gateway = gateway;
            GatewaySave = gatewaySave;
            NetbiosName = netbiosName;
            NetbiosNameSave = netbiosNameSave;
            IpMode = ipMode;
            IpModeSave = ipModeSave;
            NetworkName = networkName;
            NetworkNameSave = networkNameSave;
            Extra = extra;
            ExtraSave = extraSave;
        }

        /// <summary>Controller aimed at.</summary>
        public string Id { get; private set; }

        /// <summary>Its MAC address.</summary>
        public string MacAddress { get; private set; }

        /// <summary>User name.</summary>
        public string User { get; private set; }

        /// <summary>Password.</summary>
        public string Password { get; private set; }

        /// <summary>New IP address.</summary>
        public string IpAddress { get; private set; }

        /// <summary>Save flag of the IP address.</summary>
        public int IpAddressSave { get; private set; }

        /// <summary>New subnet mask.</summary>
        public string SubnetMask { get; private set; }

        /// <summary>Save flag of the subnet mask.</summary>
        public int SubnetMaskSave { get; private set; }

        /// <summary>New gateway.</summary>
        public string Gateway { get; private set; }

        /// <summary>Save flag of the gateway.</summary>
        public int GatewaySave { get; private set; }

        /// <summary>New NetBIOS name.</summary>
        public string NetbiosName { get; private set; }

        /// <summary>Save flag of the NetBIOS name.</summary>
        public int NetbiosNameSave { get; private set; }

        /// <summary>New IP mode (1 static, 2 DHCP, 3 BOOTP).</summary>
        public int IpMode { get; private set; }

        /// <summary>Save flag of the IP mode.</summary>
        public int IpModeSave { get; private set; }

        /// <summary>New network name.</summary>
        public string NetworkName { get; private set; }

        /// <summary>Save flag of the network name.</summary>
        public int NetworkNameSave { get; private set; }

        /// <summary>Further value.</summary>
        public string Extra { get; private set; }

        /// <summary>Save flag of the further value.</summary>
        public int ExtraSave { get; private set; }

        /// <summary>Name of the command.</summary>
        public string Name
        {
            get { return "EditCommunication"; }
        }
    }
}

namespace Elau.Netmanage.Core.RemoteFunctionCall.WCF
{
    /// <summary>Sends commands to the discovery service: here, records them.</summary>
    public class NamedPipeSender
    {
        private static readonly List<INetmanageCommand> Sent = new List<INetmanageCommand>();

        /// <summary>The commands sent so far, in order.</summary>
        public static IList<INetmanageCommand> SentCommands
        {
            get
            {
                lock (Sent)
                {
                    return Sent.ToList();
                }
            }
        }

        /// <summary>Records <paramref name="command"/> as sent; nothing goes on the network.</summary>
        public void ExecuteNetmanageCommand(ref INetmanageCommand command)
        {
            lock (Sent)
            {
                Sent.Add(command);
            }
        }
    }
}
