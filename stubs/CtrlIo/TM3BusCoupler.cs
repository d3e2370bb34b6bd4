// Stand-in for the maker's I/O device libraries (JaldeMex.CtrlIo.ModularDeviceUtilities and
// JaldeMex.CtrlIo.CommonTM3BCUtilities): the model of a TM3 bus coupler's expansion bus (module devices, their
// channels and fallback values) and the builder of its configuration blocks. The maker's binary layout is not
// known here: the blocks use the plain layout documented on TM3BCConfigurationBuilder. The device description
// files named are only recorded, not read. Called members only.
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.CtrlIo.ModularDeviceUtilities;

namespace JaldeMex.CtrlIo.ModularDeviceUtilities
{
    /// <summary>Direction of a module channel.</summary>
    public enum ChannelKind
    {
        /// <summary>Read from the module.</summary>
        Input = 0,

        /// <summary>Written to the module.</summary>
        Output = 1,

        /// <summary>Module status, read.</summary>
        Status = 2
    }

    /// <summary>Size of a channel's signals.</summary>
    public enum SignalType
    {
        /// <summary>One bit per signal.</summary>
        Bit = 0,

        /// <summary>One word per signal.</summary>
        Word = 1
    }

    /// <summary>Fallback of one output: whether it is applied and the value.</summary>
    public class ModuleOutputFallbackConfiguration
    {
        /// <summary>Creates the fallback, <paramref name="isEnabled"/>, with <paramref name="value"/> (may be null).</summary>
        public ModuleOutputFallbackConfiguration(bool isEnabled, byte[] value)
        {
            IsEnabled = isEnabled;
            Value = value ?? new byte[0];
        }

        /// <summary>Whether the fallback value is applied.</summary>
        public bool IsEnabled { get; private set; }

        /// <summary>The fallback value.</summary>
        public byte[] Value { get; private set; }
    }

    /// <summary>A channel of a module device: a run of signals of one kind and size.</summary>
    public class ModuleChannel
    {
        private readonly List<ModuleOutputFallbackConfiguration> _configurations = new List<ModuleOutputFallbackConfiguration>();

        /// <summary>Creates the channel at <paramref name="position"/>, of <paramref name="kind"/> and <paramref name="signalType"/>, named <paramref name="name"/>, <paramref name="size"/> long.</summary>
        public ModuleChannel(int position, ChannelKind kind, SignalType signalType, string name, uint size)
        {
            Position = position;
            Kind = kind;
            SignalType = signalType;
            Name = name;
            Size = size;
        }

        /// <summary>Position of the module on the bus.</summary>
        public int Position { get; private set; }

        /// <summary>Direction.</summary>
        public ChannelKind Kind { get; private set; }

        /// <summary>Signal size.</summary>
        public SignalType SignalType { get; private set; }

        /// <summary>Name.</summary>
        public string Name { get; private set; }

        /// <summary>Size (bytes for bit channels, words for word channels).</summary>
        public uint Size { get; private set; }

        /// <summary>Fallbacks of the outputs, in order.</summary>
        public IList<ModuleOutputFallbackConfiguration> Configurations
        {
            get { return _configurations; }
        }

        /// <summary>Adds the fallback of the next output.</summary>
        public void AddConfiguration(ModuleOutputFallbackConfiguration configuration)
        {
            _configurations.Add(configuration);
        }
    }

    /// <summary>A TM2/TM3 module device on an expansion bus.</summary>
    public class TM23ModuleDevice
    {
        private readonly List<ModuleChannel> _channels = new List<ModuleChannel>();

        /// <summary>Creates the device described by the file <paramref name="deviceDescriptionPath"/>.</summary>
        public TM23ModuleDevice(string deviceDescriptionPath)
        {
            DeviceDescriptionPath = deviceDescriptionPath;
        }

        /// <summary>Path of the device description file.</summary>
        public string DeviceDescriptionPath { get; private set; }

        /// <summary>Identifier.</summary>
        public Guid Id { get; set; }

        /// <summary>Name.</summary>
        public string Name { get; set; }

        /// <summary>Position on the bus.</summary>
        public byte SlotIndex { get; set; }

        /// <summary>Least firmware version needed.</summary>
        public byte FirmwareMinimalVersion { get; set; }

        /// <summary>Whether the module may be absent.</summary>
        public bool IsOptional { get; set; }

        /// <summary>Whether the module is the first after an expander.</summary>
        public bool IsFirstAfterExpander { get; set; }

        /// <summary>Whether the module reports its status.</summary>
        public bool AreStatusEnabled { get; set; }

        /// <summary>Definition bytes of the module.</summary>
        public byte[] KPIDefinitionBytes { get; set; }

        /// <summary>Specific configuration bytes of the module (null if none).</summary>
        public byte[] KPIConfigurationBytes { get; set; }

        /// <summary>The channels, in order.</summary>
        public IList<ModuleChannel> Channels
        {
            get { return _channels; }
        }

        /// <summary>Adds a channel.</summary>
        public void AddChannel(ModuleChannel channel)
        {
            _channels.Add(channel);
        }
    }

    /// <summary>The modules of an expansion bus, in slot order.</summary>
    public class ExpansionBus
    {
        private readonly List<TM23ModuleDevice> _devices = new List<TM23ModuleDevice>();

        /// <summary>The modules.</summary>
        public IList<TM23ModuleDevice> Devices
        {
            get { return _devices; }
        }

        /// <summary>Adds the next module.</summary>
        public void AddDevice(TM23ModuleDevice device)
        {
            _devices.Add(device);
        }
    }
}

namespace JaldeMex.CtrlIo.CommonTM3BCUtilities
{
    /// <summary>A TM3 bus coupler: its expansion bus.</summary>
    public abstract class TM3BCDevice
    {
        private readonly ExpansionBus _expansionBus = new ExpansionBus();

        /// <summary>Creates the coupler described by the file <paramref name="deviceDescriptionPath"/>.</summary>
        protected TM3BCDevice(string deviceDescriptionPath)
        {
            DeviceDescriptionPath = deviceDescriptionPath;
        }

        /// <summary>Path of the device description file.</summary>
        public string DeviceDescriptionPath { get; private set; }

        /// <summary>The expansion bus.</summary>
        public ExpansionBus ExpansionBus
        {
            get { return _expansionBus; }
        }
    }

    /// <summary>A TM3 bus coupler on Ethernet (EtherNet/IP, Modbus TCP).</summary>
    public class TM3BCEIPDevice : TM3BCDevice
    {
        /// <summary>Creates the coupler described by the file <paramref name="deviceDescriptionPath"/>.</summary>
        public TM3BCEIPDevice(string deviceDescriptionPath)
            : base(deviceDescriptionPath)
        {
        }
    }

    /// <summary>A TM3 bus coupler on a Modbus serial line.</summary>
    public class TM3BCMDBSLDevice : TM3BCDevice
    {
        /// <summary>Creates the coupler described by the file <paramref name="deviceDescriptionPath"/>.</summary>
        public TM3BCMDBSLDevice(string deviceDescriptionPath)
            : base(deviceDescriptionPath)
        {
        }
    }

    /// <summary>
    /// Builds the configuration of an expansion bus as blocks to write to the coupler. Layout (stand-in): a header
    /// [version, module count, timeout (4 bytes, little-endian)], then per module [slot, firmware version, flags
    /// (1 optional, 2 first after expander, 4 status enabled), definition length, definition bytes, configuration
    /// length, configuration bytes, channel count, then per channel: kind, signal type, size (2 bytes), fallback
    /// count, then per fallback: enabled, value length, value bytes]. The whole is cut into blocks of at most
    /// blockSizeMax bytes, each followed by the CRC the given function computes over it.
    /// </summary>
    public class TM3BCConfigurationBuilder
    {
        private readonly uint _timeout;
        private readonly int _blockSizeMax;
        private readonly Func<byte[], byte[]> _crc;
        private readonly byte _version;

        /// <summary>Creates the builder.</summary>
        public TM3BCConfigurationBuilder(uint timeout, int blockSizeMax, Func<byte[], byte[]> crc, byte version)
        {
            if (blockSizeMax <= 0)
            {
                throw new ArgumentOutOfRangeException("blockSizeMax");
            }
            _timeout = timeout;
            _blockSizeMax = blockSizeMax;
            _crc = crc;
            _version = version;
        }

        /// <summary>The configuration blocks of <paramref name="bus"/>, in order.</summary>
        public IEnumerable<byte[]> GenerateConfigurationBlocks(ExpansionBus bus)
        {
            var data = new List<byte> { _version, (byte)bus.Devices.Count };
            data.AddRange(BitConverter.GetBytes(_timeout).Take(4));
            foreach (var device in bus.Devices)
            {
                data.Add(device.SlotIndex);
                data.Add(device.FirmwareMinimalVersion);
                data.Add((byte)((device.IsOptional ? 1 : 0) | (device.IsFirstAfterExpander ? 2 : 0) | (device.AreStatusEnabled ? 4 : 0)));
                AddWithLength(data, device.KPIDefinitionBytes);
                AddWithLength(data, device.KPIConfigurationBytes);
                data.Add((byte)device.Channels.Count);
                foreach (var channel in device.Channels)
                {
                    data.Add((byte)channel.Kind);
                    data.Add((byte)channel.SignalType);
                    data.Add((byte)(channel.Size & 0xFF));
                    data.Add((byte)((channel.Size >> 8) & 0xFF));
                    data.Add((byte)channel.Configurations.Count);
                    foreach (var configuration in channel.Configurations)
                    {
                        data.Add((byte)(configuration.IsEnabled ? 1 : 0));
                        AddWithLength(data, configuration.Value);
                    }
                }
            }

            for (int start = 0; start < data.Count; start += _blockSizeMax)
            {
                var block = data.Skip(start).Take(_blockSizeMax).ToArray();
                var crc = _crc == null ? new byte[0] : _crc(block) ?? new byte[0];
                yield return block.Concat(crc).ToArray();
            }
        }

        private static void AddWithLength(List<byte> data, byte[] bytes)
        {
            bytes = bytes ?? new byte[0];
            data.Add((byte)bytes.Length);
            data.AddRange(bytes);
        }
    }
}
