using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects
{
    /// <summary>
    /// A candidate digital I/O for a role of a block (a pulse output, a reference input …): the
    /// role id, the address ("NotUsed" for none), the usage the block puts on the I/O and whether
    /// the candidate is reserved.
    /// </summary>
    public abstract class AssignedIo : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>Address of the candidate that stands for "no I/O".</summary>
        public const string NotUsedAddress = "NotUsed";

        private readonly string[] _sharedUsages;
        private readonly bool _notUsedAvailable;
        private PlcEntity _plc;
        private bool _isReserved;
        private bool _isAddressTemporaryReserved;

        #endregion

        /// <summary>Raised when a property value changes.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Constructors

        /// <summary>
        /// Creates a candidate; <paramref name="sharedUsages"/> are the usages of other blocks that
        /// may stand on the same I/O.
        /// </summary>
        protected AssignedIo(string id, string address, string usageDescription, IEnumerable<string> sharedUsages, bool isDefault)
        {
            Id = id;
            Address = address;
            UsageDescription = usageDescription;
            IsDefault = isDefault;
            _sharedUsages = (sharedUsages ?? Enumerable.Empty<string>()).ToArray();
            _notUsedAvailable = true;
        }

        /// <summary>
        /// Creates a candidate without usage; <paramref name="isAvailable"/> tells whether the
        /// candidate may be chosen.
        /// </summary>
        protected AssignedIo(string id, string address, bool isAvailable, bool isDefault)
        {
            Id = id;
            Address = address;
            IsDefault = isDefault;
            _sharedUsages = new string[0];
            _notUsedAvailable = isAvailable;
        }

        #endregion

        #region Properties

        /// <summary>Gets the role of the candidate.</summary>
        public string Id { get; private set; }

        /// <summary>Gets the address of the candidate ("NotUsed" for none).</summary>
        public string Address { get; private set; }

        /// <summary>Gets the usage the block puts on the I/O (the block's address).</summary>
        public string UsageDescription { get; private set; }

        /// <summary>Gets whether the candidate is the default one of its role.</summary>
        public bool IsDefault { get; private set; }

        /// <summary>
        /// Gets the channel number of the address ("%Q0.3" gives 3); -1 for "NotUsed".
        /// </summary>
        public int AddressIndex
        {
            get
            {
                int dot = Address == null ? -1 : Address.LastIndexOf('.');
                int index;
                return dot >= 0 && int.TryParse(Address.Substring(dot + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out index) ? index : -1;
            }
        }

        /// <summary>Gets or sets whether the candidate is the chosen one of its role.</summary>
        public bool IsReserved
        {
            get { return _isReserved; }
            set
            {
                if (_isReserved != value)
                {
                    _isReserved = value;
                    RaisePropertyChanged("IsReserved");
                    RaisePropertyChanged("IsAvailable");
                }
            }
        }

        /// <summary>Gets or sets whether another candidate on the same address is chosen.</summary>
        public bool IsAddressTemporaryReserved
        {
            get { return _isAddressTemporaryReserved; }
            set
            {
                if (_isAddressTemporaryReserved != value)
                {
                    _isAddressTemporaryReserved = value;
                    RaisePropertyChanged("IsAddressTemporaryReserved");
                }
            }
        }

        /// <summary>
        /// Gets whether the candidate may be chosen: "NotUsed" as built, otherwise when the I/O
        /// exists and nothing but this block or the blocks sharing it uses it.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                if (Address == NotUsedAddress)
                {
                    return _notUsedAvailable;
                }

                BasePlcObject io = GetDiscretIo();
                if (io == null)
                {
                    return false;
                }

                return io.Usages.All(usage => usage == UsageDescription || _sharedUsages.Contains(usage));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Ties the candidate to the controller whose I/O it stands for.
        /// </summary>
        public void AssociateDevice(PlcEntity plc)
        {
            _plc = plc;
            RaisePropertyChanged("IsAvailable");
        }

        /// <summary>
        /// Gets the digital I/O of the address on the controller, or null.
        /// </summary>
        public BasePlcObject GetDiscretIo()
        {
            if (_plc == null || _plc.Cpu == null || Address == null || Address == NotUsedAddress)
            {
                return null;
            }

            return FindIo(_plc.Cpu);
        }

        /// <summary>
        /// Puts the block's usage on the I/O.
        /// </summary>
        public void ApplyUsage()
        {
            BasePlcObject io = GetDiscretIo();
            if (io != null && !string.IsNullOrEmpty(UsageDescription) && !io.Usages.Contains(UsageDescription))
            {
                io.AddUsage(UsageDescription);
            }
        }

        /// <summary>
        /// Finds the I/O of the address among the device's inputs or outputs.
        /// </summary>
        protected abstract BasePlcObject FindIo(DeviceObject device);

        /// <summary>Raises PropertyChanged for the property.</summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
